/*
 * Shows one container's documents, all of them or only those of one item correlation, in a
 * read-only grid, with the properties of the selected document in a property grid through the
 * translator's wrapper. Bind must run first: it saves the container, the filter and the
 * translator, translates the captions, fills a DataTable of documents behind a sorted DataView
 * and listens for the store's list changes. Link columns act on their row's document: the name
 * views it, the record filters by its correlation, and the edit, update, history and remove links
 * do what they say; the buttons import a file and show the history of the whole list. Property
 * edits and categories picked through the ListDropDown raise UpdateItem; a unique category already
 * used by another document of the same record is refused. Copies exported for editing are watched
 * by a DocSourceWatcher, and OnCheckDirty offers to update a document whose copy was changed.
 */
namespace Sage.DigitalArchive.Presenter.DefaultView
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;

    using Sage.DigitalArchive.Model;

    internal partial class BindStoreContainerViewControl : UserControl
    {
        private DocStoreContainer _container;

        /// <summary>
        /// Null when the whole container is shown; otherwise only its documents of this
        /// correlation are listed, and imports are tied to it.
        /// </summary>
        private string _itemCorrelationID;
        private string _itemCorrelationDescription;

        private IDocStoreTranslator _translator;

        /// <summary>
        /// The document of the row last entered or clicked; every action acts on it.
        /// </summary>
        private DocStoreItem _currentItem;

        /// <summary>
        /// Set while the import dialog chooses the file that replaces this document's contents.
        /// </summary>
        private DocStoreItem _updatingItem;

        private DocSourceWatcher _watcher;

        /// <summary>
        /// Documents exported for editing, whose copies the watcher follows.
        /// </summary>
        private List<DocStoreItem> _editedItems = new List<DocStoreItem>();

        private bool _refreshing;

        internal event ViewItemEventHandler ViewItem;
        internal event FilterItemEventHandler FilterItem;
        internal event RemoveItemEventHandler RemoveItem;
        internal event UpdateItemEventHandler UpdateItem;
        internal event ExportItemEventHandler ExportItem;
        internal event ImportItemEventHandler ImportItem;

        public BindStoreContainerViewControl()
        {
            InitializeComponent();
            this.itemsDataGridView.RowEnter += new DataGridViewCellEventHandler(itemsDataGridView_RowEnter);
            this.itemsDataGridView.CellContentClick += new DataGridViewCellEventHandler(itemsDataGridView_CellContentClick);
            this.propertyGrid1.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid1_PropertyValueChanged);
            this.categoryListDropDown.LinkClicked += new LinkLabelLinkClickedEventHandler(categoryListDropDown_LinkClicked);
            this.importButton.Click += new EventHandler(importButton_Click);
            this.reportButton.Click += new EventHandler(reportButton_Click);
            this.importFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(importFileDialog_FileOk);
            this.Disposed += new EventHandler(BindStoreContainerViewControl_Disposed);
        }

        public void Bind(DocStoreContainer container, IDocStoreTranslator translator)
        {
            Bind(container, null, null, translator);
        }

        public void Bind(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription, IDocStoreTranslator translator)
        {
            _container = container;
            _itemCorrelationID = itemCorrelationID;
            _itemCorrelationDescription = itemCorrelationDescription;
            _translator = translator;
            _watcher = new DocSourceWatcher(container);
            _watcher.DocSourceChanged += new DocSourceWatcher.DocSourceChangedEventHandler(watcher_DocSourceChanged);

            this.linkTextLabel.Text = DefaultDocStoreTranslator.Translate(translator, linkTextLabel.Text, linkTextLabel.Text) + ":";
            this.ContainerLinkTextLabel.Text = container.LinkText;
            if (itemCorrelationID != null)
                this.ContainerLinkTextLabel.Text += " > " + DocBase.GetLinkText(itemCorrelationID, itemCorrelationDescription);
            this.categoryLabel.Text = DefaultDocStoreTranslator.Translate(translator, categoryLabel.Text, categoryLabel.Text) + ":";
            this.importButton.Text = DefaultDocStoreTranslator.Translate(translator, importButton.Text, importButton.Text);
            this.reportButton.Text = DefaultDocStoreTranslator.Translate(translator, reportButton.Text, reportButton.Text);

            bindItemsToDataGridView();
            // Subscribed after the first fill, which loads the container's items and raises list
            // changes of its own.
            container.Store.ContainersListChanged += new ContainersListChangedEventHandler(store_ContainersListChanged);
        }

        /// <summary>
        /// The documents shown: the container's, or those of the item correlation.
        /// </summary>
        DocStoreItems containerItems
        {
            get
            {
                if (_itemCorrelationID == null)
                    return _container.Items;

                return _container.Items.FindByCorrelationID(_itemCorrelationID);
            }
        }

        internal void OnViewItem()
        {
            this.ViewItem(this, new ViewItemEventArgs(_currentItem));
            refreshItems();
        }

        internal void OnFilterItem()
        {
            this.FilterItem(this, new FilterItemEventArgs(_container, _currentItem.CorrelationID, _currentItem.CorrelationDescription));
        }

        internal void OnRemoveItem()
        {
            this.RemoveItem(this, new RemoveItemEventArgs(_currentItem));
        }

        /// <summary>
        /// Saves the current document's properties.
        /// </summary>
        internal void OnUpdateItem()
        {
            this.UpdateItem(this, new UpdateItemEventArgs(_currentItem));
            refreshItems();
        }

        /// <summary>
        /// Only opens the picker; the import happens when a file is accepted.
        /// </summary>
        internal void OnImportItem()
        {
            _updatingItem = null;
            this.importFileDialog.FileName = string.Empty;
            this.importFileDialog.ShowDialog();
        }

        /// <summary>
        /// Imports the file as a new document of the list, or as the new contents of updatingItem.
        /// </summary>
        internal void OnImportItem(string file, DocStoreItem updatingItem)
        {
            this.ImportItem(this, new ImportItemEventArgs(_container, file, _itemCorrelationID ?? string.Empty, _itemCorrelationDescription ?? string.Empty, updatingItem));
            refreshItems();
        }

        /// <summary>
        /// Exports the current document for editing, to its last edited copy or else to the temp
        /// folder, watches the copy and opens it.
        /// </summary>
        internal void OnExportItem()
        {
            DocStoreItem item = _currentItem;

            if (!ask("{EXPORTAR EDIÇÃO?}", item.DocName))
                return;

            string file = File.Exists(item.LastDocExportFile) ? item.LastDocExportFile : Path.Combine(Path.GetTempPath(), item.DocName);
            bool updateFile = true;

            // An existing copy that is newer or bigger than the archived document is only
            // replaced when the user agrees; otherwise it is kept and edited as it is.
            if (File.Exists(file))
            {
                FileInfo copy = new FileInfo(file);
                if (copy.LastWriteTime > item.DocDate)
                    updateFile = ask("{EDITAR ITEM MAIS RECENTE?}", item.DocName, copy.LastWriteTime, item.DocDate);
                else if (copy.Length > item.DocSize)
                    updateFile = ask("{EDITAR ITEM MAIS PEQUENO?}", item.DocName, copy.Length, item.DocSize);
            }

            this.ExportItem(this, new ExportItemEventArgs(item, file, updateFile, true));

            // A fresh copy carries the document's date, so only a later edit makes it newer.
            if (updateFile && File.Exists(file))
                File.SetLastWriteTime(file, item.DocDate);

            if (File.Exists(item.LastDocExportFile) && !_editedItems.Contains(item))
            {
                _editedItems.Add(item);
                _watcher.Add(item);
            }

            try
            {
                System.Diagnostics.Process.Start(file);
            }
            catch (Exception ex)
            {
                Console.WriteLine(this.ToString() + ":" + ex.Message);
            }

            refreshItems();
        }

        /// <summary>
        /// Updates the current document from its edited copy (or its source); without one, the
        /// picker chooses the file.
        /// </summary>
        internal void OnUpdateItemFromFile()
        {
            string file = _currentItem.DocEditSource;

            if (!File.Exists(file))
            {
                _updatingItem = _currentItem;
                this.importFileDialog.FileName = _currentItem.DocName;
                this.importFileDialog.ShowDialog();
                return;
            }

            if (confirmUpdate(_currentItem, file))
                OnImportItem(file, _currentItem);
        }

        /// <summary>
        /// Shows the history of one document, or of the listed documents when item is null.
        /// </summary>
        internal void OnViewHistory(DocStoreItem item)
        {
            BindStoreReportView frm = new BindStoreReportView(_container, _itemCorrelationID, _itemCorrelationDescription, item, _translator);
            frm.Show(this.FindForm());
        }

        /// <summary>
        /// Offers to update each document whose copy the watcher saw changed since it was exported.
        /// </summary>
        internal void OnCheckDirty()
        {
            if (_watcher == null || !_watcher.HasChanges)
                return;

            _watcher.Clear();

            foreach (DocStoreItem item in _editedItems.ToArray())
            {
                if (item.DocEditSourceWasModified()
                    && ask("{ACTUALIZAR ITEM ALTERADO?}", item.DocName, item.DocEditSourceLastModified()))
                {
                    OnImportItem(item.DocEditSource, item);
                }
            }

            watchEditedItems();
        }

        void watchEditedItems()
        {
            _watcher.Clear();
            _editedItems.RemoveAll(delegate(DocStoreItem i) { return _container.Items.FindByGUID(i.GUID) == null || !File.Exists(i.LastDocExportFile); });

            foreach (DocStoreItem item in _editedItems)
            {
                _watcher.Add(item);
            }
        }

        /// <summary>
        /// Asks before an archived document is replaced by an older or smaller file.
        /// </summary>
        bool confirmUpdate(DocStoreItem item, string file)
        {
            FileInfo source = new FileInfo(file);

            if (item.DocDate > source.LastWriteTime)
                return ask("{ACTUALIZAR ITEM MAIS RECENTE?}", item.DocName, item.DocDate, source.LastWriteTime, source.Name);

            if (item.DocSize > source.Length)
                return ask("{ACTUALIZAR ITEM MAIS PEQUENO?}", item.DocName, item.DocSize, source.Length, source.Name);

            return true;
        }

        /// <summary>
        /// Shows the translated question for key, filled with args, and returns true for Yes.
        /// </summary>
        bool ask(string key, params object[] args)
        {
            string message = string.Empty;
            string caption = string.Empty;

            _translator.Translate(key, ref message, ref caption);

            return MessageBox.Show(string.Format(message, args), caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                == DialogResult.Yes;
        }

        void itemsDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            selectItem(itemAt(e.RowIndex));

            if (e.ColumnIndex == this.itemsDataGridView.Columns["DocNameColumn"].Index)
            {
                OnViewItem();
            }
            else if (e.ColumnIndex == this.itemsDataGridView.Columns["LinkTextColumn"].Index)
            {
                OnFilterItem();
            }
            else if (e.ColumnIndex == this.itemsDataGridView.Columns["EditItemColumn"].Index)
            {
                OnExportItem();
            }
            else if (e.ColumnIndex == this.itemsDataGridView.Columns["UpdateItemColumn"].Index)
            {
                OnUpdateItemFromFile();
            }
            else if (e.ColumnIndex == this.itemsDataGridView.Columns["HistoryItemColumn"].Index)
            {
                OnViewHistory(_currentItem);
            }
            else if (e.ColumnIndex == this.itemsDataGridView.Columns["RemoveItemColumn"].Index)
            {
                OnRemoveItem();
            }
        }

        void itemsDataGridView_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (_refreshing || e.RowIndex < 0 || e.RowIndex >= itemsDataGridView.Rows.Count)
                return;

            selectItem(itemAt(e.RowIndex));
        }

        void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            OnUpdateItem();
        }

        void categoryListDropDown_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (_currentItem == null)
                return;

            string category = _container.Categories.Values[categoryListDropDown.ItemID].Value;

            // The change is refused when CategoryChanging cancels it.
            _currentItem.Category = category;
            if (_currentItem.Category == category)
                OnUpdateItem();
        }

        /// <summary>
        /// Refuses a unique category already given to another document of the same record.
        /// </summary>
        void item_CategoryChanging(DocStoreItem sender, CategoryChangingEventArgs e)
        {
            DocCategory category = _container.Categories.TryGet(e.NewValue);
            if (category == null || !category.IsUnique)
                return;

            DocStoreItems inUse = _container.Items.FindByCategory(e.NewValue, sender.CorrelationID, sender.GUID);
            if (inUse.Count == 0)
                return;

            string message = string.Empty;
            string caption = string.Empty;

            _translator.Translate("{CATEGORIA UNICA!}", ref message, ref caption);
            MessageBox.Show(string.Format(message, category.Value, inUse[0].DocName, inUse[0].LinkText), caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            e.Cancel = true;
        }

        void importButton_Click(object sender, EventArgs e)
        {
            OnImportItem();
        }

        void reportButton_Click(object sender, EventArgs e)
        {
            OnViewHistory(null);
        }

        void importFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_updatingItem != null && !confirmUpdate(_updatingItem, importFileDialog.FileName))
                return;

            OnImportItem(importFileDialog.FileName, _updatingItem);
        }

        void store_ContainersListChanged(object sender, ContainersListChangedEventArgs e)
        {
            // Item lists report their changes with their container.
            if (e.Container != _container)
                return;

            // A removed document's copy is no longer watched, wherever it was removed.
            if (_editedItems.Exists(delegate(DocStoreItem i) { return _container.Items.FindByGUID(i.GUID) == null; }))
                watchEditedItems();

            refreshItems();
        }

        /// <summary>
        /// Runs on the watcher's thread, so it leaves the screen alone: the watcher keeps the change
        /// in HasChanges, and OnCheckDirty acts on it when the form is activated.
        /// </summary>
        void watcher_DocSourceChanged(object sender, ItemEventArgs e)
        {
            Console.WriteLine(this.ToString() + ": " + e.Item.DocEditSource + " changed");
        }

        void BindStoreContainerViewControl_Disposed(object sender, EventArgs e)
        {
            if (_watcher != null)
                _watcher.Clear();

            if (_container != null)
                _container.Store.ContainersListChanged -= new ContainersListChangedEventHandler(store_ContainersListChanged);
        }

        void selectItem(DocStoreItem item)
        {
            _currentItem = item;
            this.propertyGrid1.SelectedObject = (item == null) ? null : _translator.GetPropertyGridStoreItem(item);
        }

        DocStoreItem itemAt(int rowIndex)
        {
            DataRow row = ((DataRowView)itemsDataGridView.Rows[rowIndex].DataBoundItem).Row;
            return (DocStoreItem)row["Item"];
        }

        void bindItemsToDataGridView()
        {
            this.itemsDataGridView.AutoGenerateColumns = false;
            this.itemsDataGridView.Columns["DocIconColumn"].DataPropertyName = "DocIcon";
            this.itemsDataGridView.Columns["DocNameColumn"].DataPropertyName = "DocName";
            this.itemsDataGridView.Columns["LinkTextColumn"].DataPropertyName = "LinkText";
            this.itemsDataGridView.Columns["CategoryColumn"].DataPropertyName = "Category";
            this.itemsDataGridView.Columns["DocNotesColumn"].DataPropertyName = "DocNotes";
            // The action links also carry their text as data, for grids that ignore
            // UseColumnTextForLinkValue (Mono's).
            this.itemsDataGridView.Columns["EditItemColumn"].DataPropertyName = "EditItem";
            this.itemsDataGridView.Columns["UpdateItemColumn"].DataPropertyName = "UpdateItem";
            this.itemsDataGridView.Columns["HistoryItemColumn"].DataPropertyName = "HistoryItem";
            this.itemsDataGridView.Columns["RemoveItemColumn"].DataPropertyName = "RemoveItem";
            DefaultDocStoreTranslator.Translate(_translator, this.itemsDataGridView);

            DataTable dt = new DataTable();
            dt.Columns.Add("Item", typeof(DocStoreItem));
            dt.Columns.Add("ItemGUID", typeof(string));
            dt.Columns.Add("DocIcon", typeof(System.Drawing.Image));
            dt.Columns.Add("DocName", typeof(string));
            dt.Columns.Add("LinkText", typeof(string));
            dt.Columns.Add("Category", typeof(string));
            dt.Columns.Add("DocNotes", typeof(string));
            dt.Columns.Add("EditItem", typeof(string));
            dt.Columns.Add("UpdateItem", typeof(string));
            dt.Columns.Add("HistoryItem", typeof(string));
            dt.Columns.Add("RemoveItem", typeof(string));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["ItemGUID"] };

            _refreshing = true;
            try
            {
                fillItemsDataTable(dt);
                this.itemsDataGridView.DataSource = new DataView(dt) { Sort = "LinkText ASC, DocName ASC" };
            }
            finally
            {
                _refreshing = false;
            }

            selectItem(itemsDataGridView.Rows.Count > 0 ? itemAt(0) : null);
        }

        void fillItemsDataTable(DataTable dt)
        {
            dt.Clear();
            foreach (DocStoreItem item in containerItems)
            {
                item.CategoryChanging -= new DocStoreItem.CategoryChangingEventHandler(item_CategoryChanging);
                item.CategoryChanging += new DocStoreItem.CategoryChangingEventHandler(item_CategoryChanging);
                dt.Rows.Add(item, item.GUID.ToString(), item.DocIcon, item.DocName, item.LinkText, item.Category, item.DocNotes,
                    EditItemColumn.Text, UpdateItemColumn.Text, HistoryItemColumn.Text, RemoveItemColumn.Text);
            }

            fillCategories();
        }

        /// <summary>
        /// One menu entry per category of the container, its index in the Tag for the ListDropDown.
        /// </summary>
        void fillCategories()
        {
            categoryContextMenuStrip.Items.Clear();
            for (int i = 0; i < _container.Categories.Count; i++)
            {
                categoryContextMenuStrip.Items.Add(new ToolStripMenuItem(_container.Categories.Values[i].Value) { Tag = i });
            }
        }

        /// <summary>
        /// Refills the rows from the documents and keeps the current document selected while it
        /// is still listed.
        /// </summary>
        void refreshItems()
        {
            if (_refreshing)
                return;

            _refreshing = true;
            DocStoreItem current = null;
            try
            {
                fillItemsDataTable(((DataView)itemsDataGridView.DataSource).Table);

                foreach (DataGridViewRow row in itemsDataGridView.Rows)
                {
                    if (_currentItem != null && itemAt(row.Index).GUID.Equals(_currentItem.GUID))
                    {
                        current = itemAt(row.Index);
                        itemsDataGridView.CurrentCell = row.Cells["DocNameColumn"];
                    }
                }
            }
            finally
            {
                _refreshing = false;
            }

            selectItem(current != null ? current : (itemsDataGridView.Rows.Count > 0 ? itemAt(0) : null));
        }
    }
}
