/*
 * Drives a start page. Load fills gaps in the context, picks a theme and loads the gadget types on
 * the first pass. It then reads the page layout, either from configuration supplied by the
 * container or from a signed XML file, and builds only the panels the current user may see. Run
 * wires up the event and cache services once, builds the header HTML from a template, and shows
 * the current page in the client area. The disabled-command list is shared state: it outlives page
 * switches, is reapplied to every page shown, and filters commands raised through the event broker
 * before they reach the container and the Execute event.
 */
namespace SelteRix
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using SelteRixVB;

    /// <summary>
    /// Owns the context, services, gadgets and the cache of loaded pages, and owns the container
    /// only when it created it. Until LoadConfiguration has chosen a page, Run shows an empty
    /// client area.
    /// </summary>
    public class WorkingAreaShell : IShell
    {
        public event DoExecute Execute;

        /// <summary>
        /// The shell creates this container itself, so Dispose also disposes it.
        /// </summary>
        public WorkingAreaShell()
        {
            this._Container = new ShellContainer(this);
            this._CreatedContainer = true;
            this.Initialize();
        }

        /// <summary>
        /// The caller keeps ownership of the supplied container; Dispose leaves it alive.
        /// </summary>
        public WorkingAreaShell(ShellContainer container)
        {
            this._Container = container;
            this._CreatedContainer = false;
            this.Initialize();
        }

        /// <summary>
        /// Attached to the cache manager in Run on the first pass; the container stores the panel's
        /// data under its panel id.
        /// </summary>
        private void Cache_PersistCachedData(string panelId, string cachedData)
        {
            this._Container.DoPersistCachedData(panelId, cachedData);
        }

        /// <summary>
        /// The container fills cachedData for the given panel id; what it returns when nothing is
        /// stored is up to the container.
        /// </summary>
        private void Cache_RequestCachedData(string panelId, out string cachedData)
        {
            this._Container.DoRequestCachedData(panelId, out cachedData);
        }

        /// <summary>
        /// Tears down in order: the disabled list and the current page reference, the cache
        /// service, the loaded pages, the gadgets, the remaining services, the context, the
        /// container (only when this shell created it, once, as the container disposes its shell
        /// too), and last the static localizer shared by every shell, once no loaded shell is
        /// left.
        /// </summary>
        public void Dispose()
        {
            this._Container.Resize -= new EventHandler(this.OnViewResize);
            this._DisabledCommands.Clear();
            this._Page = null;
            if (this._Services.Exists("Cache"))
            {
                this._Services["Cache"].Dispose();
            }
            this._LoadedPages.Dispose();
            this._AvailableGadgets.Dispose();
            this._Services.Dispose();
            this._Context.Dispose();
            if (this._CreatedContainer)
            {
                this._CreatedContainer = false;
                this._Container.Dispose();
            }
            _LoadedShells.Remove(this);
            if ((_LoadedShells.Count == 0) && (Localization != null))
            {
                Localization.Dispose();
            }
        }

        /// <summary>
        /// Clears the shared disabled list whether enable is true or false. A later page switch
        /// therefore reapplies no individual disables, and only the page now shown receives the
        /// value.
        /// </summary>
        public void EnableAllLinks(bool enable)
        {
            this._DisabledCommands.Clear();
            if (this._Page != null)
            {
                this._Page.EnableAllLinks(enable);
            }
        }

        /// <summary>
        /// Keeps _DisabledCommands in step so LoadClientContent can reapply the disables to pages
        /// shown later. changed is true only when list membership actually changes. For example,
        /// disabling the same id twice adds it once, and the second call rebuilds nothing but still
        /// tells the page.
        /// </summary>
        public void EnableLink(string commandId, bool enable)
        {
            bool changed = false;
            if (enable && this._DisabledCommands.Contains(commandId))
            {
                this._DisabledCommands.Remove(commandId);
                changed = true;
            }
            else if (!(enable || this._DisabledCommands.Contains(commandId)))
            {
                this._DisabledCommands.Add(commandId);
                changed = true;
            }
            if (this._Page != null)
            {
                this._Page.EnableLink(commandId, enable);
            }
            // The header template's refresh and customize placeholders depend on this list, so the
            // header is rebuilt when a command whose id starts with the workingarea prefix (in any
            // case) changes.
            if (changed && commandId.ToLower().StartsWith("workingarea."))
            {
                this.LoadNonClientContent();
            }
        }

        /// <summary>
        /// Replaces null context values with empty strings, so later code can compare them and call
        /// ToLower without null checks. The language defaults to PTG, and the base and custom file
        /// paths default to the current directory. The paths are then made absolute.
        /// </summary>
        private void FixContext()
        {
            if (this._Context.ApplicationInfo.Code == null)
            {
                this._Context.ApplicationInfo.Code = "";
            }
            if (this._Context.ApplicationInfo.SubCode == null)
            {
                this._Context.ApplicationInfo.SubCode = "";
            }
            if (this._Context.ApplicationInfo.Name == null)
            {
                this._Context.ApplicationInfo.Name = "";
            }
            if (this._Context.ApplicationInfo.LanguageCode == null)
            {
                this._Context.ApplicationInfo.LanguageCode = "PTG";
            }
            if (this._Context.CompanyInfo.Address == null)
            {
                this._Context.CompanyInfo.Address = "";
            }
            if (this._Context.CompanyInfo.Code == null)
            {
                this._Context.CompanyInfo.Code = "";
            }
            if (this._Context.CompanyInfo.ConnectionString == null)
            {
                this._Context.CompanyInfo.ConnectionString = "";
            }
            if (this._Context.CompanyInfo.DatabaseFilesPath == null)
            {
                this._Context.CompanyInfo.DatabaseFilesPath = "";
            }
            if (this._Context.CompanyInfo.Logo == null)
            {
                this._Context.CompanyInfo.Logo = "";
            }
            if (this._Context.CompanyInfo.Name == null)
            {
                this._Context.CompanyInfo.Name = "";
            }
            if (this._Context.LicenseInfo.ContractExpirationDate == null)
            {
                this._Context.LicenseInfo.ContractExpirationDate = "";
            }
            if (this._Context.LicenseInfo.ContractType == null)
            {
                this._Context.LicenseInfo.ContractType = "";
            }
            if (this._Context.LicenseInfo.LicenseeName == null)
            {
                this._Context.LicenseInfo.LicenseeName = "";
            }
            if (this._Context.PathInfo.BaseFilesPath == null)
            {
                this._Context.PathInfo.BaseFilesPath = Environment.CurrentDirectory;
            }
            if (this._Context.PathInfo.CustomFilesPath == null)
            {
                this._Context.PathInfo.CustomFilesPath = Environment.CurrentDirectory;
            }
            if (this._Context.PathInfo.ImageFilesPath == null)
            {
                this._Context.PathInfo.ImageFilesPath = "";
            }
            if (this._Context.UserInfo.DisplayName == null)
            {
                this._Context.UserInfo.DisplayName = "";
            }
            if (this._Context.UserInfo.UserGroup == null)
            {
                this._Context.UserInfo.UserGroup = "";
            }
            if (this._Context.UserInfo.UserName == null)
            {
                this._Context.UserInfo.UserName = "";
            }
            // Relative paths resolve against the process's working directory at the moment of this
            // call.
            this._Context.PathInfo.BaseFilesPath = Path.GetFullPath(this._Context.PathInfo.BaseFilesPath);
            this._Context.PathInfo.CustomFilesPath = Path.GetFullPath(this._Context.PathInfo.CustomFilesPath);
            this._Context.PathInfo.ImageFilesPath = Path.GetFullPath(this._Context.PathInfo.ImageFilesPath);
            if (this._Context.CompanyInfo.DatabaseFilesPath != "")
            {
                this._Context.CompanyInfo.DatabaseFilesPath = Path.GetFullPath(this._Context.CompanyInfo.DatabaseFilesPath);
            }
        }

        /// <summary>
        /// Only detaches the page's control. The page itself stays in _LoadedPages, with its
        /// panels, so it can be shown again.
        /// </summary>
        private void HideCurrentPage()
        {
            if (this._Page != null)
            {
                // Resets the scroll position before removal, so the next page shown starts at the
                // top of the client area.
                this._Container.Client.AutoScrollPosition = new System.Drawing.Point(0, 0);
                this._Container.Client.Controls.Remove(this._Page.Container);
                this._Page.Container.Hide();
            }
        }

        /// <summary>
        /// Shared by both constructors. _FirstTimeRun starts true so that Load reads the gadget
        /// list and Run wires the services on the first pass only.
        /// </summary>
        private void Initialize()
        {
            this._Context = new ShellContext();
            this._Services = new SelteRix.Services();
            this._AvailableGadgets = new Gadgets(this);
            this._Page = null;
            this._LoadedPages = new Pages();
            this._FirstTimeRun = true;
            this._DisabledCommands = new List<string>();
        }

        /// <summary>
        /// A page shown for the first time is loaded, sized, added and then run. A page already
        /// loaded is only sized, added and shown again. In both cases the shared disabled list is
        /// applied last.
        /// </summary>
        private void LoadClientContent()
        {
            if (this._Page != null)
            {
                bool loaded = this._Page.Loaded;
                if (!loaded)
                {
                    this._Page.Load();
                }
                // Sizing happens before the control is added, so the page is laid out to the
                // current client area when it appears.
                this._Page.Resize(new System.Drawing.Size(this._Container.Client.Width, this._Container.Client.Height));
                this._Container.Client.Controls.Add(this._Page.Container);
                if (!loaded)
                {
                    this._Page.Run();
                }
                else
                {
                    this._Page.Container.Show();
                }
                // Reports the page's stored loading error (for example rejected panels or a bad
                // customization checksum) again every time the page is shown.
                this._Container.SetErrorInfo(this._Page.PageLoadingException);
                if (loaded)
                {
                    // A reused page may still carry disables from earlier. Enabling everything and
                    // then replaying _DisabledCommands makes it match the current list.
                    this._Page.EnableAllLinks(true);
                }
                foreach (string linkFunction in this._DisabledCommands)
                {
                    this._Page.EnableLink(linkFunction, false);
                }
            }
        }

        /// <summary>
        /// Tries the configuration supplied by the container first. The _ERROR_ value from the
        /// container marks a stored configuration that failed its checksum, and it is remembered as
        /// an error instead of being parsed. When nothing valid came from the container, the signed
        /// file is used, and a failed signature check throws to Load.
        /// </summary>
        public void LoadConfiguration()
        {
            bool valid = false;
            ConfigurationException exception = null;
            string storedShellConfiguration = null;
            this._Container.DoRequestConfiguration(out storedShellConfiguration);
            if ((storedShellConfiguration != null) && (storedShellConfiguration != ""))
            {
                if (storedShellConfiguration == "_ERROR_")
                {
                    exception = new ConfigurationException(Localization.GetResourceString(LocalizationResourceIds.ErrorInvalidCustomizationChecksum));
                }
                else
                {
                    XmlDocument document = new XmlDocument();
                    // Malformed stored XML makes LoadXml throw. The exception reaches Load's
                    // catch, which shows the error instead of falling back to the file.
                    document.LoadXml(storedShellConfiguration);
                    // false when neither the theme's working area nor the Default one exists in
                    // the stored XML, which sends control to the file fallback below.
                    valid = this.TryLoadConfigurationFromXml(this._Theme, document);
                }
            }
            if (!valid)
            {
                string key = this._Context.ApplicationInfo.ApplicationPrefix();
                // The file name is the key followed by .WorkingAreaShell.xml, in
                // BaseWorkingAreaFilesPath. If that file is missing, the prefix computed with an
                // empty argument names the file instead.
                string filename = Path.Combine(this._Context.PathInfo.BaseWorkingAreaFilesPath, key + ".WorkingAreaShell.xml");
                if (!File.Exists(filename))
                {
                    key = this._Context.ApplicationInfo.ApplicationPrefix("");
                    filename = Path.Combine(this._Context.PathInfo.BaseWorkingAreaFilesPath, key + ".WorkingAreaShell.xml");
                }
                // The same key that named the file is used as the signature key. A failed check
                // throws before the file is parsed.
                this.ValidateConfigurationSignature(filename, key);
                valid = this.TryLoadConfiguration(this._Theme, filename);
                // The customization checksum error is attached only after the file fallback has
                // chosen a page, so the user sees the default layout together with the warning.
                if ((this._Page != null) && (exception != null))
                {
                    this._Page.PageLoadingException = exception;
                }
            }
        }

        /// <summary>
        /// Reads the common gadget list. For each Gadget node, it creates the type whose full name
        /// is Assembly plus a dot plus Name, from the assembly called Assembly. For example,
        /// Assembly X with Name Y creates type X.Y. Each gadget is registered under its Name, which
        /// is the key panels use in their General Gadget attribute. A missing attribute or type
        /// throws to Load.
        /// </summary>
        public void LoadGadgetsConfiguration()
        {
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(CommonWorkingAreaFilesPath, "WorkingAreaShell.Gadgets.xml"));
            foreach (XmlNode node in document.DocumentElement.SelectNodes("Gadgets/Gadget"))
            {
                string name = node.Attributes["Name"].Value;
                string assemblyName = node.Attributes["Assembly"].Value;
                IWorkingAreaGadget gadget = (IWorkingAreaGadget)System.Activator.CreateInstance(assemblyName, assemblyName + "." + name).Unwrap();
                this._AvailableGadgets.Add(gadget, name);
                gadget.LoadPanelTemplatesConfiguration();
            }
        }

        /// <summary>
        /// Builds the header HTML from the licence and contract details and the disabled state of
        /// the refresh and customize commands, then hands it to the container. A licensee name
        /// equal to unavailable (in any case) leaves both fields as &amp;nbsp;. An empty name shows
        /// the demonstration label.
        /// </summary>
        private void LoadNonClientContent()
        {
            string licenseeName = "&nbsp;";
            string contractInfo = "&nbsp;";
            try
            {
                if (this._Context.LicenseInfo.LicenseeName.ToLower() != "unavailable")
                {
                    if (this._Context.LicenseInfo.LicenseeName != "")
                    {
                        licenseeName = this._Context.LicenseInfo.LicenseeName;
                    }
                    else
                    {
                        licenseeName = "Versão de demonstração";
                    }
                    string url = "http://www.corvana.example/default.aspx?action=Dispatcher&ID=";
                    string contractName;
                    // Codes 1 and 4, 2 and 5, and 3 and 6 share a name. 7, 8 and 9 each have their
                    // own. Any other code, including the empty string FixContext substitutes for
                    // null, gets no name and takes the no-service text below.
                    switch (this._Context.LicenseInfo.ContractType)
                    {
                        case "1":
                        case "4":
                            contractName = "Corvana Care Start";
                            break;
                        case "2":
                        case "5":
                            contractName = "Corvana Care Plus";
                            break;
                        case "3":
                        case "6":
                            contractName = "Corvana Care Premium";
                            break;
                        case "7":
                            contractName = "Corvana Easy Start";
                            break;
                        case "8":
                            contractName = "Corvana Easy Plus";
                            break;
                        case "9":
                            contractName = "Corvana Easy Premium";
                            break;
                        default:
                            contractName = "";
                            break;
                    }
                    if (contractName == "")
                    {
                        contractName = "Sem Serviço Corvana, clique aqui para conhecer os benefícios dos Serviços Corvana";
                        url = url + "20&l=&c=0";
                    }
                    else
                    {
                        DateTime expirationDate;
                        // A date that does not parse under the current culture, including an empty
                        // one, takes the else branch and shows the contract without an expiry
                        // date.
                        if (DateTime.TryParse(this._Context.LicenseInfo.ContractExpirationDate, out expirationDate))
                        {
                            // The contract counts as valid only while the current time is strictly
                            // earlier than the parsed expiry; at or after it, the expired text and
                            // link are used.
                            if (DateTime.Compare(DateTime.Now, expirationDate) < 0)
                            {
                                contractName = "Com Serviço " + contractName + " válido até " + this._Context.LicenseInfo.ContractExpirationDate + ", clique aqui para conhecer os benefícios de outros Serviços Corvana";
                                url = url + this.GetContractQuery("23", "27", "21");
                            }
                            else
                            {
                                contractName = "O Serviço " + contractName + " expirou em " + this._Context.LicenseInfo.ContractExpirationDate + ", clique aqui para renovar e conhecer os benefícios dos Serviços Corvana";
                                url = url + this.GetContractQuery("24", "28", "22");
                            }
                        }
                        else
                        {
                            contractName = "Com Serviço " + contractName + ", clique aqui para conhecer os benefícios de outros Serviços Corvana";
                            url = url + this.GetContractQuery("23", "27", "21");
                        }
                    }
                    contractInfo = "<a href=\"" + url + "\">" + contractName + "</a>";
                }
            }
            catch (Exception)
            {
                // Any exception while building these fields blanks both of them instead of
                // stopping the header.
                licenseeName = "&nbsp;";
                contractInfo = "&nbsp;";
            }
            TextReader reader = null;
            try
            {
                // Line breaks from the template are dropped, because each line is appended to
                // content without a newline.
                reader = new StreamReader(Path.Combine(CommonWorkingAreaFilesPath, "NonClientArea.htm.template"));
                string content = "";
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Points the template's relative resource references at the common
                    // working-area folder.
                    line = line.Replace("@Path\\", CommonWorkingAreaFilesPath + "\\");
                    line = line.Replace("@Licensee", licenseeName);
                    line = line.Replace("@ContractInfo", contractInfo);
                    // Each Disabled/Enabled pair is filled so that exactly one of the two receives
                    // " disabled": the Disabled placeholder when the command is in the list, the
                    // Enabled placeholder when it is not.
                    line = line.Replace("@RefreshDisabled", this._DisabledCommands.Contains("WorkingArea.Refresh") ? " disabled" : "");
                    line = line.Replace("@RefreshEnabled", (this._DisabledCommands.Contains("WorkingArea.Refresh") == false) ? " disabled" : "");
                    line = line.Replace("@CustomizeDisabled", this._DisabledCommands.Contains("WorkingArea.Customize") ? " disabled" : "");
                    line = line.Replace("@CustomizeEnabled", (this._DisabledCommands.Contains("WorkingArea.Customize") == false) ? " disabled" : "");
                    // Only the first @Resource: marker on a line is handled. The five characters
                    // after the ten-character marker are parsed as the resource id, and the marker
                    // is replaced using the parsed number's text. A non-numeric id throws into the
                    // catch below.
                    int startIndex = line.IndexOf("@Resource:");
                    if (startIndex >= 0)
                    {
                        int resourceId = int.Parse(line.Substring(startIndex + 10, 5));
                        string resourceValue = Localization.GetResourceString((LocalizationResourceIds)resourceId, new string[0]);
                        line = line.Replace("@Resource:" + resourceId.ToString(), resourceValue);
                    }
                    content = content + line;
                }
                reader.Close();
                this._Container.LoadNonClientContent(content);
            }
            catch (Exception)
            {
                if (reader != null)
                {
                    reader.Close();
                }
                // On any failure reading or filling the template, the header is cleared rather
                // than left stale.
                this._Container.LoadNonClientContent("");
            }
        }

        /// <summary>
        /// Picks one of three link ids: the first for contract type 4, the second for types 7 and
        /// above, and the third otherwise. Called with 23, 27, 21, type 4 gives 23, type 8 gives 27
        /// and type 5 gives 21. The scrambled serial and the type follow as query values. Only
        /// codes 1 to 9 reach this method, so Int32.Parse always sees a digit here.
        /// </summary>
        private string GetContractQuery(string startLinkId, string easyLinkId, string otherLinkId)
        {
            string linkId;
            if (this._Context.LicenseInfo.ContractType == "4")
            {
                linkId = startLinkId;
            }
            else if (Int32.Parse(this._Context.LicenseInfo.ContractType) >= 7)
            {
                linkId = easyLinkId;
            }
            else
            {
                linkId = otherLinkId;
            }
            return linkId + "&l=" + this.ROT13Encode(this._Context.LicenseInfo.SerialNumber.ToString()) + "&c=" + this._Context.LicenseInfo.ContractType;
        }

        /// <summary>
        /// Hides the container on the first pass until Run shows it. The static localizer is
        /// rebuilt only when the language changes, and any shell's change replaces it for all
        /// shells. With force, the loaded pages are disposed and the current page dropped, so the
        /// name comparison below always leads to Run. When the same page stays selected, Run is
        /// skipped and the visible page is left as it is.
        /// </summary>
        public void Load(string theme, bool force)
        {
            try
            {
                if (this._FirstTimeRun)
                {
                    this._Container.Hide();
                }
                this.FixContext();
                if ((Localization == null) || (Localization.LanguageCode != this._Context.ApplicationInfo.LanguageCode))
                {
                    Localization = new Localizer();
                    Localization.Run(this);
                }
                if (!_LoadedShells.Contains(this))
                {
                    _LoadedShells.Add(this);
                }
                if ((theme == null) || (theme == ""))
                {
                    this._Theme = "Default";
                }
                else
                {
                    this._Theme = theme;
                }
                if (this._FirstTimeRun)
                {
                    this.LoadGadgetsConfiguration();
                }
                else if (force)
                {
                    this._LoadedPages.Dispose();
                    this._Page = null;
                }
                string currentPageName = null;
                if (this._Page != null)
                {
                    currentPageName = this._Page.Name;
                }
                this.LoadConfiguration();
                if ((currentPageName == null) || (currentPageName != this._Page.Name))
                {
                    this.Run();
                }
            }
            catch (Exception exception)
            {
                // On any failure, the current page is detached and dropped, the error goes to the
                // container, and Run still shows the container and performs the first-pass wiring
                // if needed.
                this.HideCurrentPage();
                this._Page = null;
                this._Container.SetErrorInfo(exception);
                this.Run();
            }
        }

        /// <summary>
        /// A missing or malformed file throws here and reaches Load's catch.
        /// </summary>
        private bool TryLoadConfiguration(string name, string filename)
        {
            XmlDocument shellConfiguration = new XmlDocument();
            shellConfiguration.Load(filename);
            return this.TryLoadConfigurationFromXml(name, shellConfiguration);
        }

        /// <summary>
        /// Finds the page of the working area whose NavigationBarId is the theme, falling back to
        /// Default, and returns true when either exists. Panels are built only for a page not yet
        /// in the loaded-page cache. Switching to a cached page reuses the panels it already has.
        /// </summary>
        private bool TryLoadConfigurationFromXml(string name, XmlDocument ShellConfiguration)
        {
            bool result = false;
            string viewName = name;
            string rejectedPanels = "";
            XmlNode pageNode = ShellConfiguration.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + viewName + "']/Pages/Page");
            if (pageNode == null)
            {
                viewName = "Default";
                pageNode = ShellConfiguration.DocumentElement.SelectSingleNode("WorkingAreas/WorkingArea[@NavigationBarId='" + viewName + "']/Pages/Page");
            }
            if (pageNode != null)
            {
                result = true;
                // When the chosen view is already the current page, nothing is rebuilt and the
                // result is still true.
                if ((this._Page == null) || (viewName != this._Page.Name))
                {
                    this.PrepareNewPage(viewName);
                    if (!this._Page.Loaded)
                    {
                        foreach (XmlNode panelNode in pageNode.SelectNodes("Panel"))
                        {
                            XmlNode accessesNode = panelNode.SelectSingleNode("Accesses");
                            // A user whose group string contains the administrators name sees
                            // every panel. Anyone else sees a panel only when it has an Accesses
                            // node that lists their user name, the Everyone group or one of their
                            // groups.
                            bool allowed = this._Context.UserInfo.UserGroup.Contains(AdministratorsGroupName);
                            if (!allowed && (accessesNode != null))
                            {
                                if (accessesNode.SelectSingleNode("AllowedUsers/User[@Name=" + XPathLiteral(this._Context.UserInfo.UserName) + "]") != null)
                                {
                                    allowed = true;
                                }
                                else if (accessesNode.SelectSingleNode("AllowedGroups/Group[@Name='" + EveryoneGroupName + "']") != null)
                                {
                                    allowed = true;
                                }
                                else if (this._Context.UserInfo.UserGroup != "")
                                {
                                    // UserGroup is a comma-separated list of group names. For
                                    // example, "Sales, Finance" checks Sales and then Finance,
                                    // each trimmed, and stops at the first match.
                                    foreach (string group in this._Context.UserInfo.UserGroup.Split(new char[] { ',' }))
                                    {
                                        if (accessesNode.SelectSingleNode("AllowedGroups/Group[@Name=" + XPathLiteral(group.Trim()) + "]") != null)
                                        {
                                            allowed = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (allowed)
                            {
                                XmlNode generalNode = panelNode.SelectSingleNode("General");
                                string panelTitle = generalNode.Attributes["Name"].Value;
                                string gadgetName = generalNode.Attributes["Gadget"].Value;
                                string panelLayoutName = generalNode.Attributes["PanelTemplate"].Value;
                                XmlNode parametersNode = panelNode.SelectSingleNode("Parameters");
                                string panelParameters = "";
                                if (parametersNode != null)
                                {
                                    panelParameters = parametersNode.OuterXml;
                                }
                                // The gadget is looked up by the name registered in
                                // LoadGadgetsConfiguration. When the page refuses a panel, its
                                // title is collected. For example, refusing A and then B gives ",
                                // A, B", and Substring(2) below turns that into "A, B".
                                if (!this._Page.AddPanel(this._AvailableGadgets[gadgetName].CreatePanel(panelLayoutName, panelParameters, panelTitle)))
                                {
                                    rejectedPanels = rejectedPanels + ", " + panelTitle;
                                }
                            }
                        }
                        if (rejectedPanels != "")
                        {
                            this._Page.PageLoadingException = new Exception(Localization.GetResourceString(LocalizationResourceIds.ErrorTooManyPanels, new string[] { rejectedPanels.Substring(2) }));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// XPath 1.0 string literals have no escapes, so the value is wrapped in single quotes, or
        /// in double quotes if it contains a single quote. If it contains both kinds, it is split
        /// with concat. For example, a'b"c becomes concat('a',"'",'b"c').
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Reuses the cached page of that name when one exists, so a page that was already loaded
        /// keeps its panels and skips Load and Run in LoadClientContent.
        /// </summary>
        private void PrepareNewPage(string pageName)
        {
            this.HideCurrentPage();
            if (this._LoadedPages[pageName] == null)
            {
                this._LoadedPages.AddNew(pageName);
            }
            this._Page = this._LoadedPages[pageName];
        }

        /// <summary>
        /// Returns twice the input's length. It starts with one random character per input
        /// character, each from 'A' + 0..57, which is 'A' through 'z' including the six symbols
        /// between 'Z' and 'a'. Then comes the input with its ASCII letters rotated by 13 and
        /// everything else unchanged. For example, Ab1 becomes three random characters followed by
        /// No1.
        /// </summary>
        public string ROT13Encode(string InputText)
        {
            string result = "";
            for (int i = 0; i < InputText.Length; i++)
            {
                result = result + ((char)(new Random((int)System.DateTime.Now.Ticks).Next(0x3a) + 0x41));
            }
            for (int i = 0; i < InputText.Length; i++)
            {
                char ch = Convert.ToChar(InputText.Substring(i, 1));
                int code = ch;
                if (code >= 'a' && code <= 'm')
                {
                    code += 13;
                }
                else if (code >= 'n' && code <= 'z')
                {
                    code -= 13;
                }
                else if (code >= 'A' && code <= 'M')
                {
                    code += 13;
                }
                else if (code >= 'N' && code <= 'Z')
                {
                    code -= 13;
                }
                result = result + ((char)code);
            }
            return result;
        }

        /// <summary>
        /// Only lays the current page out again; it does not reload data, which RefreshCachedData
        /// does.
        /// </summary>
        public void Refresh()
        {
            this.OnViewResize(this._Container, new EventArgs());
        }

        /// <summary>
        /// Attached to the container's Resize event in Run, and called directly by Refresh.
        /// </summary>
        private void OnViewResize(object sender, EventArgs e)
        {
            if (this._Page != null)
            {
                this._Page.Resize(new System.Drawing.Size(this._Container.Client.Width, this._Container.Client.Height));
            }
        }

        /// <summary>
        /// Does nothing until Run has registered the cache service.
        /// </summary>
        public void RefreshCachedData()
        {
            if (this._Services.Exists("Cache"))
            {
                ((CacheManager)this._Services["Cache"]).RefreshContents();
            }
        }

        /// <summary>
        /// Setting _FirstTimeRun again makes the next Load re-read the gadget list and the next Run
        /// wire the services again. The container, even one this shell created, stays alive for
        /// that Load.
        /// </summary>
        public void Reset()
        {
            bool createdContainer = this._CreatedContainer;
            this._CreatedContainer = false;
            this.Dispose();
            this._CreatedContainer = createdContainer;
            this._FirstTimeRun = true;
        }

        /// <summary>
        /// The first pass hooks the container's resize, registers the Events and Cache services,
        /// routes Execute events through OnExecute, connects the cache to the container, starts it
        /// and builds the header. Errors are shown in a message box with their stack trace and not
        /// rethrown.
        /// </summary>
        public void Run()
        {
            try
            {
                if (this._FirstTimeRun)
                {
                    this._Container.Resize += new EventHandler(this.OnViewResize);
                    // These names are the keys that RefreshCachedData, OnExecute's refresh path
                    // and Dispose use to find the services.
                    this._Services.AddNew<EventBroker>("Events");
                    this._Services.AddNew<CacheManager>("Cache");
                    ((EventBroker)this._Services["Events"]).SubscribeEvent("Execute", new EventHandler(this.OnExecute));
                    CacheManager manager = (CacheManager)this._Services["Cache"];
                    // The handlers are attached before manager.Run, so any request the manager
                    // makes while starting already reaches the container.
                    manager.RequestCachedData += new CacheManager.OnRequestCachedData(this.Cache_RequestCachedData);
                    manager.PersistCachedData += new CacheManager.OnPersistCachedData(this.Cache_PersistCachedData);
                    manager.Run(this);
                    this.LoadNonClientContent();
                }
                // Cleared before the page is shown, so a failure in LoadClientContent does not
                // repeat the first-pass wiring on the next Run.
                this._FirstTimeRun = false;
                this.LoadClientContent();
                this._Container.Show();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message + "\n" + exception.StackTrace, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// The disabled list is matched against CommandData. A command not in the list is
        /// forwarded, first to the container and then to Execute subscribers. The
        /// WorkingArea.Refresh command also refreshes the cache before it is forwarded.
        /// </summary>
        private void OnExecute(object sender, EventArgs eventArguments)
        {
            ExecuteEventArgs args = (ExecuteEventArgs) eventArguments;
            if (!this._DisabledCommands.Contains(args.CommandData))
            {
                if (args.CommandData == "WorkingArea.Refresh")
                {
                    this.RefreshCachedData();
                }
                this._Container.DoExecute(args.LinkCaption, args.CommandId, args.CommandData);
                if (this.Execute != null)
                {
                    this.Execute(args.LinkCaption, args.CommandId, args.CommandData);
                }
            }
        }

        /// <summary>
        /// Throws a ConfigurationException naming the file when the signature check fails; returns
        /// normally otherwise.
        /// </summary>
        internal void ValidateConfigurationSignature(string configurationFileName, string privateKey)
        {
            if (!new SelteRixVB.UISchemaValidatorClass().IsSchemaSignatureValid(configurationFileName, privateKey))
            {
                throw new ConfigurationException(Localization.GetResourceString(LocalizationResourceIds.ErrorInvalidChecksum, new string[] { configurationFileName }));
            }
        }

        /// <summary>
        /// Uses the application code as the signature key.
        /// </summary>
        internal void ValidateConfigurationSignature(string configurationFileName)
        {
            this.ValidateConfigurationSignature(configurationFileName, this._Context.ApplicationInfo.Code);
        }

        public static string CommonWorkingAreaFilesPath
        {
            get
            {
                return _CommonWorkingAreaFilesPath;
            }
        }

        public System.Windows.Forms.UserControl Container
        {
            get
            {
                return this._Container;
            }
        }

        public ShellContext Context
        {
            get
            {
                return this._Context;
            }
        }

        public Gadgets Gadgets
        {
            get
            {
                return this._AvailableGadgets;
            }
        }

        public Services Services
        {
            get
            {
                return this._Services;
            }
        }

        private static string _CommonWorkingAreaFilesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Corvana\2070\UI\WorkingArea 1.0");
        public const string RecoverableExceptionId = "TemporaryException";
        /// <summary>
        /// Matched exactly against a group name in a panel's AllowedGroups.
        /// </summary>
        private const string EveryoneGroupName = "Everyone";
        /// <summary>
        /// Matched as a substring of the user's whole group string, not per group.
        /// </summary>
        private const string AdministratorsGroupName = "Administrators";
        private const string ContractBaseUrl = "http://www.corvana.example/default.aspx?action=Dispatcher";
        public const string WorkingAreaVersion = "1.0";
        /// <summary>
        /// Static, so every shell in the process shares it. Load creates it, and the Dispose of
        /// the last loaded shell disposes it.
        /// </summary>
        internal static Localizer Localization;
        /// <summary>
        /// Shells that have loaded and are not yet disposed, all reading Localization.
        /// </summary>
        private static List<WorkingAreaShell> _LoadedShells = new List<WorkingAreaShell>();
        private Gadgets _AvailableGadgets;
        private ShellContainer _Container;
        private ShellContext _Context;
        private bool _CreatedContainer;
        /// <summary>
        /// Commands disabled by EnableLink. It is reapplied to every page shown, read by the header
        /// template and checked by OnExecute.
        /// </summary>
        private List<string> _DisabledCommands;
        /// <summary>
        /// True until Run completes its first-pass wiring; Reset sets it again.
        /// </summary>
        private bool _FirstTimeRun;
        /// <summary>
        /// Pages built so far, keyed by working area name, so switching views back and forth does
        /// not rebuild panels.
        /// </summary>
        private Pages _LoadedPages;
        private Page _Page;
        /// <summary>
        /// Theme requested in Load, with Default used when none is given; it selects the working
        /// area in the configuration.
        /// </summary>
        private string _Theme;
        private Services _Services;

        public delegate void DoExecute(string linkCaption, string commandId, string commandData);

        internal enum LocalizationResourceIds
        {
            LoadingLabel = 10001,
            NoCacheInformation = 10002,
            CacheNotUpdated = 10003,
            CacheWillBeUpdated = 10004,
            CacheShouldHaveBeenUpdated = 10005,
            Day = 10006,
            Hour = 10007,
            Minute = 10008,
            LessThan1Minute = 10009,
            And = 10010,
            LastUpdated = 10011,
            RefreshCommand = 10012,
            CustomizeCommand = 10013,
            NoDataTemplateText = 10014,
            ErrorInvalidChecksum = 20001,
            ErrorInvalidCustomizationChecksum = 20002,
            ErrorTooManyPanels = 20003,
            ErrorRefreshingNews = 20004,
            ErrorLoadingCachedNews = 20005,
            ErrorLoadingNews = 20006,
            ErrorRefreshingDataSet = 20007,
            ErrorLoadingCachedDataSet = 20008,
            ErrorLoadingDataSet = 20009,
            ErrorLoadingProxyDataSet = 20010,
            ErrorDataSetTemplateSyntax = 20011,
            ErrorBuildingDataSetPanel = 20012,
            ErrorPreparingDataSetPanelView = 20013,
            ErrorViewingDataSetPanel = 20014,
            ErrorBuildingChartView = 20015,
            ErrorBuildingListView = 20016,
            ErrorBuildingLinksView = 20017,
            ErrorNavigatingSite = 20018,
        }
    }
}
