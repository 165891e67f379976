/*
 * Does what a host application does with the document archive: it creates DocStoreServices, chooses
 * the data layer and calls IDocStoreServices, printing each result.
 *
 *   DigitalArchiveHost <SQLServer|Access> <connection string> <copy target> [files to import...]
 *
 * The copy target is what the data layer takes as the other database: for SQL Server the name of a
 * second database on the same server, for Access its connection string. Without files, three small
 * sample documents (two texts and a picture) are written to a temporary folder and imported.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using Sage.DigitalArchive;
using Sage.DigitalArchive.Model;

namespace DigitalArchiveHost
{
    static class Program
    {
        const string Store = "LOJA01", StoreDescription = "Loja principal";
        const string Container = "C001", ContainerDescription = "Cliente 001";

        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: DigitalArchiveHost <SQLServer|Access> <connection string> <copy target> [files to import...]");
                return 2;
            }
            DocStoreDataLayerID layer = (DocStoreDataLayerID)Enum.Parse(typeof(DocStoreDataLayerID), args[0], true);
            string dataSource = args[1], copyTarget = args[2];
            string[] files = args.Length > 3 ? new ArraySegment<string>(args, 3, args.Length - 3).ToArray() : SampleFiles();

            IDocStoreServices services = new DocStoreServices();
            // No unlock key is known: the archive works, only its windows stay locked.
            services.Initialize("host-without-key", (int)layer);
            services.SetLocal("PT");

            Print("Create", services.Create(0, dataSource));
            Print("Create (again, keeps the data)", services.Create(0, dataSource));

            for (int i = 0; i < files.Length; i++)
            {
                // The documents belong to invoices FT 1, FT 2 and (the third and later) FT 3.
                string item = "FT " + Math.Min(i + 1, 3);
                Print("ImportItem " + Path.GetFileName(files[i]) + " as " + item,
                    services.ImportItem(0, dataSource, Store, StoreDescription, Container, ContainerDescription, item, "Fatura " + item.Substring(3), files[i], null));
            }

            Print("CreateContainer C002", services.CreateContainer(0, dataSource, Store, "C002", "Cliente 002"));
            Print("CreateContainer C002 (exists)", services.CreateContainer(0, dataSource, Store, "C002", "Cliente 002"));
            Print("UpdateItemCorrelationID FT 1 -> FT 1A", services.UpdateItemCorrelationID(0, dataSource, Store, Container, "FT 1", "FT 1A"));
            Print("RemoveItems FT 2", services.RemoveItems(0, dataSource, Store, Container, "FT 2"));
            Print("RemoveItems in unknown container", services.RemoveItems(0, dataSource, Store, "C999", "FT 1A"));
            Print("RemoveContainer C002", services.RemoveContainer(0, dataSource, Store, "C002"));

            string targetSource = layer == DocStoreDataLayerID.SQLServer
                ? new SqlConnectionStringBuilder(dataSource) { InitialCatalog = copyTarget }.ConnectionString
                : copyTarget;
            Print("Create (copy target " + copyTarget + ")", services.Create(0, targetSource));
            Print("CopyStoreItems C001 FT 1A", services.CopyStoreItems(0, dataSource, copyTarget, Store, Container, "FT 1A"));
            Print("CopyStoreContainers", services.CopyStoreContainers(0, dataSource, copyTarget, Store));
            Print("CopyStoreItems unknown container", services.CopyStoreItems(0, dataSource, copyTarget, Store, "C999", null));

            // The windows open only on an unlocked instance; a locked one refuses the call.
            View("ViewStore", () => services.ViewStore(0, dataSource, Store, StoreDescription));
            View("ViewItems", () => services.ViewItems(0, dataSource, Store, StoreDescription, Container, ContainerDescription, "FT 1A", "Fatura 1A"));
            return 0;
        }

        static void Print(string call, bool result)
        {
            Console.WriteLine(call + ": " + result);
        }

        static void View(string call, Func<bool> view)
        {
            try
            {
                Print(call, view());
            }
            catch (SystemException ex)
            {
                Console.WriteLine(call + ": False (" + ex.GetType().Name + ": " + ex.Message + ")");
            }
        }

        static string[] SampleFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), "DigitalArchiveHost");
            Directory.CreateDirectory(folder);
            string text = Path.Combine(folder, "fatura1.txt"), picture = Path.Combine(folder, "fatura2.png"), text3 = Path.Combine(folder, "fatura3.txt");
            File.WriteAllText(text, "Fatura 1\r\nTotal: 100,00 EUR\r\n");
            File.WriteAllText(text3, "Fatura 3\r\nTotal: 42,50 EUR\r\n");
            using (Bitmap bitmap = new Bitmap(200, 100))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.LightSteelBlue);
                g.FillEllipse(Brushes.DarkBlue, 20, 20, 160, 60);
                bitmap.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            }
            return new[] { text, picture, text3 };
        }
    }
}
