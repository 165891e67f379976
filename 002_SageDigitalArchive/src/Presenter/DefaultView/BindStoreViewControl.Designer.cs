namespace Sage.DigitalArchive.Presenter.DefaultView
{
    partial class BindStoreViewControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.DataGridView containersDataGridView;
        private System.Windows.Forms.Label StoreLinkTextLabel;
        private System.Windows.Forms.OpenFileDialog importFileDialog;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsNewColumn;
        private System.Windows.Forms.DataGridViewLinkColumn LinkTextColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TotalItemsColumn;
        private System.Windows.Forms.DataGridViewLinkColumn ImportItemColumn;
        private System.Windows.Forms.DataGridViewLinkColumn RemoveContainerColumn;
        private System.Windows.Forms.Label linkTextLabel;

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
            System.Windows.Forms.DataGridViewCellStyle alternatingRowsStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle defaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowsDefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle totalItemsCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.linkTextLabel = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.StoreLinkTextLabel = new System.Windows.Forms.Label();
            this.containersDataGridView = new System.Windows.Forms.DataGridView();
            this.IsNewColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.LinkTextColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.TotalItemsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ImportItemColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.RemoveContainerColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.importFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.containersDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // linkTextLabel
            // 
            this.linkTextLabel.AutoSize = true;
            this.linkTextLabel.Location = new System.Drawing.Point(3, 9);
            this.linkTextLabel.Name = "linkTextLabel";
            this.linkTextLabel.Size = new System.Drawing.Size(51, 13);
            this.linkTextLabel.TabIndex = 8;
            this.linkTextLabel.Text = "{Arquivo}";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.AutoScroll = true;
            this.splitContainer1.Panel1.Controls.Add(this.StoreLinkTextLabel);
            this.splitContainer1.Panel1.Controls.Add(this.containersDataGridView);
            this.splitContainer1.Panel1.Controls.Add(this.linkTextLabel);
            this.splitContainer1.Panel2.Controls.Add(this.propertyGrid1);
            this.splitContainer1.Size = new System.Drawing.Size(666, 392);
            this.splitContainer1.SplitterDistance = 213;
            this.splitContainer1.TabIndex = 13;
            // 
            // StoreLinkTextLabel
            // 
            this.StoreLinkTextLabel.AutoSize = true;
            this.StoreLinkTextLabel.Location = new System.Drawing.Point(55, 9);
            this.StoreLinkTextLabel.Name = "StoreLinkTextLabel";
            this.StoreLinkTextLabel.Size = new System.Drawing.Size(16, 13);
            this.StoreLinkTextLabel.TabIndex = 11;
            this.StoreLinkTextLabel.Text = "...";
            // 
            // containersDataGridView
            // 
            this.containersDataGridView.AllowUserToAddRows = false;
            this.containersDataGridView.AllowUserToDeleteRows = false;
            this.containersDataGridView.AllowUserToResizeRows = false;
            alternatingRowsStyle.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.containersDataGridView.AlternatingRowsDefaultCellStyle = alternatingRowsStyle;
            this.containersDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.containersDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.containersDataGridView.BackgroundColor = System.Drawing.Color.White;
            this.containersDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.containersDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.containersDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Sunken;
            this.containersDataGridView.ColumnHeadersHeight = 30;
            this.containersDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.containersDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IsNewColumn,
            this.LinkTextColumn,
            this.TotalItemsColumn,
            this.ImportItemColumn,
            this.RemoveContainerColumn});
            defaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
            defaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            defaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            defaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            defaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.containersDataGridView.DefaultCellStyle = defaultCellStyle;
            this.containersDataGridView.GridColor = System.Drawing.SystemColors.Control;
            this.containersDataGridView.Location = new System.Drawing.Point(0, 35);
            this.containersDataGridView.MultiSelect = false;
            this.containersDataGridView.Name = "containersDataGridView";
            this.containersDataGridView.ReadOnly = true;
            this.containersDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Sunken;
            rowsDefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            rowsDefaultCellStyle.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.containersDataGridView.RowsDefaultCellStyle = rowsDefaultCellStyle;
            // Tall enough for the padded text, which grids that do not grow their rows (Mono's) hide.
            this.containersDataGridView.RowTemplate.Height = 30;
            this.containersDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.containersDataGridView.Size = new System.Drawing.Size(666, 176);
            this.containersDataGridView.TabIndex = 10;
            // 
            // IsNewColumn
            // 
            this.IsNewColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.IsNewColumn.HeaderText = "{Novo}";
            this.IsNewColumn.Name = "IsNewColumn";
            this.IsNewColumn.ReadOnly = true;
            this.IsNewColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.IsNewColumn.Visible = false;
            this.IsNewColumn.Width = 66;
            // 
            // LinkTextColumn
            // 
            this.LinkTextColumn.ActiveLinkColor = System.Drawing.Color.Purple;
            this.LinkTextColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.LinkTextColumn.HeaderText = "{Entidade}";
            this.LinkTextColumn.Name = "LinkTextColumn";
            this.LinkTextColumn.ReadOnly = true;
            this.LinkTextColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // TotalItemsColumn
            // 
            this.TotalItemsColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            totalItemsCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.TotalItemsColumn.DefaultCellStyle = totalItemsCellStyle;
            this.TotalItemsColumn.HeaderText = "{Documentos}";
            this.TotalItemsColumn.Name = "TotalItemsColumn";
            this.TotalItemsColumn.ReadOnly = true;
            this.TotalItemsColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // ImportItemColumn
            // 
            this.ImportItemColumn.ActiveLinkColor = System.Drawing.Color.Purple;
            this.ImportItemColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ImportItemColumn.HeaderText = "«";
            this.ImportItemColumn.Name = "ImportItemColumn";
            this.ImportItemColumn.ReadOnly = true;
            this.ImportItemColumn.Text = "{Importar}";
            this.ImportItemColumn.ToolTipText = "mportar o conteúdo de um ficheiro para o Arquivo Digital desta Entidade";
            this.ImportItemColumn.UseColumnTextForLinkValue = true;
            this.ImportItemColumn.Visible = false;
            this.ImportItemColumn.Width = 19;
            // 
            // RemoveContainerColumn
            // 
            this.RemoveContainerColumn.ActiveLinkColor = System.Drawing.Color.Purple;
            // A set width: Mono's grid sizes AllCells columns before the rows are bound, to the header.
            this.RemoveContainerColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.RemoveContainerColumn.HeaderText = "-";
            this.RemoveContainerColumn.Name = "RemoveContainerColumn";
            this.RemoveContainerColumn.ReadOnly = true;
            this.RemoveContainerColumn.Text = "{Remover}";
            this.RemoveContainerColumn.ToolTipText = "Remover todos os items da Entidade no Arquivo Digital  (Operação irreverssível)";
            this.RemoveContainerColumn.UseColumnTextForLinkValue = true;
            this.RemoveContainerColumn.Width = 70;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            // Not categorized: Mono's grid files the rows under the row captioned as their category ("Entidade").
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.propertyGrid1.Size = new System.Drawing.Size(666, 175);
            this.propertyGrid1.TabIndex = 12;
            // 
            // importFileDialog
            // 
            this.importFileDialog.RestoreDirectory = true;
            // 
            // BindStoreViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "BindStoreViewControl";
            this.Size = new System.Drawing.Size(666, 392);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.containersDataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
