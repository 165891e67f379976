/*
 * Panel template for process-flow panels: holds a name, preferred size, growth flags and the XML
 * node of its configuration. CreatePanel builds a ProcessFlowPanel with these settings and passes
 * its ProcessFlow section from a copy of the configuration with the General section removed.
 * AdditionalConfiguration must be set before CreatePanel is called.
 */
using System.Xml;

namespace SelteRix
{
    class ProcessFlowPanelTemplate : IWorkingAreaPanelTemplate
    {
        private XmlNode _AdditionalConfiguration;
        private string _Name = "";
        /// <summary>
        /// Defaults are a fixed 1x1 size with an empty name.
        /// </summary>
        private int _PreferredHeight = 1;
        private int _PreferredWidth = 1;
        private bool _HeightCanGrow = false;
        private bool _WidthCanGrow = false;

        public ProcessFlowPanelTemplate()
        {
            Initialize();
        }

        private void Initialize()
        {
            
        }

        public XmlNode AdditionalConfiguration
        {
            get
            {
                return _AdditionalConfiguration;
            }
            set
            {
                _AdditionalConfiguration = value;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public int PreferredHeight
        {
            get
            {
                return _PreferredHeight;
            }
            set
            {
                _PreferredHeight = value;
            }
        }

        public int PreferredWidth
        {
            get
            {
                return _PreferredWidth;
            }
            set
            {
                _PreferredWidth = value;
            }
        }

        public bool HeightCanGrow
        {
            get
            {
                return _HeightCanGrow;
            }
            set
            {
                _HeightCanGrow = value;
            }
        }

        public bool WidthCanGrow
        {
            get
            {
                return _WidthCanGrow;
            }
            set
            {
                _WidthCanGrow = value;
            }
        }

        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
        {
            // The default panel name appends "Panel" to the template name, so a template named
            // "Orders" gives "OrdersPanel".
            return CreatePanel(gadget, _Name + "Panel", parameters);
        }

        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
        {
            // The gadget must be a ProcessFlowGadget, or the cast throws InvalidCastException.
            ProcessFlowPanel panel= new ProcessFlowPanel((ProcessFlowGadget)gadget);

            panel.Name = name;
            panel.PreferredHeight = _PreferredHeight;
            panel.PreferredWidth = _PreferredWidth;
            panel.HeightCanGrow = _HeightCanGrow;
            panel.WidthCanGrow = _WidthCanGrow;

            // let's filter out the shared definition from per-panel...
            XmlNode panelConfiguration = AdditionalConfiguration.Clone();
            // Working on a clone leaves the template's own node intact for every later panel built
            // from it.
            panelConfiguration.RemoveChild(panelConfiguration.SelectSingleNode("General"));

            // ...and let's hand it out to the panel to built it all
            panel.BuildPanel(panelConfiguration.SelectSingleNode("ProcessFlow"));
           
            return panel;
        }

        /// <summary>
        /// The template owns nothing that needs releasing.
        /// </summary>
        public void Dispose()
        {
            // nothing to do here
        }
    }
}
