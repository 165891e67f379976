/*
 * Shows one process-flow step as a 32-pixel icon above a centred caption, both taken from an XML
 * node's Title and Icon attributes. Transparent backgrounds let the parent show through.
 */
using System.Drawing;
using System;
using System.Windows.Forms;
using System.Xml;

namespace SelteRix
{
	public partial class ProcessFlowItem : UserControl
	{
		private XmlNode _Information;

		public ProcessFlowItem()
		{
			InitializeComponent();
		}

		public ProcessFlowItem(XmlNode node) : this()
		{
			_Information = node;
			BackColor = System.Drawing.Color.Transparent;
			Caption.BackColor = System.Drawing.Color.Transparent;
			Caption.TextAlign = ContentAlignment.TopCenter;
			Icon.BackColor = System.Drawing.Color.Transparent;
			CreateItem();
		}

		private void CreateItem()
		{
			// A missing Title attribute makes this line throw.
			Caption.Text = _Information.Attributes["Title"].Value;
			if ((_Information.Attributes["Icon"] != null) && (_Information.Attributes["Icon"].Value != ""))
			{
				// An icon file that can't be loaded is ignored and leaves the icon empty, so the
				// item is still built.
				try
				{
					Icon.BackgroundImage = System.Drawing.Image.FromFile(_Information.Attributes["Icon"].Value);
					Icon.BackgroundImageLayout = ImageLayout.Center;
				}
				catch (Exception) { }
			}
		}
	}
}
