/*
 * Hosts a report finder in a one-by-one grid panel. A container control holds the report tree and
 * the preview picture, and a gadget opens the chosen report. Initialize builds both and hooks the
 * container's OpenReport event, so the panel only passes the selected node on to the gadget. Run
 * hands this panel to the gadget, and Resize keeps the container filling the frame's client area.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace SelteRix
{
	public class ReportFinderPanel : GenericPanel
	{
		private ReportFinderGadget _Gadget;
		private ReportFinderPanelContainer _Container;
		public XmlNode AdditionalConfiguration;

		/// <summary>
		/// A new gadget is created here; only the given gadget's Shell and Name are copied onto it.
		/// </summary>
		public ReportFinderPanel(ReportFinderGadget gadget)
		{
			Initialize();

			_Gadget.Shell = gadget.Shell;
			_Gadget.Name = gadget.Name;
		}

		public ReportFinderPanel()
		{
			Initialize();
		}

		public TreeView Reports
		{
			get
			{
				return _Container.Reports;
			}
		}

		public void SetPreviewPicture(string pictureFile)
		{
			_Container.SetPreviewPicture(pictureFile);
		}

		private void Initialize()
		{
			Name = "ReportFinderPanel";
			_PreferredHeight = _PreferredWidth = 1;
			_HeightCanGrow = _WidthCanGrow = false;
			Height = _PreferredHeight;
			Width = _PreferredWidth;

			_Gadget = new ReportFinderGadget();
			_Container = new ReportFinderPanelContainer();
			_Container.OpenReport += new EventHandler(_Container_OpenReport);
			_PanelFrame.Client.Controls.Add(_Container);
		}

		private void _Container_OpenReport(object sender, EventArgs e)
		{
			// Nodes without a Tag are skipped, so only nodes carrying report data open anything;
			// the node text and the tag's string form go to the gadget.
			if (_Container.Reports.SelectedNode.Tag != null)
			{
				_Gadget.OpenReport(_Container.Reports.SelectedNode.Text, _Container.Reports.SelectedNode.Tag.ToString());
			}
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
