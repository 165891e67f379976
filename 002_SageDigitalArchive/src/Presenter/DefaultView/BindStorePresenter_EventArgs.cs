/*
 * Declares the delegate and argument types that the default view forms raise toward
 * BindStorePresenter. Each argument object carries the model object and values its handler needs.
 * View, remove and export arguments wrap one item or container through their base classes. Import
 * and filter arguments hold their container and correlation values themselves. These types have no
 * access modifier, so they are internal to the assembly.
 */
using System;
using Sage.DigitalArchive.Model;
using System.ComponentModel;

namespace Sage.DigitalArchive.Presenter.DefaultView
{
	#region BindStorePresenter

	delegate void ViewContainerEventHandler(object sender, ViewContainerEventArgs e);
	
	class ViewContainerEventArgs : ContainerEventArgs
	{
		public ViewContainerEventArgs(DocStoreContainer container)
			: base(container) {}
	}



	delegate void ViewItemEventHandler(object sender, ViewItemEventArgs e);

	class ViewItemEventArgs : ItemEventArgs
	{
		public ViewItemEventArgs(DocStoreItem item)
			: base(item) { }
	}



	delegate void RemoveItemEventHandler(object sender, RemoveItemEventArgs e);

	class RemoveItemEventArgs : ItemEventArgs
	{
		public RemoveItemEventArgs(DocStoreItem item)
			: base(item) { }
	}



	delegate void ExportItemEventHandler(object sender, ExportItemEventArgs e);

	class ExportItemEventArgs : ItemEventArgs
	{
		/// <summary>
		/// File, UpdateFile and OpenEdit are fixed at construction and passed unchanged to
		/// DocStoreItem.Export by the presenter.
		/// </summary>
		public ExportItemEventArgs(DocStoreItem item, string file, bool updateFile, bool openEdit) 
			: base(item)
		{
			File = file;
			UpdateFile = updateFile;
			OpenEdit = openEdit;
		}

		public string File { get; private set; }
		public bool UpdateFile { get; private set; }
		public bool OpenEdit { get; private set; }
	}

	

	delegate void ImportItemEventHandler(object sender, ImportItemEventArgs e);

	/// <summary>
	/// Deriving from CancelEventArgs gives subscribers a Cancel flag alongside the import data.
	/// </summary>
	class ImportItemEventArgs : CancelEventArgs
	{
		public ImportItemEventArgs(DocStoreContainer container, string file) 
		{
			Container = container;
			File = file;
		}

		/// <summary>
		/// Each constructor chains to the shorter one. Correlation values stay null unless the
		/// five-argument overload is used, and UpdatingItem stays null in the two-argument one.
		/// </summary>
		public ImportItemEventArgs(DocStoreContainer container, string file, DocStoreItem updatingItem)
			: this(container, file)
		{
			UpdatingItem = updatingItem;
		}

		public ImportItemEventArgs(DocStoreContainer container, string file, string itemCorrelationID, string itemCorrelationDescription, DocStoreItem updatingItem)
			: this(container, file, updatingItem)
		{
			ItemCorrelationID = itemCorrelationID;
			ItemCorrelationDescription = itemCorrelationDescription;
		}

		public DocStoreContainer Container { get; private set; }
		public string File { get; private set; }
		public string ItemCorrelationID { get; private set; }
		public string ItemCorrelationDescription { get; private set; }
    
		/// <summary>
		/// Impede que um novo item seja adicionado; ao invés disso atualiza o item existente
		/// </summary>
		public DocStoreItem UpdatingItem { get; set; }
	}



	delegate void FilterItemEventHandler(object sender, FilterItemEventArgs e);

	/// <summary>
	/// Carries the correlation ID and description the presenter uses to open a container form
	/// narrowed to those items.
	/// </summary>
	class FilterItemEventArgs : EventArgs
	{
		public FilterItemEventArgs(DocStoreContainer container, string itemCorrelationID, string itemCorrelationDescription)
		{
			Container = container;
			ItemCorrelationID = itemCorrelationID;
			ItemCorrelationDescription = itemCorrelationDescription;
		}

		public DocStoreContainer Container { get; private set; }
		public string ItemCorrelationID { get; private set; }
		public string ItemCorrelationDescription { get; private set; }
	}
#endregion
}
