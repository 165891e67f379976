/*
 * Wraps a news feed view in the generic panel frame. The panel creates its own NewsGadget and
 * NewsPanelContainer, puts the container in the frame's client area, and relays the container's
 * loading-completed notice to the gadget. LoadNews passes the rendered feed HTML straight to the
 * container, and Resize keeps the container filling the client area.
 */
using System.Windows.Forms;
using System.Drawing;
using Interop.SelteRixVB;

namespace SelteRix
{
    internal class NewsPanel : GenericPanel
    {
        #region Class Members
        private NewsGadget _Gadget;
        private NewsPanelContainer _Container;
        private string _UpdateFrequency;
        private string _FeedFilter;
        private string _Country;
        #endregion

        #region Constructors

        /// <summary>
        /// The passed gadget is not kept; only its Shell and Name are copied onto the gadget that
        /// Initialize created, so Initialize must run first.
        /// </summary>
        public NewsPanel(NewsGadget gadget)
        {
            this.Initialize();
            this._Gadget.Shell = gadget.Shell;
            this._Gadget.Name = gadget.Name;
        }

        public NewsPanel()
        {
            this.Initialize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the inherited size defaults, then builds the gadget and container and hooks the
        /// container's completion event; both constructors depend on this.
        /// </summary>
        private void Initialize()
        {
            this._Name = "NewsPanel";
            this._PreferredHeight = this._PreferredWidth = 1;
            this._HeightCanGrow = this._WidthCanGrow = true;
            this.Height = this._PreferredHeight;
            this.Width = this._PreferredWidth;
            this._Gadget = new NewsGadget();
            this._Container = new NewsPanelContainer();
            this._PanelFrame.Client.Controls.Add(this._Container);
            this._Container.LoadingCompleted += new NewsPanelContainer.OnLoadingCompleted(this.Container_LoadingCompleted);
        }

        #endregion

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

        #region NewsPanel Specific Methods

        public void LoadNews(string newsHtml)
        {
            this._Container.LoadNews(newsHtml);
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Tells the gadget that the feed has finished loading.
        /// </summary>
        private void Container_LoadingCompleted()
        {
            this._Gadget.LoadingCompleted();
        }
        
        #endregion

        #region Abstract Members

        public override UserControl Container
        {
            get { return this._Container; }
        }

        public override IWorkingAreaGadget Gadget
        {
            get { return this._Gadget; }
        }

        public override void Run()
        {
            this.Gadget.Run(this);
        }

        /// <summary>
        /// Disposes the gadget and the container before the base panel.
        /// </summary>
        public override void Dispose()
        {
            this._Gadget.Dispose();
            this._Container.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// After the base frame resizes, the container is stretched to the client area's new size.
        /// </summary>
        public override void Resize(Size gadgetSize)
        {
            base.Resize(gadgetSize);
            this._Container.Width = this._PanelFrame.Client.Size.Width;
            this._Container.Height = this._PanelFrame.Client.Size.Height;
        }

        #endregion
    }
}
