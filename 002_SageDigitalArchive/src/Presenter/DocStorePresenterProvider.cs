/*
 * Pairs one DocStore with an IDocStorePresenter and forwards each View call to the presenter: the
 * whole store, a single container, or a container narrowed to one item correlation.
 */
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Presenter
{
    public class DocStorePresenterProvider
    {
        private IDocStorePresenter _presenter;
        private DocStore _store;

        public DocStorePresenterProvider(DocStore store, IDocStorePresenter presenter)
        {
            _store = store;
            _presenter = presenter;
        }

        public void View()
        {
            _presenter.View(_store);
        }

        public void View(DocStoreContainer container)
        {
            _presenter.View(container);
        }

        /// <summary>
        /// Passes the item correlation values through unchanged so the presenter can show only
        /// matching items.
        /// </summary>
        public void View(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription)
        {
            _presenter.View(container, itemCorrelationID, itemCorrelationDescription);
        }


    }
}
