/*
 * Fills a panel's report tree from an XML menu description, shows a thumbnail for the selected
 * report and forwards report open requests to the host. Load keeps the panel and hooks tree
 * selection, and Run builds the tree from the panel's Reports node. BuildMenuFolder stores each
 * item's command data in its node Tag and any explicit image name in _ReportImages.
 * Reports_AfterSelect later uses both to find the thumbnail file. LoadPanelTemplatesConfiguration
 * validates and reads the configuration file and hands each PanelTemplate node to its template.
 */
using System;
using System.Xml;
using Interop.SelteRixVB;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace SelteRix
{
    public class ReportFinderGadget : GenericGadget
    {

        #region Events

        public override event OnStartBackgroundLoad StartBackgroundLoad;
        public override event OnEndBackgroundLoad EndBackgroundLoad;
        public override event OnRaiseException RaiseException;

        #endregion

        #region Properties

        private ReportFinderPanel _Panel;
        /// <summary>
        /// Name of the thumbnail subfolder, chosen once by the first top-level BuildMenuFolder
        /// call.
        /// </summary>
        private String _ThumbnailCode = "";

        /// <summary>
        /// Maps a MenuItem's full CommandData to its Image attribute, which takes precedence over
        /// the name taken from the command data.
        /// </summary>
        private IDictionary<String, String> _ReportImages = new Dictionary<string, string>();
        #endregion
        #region Initialization

        public ReportFinderGadget() : base("ReportFinderGadget")
        {
            _SupportsRefresh = false;
        }
        #endregion
        #region IWorkingAreaGadget Implementation

        public override void Load(IWorkingAreaPanel panel)
        {
            _Panel = ((ReportFinderPanel)(panel));

            _Panel.Reports.AfterSelect += new TreeViewEventHandler(Reports_AfterSelect);
        }

        private void Reports_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only MenuItem nodes carry a Tag, so selecting a folder gives null and clears the
            // preview.
            String commandData = (string)_Panel.Reports.SelectedNode.Tag;            
            if (commandData != null)
            {
                String[] commandParameters = commandData.Split(';');

                // Command data with fewer than two semicolon-separated fields leaves the current
                // preview unchanged.
                if (commandParameters.Length >= 2)
                {
                    String pictureName = "";

                    if (_ReportImages.ContainsKey(commandData))
                    {
                        pictureName = _ReportImages[commandData];
                    }
                    else
                    {
                        // Without an Image entry, the second field names the picture: for "R;
                        // Sales ;x" it is "Sales", giving <base
                        // path>\<_Name>\<_ThumbnailCode>\Sales.jpg.
                        pictureName = commandParameters[1].Trim();
                    }

                    String pictureFileName = Path.Combine(this._Shell.Context.PathInfo.BaseWorkingAreaFilesPath,
                                                 this._Name + "\\" + _ThumbnailCode + "\\" + pictureName + ".jpg");

                    _Panel.SetPreviewPicture(pictureFileName);
                }

                
            }
            else
                _Panel.SetPreviewPicture(null);
        }

        public override void Run(IWorkingAreaPanel panel)
        {
            // Expects Load to have set _Panel, and the panel's configuration must contain a
            // Reports node.
            this.BuildMenuFolder(null, _Panel.AdditionalConfiguration.SelectSingleNode("Reports"));
        }

        private void BuildMenuFolder(TreeNode root, XmlNode menuFolder)
        {
            // Only the top-level call picks the thumbnail code: the ThumbnailCode attribute of the
            // Reports node, or the application code when that attribute is absent or empty.
            if (root == null && _ThumbnailCode == "")
            {
                if (menuFolder.Attributes["ThumbnailCode"] != null)
                    _ThumbnailCode = menuFolder.Attributes["ThumbnailCode"].Value.ToString();
                if (_ThumbnailCode == "")
                    _ThumbnailCode = _Shell.Context.ApplicationInfo.Code;
            }

            TreeNodeCollection nodes;
            if (root == null)
                nodes = _Panel.Reports.Nodes;
            else
                nodes = root.Nodes;

            // Every folder node must have an Items child; otherwise SelectSingleNode returns null
            // and the loop throws.
            foreach (XmlNode subMenu in menuFolder.SelectSingleNode("Items").ChildNodes)
            {
                switch (subMenu.Name)
                {
                    case "Menu":
                    case "SubMenu":
                        // Ampersands are removed from titles, so "&Sales" shows as "Sales"; Menu
                        // and SubMenu become folders that are filled recursively.
                        TreeNode folder = nodes.Add(subMenu.Attributes["Title"].Value.Replace("&", ""));
                        this.BuildMenuFolder(folder, subMenu);
                        break;
                    case "MenuItem":
                        TreeNode menuItem = nodes.Add(subMenu.Attributes["Title"].Value.Replace("&", ""));
                        menuItem.Tag = subMenu.Attributes["CommandData"].Value;
                        if (subMenu.Attributes["Image"] != null)
                            _ReportImages[subMenu.Attributes["CommandData"].Value] = subMenu.Attributes["Image"].Value;
                        break;
                }
            }
        }

        public override void LoadPanelTemplatesConfiguration()
        {
            string vApplicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string configurationFilePath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;

            // get the path for the gadget configuration document
            string vConfigurationFile = Path.Combine(configurationFilePath, _Name + "\\" + vApplicationPrefix + "." + _Name + ".xml");
            // If neither file name exists, no templates are registered for this gadget.
            if (!File.Exists(vConfigurationFile))
            {
                vApplicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                vConfigurationFile = Path.Combine(configurationFilePath, _Name + "\\" + vApplicationPrefix + "." + _Name + ".xml");
            }

            // make sure the document exists before attempting to load the configuration
            if (File.Exists(vConfigurationFile))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(vConfigurationFile, vApplicationPrefix);

                // The document is loaded only after the ValidateConfigurationSignature call for
                // the same file and prefix.
                XmlDocument templatesDocument = new XmlDocument();
                templatesDocument.Load(vConfigurationFile);

                // "//PanelTemplate" matches PanelTemplate elements at any depth of the document.
                foreach (XmlNode panelTemplate in templatesDocument.DocumentElement.SelectNodes("//PanelTemplate"))
                {
                    string id = panelTemplate.Attributes["Id"].Value;
                    XmlNode genericNode = panelTemplate.SelectSingleNode("General");

                    int height = int.Parse(genericNode.Attributes["Height"].Value);
                    int width = int.Parse(genericNode.Attributes["Width"].Value);
                    bool heightCanGrow = bool.Parse(genericNode.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow = bool.Parse(genericNode.Attributes["WidthCanGrow"].Value);

                    ReportFinderPanelTemplate ft = new ReportFinderPanelTemplate();
                    ft.PreferredHeight = height;
                    ft.PreferredWidth = width;
                    ft.HeightCanGrow = heightCanGrow;
                    ft.WidthCanGrow = widthCanGrow;
                    ft.Name = id;
                    // The template keeps the node itself, and each panel later receives its own
                    // clone in CreatePanel.
                    ft.AdditionalConfiguration = panelTemplate;
                    _Templates.Add(ft);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Removes the first '#' and everything after it up to, but not including, the next ';' or
        /// the end: "A;B#x;C" becomes "A;B;C" and "A;B#x" becomes "A;B". The result goes to the
        /// host as an Execute event, with the gadget as the sender and reportName as the caption.
        /// </summary>
        public void OpenReport(string reportName, string reportCommand)
        {
            // Remove hyperlink data
            int start = reportCommand.IndexOf('#');
            if (start >= 0)
            {
                int end = reportCommand.IndexOf(';', start);
                if (end < 0)
                    end = reportCommand.Length;
                reportCommand = reportCommand.Remove(start, end - start);
            }

            ExecuteEventArgs e = new ExecuteEventArgs();
            e.LinkCaption = reportName;
            e.CommandId = "";
            e.CommandData = reportCommand;

            ((EventBroker)(_Shell.Services["Events"])).FireEvent("Execute", this, e);
        }
        #endregion
    }
}
