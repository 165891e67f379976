/*
 * Shell of the control that lists a container's documents inside BindStoreContainerView: only the
 * members the form uses, so the part compiles. Its list, its actions and the events they raise
 * are still to be written (issue 5).
 */
using System.Windows.Forms;
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Presenter.DefaultView
{
    internal partial class BindStoreContainerViewControl : UserControl
    {
        internal event ViewItemEventHandler ViewItem;
        internal event FilterItemEventHandler FilterItem;
        internal event RemoveItemEventHandler RemoveItem;
        internal event UpdateItemEventHandler UpdateItem;
        internal event ExportItemEventHandler ExportItem;
        internal event ImportItemEventHandler ImportItem;

        public BindStoreContainerViewControl()
        {
        }

        public void Bind(DocStoreContainer container, IDocStoreTranslator translator)
        {
        }

        public void Bind(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription, IDocStoreTranslator translator)
        {
        }

        internal void OnCheckDirty()
        {
        }
    }
}
