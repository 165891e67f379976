using System.Windows.Forms;
namespace SyroLin.Certificates
{
    partial class CertificateDetails
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.FieldList = new System.Windows.Forms.ListView();
            this.ColumnField = new System.Windows.Forms.ColumnHeader();
            this.ColumnValue = new System.Windows.Forms.ColumnHeader();
            this.FieldValue = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // FieldList
            // 
            this.FieldList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnField,
            this.ColumnValue});
            this.FieldList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FieldList.FullRowSelect = true;
            this.FieldList.HideSelection = false;
            this.FieldList.MultiSelect = false;
            this.FieldList.Name = "FieldList";
            this.FieldList.TabIndex = 0;
            this.FieldList.View = System.Windows.Forms.View.Details;
            this.FieldList.SelectedIndexChanged += new System.EventHandler(this.FieldList_SelectedIndexChanged);
            // 
            // ColumnField
            // 
            this.ColumnField.Text = "Campo";
            this.ColumnField.Width = 150;
            // 
            // ColumnValue
            // 
            this.ColumnValue.Text = "Valor";
            this.ColumnValue.Width = 360;
            // 
            // FieldValue
            // 
            this.FieldValue.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.FieldValue.Multiline = true;
            this.FieldValue.Name = "FieldValue";
            this.FieldValue.ReadOnly = true;
            this.FieldValue.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.FieldValue.Size = new System.Drawing.Size(419, 110);
            this.FieldValue.TabIndex = 1;
            // 
            // CertificateDetails
            // 
            this.Controls.Add(this.FieldList);
            this.Controls.Add(this.FieldValue);
            this.Name = "CertificateDetails";
            this.Size = new System.Drawing.Size(419, 399);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private ListView FieldList;
        private ColumnHeader ColumnField;
        private ColumnHeader ColumnValue;
        private TextBox FieldValue;
    }
}
