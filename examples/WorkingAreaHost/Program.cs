/*
 * Example host of the working area: does the host application's part and no more. A Form holds a
 * ShellContainer; the host fills the shell's context, answers the configuration and cache requests
 * (cached data kept as files in a folder), prints each Execute it receives and loads the page.
 * Run it from 001_SelteRix, where the Common working-area and Localization trees lie:
 *   WorkingAreaHost.exe [theme] [user=NAME] [groups=G1,G2] [cache=FOLDER] [preview[=PANEL]]
 *                       [provider=ClientDataProvider connection=CONNECTIONSTRING] [config=FILE]
 * preview adds the layout preview of the theme's page beside it, with PANEL highlighted. provider and
 * connection name the company's database (default: a SQLite file through ODBC); config names the file
 * whose text answers the shell's request for a stored page configuration.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using SelteRix;

namespace WorkingAreaHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string theme = "", preview = null, user = "maria", groups = "Users", cacheFolder = Path.Combine(Path.GetTempPath(), "WorkingAreaHostCache");
            string provider = "OdbcProvider", connection = null, config = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("user=")) user = arg.Substring(5);
                else if (arg.StartsWith("groups=")) groups = arg.Substring(7);
                else if (arg.StartsWith("cache=")) cacheFolder = arg.Substring(6);
                else if (arg.StartsWith("preview")) preview = arg.Substring(Math.Min(arg.Length, 8));
                else if (arg.StartsWith("provider=")) provider = arg.Substring(9);
                else if (arg.StartsWith("connection=")) connection = arg.Substring(11);
                else if (arg.StartsWith("config=")) config = arg.Substring(7);
                else theme = arg;
            }
            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "Working area";
            form.Width = 1000;
            form.Height = 720;
            ShellContainer container = CreateContainer(user, groups, cacheFolder, (ClientDataProviders)Enum.Parse(typeof(ClientDataProviders), provider), connection, config);
            container.Dock = DockStyle.Fill;
            form.Controls.Add(container);
            form.Shown += delegate { container.Shell.Load(theme, false); };
            if (preview != null) form.Shown += delegate { form.Controls.Add(CreatePreview(container, theme, preview)); };
            Application.Run(form);
        }

        /// <summary>Creates the container, sets the shell's context and answers its events (the stored page configuration from configFile, if named).</summary>
        public static ShellContainer CreateContainer(string user, string groups, string cacheFolder,
            ClientDataProviders provider = ClientDataProviders.OdbcProvider, string connectionString = null, string configFile = null)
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
            // The company's database (figures of 2026), built anew from the shipped script: by default a SQLite
            // file read through ODBC, else the database named (SqlNativeClientProvider: through SqlClient).
            string database = Path.Combine(cacheFolder, "DEMO.db");
            File.Delete(database);
            context.CompanyInfo.ClientDataProvider = provider;
            context.CompanyInfo.ConnectionString = connectionString ?? "Driver=SQLite3;Database=" + database;
            context.CompanyInfo.CurrentYear = 2026;
            context.CompanyInfo.Logo = Path.GetFullPath(Path.Combine("Files", "Empresa", "Logo.png"));
            using (DbConnection connection = provider == ClientDataProviders.SqlNativeClientProvider
                ? (DbConnection)new SqlConnection(context.CompanyInfo.ConnectionString) : new OdbcConnection(context.CompanyInfo.ConnectionString))
            {
                connection.Open();
                foreach (string statement in ("DROP TABLE IF EXISTS Documentos;DROP TABLE IF EXISTS Clientes;" + File.ReadAllText(Path.Combine("Files", "Empresa", "DEMO.sql"))).Split(';'))
                {
                    DbCommand command = connection.CreateCommand();
                    command.CommandText = statement;
                    if (statement.Trim() != "") command.ExecuteNonQuery();
                }
            }
            container.RequestConfiguration += delegate(out string configuration) { configuration = configFile == null ? "" : File.ReadAllText(configFile); };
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

        /// <summary>The layout preview of the theme's page, as the page file gives it, with the panel named highlight marked as the new one.</summary>
        public static PreviewContainer CreatePreview(ShellContainer container, string theme, string highlight)
        {
            XmlDocument configuration = new XmlDocument();
            configuration.Load(Path.Combine(container.Shell.Context.PathInfo.BaseWorkingAreaFilesPath, container.Shell.Context.ApplicationInfo.ApplicationPrefix() + ".WorkingAreaShell.xml"));
            XmlNode page = configuration.SelectSingleNode("//WorkingArea[@NavigationBarId='" + (theme == "" ? "Default" : theme) + "']/Pages/Page");
            foreach (XmlElement panel in page.SelectNodes("Panel[General/@Name='" + highlight + "']"))
                panel.SetAttribute("Highlighted", "true");
            PreviewContainer preview = new PreviewContainer();
            preview.Dock = DockStyle.Right;
            preview.Width = 320;
            preview.Workspace.Shell = container.Shell;
            preview.Workspace.LoadPreview(page.OuterXml);
            return preview;
        }
    }
}
