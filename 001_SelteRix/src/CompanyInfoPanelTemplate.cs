/*
 * Holds the size, growth flags and configuration that CompanyInfoGadget reads from its config
 * file, and builds CompanyInfoPanel instances from them, each with a private copy of the
 * configuration minus its General section.
 */
using System.Xml;

namespace SelteRix
{
	/// <summary>
	/// Summary description for CompanyInfoPanelTemplate.
	/// </summary>
	public class CompanyInfoPanelTemplate : IWorkingAreaPanelTemplate
	{

		#region private properties

		private XmlNode _AdditionalConfiguration;
		private string _Name;
		private int _PreferredHeight;
		private int _PreferredWidth;
		private bool _HeightCanGrow;
		private bool _WidthCanGrow;
		
		#endregion

		#region public methods

		public CompanyInfoPanelTemplate()
		{

			Initialize();

		}

		/// <summary>
		/// Defaults of a 1x1 size with no growth, which the loader overwrites for templates read
		/// from file.
		/// </summary>
		private void Initialize()
		{

			_Name = "CompanyInfoPanelTemplate";
			_PreferredHeight = _PreferredWidth = 1;
			_HeightCanGrow = _WidthCanGrow = false;

		}

		public XmlNode AdditionalConfiguration
		{
			get	{ return _AdditionalConfiguration; }
			set	{ _AdditionalConfiguration = value; }
		}
		public string Name
		{
			get	{ return _Name; }
			set	{ _Name = value; }
		}
		
		public int PreferredHeight
		{
			get	{ return _PreferredHeight; }
			set	{ _PreferredHeight = value; }
		}

		public int PreferredWidth
		{
			get	{ return _PreferredWidth; }
			set	{ _PreferredWidth = value; }
		}

		public bool HeightCanGrow
		{
			get	{ return _HeightCanGrow; }
			set	{ _HeightCanGrow = value; }
		}

		public bool WidthCanGrow
		{
			get	{ return _WidthCanGrow; }
			set	{ _WidthCanGrow = value; }
		}

		/// <summary>
		/// The panel name is the template name plus "Panel", so template "Main" gives "MainPanel";
		/// parameters is not used by this template.
		/// </summary>
		public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string parameters)
		{

			return CreatePanel(gadget, _Name + "Panel", parameters);

		}
		
		public IWorkingAreaPanel CreatePanel(IWorkingAreaGadget gadget, string name, string parameters)
		{

			// The gadget must be a CompanyInfoGadget, or the cast throws.
			IWorkingAreaPanel panel = new CompanyInfoPanel((CompanyInfoGadget)gadget);

			panel.Name = name;
			panel.PreferredHeight = _PreferredHeight;
			panel.PreferredWidth = _PreferredWidth;
			panel.HeightCanGrow = _HeightCanGrow;
			panel.WidthCanGrow = _WidthCanGrow;

			// Clone is a deep copy, so removing General here leaves the template's own node intact
			// for later panels; AdditionalConfiguration must be set and have a General child.
			XmlNode addConfig = AdditionalConfiguration.Clone();
			addConfig.RemoveChild(addConfig.SelectSingleNode("General"));
			((CompanyInfoPanel)panel).AdditionalConfiguration = addConfig;

			return panel;
		
		}

		public void Dispose()
		{

		}

		#endregion
	}
}
