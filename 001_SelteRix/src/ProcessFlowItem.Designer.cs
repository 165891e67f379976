namespace SelteRix
{
	partial class ProcessFlowItem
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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Icon = new System.Windows.Forms.PictureBox();
			this.Caption = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.Icon)).BeginInit();
			this.SuspendLayout();
			// 
			// Icon
			// 
			this.Icon.Location = new System.Drawing.Point(16, 0);
			this.Icon.Name = "Icon";
			this.Icon.Size = new System.Drawing.Size(32, 32);
			this.Icon.TabIndex = 0;
			this.Icon.TabStop = false;
			// 
			// Caption
			// 
			this.Caption.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.Caption.Location = new System.Drawing.Point(-3, 35);
			this.Caption.Name = "Caption";
			this.Caption.Size = new System.Drawing.Size(68, 30);
			this.Caption.TabIndex = 1;
			this.Caption.Text = "label1";
			// 
			// ProcessFlowItem
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Caption);
			this.Controls.Add(this.Icon);
			this.Name = "ProcessFlowItem";
			this.Size = new System.Drawing.Size(65, 65);
			((System.ComponentModel.ISupportInitialize)(this.Icon)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.PictureBox Icon;
		private System.Windows.Forms.Label Caption;
	}
}
