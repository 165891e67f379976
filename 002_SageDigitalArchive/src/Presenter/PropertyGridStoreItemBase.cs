/*
 * Base of the objects a translator gives the property grid for one document: it holds the item
 * whose values the derived class shows under translated captions. The item itself is hidden from
 * the grid.
 */
using System.ComponentModel;
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Presenter
{
    public abstract class PropertyGridStoreItemBase
    {
        protected PropertyGridStoreItemBase(DocStoreItem item)
        {
            Item = item;
        }

        [Browsable(false)]
        public DocStoreItem Item { get; private set; }
    }
}
