/*
 * Acts as a factory for web panels: it holds default name, size, growth and URL settings and
 * copies them onto each WebPanel that CreatePanel builds. The gadget passed in must be a
 * WebGadget, because it is cast before the panel is constructed.
 */
using System;
using System.Windows.Forms;
using Interop.SelteRixVB;

namespace SelteRix
{
    public class WebPanelTemplate : IWorkingAreaPanelTemplate
    {
        #region Class Members
        private string _Name;
        private int _PreferredHeight;
        private int _PreferredWidth;
        private bool _HeightCanGrow;
        private bool _WidthCanGrow;
        private string _SiteUrl;
        #endregion

        #region Constructors

        public WebPanelTemplate()
        {
            this.Initialize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Defaults are a 1 by 1 preferred size that may grow in both directions and a blank page
        /// until SiteUrl is set.
        /// </summary>
        private void Initialize()
        {
            this._Name = "WebPanelTemplate";
            this._PreferredHeight = this._PreferredWidth = 1;
            this._HeightCanGrow = this._WidthCanGrow = true;
            this._SiteUrl = "about:blank";
        }

        #endregion

        #region Properties

        public string SiteUrl
        {
            get { return _SiteUrl; }
            set { _SiteUrl = value; }
        }

        #endregion

        #region IWorkingAreaPanelTemplate Members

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
            get { return _PreferredHeight; }
            set { _PreferredHeight = value; }
        }

        public int PreferredWidth
        {
            get { return _PreferredWidth; }
            set { _PreferredWidth = value; }
        }

        public bool HeightCanGrow
        {
            get { return _HeightCanGrow; }
            set { _HeightCanGrow = value; }
        }

        public bool WidthCanGrow
        {
            get { return _WidthCanGrow; }
            set { _WidthCanGrow = value; }
        }

        /// <summary>
        /// Names the panel after the template, so with the default name it is called
        /// "WebPanelTemplatePanel".
        /// </summary>
        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
        {
            return CreatePanel(gadget, this._Name + "Panel", parameters);
        }

        /// <summary>
        /// Settings are copied at creation, so later changes to the template do not reach panels
        /// already made. A gadget of any other type makes the cast throw InvalidCastException.
        /// </summary>
        public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
        {
            WebPanel panel = new WebPanel((WebGadget)gadget);
            panel.Name = name;
            panel.PreferredHeight = this._PreferredHeight;
            panel.PreferredWidth = this._PreferredWidth;
            panel.HeightCanGrow = this._HeightCanGrow;
            panel.WidthCanGrow = this._WidthCanGrow;
            panel.SiteUrl = this._SiteUrl;
            return panel;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The template holds only strings, numbers and flags, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
