/*
 * Loads a configured web page into a panel on a background thread and reports failures through the
 * host's gadget events. Load stores the panel and must come first, and Run hooks the frame's
 * refresh request and starts the first load. RefreshContent ends any load still in progress,
 * raises StartBackgroundLoad and starts a thread running LoadSite. LoadSite records any navigation
 * error in a field that LoadingCompleted reads. LoadingCompleted stops the thread, raises
 * EndBackgroundLoad and passes on the recorded error. Panel templates come from an XML file, with
 * a single default template when no file is found.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using Interop.SelteRixVB;
using System.Threading;

namespace SelteRix
{
    public class WebGadget : GenericGadget
    {

        #region Events

        public override event OnStartBackgroundLoad StartBackgroundLoad;
        public override event OnEndBackgroundLoad EndBackgroundLoad;
        public override event OnRaiseException RaiseException;

        #endregion

        #region Properties

        private WebPanel _Panel;
        private Thread _LoadSiteThread;
        private bool _RefreshingContents;
        private bool _Disposing;
        /// <summary>
        /// Written by the load thread in LoadSite and read on the calling side in LoadingCompleted;
        /// null means the last load succeeded.
        /// </summary>
        private WebGadgetException _WebException;
        #endregion

        #region Initialization

        public WebGadget() : base("WebGadget")
        {
            _LoadSiteThread = null;
            _RefreshingContents = false;
            _Disposing = false;
        }
        #endregion

        #region Private Methods
        private void LoadSite()
        {
            // Cleared first so an error from an earlier load is not reported again for this one.
            _WebException = null;

            try
            {
                _Panel.LoadSite(_Panel.SiteUrl);
            }
            catch (Exception ex)
            {
                // The error is kept instead of thrown, because an exception here would end the
                // background thread without reaching any handler; the blank page replaces the
                // failed one.
                _WebException = new WebGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorNavigatingSite, _Panel.SiteUrl), ex);
                _Panel.LoadSite("about:blank");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Executa um comando
        /// </summary>
        /// <param name="commandData">Instrução do comando</param>
        public void Execute(string commandData)
        {
            // Caption and command id are left empty, so only commandData identifies the command,
            // and the panel is passed as the sender.
            ExecuteEventArgs e = new ExecuteEventArgs();
            e.LinkCaption = "";
            e.CommandId = "";
            e.CommandData = commandData;

            ((EventBroker)_Shell.Services["Events"]).FireEvent("Execute", _Panel, e);
        }

        /// <summary>
        /// Expects a load thread to exist. It ends that thread, raises EndBackgroundLoad, and
        /// raises RaiseException only if LoadSite recorded an error and a handler is attached.
        /// </summary>
        public void LoadingCompleted()
        {
            _LoadSiteThread.Abort();
            _LoadSiteThread = null;

            if (EndBackgroundLoad != null)
                EndBackgroundLoad(_Panel);

            // report any exceptions thrown by the thread
            if (_WebException != null && RaiseException != null)
                RaiseException(_Panel, _WebException);
            _RefreshingContents = false;
        }
        private void RefreshContent()
        {
            // A load still running is finished first, so its End event and any error are delivered
            // before the next Start.
            if (_LoadSiteThread != null)
                LoadingCompleted();

            if (StartBackgroundLoad != null)
                StartBackgroundLoad(_Panel);

            _LoadSiteThread = new Thread(LoadSite);
            _LoadSiteThread.Start();
        }
        #endregion

        private void PanelFrame_RefreshCachedData()
        {
            RefreshContent();
        }

        public override void Load(IWorkingAreaPanel panel)
        {
            _Panel = ((WebPanel)panel);
        }

        /// <summary>
        /// Resets the error and subscribes to the frame's refresh request, so each later refresh
        /// reloads SiteUrl through RefreshContent.
        /// </summary>
        public override void Run(IWorkingAreaPanel panel)
        {
            _WebException = null;
            ((PanelFrame)_Panel.Frame).RefreshCachedData += new PanelFrame.OnRefreshCachedData(PanelFrame_RefreshCachedData);

            this.RefreshContent();
        }

        public override void Dispose()
        {
            _Disposing = true;
            // Stops any load still in progress before the base disposal.
            if (_LoadSiteThread != null)
                _LoadSiteThread.Abort();
            base.Dispose();
        }

        public override void LoadPanelTemplatesConfiguration()
        {
            string vApplicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string configurationFilePath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;

            // get the path for the gadget configuration document
            string vConfigurationFile = Path.Combine(configurationFilePath, _Name + "\\" + vApplicationPrefix + "." + _Name + ".xml");
            if (!File.Exists(vConfigurationFile))
            {
                vApplicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                vConfigurationFile = Path.Combine(configurationFilePath, _Name + "\\" + vApplicationPrefix + "." + _Name + ".xml");
            }

            // make sure the document exists before attempting to load the configuration
            if (File.Exists(vConfigurationFile))
            {
                XmlDocument templatesDocument = new XmlDocument();
                templatesDocument.Load(vConfigurationFile);
                // Each PanelTemplate must carry an Id and a General child with Height, Width,
                // HeightCanGrow and WidthCanGrow; a missing attribute or an unparsable value
                // throws and stops the loop.
                foreach (XmlNode panelTemplate in templatesDocument.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate"))
                {
                    string id = panelTemplate.Attributes["Id"].Value;
                    XmlNode genericNode = panelTemplate.SelectSingleNode("General");

                    int height = int.Parse(genericNode.Attributes["Height"].Value);
                    int width = int.Parse(genericNode.Attributes["Width"].Value);
                    bool heightCanGrow = bool.Parse(genericNode.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow = bool.Parse(genericNode.Attributes["WidthCanGrow"].Value);

                    WebPanelTemplate wpt = new WebPanelTemplate();
                    wpt.PreferredHeight = height;
                    wpt.PreferredWidth = width;
                    wpt.HeightCanGrow = heightCanGrow;
                    wpt.WidthCanGrow = widthCanGrow;
                    wpt.Name = id;

                    XmlNode site = panelTemplate.SelectSingleNode("Site");
                    // Site/@Url is optional; without it the template keeps its default SiteUrl.
                    if (site != null && site.Attributes["Url"] != null)
                        wpt.SiteUrl = site.Attributes["Url"].Value;

                    _Templates.Add(wpt);
                }
            }
            else
            {
                // With no configuration file at all, one template named Portal is registered so
                // the gadget still has a page to show.
                WebPanelTemplate wpt = new WebPanelTemplate();
                wpt.Name = "Portal";
                wpt.SiteUrl = "http://www.vendor.example";

                _Templates.Add(wpt);
            }
        }
    }
}
