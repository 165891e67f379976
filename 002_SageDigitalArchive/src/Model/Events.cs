/*
 * Defines the internal delegates and argument classes through which a DocStore asks subscribers to
 * load, update or remove stores, containers and items, and to fetch change logs. It also defines
 * the public list-change notifications. All request args derive from CancelEventArgs, but only the
 * removal requests read Cancel back, as a veto. Fill args carry the collection or log list a
 * handler is to populate, with an optional correlation ID to narrow the load.
 */
namespace Sage.DigitalArchive.Model
{
    // Events handlers
    internal delegate void FillStoreEventHandler(object sender, FillStoreEventArgs e);
    internal delegate void FillContainersEventHandler(object sender, FillContainersEventArgs e);
    internal delegate void FillItemsEventHandler(object sender, FillItemsEventArgs e);
    internal delegate void FillContentsEventHandler(object sender, FillContentsEventArgs e);
    internal delegate void FillItemLogsEventHandler(object sender, FillItemLogsEventArgs e);
    internal delegate void FillContainerLogsEventHandler(object sender, FillContainerLogsEventArgs e);

    /// <summary>
    /// Removal handlers can set Cancel to true to stop the removal; the DocStore method that raised
    /// the event then returns false.
    /// </summary>
    internal delegate void RemoveStoreEventHandler(object sender, RemoveStoreEventArgs e);
    internal delegate void RemoveContainerEventHandler(object sender, RemoveContainerEventArgs e);
    internal delegate void RemoveItemEventHandler(object sender, RemoveItemEventArgs e);

    internal delegate void UpdateStoreEventHandler(object sender, UpdateStoreEventArgs e);
    internal delegate void UpdateContainerEventHandler(object sender, UpdateContainerEventArgs e);
    internal delegate void UpdateItemEventHandler(object sender, UpdateItemEventArgs e);

    // Events args
    internal class StoreEventArgs : System.ComponentModel.CancelEventArgs
    {
        public StoreEventArgs(DocStore store)
        {
            this.Store = store;
        }

        public DocStore Store { get; private set; }
    }

    internal class ItemEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ItemEventArgs(DocStoreItem item)
        {
            this.Item = item;
        }

        public DocStoreItem Item { get; private set; }
    }

    internal class ContainerEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ContainerEventArgs(DocStoreContainer container)
        {
            this.Container = container;
        }

        public DocStoreContainer Container { get; private set;}
    }

    /// <summary>
    /// Logs starts as an empty list so a handler may either add to it or replace it through the
    /// setter. DocStore.OnFillItemLogs returns whatever is there after the handlers run.
    /// </summary>
    internal class FillItemLogsEventArgs : ItemEventArgs
    {
        public FillItemLogsEventArgs(DocStoreItem item) : base(item)
        {
            this.Logs = new DocStoreItemLogs();
        }

        public DocStoreItemLogs Logs{ get; set; }
    }

    internal class FillContainerLogsEventArgs : ContainerEventArgs
    {
        /// <summary>
        /// All three kinds of log entry are requested by default, and ItemCorrelationID stays null.
        /// </summary>
        public FillContainerLogsEventArgs(DocStoreContainer container) : base(container)
        {
			this.GetCreated = true;
			this.GetUpdated = true;
			this.GetDeleted = true;

            this.Logs = new DocStoreItemLogs();
        }

        public FillContainerLogsEventArgs(DocStoreContainer container, string itemCorrelationID) : this(container)
        {
            this.ItemCorrelationID = itemCorrelationID;
        }

        /// <summary>
        /// This chains to the two-argument constructor, which chains to the first. The defaults are
        /// therefore set to true and then overwritten by the flags passed here.
        /// DocStore.OnFillContainerLogs always uses this constructor.
        /// </summary>
        public FillContainerLogsEventArgs(DocStoreContainer container, string itemCorrelationID, bool getCreated, bool getUpdated, bool getDeleted)
            : this(container, itemCorrelationID)
        {
			this.GetCreated = getCreated;
			this.GetUpdated = getUpdated;
			this.GetDeleted = getDeleted;
        }

        public string ItemCorrelationID { get; private set; }

		public bool GetCreated { get; set; }
		public bool GetUpdated { get; set; }
		public bool GetDeleted { get; set; }


        /// <summary>
        /// This is settable so a handler can swap in its own list; the caller reads the property
        /// back after raising the event.
        /// </summary>
        public DocStoreItemLogs Logs { get; set; }
    }

    internal class FillContentsEventArgs : ItemEventArgs
    {
        public FillContentsEventArgs(DocStoreItem item) : base(item)
        {
        }
    }

    internal class FillStoreEventArgs : StoreEventArgs
    {
        public FillStoreEventArgs(DocStore store) : base(store)
        {
        }
    }

    internal class FillContainersEventArgs : System.ComponentModel.CancelEventArgs
    {
        public FillContainersEventArgs(DocStoreContainers containers, string containerCorrelationID)
        {
            this.Containers = containers;
            this.ContainerCorrelationID = containerCorrelationID;
        }

        public DocStoreContainers Containers { get; private set; }

        public string ContainerCorrelationID { get; private set; }

        /// <summary>
        /// Only null means no filter; an empty string still counts as a correlation ID.
        /// DocStore.OnFillContainers passes null when it is called with just the collection.
        /// </summary>
        public bool HasCorrelationID
        {
            get { return ContainerCorrelationID != null; }
        }
    }

    internal class FillItemsEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// itemCorrelationID is null when it comes from the one-argument DocStore.OnFillItems
        /// overload.
        /// </summary>
        public FillItemsEventArgs(DocStoreItems items, string itemCorrelationID)
        {
            this.Items = items;
            this.ItemCorrelationID = itemCorrelationID;
        }

        public DocStoreItems Items { get; private set; }

        public string ItemCorrelationID { get; private set; }
    }

    internal class RemoveStoreEventArgs : StoreEventArgs
    {
        public RemoveStoreEventArgs(DocStore store) : base(store)
        {
        }
    }

    internal class RemoveContainerEventArgs : ContainerEventArgs
    {
        public RemoveContainerEventArgs(DocStoreContainer container) : base(container)
        {
        }
    }

    internal class RemoveItemEventArgs : ItemEventArgs
    {
        public RemoveItemEventArgs(DocStoreItem item) : base (item)
        {
        }
    }

    internal class UpdateStoreEventArgs : StoreEventArgs
    {
        public UpdateStoreEventArgs(DocStore store) : base(store)
        {
        }
    }

    internal class UpdateContainerEventArgs : ContainerEventArgs
    {
        public UpdateContainerEventArgs(DocStoreContainer container) : base(container)
        {
        }
    }

    /// <summary>
    /// Pairs an item with the path of a file, given as a plain string.
    /// </summary>
    internal class UploadItemEventArgs : ItemEventArgs
    {
        public UploadItemEventArgs(DocStoreItem item, string file)
            : base(item)
        {
            this.File = file;
        }

        public string File { get; private set; }
    }

    internal class UpdateItemEventArgs : ItemEventArgs
    {
        public UpdateItemEventArgs(DocStoreItem item)
            : base(item)
        {
        }
    }

    // Item list events

    public delegate void ContainersListChangedEventHandler(object sender, ContainersListChangedEventArgs e);
    public delegate void ItemsListChangedEventHandler(object sender, ItemsListChangedEventArgs e);

    /// <summary>
    /// Only the change type and the new and old indexes are copied from the original list
    /// notification, so its property descriptor is not carried over. The affected container is
    /// added alongside them.
    /// </summary>
    public class ContainersListChangedEventArgs : System.ComponentModel.ListChangedEventArgs
    {
        public ContainersListChangedEventArgs(System.ComponentModel.ListChangedEventArgs e,
                DocStoreContainer container)
            : base(e.ListChangedType, e.NewIndex, e.OldIndex)
        {
            this.Container = container;
        }

        public DocStoreContainer Container { get; private set; }
    }

    public class ItemsListChangedEventArgs : System.ComponentModel.ListChangedEventArgs
    {
        /// <summary>
        /// This makes the same copy as for containers, carrying the affected item instead.
        /// </summary>
        public ItemsListChangedEventArgs(System.ComponentModel.ListChangedEventArgs e,
                DocStoreItem item)
            : base(e.ListChangedType, e.NewIndex, e.OldIndex)
        {
            this.Item = item;
        }

        public DocStoreItem Item { get; private set; }
    }
}
