using System.Drawing;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace SyroLin.Certificates {
    partial class CertificateList {
        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            TreeNode treeNode1 = new TreeNode("Certificados");
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateList));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.CertificatesTree = new System.Windows.Forms.TreeView();
            this.Icons = new System.Windows.Forms.ImageList(this.components);
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.ButtonConfirm = new System.Windows.Forms.Button();
            this.ButtonImport = new System.Windows.Forms.Button();
            this.Details = new SyroLin.Certificates.CertificateDetails();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.CertificatesTree);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.Details);
            this.splitContainer1.Size = new System.Drawing.Size(632, 399);
            this.splitContainer1.SplitterDistance = 209;
            this.splitContainer1.TabIndex = 4;
            // 
            // CertificatesTree
            // 
            this.CertificatesTree.BackColor = System.Drawing.SystemColors.Window;
            this.CertificatesTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CertificatesTree.FullRowSelect = true;
            this.CertificatesTree.HideSelection = false;
            this.CertificatesTree.ImageIndex = 0;
            this.CertificatesTree.ImageList = this.Icons;
            this.CertificatesTree.Indent = 19;
            this.CertificatesTree.Location = new System.Drawing.Point(0, 0);
            this.CertificatesTree.Name = "CertificatesTree";
            treeNode1.Name = "";
            treeNode1.Text = "Certificados";
            this.CertificatesTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.CertificatesTree.SelectedImageIndex = 0;
            this.CertificatesTree.ShowPlusMinus = false;
            this.CertificatesTree.ShowRootLines = false;
            this.CertificatesTree.Size = new System.Drawing.Size(209, 399);
            this.CertificatesTree.TabIndex = 1;
            this.CertificatesTree.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.CertificatesTree_BeforeCollapse);
            this.CertificatesTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.CertificatesTree_AfterSelect);
            // 
            // Icons
            // 
            this.Icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Icons.ImageStream")));
            this.Icons.TransparentColor = System.Drawing.Color.Fuchsia;
            this.Icons.Images.SetKeyName(0, "");
            this.Icons.Images.SetKeyName(1, "");
            this.Icons.Images.SetKeyName(2, "");
            this.Icons.Images.SetKeyName(3, "");
            this.Icons.Images.SetKeyName(4, "");
            this.Icons.Images.SetKeyName(5, "");
            this.Icons.Images.SetKeyName(6, "");
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(545, 405);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 5;
            this.ButtonCancel.Text = "C&ancelar";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // ButtonConfirm
            // 
            this.ButtonConfirm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonConfirm.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonConfirm.Location = new System.Drawing.Point(464, 405);
            this.ButtonConfirm.Name = "ButtonConfirm";
            this.ButtonConfirm.Size = new System.Drawing.Size(75, 23);
            this.ButtonConfirm.TabIndex = 6;
            this.ButtonConfirm.Text = "&Confirmar";
            this.ButtonConfirm.UseVisualStyleBackColor = true;
            // 
            // ButtonImport
            // 
            this.ButtonImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ButtonImport.Location = new System.Drawing.Point(12, 405);
            this.ButtonImport.Name = "ButtonImport";
            this.ButtonImport.Size = new System.Drawing.Size(75, 23);
            this.ButtonImport.TabIndex = 7;
            this.ButtonImport.Text = "&Importar";
            this.ButtonImport.UseVisualStyleBackColor = true;
            // 
            // Details
            // 
            this.Details.Certificate = null;
            this.Details.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Details.Location = new System.Drawing.Point(0, 0);
            this.Details.Name = "Details";
            this.Details.Size = new System.Drawing.Size(419, 399);
            this.Details.TabIndex = 0;
            // 
            // CertificateList
            // 
            this.AcceptButton = this.ButtonConfirm;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(632, 435);
            this.Controls.Add(this.ButtonImport);
            this.Controls.Add(this.ButtonConfirm);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.splitContainer1);
            this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Location = new System.Drawing.Point(206, 133);
            this.Name = "CertificateList";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Escolher certificado digital";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private CertificateDetails Details;
        private SplitContainer splitContainer1;
        private TreeView CertificatesTree;
        private System.Windows.Forms.ImageList Icons;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button ButtonConfirm;
        private System.Windows.Forms.Button ButtonImport;
    }
}
