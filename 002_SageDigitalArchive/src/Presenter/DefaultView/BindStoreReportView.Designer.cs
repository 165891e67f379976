namespace Sage.DigitalArchive.Presenter.DefaultView
{
    partial class BindStoreReportView
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser reportWebBrowser;
        private System.Windows.Forms.Label filterLabel;
        private ListDropDown filterListDropDown;
        private System.Windows.Forms.ContextMenuStrip filterContextMenuStrip;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.Button printButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Panel topPanel;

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
            this.components = new System.ComponentModel.Container();
            this.reportWebBrowser = new System.Windows.Forms.WebBrowser();
            this.filterLabel = new System.Windows.Forms.Label();
            this.filterListDropDown = new ListDropDown();
            this.filterContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.refreshButton = new System.Windows.Forms.Button();
            this.printButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.topPanel = new System.Windows.Forms.Panel();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterLabel
            // 
            this.filterLabel.AutoSize = true;
            this.filterLabel.Location = new System.Drawing.Point(8, 13);
            this.filterLabel.Name = "filterLabel";
            // 
            // filterListDropDown
            // 
            this.filterListDropDown.ContextStrip = this.filterContextMenuStrip;
            this.filterListDropDown.Location = new System.Drawing.Point(70, 8);
            this.filterListDropDown.Name = "filterListDropDown";
            this.filterListDropDown.Size = new System.Drawing.Size(180, 26);
            // 
            // refreshButton
            // 
            this.refreshButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.refreshButton.Location = new System.Drawing.Point(436, 8);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(80, 23);
            // 
            // printButton
            // 
            this.printButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.printButton.Location = new System.Drawing.Point(522, 8);
            this.printButton.Name = "printButton";
            this.printButton.Size = new System.Drawing.Size(80, 23);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.closeButton.Location = new System.Drawing.Point(608, 8);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(80, 23);
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.filterLabel);
            this.topPanel.Controls.Add(this.filterListDropDown);
            this.topPanel.Controls.Add(this.refreshButton);
            this.topPanel.Controls.Add(this.printButton);
            this.topPanel.Controls.Add(this.closeButton);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(696, 38);
            // 
            // reportWebBrowser
            // 
            this.reportWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportWebBrowser.Name = "reportWebBrowser";
            // 
            // BindStoreReportView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(696, 466);
            this.Controls.Add(this.reportWebBrowser);
            this.Controls.Add(this.topPanel);
            this.Name = "BindStoreReportView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
