/*
 * Shows one DocStore's containers in a read-only grid and treats the container of the last entered
 * row as the current selection, showing its translated properties in a property grid. Bind must
 * run first: it saves the store and translator, builds a DataTable of containers behind a DataView
 * sorted by link text, and listens for the store's container-list changes. Clicks on the link,
 * import or remove columns raise ViewContainer, ImportItem (after a file is chosen) or
 * RemoveContainer for the current container. A list change either updates one row's item count or
 * drops the rows whose container has left the store.
 */
namespace Sage.DigitalArchive.Presenter.DefaultView
{
    using System;
    using System.Data;
    using System.Windows.Forms;

    using Sage.DigitalArchive;
    using Sage.DigitalArchive.Model;

    /// <summary>
    /// Html <see cref="DocStore"/> view representation.
    /// </summary>
    internal partial class BindStoreViewControl : UserControl
    {
        /// <summary>
        /// Set by Bind; it supplies the rows and the membership check used when rows are dropped.
        /// </summary>
        private DocStore _currentStore { get; set; }


        /// <summary>
        /// Set each time a row is entered, and every raised event carries this value, so it stays
        /// null until the grid has entered a row.
        /// </summary>
        private DocStoreContainer _currentContainer { get; set; }

        /// <summary>
        /// Set by Bind and used to build the property-grid object, so RowEnter relies on Bind
        /// having run.
        /// </summary>
        private IDocStoreTranslator _translator { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="BindStoreViewControl"/> class.
    /// </summary>
        public BindStoreViewControl()
        {
            InitializeComponent();
            // RowEnter fires before a content click on a newly chosen row, so the click acts on
            // that row's container.
            this.containersDataGridView.RowEnter += new DataGridViewCellEventHandler(containersDataGridView_RowEnter);
            this.containersDataGridView.CellContentClick += new DataGridViewCellEventHandler(containersDataGridView_CellContentClick);
            this.containersDataGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(containersDataGridView_RowsRemoved);
            this.importFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(importFileDialog_FileOk);
        }

        internal event ViewContainerEventHandler ViewContainer;

        internal event ImportItemEventHandler ImportItem;

        internal event RemoveContainerEventHandler RemoveContainer;

        /// <summary>
        /// Bind the view with a specific <see cref="DocStore"/> to be presented.
        /// </summary>
        /// <param name="store"><see cref="DocStore"/> to be presented</param>
        public void Bind(DocStore store, IDocStoreTranslator translator)
        {
            bindUI(store, translator);
        }

        internal void OnViewContainer()
        {
            // Carries whatever container the last entered row held; listeners must be attached
            // before any click, since the event is invoked directly.
            this.ViewContainer(this, new ViewContainerEventArgs(_currentContainer));
        }

        internal void OnRemoveContainer()
        {
            RemoveContainerEventArgs args = new RemoveContainerEventArgs(_currentContainer);
            RemoveContainer(this, args);
        }

        internal void OnImportItem()
        {
            // Only opens the picker; ImportItem is raised from the FileOk handler, so cancelling
            // the dialog raises nothing.
            this.importFileDialog.ShowDialog();
        }

        void containersDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Columns are matched by their designer names; clicks on the check box or count
            // columns fall through and do nothing.
            if (e.ColumnIndex == this.containersDataGridView.Columns["LinkTextColumn"].Index)
            {
                OnViewContainer();

            }
            else if (e.ColumnIndex == this.containersDataGridView.Columns["ImportItemColumn"].Index)
            {
                OnImportItem();
            }
            else if (e.ColumnIndex == this.containersDataGridView.Columns["RemoveContainerColumn"].Index)
            {
                OnRemoveContainer();
            }
        }

        void containersDataGridView_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
                // The grid's data source is the DataView, so each bound item is a DataRowView;
                // ItemArray[0] is the Container column because createContainersDataTable adds it
                // first. While a row is being removed, Mono's grid enters a row with no bound item
                // (RowsRemoved enters the current row afterwards).
                if (containersDataGridView.Rows[e.RowIndex].DataBoundItem == null) return;
                DataRow row = ((DataRowView)containersDataGridView.Rows[e.RowIndex].DataBoundItem).Row;
                _currentContainer = (DocStoreContainer)row.ItemArray[0];
                this.propertyGrid1.SelectedObject = this._translator.GetPropertyGridStoreContainer(_currentContainer);
        }

        void containersDataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // Rows leave the grid when a DataRowView is deleted; once the last one goes, the stale
            // object is cleared from the property grid, otherwise the current row is entered again.
            if (((DataGridView)sender).Rows.Count == 0)
            {
                this.propertyGrid1.SelectedObject = null;
            }
            else if (containersDataGridView.CurrentRow != null)
            {
                containersDataGridView_RowEnter(sender, new DataGridViewCellEventArgs(0, containersDataGridView.CurrentRow.Index));
            }
        }

        void store_ContainersListChanged(object sender, ContainersListChangedEventArgs e)
        {
            // A null container means containers left the store, so every row whose container is no
            // longer in it is deleted; otherwise only that container's item count is refreshed.
            if (e.Container == null)
            {
                removeContainersDataView();
                return;
            }
            refreshContainersDataView(e.Container);
        }

        void importFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // FileOk fires only after a file is accepted, so the event carries the chosen path and
            // the container that is current at that moment.
            ImportItem(this, new ImportItemEventArgs(_currentContainer, importFileDialog.FileName));
        }

        void bindUI(DocStore store, IDocStoreTranslator translator)
        {
            _currentStore = store;
            _translator = translator;
            // The label's current text serves as both the translation key and its fallback, and a
            // colon is appended.
            this.linkTextLabel.Text = DefaultDocStoreTranslator.Translate(translator, linkTextLabel.Text, linkTextLabel.Text) + ":";
            this.StoreLinkTextLabel.Text = store.LinkText;
            bindStoreContainersToDataGridView();
            // Subscribed after the grid is filled, so change notifications always find a data view
            // to update.
            store.ContainersListChanged += new ContainersListChangedEventHandler(store_ContainersListChanged);
        }

        void bindStoreContainersToDataGridView()
        {
            // With automatic columns off, only the designer's columns appear; DataPropertyName
            // maps three of them to table columns, which leaves the Container and ContainerGUID
            // columns hidden.
            this.containersDataGridView.AutoGenerateColumns = false;
            this.containersDataGridView.Columns["IsNewColumn"].DataPropertyName = "IsNew";
            this.containersDataGridView.Columns["LinkTextColumn"].DataPropertyName = "LinkText";
            this.containersDataGridView.Columns["TotalItemsColumn"].DataPropertyName = "TotalItems";
            // The remove link also carries its text as data, for grids that ignore
            // UseColumnTextForLinkValue (Mono's).
            this.containersDataGridView.Columns["RemoveContainerColumn"].DataPropertyName = "RemoveContainer";
            DefaultDocStoreTranslator.Translate(_translator, this.containersDataGridView);
            this.containersDataGridView.DataSource = createContainersDataView();
        }

        DataTable createContainersDataTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Container", typeof(DocStoreContainer));
            dt.Columns.Add("ContainerGUID", typeof(string));
            dt.Columns.Add("IsNew", typeof(bool));
            dt.Columns.Add("LinkText", typeof(string));
            dt.Columns.Add("TotalItems", typeof(int));
            dt.Columns.Add("RemoveContainer", typeof(string));
            // The GUID text is the primary key, so two containers with the same GUID make Rows.Add
            // throw while filling.
            dt.PrimaryKey = new DataColumn[] { dt.Columns["ContainerGUID"] };
            return dt;
        }

        DataView createContainersDataView()
        {
            DataTable dt = createContainersDataTable();
            fillContainersDataView(dt);
            // Sorting by link text shows rows "Beta", "Alpha" as Alpha, Beta; the grid's automatic
            // column sorting can change this order later.
            return new DataView(dt) { Sort = "LinkText ASC" };
        }

        DataView containersDataView
        {
            get
            {
                // This cast is only meaningful after binding has set the data source.
                return (DataView)this.containersDataGridView.DataSource;
            }
        }

        DataTable containersDataTable
        {
            get
            {
                return containersDataView.Table;
            }
        }

        void fillContainersDataView(DataTable containersDataTable)
        {
            // Clearing first lets the same table be refilled without duplicate keys.
            containersDataTable.Clear();
            foreach (DocStoreContainer container in _currentStore.Containers)
            {
                // Values follow the column order from createContainersDataTable; the GUID is
                // stored as text, which is the key used for lookups.
                containersDataTable.Rows.Add(container, container.GUID.ToString(), container.IsNew, container.LinkText, container.TotalItems, RemoveContainerColumn.Text);
            }
        }

        void refreshContainersDataView()
        {
            fillContainersDataView(this.containersDataTable);
        }

        void refreshContainersDataView(DocStoreContainer container)
        {
            // Rows are matched by GUID text, so a different container object with the same GUID
            // still finds its row.
            DataRowView row = findContainersDataView(container);
            if (row != null)
            {
                // Only TotalItems is copied, and the other values keep what the row held at fill
                // time; both grids are redrawn so the count and the property view agree.
                row["TotalItems"] = container.TotalItems;
                containersDataGridView.Refresh();
                propertyGrid1.Refresh();
            }
            
        }

        DataRowView findContainersDataView(DocStoreContainer container)
        {
            // A linear scan over the view in sort order; it returns null when no row has the
            // container's GUID.
            foreach (DataRowView rv in this.containersDataView)
            {
                if (rv["ContainerGUID"].ToString().Equals(container.GUID.ToString()))
                {
                    return rv;
                }
            }
            return null;
        }

        void removeContainersDataView(DocStoreContainer container)
        {
            DataRowView rv = findContainersDataView(container);
            if (rv != null)
            {
                // Deleting the row removes it from the view and the grid, which raises
                // RowsRemoved.
                rv.Delete();
            }
        }

        void removeContainersDataView()
        {
            foreach (DataRowView rv in this.containersDataView)
            {
                // Each row's stored container object is checked against the store's current list.
                if (!this._currentStore.Containers.Contains((DocStoreContainer)rv["Container"]))
                {
                    rv.Delete();
                }
            }
        }
    }
}
