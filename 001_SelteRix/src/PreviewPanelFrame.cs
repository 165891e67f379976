/*
 * Panel frame that shows its content in a white client panel filling the control, with a title
 * label that starts hidden. Name reads and writes the label text, SupportsRefresh is always false,
 * and Client hands out the inner panel for callers to fill.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SelteRix
{
    public class PreviewPanelFrame : UserControl, IPanelFrame
    {
        // Single shared text font, for most cases
        public static Font Arial975;
        public static Font Arial9;
        public static Font Arial7;
        public static Font Arial6;

        public PreviewPanelFrame()
        {
            InitializeComponent();

            // The first instance creates the shared fonts and later instances reuse them; a null
            // Arial975 is the only check.
            if (Arial975 == null)
            {
                Arial975 = new Font("Arial", 9.75f);
                Arial9 = new Font("Arial", 9f);
                Arial7 = new Font("Arial", 7f);
                Arial6 = new Font("Arial", 6f);
            }
        }

        #region IPanelFrame members

        /// <summary>
        /// Because this property hides Control.Name, the this.Name assignment in
        /// InitializeComponent sets the title text.
        /// </summary>
        public string Name
        {
            get { return Title.Text; }
            set { Title.Text = value; }
        }

        public bool SupportsRefresh
        {
            get { return false; }
            set { }
        }

        public Panel Client
        {
            get { return this.ClientArea; }
        }

        #endregion

        private void PreviewPanelFrame_Resize(object sender, EventArgs e)
        {
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            this.Title = new System.Windows.Forms.Label();
            this.ClientArea = new System.Windows.Forms.Panel();
            this.ClientArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // Title
            // 
            this.Title.AutoSize = true;
            this.Title.BackColor = System.Drawing.Color.White;
            this.Title.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Title.ForeColor = System.Drawing.Color.DimGray;
            this.Title.Location = new System.Drawing.Point(4, 4);
            this.Title.Name = "Title";
            this.Title.Size = new System.Drawing.Size(0, 16);
            this.Title.TabIndex = 2;
            this.Title.Visible = false;
            // 
            // ClientArea
            // 
            this.ClientArea.BackColor = System.Drawing.Color.White;
            this.ClientArea.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientArea.Controls.Add(this.Title);
            this.ClientArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ClientArea.Location = new System.Drawing.Point(0, 0);
            this.ClientArea.Margin = new System.Windows.Forms.Padding(0);
            this.ClientArea.Name = "ClientArea";
            this.ClientArea.Size = new System.Drawing.Size(402, 302);
            this.ClientArea.TabIndex = 5;
            // 
            // PreviewPanelFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ClientArea);
            this.Name = "PreviewPanelFrame";
            this.Size = new System.Drawing.Size(402, 302);
            this.Resize += new System.EventHandler(this.PreviewPanelFrame_Resize);
            this.ClientArea.ResumeLayout(false);
            this.ClientArea.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label Title;
        private System.Windows.Forms.Panel ClientArea;

        #endregion
    }
}
