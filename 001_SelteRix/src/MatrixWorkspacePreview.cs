/*
 * Builds a scaled-down preview of a working area layout from its configuration XML, taking sizes
 * from the panel templates registered with the shell's gadgets. LoadPreview places one
 * PreviewPanelPanel per configured Panel, pads the free space with blank panels until TryAddPanel
 * refuses, and then loads, sizes and runs them. TryLoadPreview only checks whether the configured
 * panels fit. Both methods start with ResetMatrixLayout, and both need Shell set first, since they
 * read gadgets and paths from it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.IO;

namespace SelteRix
{
	public class MatrixWorkspacePreview : MatrixWorkspace
	{
		private IShell _Shell;

		public MatrixWorkspacePreview()
		{
			Initialize();
		}

		public MatrixWorkspacePreview(UserControl viewContainer)
			: base(viewContainer)
		{
			Initialize();
		}

		private void Initialize()
		{
			// Zero margin and small padding and minimum size suit the small preview area.
			Margin = new Size(0, 0);
			Padding = new Size(5, 5);
			MinSize = new Size(5, 5);
			// Allows every row of the matrix to be visible.
			_MaxVisibleRows = MaxRows;
		}

		public IShell Shell
		{
			set
			{
				_Shell = value;
			}
			get
			{
				return _Shell;
			}
		}

        /// <summary>
        /// Errors are shown in a message box rather than thrown.
        /// </summary>
        public void LoadPreview(string workingAreaConfiguration)
		{
			ResetMatrixLayout();
			Container.SuspendLayout();
			try
			{
				XmlDocument configuration = new XmlDocument();
				configuration.LoadXml(workingAreaConfiguration);
				// create the preview panels
				XmlNodeList panelNodes = configuration.SelectNodes( "//Panel" );
				foreach (XmlNode panelNode in panelNodes)
				{
					XmlNode generalConfigurationNode = panelNode.SelectSingleNode("General");
					PreviewPanelPanel panel = new PreviewPanelPanel();
					string gadgetName = generalConfigurationNode.Attributes["Gadget"].Value;
					string panelTemplateName = generalConfigurationNode.Attributes["PanelTemplate"].Value;
					// The thumbnail defaults to the template name, so gadget "NewsGadget" with
					// template "Default" looks for
					// BaseWorkingAreaFilesPath\NewsGadget\Default.jpg.
					string panelTemplateImage = panelTemplateName;
					if (generalConfigurationNode.Attributes["Thumbnail"] != null)
					{
						panelTemplateImage = generalConfigurationNode.Attributes["Thumbnail"].Value;
					}                  
					string panelTemplateImagePath = Path.Combine(_Shell.Context.PathInfo.BaseWorkingAreaFilesPath, Path.Combine(gadgetName, panelTemplateImage + ".jpg"));
					IWorkingAreaPanelTemplate template = _Shell.Gadgets[gadgetName].PanelTemplates[panelTemplateName];
					panel.Name = generalConfigurationNode.Attributes["Name"].Value;
                    panel.PreferredHeight = template.PreferredHeight;
                    panel.PreferredWidth = template.PreferredWidth;
                    panel.HeightCanGrow = template.HeightCanGrow;
                    panel.WidthCanGrow = template.WidthCanGrow;
					// Only Highlighted="true" in exact lowercase marks the panel as new and shows
					// its thumbnail when the file exists; other panels keep the ExistingPanel
					// role.
					if (panelNode.Attributes["Highlighted"] != null && panelNode.Attributes["Highlighted"].Value == "true")
					{
						panel.PreviewType = PreviewPanelTypes.NewPanel;
						if (File.Exists(panelTemplateImagePath))
						{
							panel.Frame.Client.BackgroundImage = Image.FromStream(File.OpenRead(panelTemplateImagePath));
						}
					}
					AddPanel(panel);
				}
				// fill the rest of the workspace panels with blank panels
				bool complete = true;
				// Keeps adding FreePanel blanks while TryAddPanel returns true; the first false
				// ends the loop without adding that panel.
				while (complete)
				{
					PreviewPanelPanel emptyPanel = new PreviewPanelPanel();
					emptyPanel.PreviewType = PreviewPanelTypes.FreePanel;
					complete = TryAddPanel(emptyPanel);
					if (complete)
					{
						AddPanel(emptyPanel);
					}
				}
				// load each panel
				Load();
				Resize(Container.Size);
				Run();

				Container.ResumeLayout(); ;
			}
			catch (Exception exception)
			{
				Container.ResumeLayout();
				MessageBox.Show(exception.Message + "\n" + exception.StackTrace);
			}
		}

		/// <summary>
		/// Returns true when every configured panel fits, including when there are none, and stops
		/// at the first that does not fit. Panels are only tried, never passed to AddPanel, and
		/// errors are shown and reported as false.
		/// </summary>
		public bool TryLoadPreview(string workingAreaConfiguration)
		{
			ResetMatrixLayout();
			Boolean success;
			try
			{
				success = true;
				XmlDocument configuration = new XmlDocument();
				configuration.LoadXml(workingAreaConfiguration);
				// create the preview panels
				XmlNodeList panelNodes = configuration.SelectNodes("//Panel");
				foreach (XmlNode panelNode in panelNodes)
				{
					XmlNode generalConfigurationNode = panelNode.SelectSingleNode("General");
					PreviewPanelPanel panel = new PreviewPanelPanel();
					string gadgetName = generalConfigurationNode.Attributes["Gadget"].Value;
					string panelTemplateName = generalConfigurationNode.Attributes["PanelTemplate"].Value;
					IWorkingAreaPanelTemplate template = _Shell.Gadgets[gadgetName].PanelTemplates[panelTemplateName];
					panel.Name = generalConfigurationNode.Attributes["Name"].Value;
					panel.PreferredHeight = template.PreferredHeight;
					panel.PreferredWidth = template.PreferredWidth;
					panel.HeightCanGrow = template.HeightCanGrow;
					panel.WidthCanGrow = template.WidthCanGrow;
					success = TryAddPanel(panel);
					if (!success)
					{
						break;
					}
				}
				return success;
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message + "\n" + exception.StackTrace);
				return false;
			}
		}

        public void Resize(Size workspaceSize)
		{
			Container.SuspendLayout();
			// The new size is stored first because CalculatePanelSize and ResizeAllPanels work
			// from _ClientSize.
			_ClientSize = workspaceSize;
			CalculatePanelSize();
			ResizeAllPanels();
			Container.ResumeLayout();
		}
	}
}
