namespace Sage.DigitalArchive.Presenter.DefaultView
{
    partial class BindStoreContainerView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BindStoreContainerView));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.bindStoreContainerViewControl1 = new BindStoreContainerViewControl();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.bindStoreContainerViewControl1);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(740, 518);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "{Documentos}";
            // 
            // bindStoreContainerViewControl1
            // 
            this.bindStoreContainerViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bindStoreContainerViewControl1.Location = new System.Drawing.Point(3, 16);
            this.bindStoreContainerViewControl1.Name = "bindStoreContainerViewControl1";
            this.bindStoreContainerViewControl1.Size = new System.Drawing.Size(734, 499);
            this.bindStoreContainerViewControl1.TabIndex = 1;
            // 
            // BindStoreContainerView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(764, 542);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BindStoreContainerView";
            this.Text = "{Arquivo Digital}";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private BindStoreContainerViewControl bindStoreContainerViewControl1;
    }
}
