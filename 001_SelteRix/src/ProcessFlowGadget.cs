/*
 * Reads panel templates for a gadget from an XML file in the base working-area folder and adds one
 * template to _Templates for each PanelTemplate node. The file name is built from the application
 * prefix, first with the language code and then without it. The shell checks the file's signature
 * before it is parsed. Load and Run do nothing, so the gadget contributes only templates, and the
 * event raisers pass the gadget's own _Panel to whatever handlers a workspace has attached.
 */
using System;
using System.Windows.Forms;

namespace SelteRix
{
    /// <summary>
    /// Gadget that is not included in the run-time framework, but still uses some reporting services
    /// and is data driven using XML documents.
    /// </summary>
    internal class ProcessFlowGadget : GenericGadget
    {
        private ProcessFlowPanel _Panel;
        private bool _Disposing;
        public ProcessFlowGadget()
            : base("ProcessFlowGadget")
        {
            _SupportsRefresh = false;
            _Disposing = false;
        }
        #region Event Raisers

        public override event OnStartBackgroundLoad StartBackgroundLoad;

        /// <summary>
        /// Each raiser passes _Panel rather than a panel from the caller, so a handler such as the
        /// matrix workspace's can match the sender against its own panel list.
        /// </summary>
        private void OnStartBackgroundLoad()
        {
            StartBackgroundLoad(_Panel);
        }

        public override event OnEndBackgroundLoad EndBackgroundLoad;

        private void OnEndBackgroundLoad()
        {
            EndBackgroundLoad(_Panel);
        }

        public override event OnRaiseException RaiseException;

        private void OnRaiseException(Exception exception)
        {
            RaiseException(_Panel, exception);
        }

        #endregion

        public override void LoadPanelTemplatesConfiguration()
        {
            // With the default language code PTG the prefix looks like Code.PTG, or SubCode.PTG
            // when a sub code is set, so the first candidate is
            // basePath\<_Name>\Code.PTG.<_Name>.xml.
            string prefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string basePath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
            // Load preconfigured templates Language sensitive. First try prefixed with the language code, if it exists
            string baseFileName = System.IO.Path.Combine(basePath,
                                             _Name + "\\" + prefix + "." + _Name + ".xml");

            if (!System.IO.File.Exists(baseFileName))
            {
                // An empty language argument makes ApplicationPrefix return the bare code, so the
                // fallback is Code.<_Name>.xml in the same folder.
                prefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                basePath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                // Load preconfigured templates without language code
                baseFileName = System.IO.Path.Combine(basePath,
                                                 _Name + "\\" + prefix + "." + _Name + ".xml");
            }

            // If neither file exists, nothing is added, no error is raised and _Templates stays as
            // it was.
            if (System.IO.File.Exists(baseFileName))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(baseFileName, prefix);

                // Full specification of each template found on the custom configuration XML file
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(baseFileName);

                foreach (System.Xml.XmlNode node in doc.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate"))
                {
                    // Each template needs an Id attribute and a General child with Height, Width,
                    // HeightCanGrow and WidthCanGrow. A missing node or attribute throws
                    // NullReferenceException, and bad text makes int.Parse or bool.Parse throw
                    // FormatException. One malformed template therefore stops the loop, and the
                    // templates before it stay added.
                    string templateId = node.Attributes["Id"].Value;
                    System.Xml.XmlNode subNode = node.SelectSingleNode("General");
                    int height = int.Parse(subNode.Attributes["Height"].Value);
                    int width = int.Parse(subNode.Attributes["Width"].Value);
                    bool heightCanGrow = bool.Parse(subNode.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow = bool.Parse(subNode.Attributes["WidthCanGrow"].Value);

                    ProcessFlowPanelTemplate template = new ProcessFlowPanelTemplate();
                    {
                        template.PreferredHeight = height;
                        template.PreferredWidth = width;
                        template.HeightCanGrow = heightCanGrow;
                        template.WidthCanGrow = widthCanGrow;
                        template.Name = templateId;
                        // keep in template additional configuration sections defined for customization
                        template.AdditionalConfiguration = node;
                    }
                    _Templates.Add(template);
                }
            }
        }

        public override void Load(IWorkingAreaPanel panel)
        {
        }

        public override void Run(IWorkingAreaPanel panel)
        {
        }

        public override void Dispose()
        {
            _Disposing = true;
            base.Dispose();
        }
    }
}
