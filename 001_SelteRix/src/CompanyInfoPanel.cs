/*
 * Shows company details in a one-by-one grid panel made of a document container and a gadget.
 * Callers fill five element objects (logo, name, address, fiscal number and fiscal id) and pass a
 * document to LoadDocument. The container's LoadingCompleted and Execute events go to the gadget
 * together with this panel, so the gadget can read the elements and configuration back from it.
 * Run, Dispose and Resize work as in the other panels.
 */
using System.Windows.Forms;
using System.Xml;

namespace SelteRix
{
	public class CompanyInfoPanel : GenericPanel
	{
		private CompanyInfoGadget _Gadget;
		private CompanyInfoPanelContainer _Container;
		/// <summary>
		/// Extra XML settings, stored as given and never read within this class.
		/// </summary>
		private XmlNode _AdditionalConfiguration;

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
		
		/// <summary>
		/// Each element starts with Show false and empty strings; the setters replace the whole
		/// element object.
		/// </summary>
		private CompanyInfoPanelElement _CompanyLogo = new CompanyInfoPanelElement();
		private CompanyInfoPanelElement _CompanyName = new CompanyInfoPanelElement();
		private CompanyInfoPanelElement _CompanyAddress = new CompanyInfoPanelElement();
		private CompanyInfoPanelElement _CompanyFiscalNumber = new CompanyInfoPanelElement();
		private CompanyInfoPanelElement _CompanyFiscalId = new CompanyInfoPanelElement();

		/// <summary>
		/// A new gadget is created; only Shell and Name are copied from the given one.
		/// </summary>
		public CompanyInfoPanel(CompanyInfoGadget gadget)
		{
			Initialize();

			_Gadget.Shell = gadget.Shell;
			_Gadget.Name = gadget.Name;
		}

		public CompanyInfoPanel()
		{
			Initialize();
		}

		public void LoadDocument(string html)
		{
			_Container.LoadDocument(html);
		}

		public CompanyInfoPanelElement CompanyLogo
		{
			get
			{
				return _CompanyLogo;
			}
			set
			{
				_CompanyLogo = value;
			}
		}

		public CompanyInfoPanelElement CompanyName
		{
			get
			{
				return _CompanyName;
			}
			set
			{
				_CompanyName = value;
			}
		}

		public CompanyInfoPanelElement CompanyAddress
		{
			get
			{
				return _CompanyAddress;
			}
			set
			{
				_CompanyAddress = value;
			}
		}

		public CompanyInfoPanelElement CompanyFiscalNumber
		{
			get
			{
				return _CompanyFiscalNumber;
			}
			set
			{
				_CompanyFiscalNumber = value;
			}
		}

		public CompanyInfoPanelElement CompanyFiscalId
		{
			get
			{
				return _CompanyFiscalId;
			}
			set
			{
				_CompanyFiscalId = value;
			}
		}

		private void Initialize()
		{
			Name = "CompanyInfoPanel";
			_PreferredHeight = _PreferredWidth = 1;
			_HeightCanGrow = _WidthCanGrow = false;
			Height = _PreferredHeight;
			Width = _PreferredWidth;

			_Gadget = new CompanyInfoGadget();
			_Container = new CompanyInfoPanelContainer();
			_PanelFrame.Client.Controls.Add(_Container);
			_Container.LoadingCompleted += new CompanyInfoPanelContainer.OnLoadingCompleted(_Container_LoadingCompleted);
			_Container.Execute += new CompanyInfoPanelContainer.OnExecute(_Container_Execute);
		}

		private void _Container_Execute(string linkCaption, string commandData)
		{
			// The gadget receives the panel itself along with the link caption and command data.
			_Gadget.Execute(this, linkCaption, commandData);
		}

		private void _Container_LoadingCompleted()
		{
			_Gadget.LoadingComplete(this);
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

	/// <summary>
	/// Holds one company detail: whether it is shown, its title, its value and the command tied to
	/// it.
	/// </summary>
	public class CompanyInfoPanelElement
	{
		public bool Show = false;
		public string Title = "";
		public string Value = "";
		public string Command = "";
	}
}
