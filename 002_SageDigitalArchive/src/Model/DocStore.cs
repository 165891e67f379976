/*
 * Represents a store that owns a lazily opened list of containers. It hands all loading, saving,
 * removal and log fetching to subscribers through its internal events. Related classes call the On
 * methods, which build the matching args, raise the event and return logs or a go-ahead where
 * needed. The container list exists only between Open and Close; while the store is closed,
 * TotalContainers falls back to a count set from outside. Every store shares one static DocTypes
 * registry, and each gets a session for the current Windows user unless one is passed in.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Sage.DigitalArchive.Model
{
    public class DocStore : DocBase, IDisposable
    {
        #region declarations
        /// <summary>
        /// Because this is static, the type list is built once and shared by all stores through
        /// RegisteredDocTypes.
        /// </summary>
        private static DocTypes _docTypes = new DocTypes();
        #endregion

        #region event declarations
        public event ContainersListChangedEventHandler ContainersListChanged;
        public event ItemsListChangedEventHandler ItemsListChanged;

        // Events for item handling
        internal event UpdateStoreEventHandler UpdateStore;
        /// <summary>
        /// The On methods below raise these request events without a null check. A handler must be
        /// attached to each one before its method is called, or a NullReferenceException follows.
        /// </summary>
        internal event UpdateContainerEventHandler UpdateContainer;
        internal event UpdateItemEventHandler UpdateItem;
        internal event FillStoreEventHandler FillStore;
        internal event FillContainersEventHandler FillContainers;
        internal event FillItemsEventHandler FillItems;
        internal event FillContentsEventHandler FillContents;
        internal event FillItemLogsEventHandler FillItemLogs;
        internal event FillContainerLogsEventHandler FillContainerLogs;

        internal event RemoveStoreEventHandler RemovingStore;
        internal event RemoveContainerEventHandler RemovingContainer;
        internal event RemoveItemEventHandler RemovingItem;
        #endregion

        #region member variables
        private DocStoreContainers _containers;
        /// <summary>
        /// This count is used only while _containers is null; see TotalContainers.
        /// </summary>
        private int _totalContainers;
        private DocSession _session;
        #endregion

        #region constructors
        internal DocStore() : base()
        {
            Initialize();
        }

        internal DocStore(Guid guid, string correlationID, string correlationDescription)
            : base(guid, correlationID, correlationDescription)
        {
            Initialize();
        }

        internal DocStore(Guid guid, string correlationID, string correlationDescription, DocSession session)
            : base(guid, correlationID, correlationDescription)
        {
            // The session is assigned before Initialize, which creates a session only when none is
            // set, so the passed session is kept.
            _session = session;

            Initialize();
        }

        /// <summary>
        /// Drops only the container reference, as Dispose does.
        /// </summary>
        ~DocStore()
        {
            this.Terminate();
        }

        #endregion

        #region public properties
        public DocSession Session
        {
            get { return _session; }
        }

        /// <summary>
        /// Reading this opens the store on first use with the unfiltered Open overload. A store
        /// opened with a correlation ID keeps that filtered list until Close.
        /// </summary>
        public DocStoreContainers Containers
        {
            get 
            {
                if (!this.IsOpen)
                    this.Open();

                return _containers; 
            }
        }

        /// <summary>
        /// This goes through TotalContainers, not Containers, so the check does not open a closed
        /// store.
        /// </summary>
        public bool HasContainers
        {
            get { return (this.TotalContainers > 0); }
        }

        public bool IsOpen
        {
            get { return _containers != null; }
        }

        #endregion

        #region public methods
        public void Open() 
        {
            _containers = new DocStoreContainers(this);
        }
        /// <summary>
        /// Replaces any current list with one built for the given container correlation ID. Each
        /// Open call builds a new list rather than reusing the old one.
        /// </summary>
        public void Open(string containerCorrelationID)
        {
            _containers = new DocStoreContainers(this, containerCorrelationID);
        }

        /// <summary>
        /// After this, IsOpen is false, the next Containers read reopens the store unfiltered, and
        /// TotalContainers returns the stored count again.
        /// </summary>
        public void Close() 
        {
            _containers = null;
        }
        #endregion

        #region public static properties
       public static DocTypes RegisteredDocTypes
        {
            get { return _docTypes; }
        }
        #endregion

        #region internal methods
		/// <summary>
		/// While the store is open, the live list count wins and the setter has no visible effect;
		/// after Close the stored value is used again. Example: set to 5 and opened with 3
		/// containers, it reads 3, and once closed again it reads 5.
		/// </summary>
		public int TotalContainers 
		{ 
			get
			{
				if (this.IsOpen)
					return _containers.Count;

				return _totalContainers; 
			}
			set 
			{
				_totalContainers = value;			
			}
		}


        /// <summary>
        /// The base call clears IsNew and IsDirty before UpdateStore is raised, so handlers already
        /// see the store as saved.
        /// </summary>
        public override void Update()
        {
            base.Update();
            OnUpdateStore(this);
        }

        // Events
        internal void OnFillStore(DocStore store)
        {
            FillStoreEventArgs fillStoreArgs = new FillStoreEventArgs(store);
            FillStore(this, fillStoreArgs);
        }

        internal void OnFillContainers(DocStoreContainers containers)
        {
            FillContainersEventArgs fillContainerArgs = new FillContainersEventArgs(containers, null);
            FillContainers(this, fillContainerArgs);
        }

        internal void OnFillContainers(DocStoreContainers containers, string containerCorrelationID)
        {
            FillContainersEventArgs fillContainerArgs = new FillContainersEventArgs(containers, containerCorrelationID);
            FillContainers(this, fillContainerArgs);
        }

        internal void OnFillItems(DocStoreItems items)
        {
            FillItemsEventArgs fillItemArgs = new FillItemsEventArgs(items, null);
            FillItems(this, fillItemArgs);
        }

        internal void OnFillItems(DocStoreItems items, string itemCorrelationID)
        {
            FillItemsEventArgs fillItemArgs = new FillItemsEventArgs(items, itemCorrelationID);
            FillItems(this, fillItemArgs);
        }

        internal void OnFillContents(DocStoreItem item)
        {
            FillContentsEventArgs fillContentArgs = new FillContentsEventArgs(item);
            FillContents(this, fillContentArgs);
        }

        /// <summary>
        /// Returns the args' Logs after the handlers run. This is the empty list the args created,
        /// either filled or replaced by a handler.
        /// </summary>
        internal DocStoreItemLogs OnFillItemLogs(DocStoreItem item)
        {
             FillItemLogsEventArgs fillItemLogsArgs = new FillItemLogsEventArgs(item);
            FillItemLogs(this, fillItemLogsArgs);

            return fillItemLogsArgs.Logs;
        }

        internal DocStoreItemLogs OnFillContainerLogs(DocStoreContainer container, string itemCorrelationID, bool getCreated, bool getUpdated, bool getDeleted)
        {
            FillContainerLogsEventArgs fillContainerLogsArgs = new FillContainerLogsEventArgs(container, itemCorrelationID, getCreated, getUpdated, getDeleted);
            FillContainerLogs(this, fillContainerLogsArgs);

            return fillContainerLogsArgs.Logs;
        }

        /// <summary>
        /// Returns true to go on with the removal unless a handler set Cancel. The same holds for
        /// the container and item methods below.
        /// </summary>
        internal bool OnRemovingStore(DocStore store)
        {

            RemoveStoreEventArgs removeStoreEventArgs = new RemoveStoreEventArgs(store);
            RemovingStore(this, removeStoreEventArgs);

            return !removeStoreEventArgs.Cancel;
        }

        internal bool OnRemovingContainer(DocStoreContainer container)
        {
            RemoveContainerEventArgs removeContainerEventArg = new RemoveContainerEventArgs(container);
            RemovingContainer(this, removeContainerEventArg);

            return !removeContainerEventArg.Cancel;
        }

        internal bool OnRemovingItem(DocStoreItem item)
        {
            RemoveItemEventArgs removeItemEventArg = new RemoveItemEventArgs(item);
            RemovingItem(this, removeItemEventArg);

            return !removeItemEventArg.Cancel;
        }

        internal void OnUpdateStore(DocStore store)
        {
            UpdateStoreEventArgs updateStoreEventArgs = new UpdateStoreEventArgs(store);
            UpdateStore(this, updateStoreEventArgs);
        }

        internal void OnUpdateContainer(DocStoreContainer container)
        {
            UpdateContainerEventArgs updateContainerEventArgs = new UpdateContainerEventArgs(container);
            UpdateContainer(this, updateContainerEventArgs);
        }

        internal void OnUpdateItem(DocStoreItem item)
        {
            UpdateItemEventArgs updateItemEventArgs = new UpdateItemEventArgs(item);
            UpdateItem(this, updateItemEventArgs);
        }

        /// <summary>
        /// Unlike the request events, this one is optional and is checked for null. The change type
        /// is written to the console whether or not anyone listens.
        /// </summary>
        internal void OnContainersListChanged(ContainersListChangedEventArgs e)
        {
            // Raise the event.
            if (ContainersListChanged != null)
                ContainersListChanged(this, e);

            System.Console.WriteLine("Containers changed:" + e.ListChangedType.ToString());
        }

        internal void OnItemsListChanged(ItemsListChangedEventArgs e)
        {
            // Raise the event.
            if (ItemsListChanged != null)
                ItemsListChanged(this, e);

            System.Console.WriteLine("Items changed:" + e.ListChangedType.ToString());
        }
        #endregion

        #region private methods
        private void Initialize()
        {
            _totalContainers = 0;

            // Falls back to a session named for the current Windows user name.
            if (_session == null)
                _session = new DocSession(Environment.UserName);
        }

        private void Terminate()
        {
            _containers = null;
        }
        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            Terminate();
        }
        #endregion
    }
}
