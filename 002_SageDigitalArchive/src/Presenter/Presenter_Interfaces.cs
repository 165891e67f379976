/*
 * Contracts for the presenter layer: a presenter that opens views for stores, containers, filtered
 * item sets and items, and a translator that supplies text and property-grid wrappers.
 */
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Presenter
{
	public interface IDocStorePresenter
	{
		IDocStoreTranslator Translator { get; }

		void View(DocStore store);
		void View(DocStoreContainer container);
		void View(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription);
		void View(DocStoreItem item);
	}

	public interface IDocStoreTranslator
	{
		string ID();
		void Translate(string key, ref string translation, ref string tooltipTranslation);
		PropertyGridStoreItemBase GetPropertyGridStoreItem(DocStoreItem item);
		PropertyGridStoreContainerBase GetPropertyGridStoreContainer(DocStoreContainer container);
	}
}
