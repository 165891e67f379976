/*
 * User control that splits a report tree from a zoomable preview with a toolbar. The zoom list
 * drives all zooming: the zoom buttons only move its selection, and its change handler sets the
 * preview's ZoomFactor and the buttons' state. SetPreviewPicture loads a thumbnail and resets the
 * toolbar to 100%, enabling it only when a picture is present. Both the open button and the
 * preview raise the single OpenReport event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SelteRix
{
    public class ReportFinderPanelContainer : UserControl
    {
        #region Events

        public event EventHandler OpenReport;

        #endregion

        #region Designer

        private IContainer components;
        private SplitContainer Splitter;
        private TreeView ReportTree;
        private Panel PreviewPanel;
        private ReportFinderImagePanel PreviewPicture;
        private Panel ControlBoxPanel;
        private Button ResetImageButton;
        private ComboBox ZoomCombobox;
        private Button OpenReportButton;
        private Button ZoomInButton;
        private Button ZoomOutButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportFinderPanelContainer));
            this.Splitter = new SplitContainer();
            this.ReportTree = new TreeView();
            this.PreviewPanel = new Panel();
            this.PreviewPicture = new ReportFinderImagePanel();
            this.ControlBoxPanel = new Panel();
            this.ResetImageButton = new Button();
            this.ZoomCombobox = new ComboBox();
            this.OpenReportButton = new Button();
            this.ZoomInButton = new Button();
            this.ZoomOutButton = new Button();
            this.Splitter.Panel1.SuspendLayout();
            this.Splitter.Panel2.SuspendLayout();
            this.Splitter.SuspendLayout();
            this.PreviewPanel.SuspendLayout();
            this.ControlBoxPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // Splitter
            // 
            this.Splitter.BorderStyle = BorderStyle.FixedSingle;
            this.Splitter.Dock = DockStyle.Fill;
            this.Splitter.Location = new Point(5, 5);
            this.Splitter.Margin = new Padding(5);
            this.Splitter.Name = "Splitter";
            this.Splitter.Panel1.Controls.Add(this.ReportTree);
            this.Splitter.Panel2.Controls.Add(this.PreviewPanel);
            this.Splitter.Size = new Size(409, 290);
            this.Splitter.SplitterDistance = 135;
            this.Splitter.TabIndex = 0;
            // 
            // ReportTree
            // 
            this.ReportTree.BorderStyle = BorderStyle.None;
            this.ReportTree.Dock = DockStyle.Fill;
            this.ReportTree.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ReportTree.HideSelection = false;
            this.ReportTree.Location = new Point(0, 0);
            this.ReportTree.Name = "ReportTree";
            this.ReportTree.Size = new Size(133, 288);
            this.ReportTree.TabIndex = 3;
            // 
            // PreviewPanel
            // 
            this.PreviewPanel.Controls.Add(this.PreviewPicture);
            this.PreviewPanel.Controls.Add(this.ControlBoxPanel);
            this.PreviewPanel.Dock = DockStyle.Fill;
            this.PreviewPanel.Location = new Point(0, 0);
            this.PreviewPanel.Name = "PreviewPanel";
            this.PreviewPanel.Size = new Size(268, 288);
            this.PreviewPanel.TabIndex = 3;
            // 
            // PreviewPicture
            // 
            this.PreviewPicture.Dock = DockStyle.Fill;
            this.PreviewPicture.Image = null;
            this.PreviewPicture.Location = new Point(0, 33);
            this.PreviewPicture.Name = "PreviewPicture";
            this.PreviewPicture.Size = new Size(268, 255);
            this.PreviewPicture.TabIndex = 5;
            this.PreviewPicture.ZoomFactor = 0;
            this.PreviewPicture.OpenReport += new EventHandler(this.PreviewPicture_OpenReport);
            // 
            // ControlBoxPanel
            // 
            this.ControlBoxPanel.Controls.Add(this.ResetImageButton);
            this.ControlBoxPanel.Controls.Add(this.ZoomCombobox);
            this.ControlBoxPanel.Controls.Add(this.OpenReportButton);
            this.ControlBoxPanel.Controls.Add(this.ZoomInButton);
            this.ControlBoxPanel.Controls.Add(this.ZoomOutButton);
            this.ControlBoxPanel.Dock = DockStyle.Top;
            this.ControlBoxPanel.Location = new Point(0, 0);
            this.ControlBoxPanel.Name = "ControlBoxPanel";
            this.ControlBoxPanel.Size = new Size(268, 33);
            this.ControlBoxPanel.TabIndex = 3;
            // 
            // ResetImageButton
            // 
            this.ResetImageButton.Image = ((Image)(resources.GetObject("ResetImageButton.Image")));
            this.ResetImageButton.Location = new Point(125, 3);
            this.ResetImageButton.Name = "ResetImageButton";
            this.ResetImageButton.Size = new Size(26, 26);
            this.ResetImageButton.TabIndex = 5;
            this.ResetImageButton.UseVisualStyleBackColor = true;
            this.ResetImageButton.Click += new EventHandler(this.ResetImageButton_Click);
            // 
            // ZoomCombobox
            // 
            this.ZoomCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ZoomCombobox.FormattingEnabled = true;
            this.ZoomCombobox.Items.AddRange(new object[] {
                "400%",
                "300%",
                "250%",
                "200%",
                "175%",
                "150%",
                "125%",
                "100%",
                "95%",
                "90%",
                "85%",
                "80%",
                "75%",
                "70%",
                "65%",
                "60%",
                "55%",
                "50%",
                "45%",
                "40%",
                "35%",
                "30%",
                "25%",
                "20%",
                "15%",
                "10%",
                "5%"});
            this.ZoomCombobox.Location = new Point(34, 6);
            this.ZoomCombobox.Name = "ZoomCombobox";
            this.ZoomCombobox.Size = new Size(53, 21);
            this.ZoomCombobox.TabIndex = 4;
            this.ZoomCombobox.SelectedIndexChanged += new EventHandler(this.ZoomCombobox_SelectedIndexChanged);
            // 
            // OpenReportButton
            // 
            this.OpenReportButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.OpenReportButton.Image = ((Image)(resources.GetObject("OpenReportButton.Image")));
            this.OpenReportButton.Location = new Point(240, 4);
            this.OpenReportButton.Name = "OpenReportButton";
            this.OpenReportButton.Size = new Size(25, 26);
            this.OpenReportButton.TabIndex = 3;
            this.OpenReportButton.UseVisualStyleBackColor = true;
            this.OpenReportButton.Click += new EventHandler(this.OpenReportButton_Click);
            // 
            // ZoomInButton
            // 
            this.ZoomInButton.Image = ((Image)(resources.GetObject("ZoomInButton.Image")));
            this.ZoomInButton.Location = new Point(93, 3);
            this.ZoomInButton.Name = "ZoomInButton";
            this.ZoomInButton.Size = new Size(26, 26);
            this.ZoomInButton.TabIndex = 2;
            this.ZoomInButton.UseVisualStyleBackColor = true;
            this.ZoomInButton.Click += new EventHandler(this.ZoomInButton_Click);
            // 
            // ZoomOutButton
            // 
            this.ZoomOutButton.Image = ((Image)(resources.GetObject("ZoomOutButton.Image")));
            this.ZoomOutButton.Location = new Point(3, 4);
            this.ZoomOutButton.Margin = new Padding(0);
            this.ZoomOutButton.Name = "ZoomOutButton";
            this.ZoomOutButton.Size = new Size(26, 26);
            this.ZoomOutButton.TabIndex = 1;
            this.ZoomOutButton.UseVisualStyleBackColor = true;
            this.ZoomOutButton.Click += new EventHandler(this.ZoomOutButton_Click);
            // 
            // ReportFinderPanelContainer
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.Splitter);
            this.Name = "ReportFinderPanelContainer";
            this.Padding = new Padding(5);
            this.Size = new Size(419, 300);
            this.Resize += new EventHandler(this.ReportFinderPanelContainer_Resize);
            this.Splitter.Panel1.ResumeLayout(false);
            this.Splitter.Panel2.ResumeLayout(false);
            this.Splitter.ResumeLayout(false);
            this.PreviewPanel.ResumeLayout(false);
            this.ControlBoxPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Initialization

        public ReportFinderPanelContainer()
        {
            InitializeComponent();
            // Starts with no picture, so the toolbar begins disabled at 100%.
            SetPreviewPicture(null);
        }

        #endregion

        #region Properties

        public TreeView Reports
        {
            get { return ReportTree; }
        }

        #endregion

        #region Public Methods

        public void SetPreviewPicture(string pictureFile)
        {
            // A missing file, like a null name, clears the picture instead of throwing. The
            // picture shown before is released, and the file is read into a copy and closed.
            PreviewPicture.BackgroundImage = null;
            if (PreviewPicture.Image != null)
                PreviewPicture.Image.Dispose();
            if (pictureFile != null)
            {
                if (File.Exists(pictureFile))
                {
                    Image picture;
                    using (Stream stream = File.OpenRead(pictureFile))
                    using (Image read = Image.FromStream(stream))
                        picture = new Bitmap(read);
                    PreviewPicture.Image = picture;
                }
                else
                    PreviewPicture.Image = null;
            }
            else
                PreviewPicture.Image = null;

            PreviewPicture.Invalidate();
            // Applied after every picture change because the zoom change handler enables the zoom
            // buttons regardless of whether a picture is present.
            ResetControlBoxStatus();
        }

        #endregion

        #region Private Methods

        private void ReportFinderPanelContainer_Resize(object sender, EventArgs e)
        {
            int width = this.Width;
            // Both halves get half the control width, so a width of 419 gives 209 each.
            ReportTree.Width = PreviewPanel.Width = width / 2;
        }

        private void ZoomCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list runs from 400% at index 0 down to 5% at the last index, so zooming in
            // lowers the index; "150%" becomes ZoomFactor 150.
            ZoomInButton.Enabled = !(ZoomCombobox.SelectedIndex == 0);
            ZoomOutButton.Enabled = !(ZoomCombobox.SelectedIndex == ZoomCombobox.Items.Count - 1);
            ZoomPicture(int.Parse(ZoomCombobox.SelectedItem.ToString().Replace("%", "")));
        }

        private void ZoomOutButton_Click(object sender, EventArgs e)
        {
            // Changing SelectedIndex raises SelectedIndexChanged, which performs the actual zoom.
            if (ZoomCombobox.SelectedIndex < ZoomCombobox.Items.Count - 1)
                ZoomCombobox.SelectedIndex += 1;
        }

        private void ZoomInButton_Click(object sender, EventArgs e)
        {
            if (ZoomCombobox.SelectedIndex > 0)
                ZoomCombobox.SelectedIndex -= 1;
        }

        private void ResetImageButton_Click(object sender, EventArgs e)
        {
            ZoomCombobox.SelectedItem = "100%";
            PreviewPicture.ResetPicture();
        }

        private void OpenReportButton_Click(object sender, EventArgs e)
        {
            if (OpenReport != null)
                OpenReport(sender, e);
        }

        private void ResetControlBoxStatus()
        {
            // When this changes the selection, the change handler zooms the picture to 100 before
            // the buttons are set below.
            ZoomCombobox.SelectedItem = "100%";
            OpenReportButton.Enabled = PreviewPicture.HasPicture;
            ZoomCombobox.Enabled = PreviewPicture.HasPicture;
            ZoomOutButton.Enabled = PreviewPicture.HasPicture && ZoomCombobox.SelectedIndex < ZoomCombobox.Items.Count - 1;
            ZoomInButton.Enabled = PreviewPicture.HasPicture && ZoomCombobox.SelectedIndex > 0;
            ResetImageButton.Enabled = PreviewPicture.HasPicture;
        }

        private void ZoomPicture(int zoomFactor)
        {
            PreviewPicture.ZoomFactor = zoomFactor;
        }

        private void PreviewPicture_OpenReport(object sender, EventArgs e)
        {
            // The sender passed on here is the preview panel, whereas the open button passes
            // itself.
            if (OpenReport != null)
                OpenReport(sender, e);
        }

        #endregion
    }
}
