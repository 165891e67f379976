namespace Sage.DigitalArchive.Presenter.DefaultView
{
    partial class ListDropDown
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.LinkLabel linkItem;
        private System.Windows.Forms.Button btContextMenu;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.linkItem = new System.Windows.Forms.LinkLabel();
            this.btContextMenu = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // linkItem
            // 
            this.linkItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkItem.Location = new System.Drawing.Point(3, 5);
            this.linkItem.Name = "linkItem";
            this.linkItem.Size = new System.Drawing.Size(121, 13);
            this.linkItem.TabIndex = 16;
            this.linkItem.TabStop = true;
            this.linkItem.Text = "...";
            this.linkItem.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.linkItem.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkItem_LinkClicked);
            // 
            // btContextMenu
            // 
            this.btContextMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btContextMenu.Image = global::Sage.DigitalArchive.Properties.Resources.drop;
            this.btContextMenu.Location = new System.Drawing.Point(129, 0);
            this.btContextMenu.Name = "btContextMenu";
            this.btContextMenu.Size = new System.Drawing.Size(20, 22);
            this.btContextMenu.TabIndex = 17;
            this.btContextMenu.TabStop = false;
            this.btContextMenu.UseVisualStyleBackColor = true;
            this.btContextMenu.Click += new System.EventHandler(this.btContextMenu_Click);
            // 
            // ListDropDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btContextMenu);
            this.Controls.Add(this.linkItem);
            this.Name = "ListDropDown";
            this.Size = new System.Drawing.Size(150, 23);
            this.Load += new System.EventHandler(this.ListDropDown_Load);
            this.ResumeLayout(false);
        }
    }
}
