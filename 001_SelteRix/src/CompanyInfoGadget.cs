/*
 * Shows company details from the shell context in a CompanyInfoPanel. Load copies every value into
 * the panel but marks a field shown only when the panel's AdditionalConfiguration has the matching
 * CompanyInfo element, and takes an optional Command attribute from it. Run raises
 * StartBackgroundLoad, then RunPanel builds an XML document of the shown fields and menu links,
 * transforms it with the gadget's XSL file and loads the result into the panel.
 * LoadPanelTemplatesConfiguration turns each PanelTemplate of the gadget's XML config file into a
 * CompanyInfoPanelTemplate. Execute forwards link clicks to the shell's "Events" broker.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using System.Windows.Forms;

namespace SelteRix
{

	/// <summary>
	/// Summary description for CompanyInfoGadget.
	/// </summary>
	public class CompanyInfoGadget : GenericGadget
	{

		#region public events

		/// <summary>
		/// Run raises StartBackgroundLoad; EndBackgroundLoad is raised only through
		/// LoadingComplete.
		/// </summary>
		public override event OnStartBackgroundLoad StartBackgroundLoad;
		public override event OnEndBackgroundLoad EndBackgroundLoad;
		public override event OnRaiseException RaiseException;

		#endregion

		#region private properties

		/// <summary>
		/// Set in Load from the shell's "Events" service, so Execute needs Load to have run first.
		/// </summary>
		private EventBroker _Events;

		#endregion

		#region public methods

		public CompanyInfoGadget()
			: base("CompanyInfoGadget")
		{
			// Marks this gadget as one that does not support refresh.
			_SupportsRefresh = false;
		}

		private void RunPanel(CompanyInfoPanel panel)
		{

			// Builds a root CompanyInfo with a child element only for each field whose Show is
			// true, in the order Logo, Name, Address, FiscalNumber, FiscalId, then MenuLinks.
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement rootNode = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("CompanyInfo"));
			
			if (panel.CompanyLogo.Show)
			{
				XmlElement logoNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("Logo"));
				logoNode.SetAttribute("Location", panel.CompanyLogo.Value);
				logoNode.SetAttribute("Title", panel.CompanyLogo.Title);
				logoNode.SetAttribute("Command", panel.CompanyLogo.Command);
			}

			if (panel.CompanyName.Show)
			{
				XmlElement nameNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("Name"));
				nameNode.SetAttribute("Value", panel.CompanyName.Value);
				nameNode.SetAttribute("Command", panel.CompanyName.Command);
			}
			
			if (panel.CompanyAddress.Show)
			{
				XmlElement addressNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("Address"));
				// Line breaks become a literal backslash followed by n, so "A\nB" reaches the
				// stylesheet as the two characters \ and n between A and B; "\r" is left as it is.
				addressNode.SetAttribute("Value", panel.CompanyAddress.Value.Replace("\n", "\\n"));
				addressNode.SetAttribute("Command", panel.CompanyAddress.Command);
			}
			
			if (panel.CompanyFiscalNumber.Show)
			{
				XmlElement fiscalNumberNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("FiscalNumber"));
				fiscalNumberNode.SetAttribute("Value", panel.CompanyFiscalNumber.Value);
				fiscalNumberNode.SetAttribute("Command", panel.CompanyFiscalNumber.Command);
			}

			if (panel.CompanyFiscalId.Show)
			{
				XmlElement fiscalIdNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("FiscalId"));
				fiscalIdNode.SetAttribute("Value", panel.CompanyFiscalId.Value);
				fiscalIdNode.SetAttribute("Command", panel.CompanyFiscalId.Command);
			}

			// Menu links come from the panel's own configuration rather than the shell context; a
			// missing Id, Title or Command attribute is copied as an empty string.
			XmlNodeList menuLinks = panel.AdditionalConfiguration.SelectNodes("CompanyInfo/MenuLinks/MenuLink");
			if (menuLinks != null)
				if (menuLinks.Count > 0)
				{
					XmlElement menuLinksNode = (XmlElement)rootNode.AppendChild(xmlDoc.CreateElement("MenuLinks"));
					foreach (XmlElement menuLink in menuLinks)
					{
						XmlElement menuLinkNode = (XmlElement)menuLinksNode.AppendChild(xmlDoc.CreateElement("MenuLink"));

						menuLinkNode.SetAttribute("Id", menuLink.GetAttribute("Id"));
						menuLinkNode.SetAttribute("Title", menuLink.GetAttribute("Title"));
						menuLinkNode.SetAttribute("Command", menuLink.GetAttribute("Command"));
					}
				}
			
			string resultDoc = TransformXml(xmlDoc);
			panel.LoadDocument(resultDoc);
			
		}

		/// <summary>
		/// Loads the stylesheet from CommonWorkingAreaFilesPath\Name\Name.xsl on every call; any
		/// load or transform error is shown in a message box and an empty string is returned, so
		/// the panel then gets an empty document.
		/// </summary>
		private string TransformXml(XmlDocument XmlDoc)
		{

			XslCompiledTransform xslt = new XslCompiledTransform();
			string xsltFile = System.IO.Path.Combine(WorkingAreaShell.CommonWorkingAreaFilesPath, this._Name + "\\" + this._Name + ".xsl");
			StringWriter sw = new StringWriter();

			string resultDoc = "";
			
			try
			{

				xslt.Load(xsltFile);
				xslt.Transform(XmlDoc, null, sw);
				resultDoc = sw.ToString();

			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message + "\n\n" +err.StackTrace);
			}

			return resultDoc;

		}

		/// <summary>
		/// CommandId is always empty; only the caption and command data travel, with the panel as
		/// the event's sender.
		/// </summary>
		public void Execute(CompanyInfoPanel Panel, string linkCaption, string commandData)
		{

			ExecuteEventArgs ea = new ExecuteEventArgs();
			ea.LinkCaption = linkCaption;
			ea.CommandId = "";
			ea.CommandData = commandData;
			_Events.FireEvent("Execute", Panel, ea);
	
		}

		public void LoadingComplete(CompanyInfoPanel Panel)
		{

			if (EndBackgroundLoad != null)
				EndBackgroundLoad(Panel);

		}
		
		/// <summary>
		/// The cast throws InvalidCastException for any panel that is not a CompanyInfoPanel. Show
		/// is only ever set to true here, so a field without its configuration element keeps the
		/// panel's own Show value.
		/// </summary>
		public override void Load(IWorkingAreaPanel panel)
		{

			_Events = (EventBroker)_Shell.Services["Events"];

			CompanyInfoPanel cipanel = (CompanyInfoPanel)panel;

			cipanel.CompanyLogo.Value = _Shell.Context.CompanyInfo.Logo;
			cipanel.CompanyLogo.Title = _Shell.Context.CompanyInfo.Name;
			if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Logo") != null)
			{
				cipanel.CompanyLogo.Show = true;
				if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Logo/@Command") != null)
					cipanel.CompanyLogo.Command = cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Logo/@Command").Value;
			}
			
			cipanel.CompanyName.Value = _Shell.Context.CompanyInfo.Name;
			if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Name") != null)
			{
				cipanel.CompanyName.Show = true;
				if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Name/@Command") != null)
					cipanel.CompanyName.Command = cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Name/@Command").Value;
			}	
		
			cipanel.CompanyAddress.Value = _Shell.Context.CompanyInfo.Address;
			if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Address") != null)
			{
				cipanel.CompanyAddress.Show = true;
				if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Address/@Command") != null)
					cipanel.CompanyAddress.Command = cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/Address/@Command").Value;
			}
		
			// The fiscal number is converted with ToString before it is stored.
			cipanel.CompanyFiscalNumber.Value = _Shell.Context.CompanyInfo.FiscalNumber.ToString();
			if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalNumber") != null)
			{
				cipanel.CompanyFiscalNumber.Show = true;
				if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalNumber/@Command") != null)
					cipanel.CompanyFiscalNumber.Command = cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalNumber/@Command").Value;
			}

			cipanel.CompanyFiscalId.Value = _Shell.Context.CompanyInfo.FiscalId;
			if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalId") != null)
			{
				cipanel.CompanyFiscalId.Show = true;
				if (cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalId/@Command") != null)
					cipanel.CompanyFiscalId.Command = cipanel.AdditionalConfiguration.SelectSingleNode("CompanyInfo/FiscalId/@Command").Value;
			}

		}
		
		public override void Run(IWorkingAreaPanel panel)
		{

			if (StartBackgroundLoad != null)
				StartBackgroundLoad(panel);

			RunPanel((CompanyInfoPanel)panel);
			
		}
		
		/// <summary>
		/// Looks for BaseWorkingAreaFilesPath\Name\prefix.Name.xml, first with the application's
		/// prefix, then with the prefix from ApplicationPrefix(""); if neither file exists no
		/// templates are added and no error is raised.
		/// </summary>
		public override void LoadPanelTemplatesConfiguration()
		{

			string applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
			string configFilePath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;

			string configFile = Path.Combine(configFilePath, this._Name + "\\" + applicationPrefix + "." + this._Name + ".xml");

			if (!File.Exists(configFile))
			{
				applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
				configFilePath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
				configFile = Path.Combine(configFilePath, this._Name + "\\" + applicationPrefix + "." + this._Name + ".xml");
			}

			if (File.Exists(configFile))
			{

				((WorkingAreaShell)_Shell).ValidateConfigurationSignature(configFile, applicationPrefix);

				// if this is reached, it means that the config file is present and valid
				XmlDocument configDoc = new XmlDocument();
				configDoc.Load(configFile);

				// Each template needs an Id attribute and a General child with Height, Width,
				// HeightCanGrow and WidthCanGrow, or a NullReferenceException or FormatException
				// is thrown. The whole template node is kept, General included, and CreatePanel
				// later removes General from a copy.
				foreach (XmlNode panelTemplateNode in configDoc.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate"))
				{

					string pTemplateName = panelTemplateNode.Attributes["Id"].Value;

					XmlNode generalSection = panelTemplateNode.SelectSingleNode("General");
					int pTemplateHeight = Int32.Parse(generalSection.Attributes["Height"].Value);
					int pTemplateWidth = Int32.Parse(generalSection.Attributes["Width"].Value);
					bool pTemplateHeightCanGrow = Boolean.Parse(generalSection.Attributes["HeightCanGrow"].Value);
					bool pTemplateWidthCanGrow = Boolean.Parse(generalSection.Attributes["WidthCanGrow"].Value);

					CompanyInfoPanelTemplate panelTemplate = new CompanyInfoPanelTemplate();
					panelTemplate.PreferredHeight = pTemplateHeight;
					panelTemplate.PreferredWidth = pTemplateWidth;
					panelTemplate.HeightCanGrow = pTemplateHeightCanGrow;
					panelTemplate.WidthCanGrow = pTemplateWidthCanGrow;
					panelTemplate.Name = pTemplateName;
					panelTemplate.AdditionalConfiguration = panelTemplateNode;
					
					_Templates.Add(panelTemplate);

				}
			}

		}

		#endregion
		
	}
}
