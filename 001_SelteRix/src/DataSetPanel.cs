/*
 * Wraps a two-by-two grid panel around a data-set container and its gadget. Initialize adds the
 * container to the frame's client area and wires its LoadingCompleted and Execute events straight
 * through to the gadget, so the container raises user actions and the gadget handles them.
 * LoadDataSetDocument hands a document address to the container for loading. Run gives this panel
 * to the gadget, and Resize keeps the container filling the frame.
 */
using System.Windows.Forms;
using System.Xml;

namespace SelteRix
{
	class DataSetPanel : GenericPanel
	{
		private DataSetGadget _Gadget;
		private DataSetPanelContainer _Container;
		public XmlNode AdditionalConfiguration;

		/// <summary>
		/// A new gadget is created; only the given gadget's Shell and Name are copied onto it.
		/// </summary>
		public DataSetPanel(DataSetGadget gadget)
		{
			Initialize();
			_Gadget.Shell = gadget.Shell;
			_Gadget.Name = gadget.Name;
		}

		public DataSetPanel()
		{
			Initialize();
		}

		private void Initialize()
		{
			_Name = "DataSetPanel";
			_PreferredHeight = _PreferredWidth = 2;
			_HeightCanGrow = _WidthCanGrow = false;
			Height = _PreferredHeight;
			Width = _PreferredWidth;

			_Gadget = new DataSetGadget();
			_Container = new DataSetPanelContainer();
			_PanelFrame.Client.Controls.Add(_Container);
			_Container.LoadingCompleted += new DataSetPanelContainer.OnLoadingCompleted(Container_LoadingCompleted);
			_Container.Execute += new DataSetPanelContainer.OnExecute(Container_Execute);
		}

		public void LoadDataSetDocument(string documentUri)
		{
			_Container.LoadDocument(documentUri);
		}

		private void Container_LoadingCompleted()
		{
			_Gadget.LoadingCompleted();
		}

		/// <summary>
		/// The link caption and command data reach the gadget unchanged.
		/// </summary>
		private void Container_Execute(string linkCaption, string commandData)
		{
			_Gadget.Execute(linkCaption, commandData);
		}

		public void EnableLink(string commandId, bool enable)
		{
		}

		public void EnableAllLinks(bool enable)
		{
		}


		public override UserControl Container
		{
			get { return _Container; }
		}

		public override IWorkingAreaGadget Gadget
		{
			get { return _Gadget; }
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

		public override void Resize(System.Drawing.Size gadgetSize)
		{
			base.Resize(gadgetSize);
			_Container.Width = _PanelFrame.Client.Size.Width;
			_Container.Height = _PanelFrame.Client.Size.Height;
		}
	}
}
