/*
 * Base of the objects a translator gives the property grid for one container (entity): it holds
 * the container whose values the derived class shows under translated captions. The container
 * itself is hidden from the grid.
 */
using System.ComponentModel;
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Presenter
{
    public abstract class PropertyGridStoreContainerBase
    {
        protected PropertyGridStoreContainerBase(DocStoreContainer container)
        {
            Container = container;
        }

        [Browsable(false)]
        public DocStoreContainer Container { get; private set; }
    }
}
