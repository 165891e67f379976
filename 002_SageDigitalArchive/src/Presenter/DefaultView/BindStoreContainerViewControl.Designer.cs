namespace Sage.DigitalArchive.Presenter.DefaultView
{
    partial class BindStoreContainerViewControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.DataGridView itemsDataGridView;
        private System.Windows.Forms.Label linkTextLabel;
        private System.Windows.Forms.Label ContainerLinkTextLabel;
        private System.Windows.Forms.Label categoryLabel;
        private ListDropDown categoryListDropDown;
        private System.Windows.Forms.ContextMenuStrip categoryContextMenuStrip;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.Button reportButton;
        private System.Windows.Forms.OpenFileDialog importFileDialog;
        private System.Windows.Forms.DataGridViewImageColumn DocIconColumn;
        private System.Windows.Forms.DataGridViewLinkColumn DocNameColumn;
        private System.Windows.Forms.DataGridViewLinkColumn LinkTextColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn CategoryColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DocNotesColumn;
        private System.Windows.Forms.DataGridViewLinkColumn EditItemColumn;
        private System.Windows.Forms.DataGridViewLinkColumn UpdateItemColumn;
        private System.Windows.Forms.DataGridViewLinkColumn HistoryItemColumn;
        private System.Windows.Forms.DataGridViewLinkColumn RemoveItemColumn;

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
            System.Windows.Forms.DataGridViewCellStyle alternatingRowsStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowsDefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.linkTextLabel = new System.Windows.Forms.Label();
            this.ContainerLinkTextLabel = new System.Windows.Forms.Label();
            this.categoryLabel = new System.Windows.Forms.Label();
            this.categoryListDropDown = new ListDropDown();
            this.categoryContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.importButton = new System.Windows.Forms.Button();
            this.reportButton = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.itemsDataGridView = new System.Windows.Forms.DataGridView();
            this.DocIconColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.DocNameColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.LinkTextColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.CategoryColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DocNotesColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EditItemColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.UpdateItemColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.HistoryItemColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.RemoveItemColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.importFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itemsDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // linkTextLabel
            // 
            this.linkTextLabel.AutoSize = true;
            this.linkTextLabel.Location = new System.Drawing.Point(3, 9);
            this.linkTextLabel.Name = "linkTextLabel";
            this.linkTextLabel.Text = "{Entidade}";
            // 
            // ContainerLinkTextLabel
            // 
            this.ContainerLinkTextLabel.AutoSize = true;
            this.ContainerLinkTextLabel.Location = new System.Drawing.Point(70, 9);
            this.ContainerLinkTextLabel.Name = "ContainerLinkTextLabel";
            this.ContainerLinkTextLabel.Text = "...";
            // 
            // categoryLabel
            // 
            this.categoryLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.categoryLabel.Location = new System.Drawing.Point(250, 9);
            this.categoryLabel.Name = "categoryLabel";
            this.categoryLabel.Size = new System.Drawing.Size(80, 13);
            this.categoryLabel.Text = "{Categoria}";
            this.categoryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // categoryListDropDown
            // 
            this.categoryListDropDown.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.categoryListDropDown.ContextStrip = this.categoryContextMenuStrip;
            this.categoryListDropDown.Location = new System.Drawing.Point(332, 4);
            this.categoryListDropDown.Name = "categoryListDropDown";
            this.categoryListDropDown.Size = new System.Drawing.Size(180, 26);
            // 
            // importButton
            // 
            this.importButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.importButton.Location = new System.Drawing.Point(540, 4);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(90, 23);
            this.importButton.Text = "{Importar}";
            this.importButton.UseVisualStyleBackColor = true;
            // 
            // reportButton
            // 
            this.reportButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.reportButton.Location = new System.Drawing.Point(636, 4);
            this.reportButton.Name = "reportButton";
            this.reportButton.Size = new System.Drawing.Size(90, 23);
            this.reportButton.Text = "{Relatório}";
            this.reportButton.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.linkTextLabel);
            this.splitContainer1.Panel1.Controls.Add(this.ContainerLinkTextLabel);
            this.splitContainer1.Panel1.Controls.Add(this.categoryLabel);
            this.splitContainer1.Panel1.Controls.Add(this.categoryListDropDown);
            this.splitContainer1.Panel1.Controls.Add(this.importButton);
            this.splitContainer1.Panel1.Controls.Add(this.reportButton);
            this.splitContainer1.Panel1.Controls.Add(this.itemsDataGridView);
            this.splitContainer1.Panel2.Controls.Add(this.propertyGrid1);
            this.splitContainer1.Size = new System.Drawing.Size(734, 499);
            this.splitContainer1.SplitterDistance = 290;
            // 
            // itemsDataGridView
            // 
            this.itemsDataGridView.AllowUserToAddRows = false;
            this.itemsDataGridView.AllowUserToDeleteRows = false;
            this.itemsDataGridView.AllowUserToResizeRows = false;
            alternatingRowsStyle.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.itemsDataGridView.AlternatingRowsDefaultCellStyle = alternatingRowsStyle;
            this.itemsDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.itemsDataGridView.BackgroundColor = System.Drawing.Color.White;
            this.itemsDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.itemsDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.itemsDataGridView.ColumnHeadersHeight = 30;
            this.itemsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DocIconColumn,
            this.DocNameColumn,
            this.LinkTextColumn,
            this.CategoryColumn,
            this.DocNotesColumn,
            this.EditItemColumn,
            this.UpdateItemColumn,
            this.HistoryItemColumn,
            this.RemoveItemColumn});
            this.itemsDataGridView.GridColor = System.Drawing.SystemColors.Control;
            this.itemsDataGridView.Location = new System.Drawing.Point(0, 32);
            this.itemsDataGridView.MultiSelect = false;
            this.itemsDataGridView.Name = "itemsDataGridView";
            this.itemsDataGridView.ReadOnly = true;
            this.itemsDataGridView.RowHeadersVisible = false;
            rowsDefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.itemsDataGridView.RowsDefaultCellStyle = rowsDefaultCellStyle;
            this.itemsDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.itemsDataGridView.Size = new System.Drawing.Size(734, 258);
            // 
            // DocIconColumn
            // 
            this.DocIconColumn.HeaderText = "{Tipo}";
            this.DocIconColumn.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
            this.DocIconColumn.Name = "DocIconColumn";
            this.DocIconColumn.Width = 40;
            // 
            // DocNameColumn
            // 
            this.DocNameColumn.ActiveLinkColor = System.Drawing.Color.Purple;
            this.DocNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.DocNameColumn.HeaderText = "{Nome}";
            this.DocNameColumn.Name = "DocNameColumn";
            this.DocNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // LinkTextColumn
            // 
            this.LinkTextColumn.ActiveLinkColor = System.Drawing.Color.Purple;
            this.LinkTextColumn.Width = 160;
            this.LinkTextColumn.HeaderText = "{Registo}";
            this.LinkTextColumn.Name = "LinkTextColumn";
            this.LinkTextColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // CategoryColumn
            // 
            this.CategoryColumn.Width = 90;
            this.CategoryColumn.HeaderText = "{Categoria}";
            this.CategoryColumn.Name = "CategoryColumn";
            // 
            // DocNotesColumn
            // 
            this.DocNotesColumn.HeaderText = "{Notas}";
            this.DocNotesColumn.Name = "DocNotesColumn";
            // 
            // EditItemColumn
            // 
            this.EditItemColumn.Width = 70;
            this.EditItemColumn.HeaderText = "»";
            this.EditItemColumn.Name = "EditItemColumn";
            this.EditItemColumn.Text = "{Editar}";
            this.EditItemColumn.UseColumnTextForLinkValue = true;
            // 
            // UpdateItemColumn
            // 
            this.UpdateItemColumn.Width = 70;
            this.UpdateItemColumn.HeaderText = "«";
            this.UpdateItemColumn.Name = "UpdateItemColumn";
            this.UpdateItemColumn.Text = "{Actualizar}";
            this.UpdateItemColumn.UseColumnTextForLinkValue = true;
            // 
            // HistoryItemColumn
            // 
            this.HistoryItemColumn.Width = 70;
            this.HistoryItemColumn.HeaderText = "?";
            this.HistoryItemColumn.Name = "HistoryItemColumn";
            this.HistoryItemColumn.Text = "{Histórico}";
            this.HistoryItemColumn.UseColumnTextForLinkValue = true;
            // 
            // RemoveItemColumn
            // 
            this.RemoveItemColumn.Width = 70;
            this.RemoveItemColumn.HeaderText = "-";
            this.RemoveItemColumn.Name = "RemoveItemColumn";
            this.RemoveItemColumn.Text = "{Remover}";
            this.RemoveItemColumn.UseColumnTextForLinkValue = true;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid1.ToolbarVisible = false;
            // 
            // importFileDialog
            // 
            this.importFileDialog.RestoreDirectory = true;
            // 
            // BindStoreContainerViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "BindStoreContainerViewControl";
            this.Size = new System.Drawing.Size(734, 499);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.itemsDataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
