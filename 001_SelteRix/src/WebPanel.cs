/*
 * Panel that hosts a WebPanelContainer in its frame's client area and owns a WebGadget of its own.
 * Container events are forwarded to that gadget: LoadingCompleted to its LoadingCompleted and
 * Execute command strings to its Execute. Run hands this panel to the gadget, and Dispose releases
 * the gadget, then the container, then the base.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelteRix
{
	class WebPanel : GenericPanel
	{
		private WebGadget _Gadget;

		private WebPanelContainer _Container;

        private String _SiteUrl;

		public WebPanel(WebGadget gadget) : base()
		{
			// Initialize must run first because it creates _Gadget; the gadget passed in is not
			// kept, only its Shell and Name are copied.
			Initialize();
			_Gadget.Shell = gadget.Shell;
			_Gadget.Name = gadget.Name;
		}

		public WebPanel()
			: base()
		{
			Initialize();
		}

		private void Initialize()
		{
			_Name = "WebPanel";
			// A 1x1 preferred size with growth allowed both ways lets the panel take whatever
			// space the layout gives it.
			_PreferredHeight = _PreferredWidth = 1;
			_HeightCanGrow = _WidthCanGrow = true;
			// resize panel
			Height = _PreferredHeight;
			Width = _PreferredWidth;
			// create internal gadget
			_Gadget = new WebGadget();
			// create container
			_Container = new WebPanelContainer();
			_PanelFrame.Client.Controls.Add(_Container);
			_Container.LoadingCompleted += Container_LoadingCompleted;
			_Container.Execute += Container_Execute;
		}

		private void Container_Execute(string commandData)
		{
			_Gadget.Execute(commandData);
		}

        public String SiteUrl
        {
            get            
            {
                return _SiteUrl;
            }
            set
            {
                _SiteUrl = value;
            }
        }

        public void LoadSite(string siteUrl)
        {
        	_Container.LoadSite(siteUrl);
        }

		private void Container_LoadingCompleted()
		{
			_Gadget.LoadingCompleted();
		}

		override public UserControl Container
		{
			get
			{
				return _Container;
			}
		}

		override public IWorkingAreaGadget Gadget
		{
			get
			{
				return _Gadget;
			}
		}

		public override void Run()
		{
			Gadget.Run(this);
		}

		public override void Dispose()
		{
			_Gadget.Dispose();
			_Container.Dispose();
			base.Dispose();
		}

		public override void Resize(Size gadgetSize)
		{
			base.Resize(gadgetSize);
			// After the base resize, the container is made to fill the frame's client area
			// exactly.
			_Container.Width = _PanelFrame.Client.Size.Width;
			_Container.Height = _PanelFrame.Client.Size.Height;
		}
	}
}
