/*
 * Shows the chosen item of a context menu as a link, with a button that opens the menu just below
 * itself. Picking a menu item stores its Tag as ItemID, puts its text on the link and then raises
 * LinkClicked just as a click on the link would. On load the first menu item is chosen if a menu
 * is set, so the menu then needs at least one item.
 */
namespace Sage.DigitalArchive.Presenter.DefaultView
{
    using System;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using Properties;

    public partial class ListDropDown : UserControl
    {
        public event LinkLabelLinkClickedEventHandler LinkClicked;
        ContextMenuStrip _strip;
        public int ItemID = 0;

        public ListDropDown() { InitializeComponent(); }

        public ContextMenuStrip ContextStrip
        {
            set
            {
                _strip = value;
                if (_strip != null) _strip.ItemClicked += new ToolStripItemClickedEventHandler(_strip_ItemClicked);
            }

            get { return _strip; }
        }

        void _strip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            updateLink(e.ClickedItem);
            linkItem_LinkClicked(linkItem, new LinkLabelLinkClickedEventArgs(linkItem.Links[0]));
        }

        void updateLink(ToolStripItem item)
        {
            // Convert.ToInt32 turns a null Tag into 0 and a numeric string such as "7" into 7.
            ItemID = Convert.ToInt32(item.Tag);
            linkItem.Text = item.Text;
        }

        private void btContextMenu_Click(object sender, EventArgs e)
        {
            if (_strip != null) _strip.Show((Button)sender,0, ((Button)sender).Height);
        }

        private void linkItem_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkClicked(sender, e);
        }

        private void ListDropDown_Load(object sender, EventArgs e)
        {
            if (_strip != null) updateLink(_strip.Items[0]);
        }
    }
}
