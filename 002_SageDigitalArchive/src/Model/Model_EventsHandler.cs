/*
 * Declares the delegate signatures for the model's notifications. Only the two list-changed
 * delegates are public, so code outside the assembly can subscribe to item and container list
 * changes. The update, remove and fill delegates are internal to it.
 */
namespace Sage.DigitalArchive.Model
{
	internal delegate void UpdateStoreEventHandler(object sender, UpdateStoreEventArgs e);
	
	/// <summary>
	/// DocStoreItems raises the matching argument type for every list change through
	/// Store.OnItemsListChanged.
	/// </summary>
	public delegate void ItemsListChangedEventHandler(object sender, ItemsListChangedEventArgs e);
	
	public delegate void ContainersListChangedEventHandler(object sender, ContainersListChangedEventArgs e);

    internal delegate void RemoveStoreEventHandler(object sender, RemoveStoreEventArgs e);

	internal delegate void UpdateContainerEventHandler(object sender, UpdateContainerEventArgs e);
    
    internal delegate void RemoveContainerEventHandler(object sender, RemoveContainerEventArgs e);

    internal delegate void UpdateItemEventHandler(object sender, UpdateItemEventArgs e);

    internal delegate void RemoveItemEventHandler(object sender, RemoveItemEventArgs e);

    internal delegate void FillStoreEventHandler(object sender, FillStoreEventArgs e);

    internal delegate void FillContainersEventHandler(object sender, FillContainersEventArgs e);

    internal delegate void FillItemsEventHandler(object sender, FillItemsEventArgs e);

    internal delegate void FillContentsEventHandler(object sender, FillContentsEventArgs e);

    internal delegate void FillContainerLogsEventHandler(object sender, FillContainerLogsEventArgs e);

    internal delegate void FillItemLogsEventHandler(object sender, FillItemLogsEventArgs e);
}
