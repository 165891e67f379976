/*
 * Describes one report-finder panel layout: a preferred size, growth flags and an XML
 * configuration node. It builds ReportFinderPanel instances from that description, and each panel
 * gets its own copy of the node.
 */
using System;
using System.Xml;
using Interop.SelteRixVB;

namespace SelteRix
{
    public class ReportFinderPanelTemplate : IWorkingAreaPanelTemplate
    {
        /// <summary>
        /// The gadget sets this to the template's PanelTemplate node, and it must be non-null
        /// before CreatePanel is called.
        /// </summary>
        public XmlNode AdditionalConfiguration;

        public ReportFinderPanelTemplate()
        {
            Initialize();
        }

        #region Properties

        private String _Name;
        private Int32 _PreferredHeight;
        private Int32 _PreferredWidth;
        private Boolean _HeightCanGrow;
        private Boolean _WidthCanGrow;

        #endregion

        #region Initialization

        private void Initialize()
        {
            _Name = "ReportFinderPanelTemplate";
            // The defaults are a 1 by 1 size that cannot grow, and they stay in place unless the
            // configuration file sets other values.
            _PreferredHeight = _PreferredWidth = 1;
            _HeightCanGrow = _WidthCanGrow = false;
        }

        #endregion

        #region IWorkingAreaPanelTemplate Members

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public Int32 PreferredHeight
        {
            get { return _PreferredHeight; }
            set { _PreferredHeight = value; }
        }

        public Int32 PreferredWidth
        {
            get { return _PreferredWidth; }
            set { _PreferredWidth = value; }
        }

        public Boolean HeightCanGrow
        {
            get { return _HeightCanGrow; }
            set { _HeightCanGrow = value; }
        }

        public Boolean WidthCanGrow
        {
            get { return _WidthCanGrow; }
            set { _WidthCanGrow = value; }
        }

        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
        {
            // The panel is named after the template, so a template named Sales yields a panel
            // named SalesPanel.
            return this.CreatePanel(gadget, _Name + "Panel", parameters);
        }

        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
        {
            // The gadget must be a ReportFinderGadget; any other gadget type fails the cast.
            IWorkingAreaPanel panel = new ReportFinderPanel((ReportFinderGadget)gadget);
            panel.Name = name;
            panel.PreferredHeight = _PreferredHeight;
            panel.PreferredWidth = _PreferredWidth;
            panel.HeightCanGrow = _HeightCanGrow;
            panel.WidthCanGrow = _WidthCanGrow;

            // The node is cloned so that changes one panel makes to its configuration are not seen
            // by other panels built from the same template.
            XmlNode templateInstanceConfiguration = AdditionalConfiguration.Clone();
            ((ReportFinderPanel)panel).AdditionalConfiguration = templateInstanceConfiguration;

            return panel;
        }

        public void Dispose()
        {
            // nothing to do here!
        }

        #endregion
    }
}
