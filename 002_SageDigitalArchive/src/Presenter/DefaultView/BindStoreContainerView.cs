/*
 * Shows the documents of one container in a form, either all of them or only those tied to one
 * correlated record given by an ID and a description. Both constructors translate the window and
 * group captions and build a breadcrumb title from the store's, the container's and, when
 * filtered, the record's link text. They then hook the embedded control's view, filter, remove,
 * update, export and import events. Each handler raises the form's matching event with this form
 * as the sender and the control's args unchanged, so the owner only deals with the form. Every
 * time the form becomes active, it asks the control to run its dirty check.
 */
using System;
using System.Windows.Forms;
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Presenter.DefaultView
{
    internal partial class BindStoreContainerView : Form
    {
        public BindStoreContainerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unfiltered variant, which binds the control to the whole container before hooking its
        /// events.
        /// </summary>
        public BindStoreContainerView(DocStoreContainer container, IDocStoreTranslator translator)
            : this()
        {
            // For a translated caption T, store link S and container link C, the title becomes "T
            // > S > C", and only T is translated.
            Text = DefaultDocStoreTranslator.Translate(translator, Text, Text) + " > " + container.Store.LinkText + " > " + container.LinkText;
            groupBox1.Text = DefaultDocStoreTranslator.Translate(translator, groupBox1.Text, groupBox1.Text);

            bindStoreContainerViewControl1.Bind(container, translator);

            bindStoreContainerViewControl1.ViewItem += new ViewItemEventHandler(bindStoreContainerViewControl1_ViewItem);
            bindStoreContainerViewControl1.FilterItem += new FilterItemEventHandler(bindStoreContainerViewControl1_FilterItem);
            bindStoreContainerViewControl1.RemoveItem += new RemoveItemEventHandler(bindStoreContainerViewControl1_RemoveItem);
            bindStoreContainerViewControl1.UpdateItem += new UpdateItemEventHandler(bindStoreContainerViewControl1_UpdateItem);
            bindStoreContainerViewControl1.ExportItem += new ExportItemEventHandler(bindStoreContainerViewControl1_ExportItem);
            bindStoreContainerViewControl1.ImportItem += new ImportItemEventHandler(bindStoreContainerViewControl1_ImportItem);
            // Activated fires each time the form becomes the active window, so the dirty check
            // repeats whenever the user returns to it, not just on first show.
            Activated += new EventHandler(BindStoreContainerView_Activated);
        }

        /// <summary>
        /// Filtered variant for the documents of one correlated record. Unlike the unfiltered
        /// constructor, it hooks all events before binding.
        /// </summary>
        public BindStoreContainerView(
            DocStoreContainer container, string itemCorrelationID, 
            string itemCorrelationDescription, IDocStoreTranslator translator)
            : this()
        {
            // The title gains a fourth segment that DocBase.GetLinkText builds from the
            // correlation ID and description.
            Text = DefaultDocStoreTranslator.Translate(translator, Text, Text) + " > " + container.Store.LinkText + " > " +
                container.LinkText + " > " + DocBase.GetLinkText(itemCorrelationID, itemCorrelationDescription);
            groupBox1.Text = DefaultDocStoreTranslator.Translate(translator, groupBox1.Text, groupBox1.Text);

            bindStoreContainerViewControl1.ViewItem += new ViewItemEventHandler(bindStoreContainerViewControl1_ViewItem);
            bindStoreContainerViewControl1.FilterItem += new FilterItemEventHandler(bindStoreContainerViewControl1_FilterItem);
            bindStoreContainerViewControl1.RemoveItem += new RemoveItemEventHandler(bindStoreContainerViewControl1_RemoveItem);
            bindStoreContainerViewControl1.UpdateItem += new UpdateItemEventHandler(bindStoreContainerViewControl1_UpdateItem);
            bindStoreContainerViewControl1.ExportItem += new ExportItemEventHandler(bindStoreContainerViewControl1_ExportItem);
            bindStoreContainerViewControl1.ImportItem += new ImportItemEventHandler(bindStoreContainerViewControl1_ImportItem);
            Activated += new EventHandler(BindStoreContainerView_Activated);

            // Binding last means the relays are already attached if Bind raises any of the
            // control's events.
            bindStoreContainerViewControl1.Bind(
                container, itemCorrelationID, itemCorrelationDescription, translator);
        }

        /// <summary>
        /// Runs on every activation and leaves the dirty check to the control's OnCheckDirty.
        /// </summary>
        void BindStoreContainerView_Activated(object sender, EventArgs e)
        {
            bindStoreContainerViewControl1.OnCheckDirty();
        }

        #region Manage view item

        /// <summary>
        /// Backing delegate for FilterItem. The explicit accessors chain subscribers with
        /// Delegate.Combine and drop them with Delegate.Remove, and each event below repeats this
        /// pattern.
        /// </summary>
        FilterItemEventHandler FilterItemEventHandler;
        internal event FilterItemEventHandler FilterItem
        {
            add { FilterItemEventHandler = (FilterItemEventHandler)System.Delegate.Combine(FilterItemEventHandler, value); }
            remove { FilterItemEventHandler = (FilterItemEventHandler)System.Delegate.Remove(FilterItemEventHandler, value); }
        }
        void bindStoreContainerViewControl1_FilterItem(object sender, FilterItemEventArgs e)
        {
            // Forwards the control's filter request to the owner, with this form as the sender; a
            // form already filtered has no subscriber and ignores it.
            if (FilterItemEventHandler != null)
                FilterItemEventHandler(this, e);
        }

        ViewItemEventHandler ViewItemEventHandler;
        internal event ViewItemEventHandler ViewItem
        {
            add { ViewItemEventHandler = (ViewItemEventHandler)System.Delegate.Combine(ViewItemEventHandler, value); }
            remove { ViewItemEventHandler = (ViewItemEventHandler)System.Delegate.Remove(ViewItemEventHandler, value); }
        }
        void bindStoreContainerViewControl1_ViewItem(object sender, ViewItemEventArgs e)
        {
            // Forwards the view request to the owner in the same way.
            if (ViewItemEventHandler != null)
                ViewItemEventHandler(this, e);
        }
        
        UpdateItemEventHandler UpdateItemEventHandler;
        internal event UpdateItemEventHandler UpdateItem
        {
            add { UpdateItemEventHandler = (UpdateItemEventHandler)System.Delegate.Combine(UpdateItemEventHandler, value); }
            remove { UpdateItemEventHandler = (UpdateItemEventHandler)System.Delegate.Remove(UpdateItemEventHandler, value); }
        }
        void bindStoreContainerViewControl1_UpdateItem(object sender, UpdateItemEventArgs e)
        {
            // Forwards the update request to the owner in the same way.
            if (UpdateItemEventHandler != null)
                UpdateItemEventHandler(this, e);
        }

        ExportItemEventHandler ExportItemEventHandler;
        internal event ExportItemEventHandler ExportItem
        {
            add { ExportItemEventHandler = (ExportItemEventHandler)System.Delegate.Combine(ExportItemEventHandler, value); }
            remove { ExportItemEventHandler = (ExportItemEventHandler)System.Delegate.Remove(ExportItemEventHandler, value); }
        }
        void bindStoreContainerViewControl1_ExportItem(object sender, ExportItemEventArgs e)
        {
            // Forwards the export request to the owner in the same way.
            if (ExportItemEventHandler != null)
                ExportItemEventHandler(this, e);
        }

        ImportItemEventHandler ImportItemEventHandler;
        internal event ImportItemEventHandler ImportItem
        {
            add { ImportItemEventHandler = (ImportItemEventHandler)System.Delegate.Combine(ImportItemEventHandler, value); }
            remove { ImportItemEventHandler = (ImportItemEventHandler)System.Delegate.Remove(ImportItemEventHandler, value); }
        }
        void bindStoreContainerViewControl1_ImportItem(object sender, ImportItemEventArgs e)
        {
            // Forwards the import request to the owner in the same way.
            if (ImportItemEventHandler != null)
                ImportItemEventHandler(this, e);
        }

        RemoveItemEventHandler RemoveItemEventHandler;
        internal event RemoveItemEventHandler RemoveItem
        {
            add { RemoveItemEventHandler = (RemoveItemEventHandler)System.Delegate.Combine(RemoveItemEventHandler, value); }
            remove { RemoveItemEventHandler = (RemoveItemEventHandler)System.Delegate.Remove(RemoveItemEventHandler, value); }
        }
        void bindStoreContainerViewControl1_RemoveItem(object sender, RemoveItemEventArgs e)
        {
            // Forwards the remove request to the owner in the same way.
            if (RemoveItemEventHandler != null)
                RemoveItemEventHandler(this, e);
        }

        #endregion
    }
}
