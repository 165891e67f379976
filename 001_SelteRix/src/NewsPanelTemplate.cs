/*
 * Holds the default settings for news panels and stamps them onto each new NewsPanel it creates.
 * Defaults are a 1x1 preferred size that can grow both ways, no update frequency, filter "ALL" and
 * country "PRT". Hosts may change any property before calling CreatePanel. Panels created earlier
 * keep the values copied at their creation.
 */
using System;
using static SelteRix.WorkingAreaShell;

namespace SelteRix
{
    public class NewsPanelTemplate : IWorkingAreaPanelTemplate
    {
        // Private member variables
        private String _Name;
        private int _PreferredHeight;
        private int _PreferredWidth;
        private Boolean _HeightCanGrow;
        private Boolean _WidthCanGrow;
        private string _UpdateFrequency;
        private string _FeedFilter;
        private string _Country;

        public NewsPanelTemplate()
        {
            Initialize();
        }

        private void Initialize()
        {
            _Name = "NewsPanelTemplate";
            // Preferred sizes start at 1 and both grow flags at true, so panels begin minimal and
            // expand to the space available.
            _PreferredHeight = _PreferredWidth = 1;
            _HeightCanGrow = _WidthCanGrow = true;
            _UpdateFrequency = null; 
            _FeedFilter = "ALL";
            _Country = "PRT";
        }

        public string UpdateFrequency
        {
            get { return _UpdateFrequency; }
            set { _UpdateFrequency = value; }
        }

        public string FeedFilter
        {
            get { return _FeedFilter; }
            set { _FeedFilter = value; }
        }

        public string Country
        {
            get { return _Country; }
            set { _Country = value; }
        }

        #region IWorkingAreaPanelTemplate Members

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int PreferredHeight
        {
            get { return _PreferredHeight; }
            set { _PreferredHeight = value; }
        }

        public int PreferredWidth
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

        /// <summary>
        /// Derives the panel name from the template name; with the default name, panels are called
        /// "NewsPanelTemplatePanel".
        /// </summary>
        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, String parameters)
        {
            return CreatePanel(gadget, _Name + "Panel", parameters);
        }

        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, String parameters)
        {
            // The gadget is cast to NewsGadget, so any other gadget type throws
            // InvalidCastException here.
            NewsPanel panel = new NewsPanel((NewsGadget)gadget);
            panel.Name = name;
            panel.PreferredHeight = _PreferredHeight;
            panel.PreferredWidth = _PreferredWidth;
            panel.HeightCanGrow = _HeightCanGrow;
            panel.WidthCanGrow = _WidthCanGrow;
            panel.UpdateFrequency = _UpdateFrequency;
            panel.FeedFilter = _FeedFilter;
            panel.Country = _Country;
            return panel;
        }

        public void Dispose()
        {
        }

        #endregion
    }
}
