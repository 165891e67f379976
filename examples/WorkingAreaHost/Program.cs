/*
 * Example host of the working area: does the host application's part and no more. A Form holds a
 * ShellContainer; the host fills the shell's context, answers the configuration and cache requests
 * (cached data kept as files in a folder), prints each Execute it receives and loads the page.
 * Run it from 001_SelteRix, where the Common working-area and Localization trees lie:
 *   WorkingAreaHost.exe [theme] [user=NAME] [groups=G1,G2] [cache=FOLDER]
 */
using System;
using System.IO;
using System.Windows.Forms;
using SelteRix;

namespace WorkingAreaHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string theme = "", user = "maria", groups = "Users", cacheFolder = Path.Combine(Path.GetTempPath(), "WorkingAreaHostCache");
            foreach (string arg in args)
            {
                if (arg.StartsWith("user=")) user = arg.Substring(5);
                else if (arg.StartsWith("groups=")) groups = arg.Substring(7);
                else if (arg.StartsWith("cache=")) cacheFolder = arg.Substring(6);
                else theme = arg;
            }
            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "Working area";
            form.Width = 1000;
            form.Height = 720;
            ShellContainer container = CreateContainer(user, groups, cacheFolder);
            container.Dock = DockStyle.Fill;
            form.Controls.Add(container);
            form.Shown += delegate { container.Shell.Load(theme, false); };
            Application.Run(form);
        }

        /// <summary>Creates the container, sets the shell's context and answers its events.</summary>
        public static ShellContainer CreateContainer(string user, string groups, string cacheFolder)
        {
            ShellContainer container = new ShellContainer();
            ShellContext context = container.Shell.Context;
            context.ApplicationInfo.Code = "DEMO";
            context.ApplicationInfo.Name = "Demonstração";
            context.ApplicationInfo.LanguageCode = "PTG";
            context.PathInfo.BaseFilesPath = "Files";
            context.PathInfo.CustomFilesPath = "Files";
            context.UserInfo.UserName = user;
            context.UserInfo.DisplayName = user;
            context.UserInfo.UserGroup = groups;
            context.CompanyInfo.Code = "DEMO";
            context.CompanyInfo.Name = "Empresa de Demonstração, Lda.";
            context.CompanyInfo.Address = "Rua do Comércio 10, 1100-148 Lisboa";
            context.CompanyInfo.FiscalNumber = 501234567;
            context.LicenseInfo.LicenseeName = "Empresa de Demonstração, Lda.";
            context.LicenseInfo.SerialNumber = 123456;
            context.LicenseInfo.ContractType = "2";
            context.LicenseInfo.ContractExpirationDate = DateTime.Now.AddYears(1).ToShortDateString();
            Directory.CreateDirectory(cacheFolder);
            container.RequestConfiguration += delegate(out string configuration) { configuration = ""; };
            container.RequestCachedData += delegate(string panelId, out string cachedData)
            {
                string file = Path.Combine(cacheFolder, panelId + ".cache");
                cachedData = File.Exists(file) ? File.ReadAllText(file) : "";
            };
            container.PersistCachedData += delegate(string panelId, string cachedData)
            {
                File.WriteAllText(Path.Combine(cacheFolder, panelId + ".cache"), cachedData);
            };
            container.Execute += delegate(string linkCaption, string commandId, string commandData)
            {
                Console.WriteLine("Execute: caption=" + linkCaption + " id=" + commandId + " data=" + commandData);
            };
            return container;
        }
    }
}
