/*
 * Holds one container's document items as a bindable list. When bound to the store, it pushes each
 * change out to the store. Construction picks one of two ListChanged handlers. The bound one saves
 * new or changed items through Store.OnUpdateItem and raises store-level notifications. The
 * unbound one only links items back to this list. Find methods search the underlying list and
 * return detached lists of the matches. Import builds an item from a file and adds it, and on a
 * bound list that add triggers the save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Sage.DigitalArchive.Model
{
	public class DocStoreItems : BindingList<DocStoreItem>
	{
		#region Constructors

		/// <summary>
		/// Wraps the given list with no ListChanged handler and a null Container, so Find results
		/// are detached: adding to them neither links items nor reaches the store.
		/// </summary>
		internal DocStoreItems(List<DocStoreItem> items) : base(items)
		{}

		internal DocStoreItems(DocStoreContainer container)
			: this(container, true)
		{}

		internal DocStoreItems(DocStoreContainer container, bool bindToStore)
		{
			this.BindToStore = bindToStore;
			this.Container = container;
			
			// The handler is attached before the fill, so items added by OnFillItems already raise
			// ItemAdded and get linked to this list.
			if (bindToStore)
				this.ListChanged += new ListChangedEventHandler(DocStoreItems_ListChanged);
			else
				this.ListChanged += new ListChangedEventHandler(DocStoreItems_ListChangedUnbindToStore);
		
			if (bindToStore)
				container.Store.OnFillItems(this);
		}

		internal DocStoreItems(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription)
			: this(container, itemCorrelationID, itemCorrelationDescription, true)
		{ }

		internal DocStoreItems(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription, bool bindToStore)
		{
			this.BindToStore = bindToStore;
			this.Container = container;
			this.ItemCorrelationID = itemCorrelationID;
			this.ItemCorrelationDescription = itemCorrelationDescription;

			if (bindToStore)
				this.ListChanged += new ListChangedEventHandler(DocStoreItems_ListChanged);
			else
				this.ListChanged += new ListChangedEventHandler(DocStoreItems_ListChangedUnbindToStore);
		
			if (bindToStore)
			{
				// With the container's full list already loaded, the subset is filtered from it in
				// memory, ignoring case, and shares the same item objects. Those items keep their
				// link to the full list because ItemAdded only sets Items when it is null.
				if (container.IsOpen)
				{
					foreach (DocStoreItem i in container.Items)
					{
						if (i.CorrelationID.Equals(itemCorrelationID, StringComparison.OrdinalIgnoreCase))
							this.Add(i);
					}
				}
				else
					container.Store.OnFillItems(this, itemCorrelationID);
			}
		}

		#endregion

		#region Properties

		internal string ItemCorrelationID { get; private set; }
		internal string ItemCorrelationDescription { get; private set; }
		internal bool BindToStore { get; private set; }
		public DocStoreContainer Container { get; private set; }
		/// <summary>
		/// A null ItemCorrelationID, as in the container-only constructors, marks the full list
		/// rather than a filtered subset.
		/// </summary>
		internal bool IsBoundToItemCorrelationID { get { return ItemCorrelationID != null; } }
		#endregion

		#region Methods

		/// <summary>
		/// Only ItemAdded and ItemChanged pick an item. Other change types, such as a delete or
		/// reset, still forward both notifications with a null item.
		/// </summary>
		private void DocStoreItems_ListChanged(object sender, ListChangedEventArgs e)
		{
			DocStoreItem item = null;

			if (e.ListChangedType == ListChangedType.ItemAdded)
			{
				item = this[e.NewIndex];
				if (item.Items == null)
					item.Items = this;

				// Adding an item that is not new only links it; no save is requested.
				if (item.IsNew)
					Store.OnUpdateItem(item);
			}

			else if (e.ListChangedType == ListChangedType.ItemChanged)
			{
				item = this[e.NewIndex];
				Store.OnUpdateItem(item);
			}

			Store.OnItemsListChanged(new ItemsListChangedEventArgs(e, item));
			// The cast holds because this handler is only subscribed to this list's own
			// ListChanged.
			Store.OnContainersListChanged(new ContainersListChangedEventArgs(e, ((DocStoreItems)sender).Container));
		}

		private void DocStoreItems_ListChangedUnbindToStore(object sender, ListChangedEventArgs e)
		{
			DocStoreItem item = null;

			if (e.ListChangedType == ListChangedType.ItemAdded)
			{
				item = this[e.NewIndex];
				if (item.Items == null)
					item.Items = this;

			}
			else if (e.ListChangedType == ListChangedType.ItemChanged)
			{
				item = this[e.NewIndex];
			}			
		}

		internal DocStore Store
		{
			get { return Container.Store; }
		}

		
		/// <summary>
		/// Retorna o primeiro encontrado com esta identificação global única
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public DocStoreItem FindByGUID(Guid guid)
		{
			// The cast holds because every base list is a List<DocStoreItem>, either the one
			// passed in or BindingList's default. Find returns null when nothing matches.
			return ((List<DocStoreItem>)this.Items).Find(i => i.GUID.Equals(guid));
		}

		/// <summary>
		/// Retorna o primeiro encontrado  com esta origem do documento
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public DocStoreItem FindBySource(string source)
		{
			return ((List<DocStoreItem>)this.Items).Find(i => i.DocSource.Equals(source, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Retorna o primeiro encontrado  com este nome do documento
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public DocStoreItem FindByName(string name)
		{
			return ((List<DocStoreItem>)this.Items).Find(i => i.DocName.Equals(name, StringComparison.InvariantCultureIgnoreCase));
		}
		
		/// <summary>
		/// Retorna todos com estado IsDirty = true
		/// </summary>
		/// <returns></returns>
		public DocStoreItems FindIsDirty()
		{
			return new DocStoreItems(((List<DocStoreItem>)this.Items).FindAll(i => i.IsDirty));
		}

		/// <summary>
		/// Retorna uma lista de itens da coleção atual filtrada pelo valor informado na propriedade Category
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public DocStoreItems FindByCategory(string category)
		{
			// Category is matched ordinally, ignoring case; the result is a new detached list
			// sharing the same item objects.
			return new DocStoreItems(((List<DocStoreItem>)Items).FindAll(i => i.Category.Equals(category, StringComparison.OrdinalIgnoreCase)));
		}

		/// <summary>
		/// Retorna uma lista de itens da coleção atual filtrada pelo valor informado na propriedade Category
		/// e CorrelationID
		/// </summary>
		/// <param name="category"></param>
		/// <param name="correlationID"></param>
		/// <returns></returns>
		public DocStoreItems FindByCategory(string category, string correlationID)
		{
			return new DocStoreItems(((List<DocStoreItem>)Items).FindAll(i => i.Category.Equals(category, StringComparison.OrdinalIgnoreCase) 
													 && i.CorrelationID.Equals(correlationID, StringComparison.OrdinalIgnoreCase)
													 ));
		}

		/// <summary>
		/// Retorna uma lista de itens da coleção atual filtrada pelo valor informado na propriedade Category
		/// e CorrelationID
		/// </summary>
		/// <param name="category"></param>
		/// <param name="correlationID"></param>
		/// <param name="excludeItemGUID"></param>
		/// <returns></returns>
		public DocStoreItems FindByCategory(string category, string correlationID, Guid excludeItemGUID)
		{			
			return new DocStoreItems(((List<DocStoreItem>)Items).FindAll(i => i.Category.Equals(category, StringComparison.OrdinalIgnoreCase) 
													 && i.CorrelationID.Equals(correlationID, StringComparison.OrdinalIgnoreCase)
													 && !i.GUID.Equals(excludeItemGUID)
													 ));
		}

		/// <summary>
		/// Retorna uma lista de itens da coleção atual filtrada pelo valor informado na propriedade CorrelationID
		/// </summary>
		/// <param name="correlationID"></param>
		/// <returns></returns>
		public DocStoreItems FindByCorrelationID(string correlationID)
		{
			return new DocStoreItems(((List<DocStoreItem>)Items).FindAll(i => i.CorrelationID.Equals(correlationID, StringComparison.OrdinalIgnoreCase)));
		}

		public DocStoreItem Import(string fileName, string itemCorrelationID, string itemCorrelationDescription)
		{
			// Passing fileName twice makes DocSource the file's own path, e.g. C:\In\a.pdf stays
			// C:\In\a.pdf.
			return this.Import(fileName, fileName, itemCorrelationID, itemCorrelationDescription);
		}

		public DocStoreItem Import(string fileName, string originalFileName, string itemCorrelationID, string itemCorrelationDescription)
		{
			DocStoreItem result = new DocStoreItem();

			result.CorrelationID = itemCorrelationID;
			result.CorrelationDescription = itemCorrelationDescription;

			if (result.Import(fileName))
			{
				// Joins the directory of the file actually read with the name from
				// originalFileName. For example, fileName C:\Tmp\x1.tmp and originalFileName
				// scan.pdf give C:\Tmp\scan.pdf; a null or empty originalFileName keeps x1.tmp.
				result.DocSource = Path.GetDirectoryName(fileName) + @"\" + Path.GetFileName(string.IsNullOrEmpty(originalFileName) ? fileName : originalFileName);
				// Add raises ItemAdded, so on a bound list the item is linked here and saved when
				// IsNew.
				Add(result);

				return result;
			}

			return null;
		}
		#endregion
	}
}
