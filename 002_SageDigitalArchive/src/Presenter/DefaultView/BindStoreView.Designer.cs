namespace Sage.DigitalArchive.Presenter.DefaultView
{
    partial class BindStoreView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BindStoreView));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.bindStoreViewControl1 = new BindStoreViewControl();
            this.importFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.bindStoreViewControl1);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(667, 430);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "{Entidades}";
            // 
            // bindStoreViewControl1
            // 
            this.bindStoreViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bindStoreViewControl1.Location = new System.Drawing.Point(3, 16);
            this.bindStoreViewControl1.Name = "bindStoreViewControl1";
            this.bindStoreViewControl1.Size = new System.Drawing.Size(661, 411);
            this.bindStoreViewControl1.TabIndex = 0;
            // 
            // importFileDialog
            // 
            this.importFileDialog.RestoreDirectory = true;
            // 
            // BindStoreView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(691, 454);
            this.Controls.Add(this.groupBox2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BindStoreView";
            this.Text = "{Arquivo Digital}";
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox2;
        private BindStoreViewControl bindStoreViewControl1;
        private System.Windows.Forms.OpenFileDialog importFileDialog;
    }
}
