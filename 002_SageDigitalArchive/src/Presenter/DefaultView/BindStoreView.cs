/*
 * Shows the containers of one document store in a form and relays the embedded control's requests
 * to the form's owner. The constructor that takes a store translates the window and group
 * captions, appends the store's link text to the title, binds the control to the store, and then
 * subscribes to its view-container, import and remove-container events. Each handler raises the
 * form's own event of the same kind. It passes the control's event args through unchanged, with
 * this form as the sender, so the owner subscribes to the form rather than to the control.
 */
using System.Windows.Forms;
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Presenter.DefaultView
{
    internal partial class BindStoreView : Form
    {
        public BindStoreView()
        {
            InitializeComponent();
        }

        public BindStoreView(DocStore store, IDocStoreTranslator translator)
            : this()
        {
            // The designer caption is passed to Translate twice, and the store's link text is
            // appended untranslated after " > ".
            Text = DefaultDocStoreTranslator.Translate(translator, Text, Text) + " > " + store.LinkText;

            groupBox2.Text = DefaultDocStoreTranslator.Translate(translator, groupBox2.Text, groupBox2.Text);

            // Bind runs before the handlers below are attached, so no event the control raises
            // during Bind reaches the owner.
            bindStoreViewControl1.Bind(store, translator);
            bindStoreViewControl1.ViewContainer += new ViewContainerEventHandler(bindStoreViewControl1_ViewContainer);
            bindStoreViewControl1.ImportItem += new ImportItemEventHandler(bindStoreViewControl1_ImportItem);
            bindStoreViewControl1.RemoveContainer += new RemoveContainerEventHandler(bindStoreViewControl1_RemoveContainer);
        }

        /// <summary>
        /// Backing delegate for ViewContainer. The explicit accessors chain subscribers with
        /// Delegate.Combine and drop them with Delegate.Remove, and the other two events repeat
        /// this pattern.
        /// </summary>
        ViewContainerEventHandler ViewContainerEventHandler;
        internal event ViewContainerEventHandler ViewContainer
        {
            add { ViewContainerEventHandler = (ViewContainerEventHandler)System.Delegate.Combine(ViewContainerEventHandler, value); }
            remove { ViewContainerEventHandler = (ViewContainerEventHandler)System.Delegate.Remove(ViewContainerEventHandler, value); }
        }
        void bindStoreViewControl1_ViewContainer(object sender, ViewContainerEventArgs e)
        {
            // Replaces the control with this form as the sender while keeping the control's args.
            ViewContainerEventHandler(this, e);
        }

        ImportItemEventHandler ImportItemEventHandler;
        internal event ImportItemEventHandler ImportItem
        {
            add { ImportItemEventHandler = (ImportItemEventHandler)System.Delegate.Combine(ImportItemEventHandler, value); }
            remove { ImportItemEventHandler = (ImportItemEventHandler)System.Delegate.Remove(ImportItemEventHandler, value); }
        }
        void bindStoreViewControl1_ImportItem(object sender, ImportItemEventArgs e)
        {
            // Relays the import request to the owner in the same way.
            ImportItemEventHandler(this, e);
        }

        RemoveContainerEventHandler RemoveContainerEventHandler;
        internal event RemoveContainerEventHandler RemoveContainer
        {
            add { RemoveContainerEventHandler = (RemoveContainerEventHandler)System.Delegate.Combine(RemoveContainerEventHandler, value); }
            remove { RemoveContainerEventHandler = (RemoveContainerEventHandler)System.Delegate.Remove(RemoveContainerEventHandler, value); }
        }
        void bindStoreViewControl1_RemoveContainer(object sender, RemoveContainerEventArgs e)
        {
            // Relays the remove-container request to the owner in the same way.
            RemoveContainerEventHandler(this, e);
        }
    }
}
