/*
 * Models the list of record containers in a store and each container's lazily loaded items.
 * DocStoreContainers is a BindingList that the store fills through OnFillContainers; its
 * ListChanged handler gives each added container a back-reference to the list, through which the
 * container reaches its Store. It also persists new or changed containers and forwards every list
 * change to the store. A container loads its items only when Items is first read or Open is
 * called, and reports a stored count while closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sage.DigitalArchive.Model
{
    public class DocStoreContainers : BindingList<DocStoreContainer>
    {
        public DocStore Store { get; private set; }

        /// <summary>
        /// Both public constructors chain here, so the handler is attached before the store fills
        /// the list and every filled container gets its back-reference.
        /// </summary>
        private DocStoreContainers()
        {
            this.ListChanged += new ListChangedEventHandler(DocStoreContainers_ListChanged);
        }

        internal DocStoreContainers(DocStore store) : this()
        {
            this.Store = store;
            store.OnFillContainers(this);
        }

        internal DocStoreContainers(DocStore store, string containerCorrelationID) : this()
        {
            this.Store = store;
            store.OnFillContainers(this, containerCorrelationID);          
        }       

        public DocStoreContainer FindByGUID(Guid guid)
        {
            // BindingList's default constructor wraps a List, so the cast gives access to
            // List.Find; returns null when nothing matches.
            return ((List<DocStoreContainer>)this.Items).Find(c => c.GUID.Equals(guid));
        }

        public DocStoreContainer FindByCorrelationID(string correlationID)
        {
            return ((List<DocStoreContainer>)this.Items).Find(c => c.CorrelationID.Equals(correlationID, StringComparison.OrdinalIgnoreCase));
        }        

        /// <summary>
        /// Matches the GUID text case-insensitively and does nothing when no container matches; the
        /// store may still refuse the removal.
        /// </summary>
        public void Remove(string containerGUID)
        {
            DocStoreContainer match = ((List<DocStoreContainer>)this.Items).Find(c => c.GUID.ToString().Equals(containerGUID, StringComparison.OrdinalIgnoreCase));
            if (match != null)
                match.Remove();
        }

        private void DocStoreContainers_ListChanged(object sender, ListChangedEventArgs e)
        {
            DocStoreContainer container = null;

            // Only containers still flagged new are written on add, so containers loaded from the
            // store are not written back.
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                container = this[e.NewIndex];
                container.Containers = this;
                if (container.IsNew)
                    Store.OnUpdateContainer(container);
            }
            else if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                container = this[e.NewIndex];               
                Store.OnUpdateContainer(container);
            }
            
            // Every change type is forwarded; for types other than added or changed, such as
            // deletions or resets, the container argument is null.
            Store.OnContainersListChanged(new ContainersListChangedEventArgs(e, container));
        }

        
    }

    
    public class DocStoreContainer : DocBase
    {
        private DocStoreItems _items;
        private int _totalItems;

        /// <summary>
        /// Starts with the single empty category from the DocCategories constructor; DocStoreItem
        /// adds to it whenever a category is set.
        /// </summary>
        internal DocCategories Categories;

        /// <summary>
        /// Set by DocStoreContainers when the container is added to a list; Store, Remove and
        /// Update need it.
        /// </summary>
        internal DocStoreContainers Containers;

        public DocStoreContainer() { Initialize(); }

        public DocStoreContainer(Guid guid, string correlationID, string correlationDescription) : base(guid, correlationID, correlationDescription)
        {
            Initialize();
        }

        public bool HasItems
        {
            get { return this.TotalItems > 0; }
        }

        public bool IsOpen
        {
            get { return _items != null; }
        }
        
        public DocStore Store
        {
            get
            {
                return this.Containers.Store;
            }           
        }

        /// <summary>
        /// The first read opens the container without a filter, loading all of its items.
        /// </summary>
        public DocStoreItems Items
        {
            get
            {
                if(!IsOpen)
                    this.Open();

                return _items;
            }
        }

        public void Open()
        {
            _items = new DocStoreItems(this);            
        }

        /// <summary>
        /// Loads only items matching the correlation values and replaces any previously loaded
        /// list.
        /// </summary>
        public void Open(string itemCorrelationID, string itemCorrelationDescription)
        {
            _items = new DocStoreItems(this, itemCorrelationID, itemCorrelationDescription);            
        }

        /// <summary>
        /// Drops the loaded items, after which TotalItems again reports the stored count.
        /// </summary>
        public void Close()
        {
            _items = null;          
        }
       
        public int TotalItems
        {
            get
            {
                // After a filtered Open this counts only the matching items.
                if (IsOpen)
                {
                    return _items.Count;
                }

                return _totalItems;
            }
            set { _totalItems = value; }
        }

        /// <summary>
        /// Removes the container from the list only when the store's OnRemovingContainer returns
        /// true.
        /// </summary>
        public void Remove()
        {
            if (Store.OnRemovingContainer(this))
                this.Containers.Remove(this);
        }

        public override void Update()
        {
            base.Update();
            Store.OnUpdateContainer(this);            
        }

        public DocStoreItemLogs GetLogs()
        {
            // Passes null for the item correlation ID and asks for created, updated and deleted
            // entries.
            return Store.OnFillContainerLogs(this, null, true, true, true);
        }

        public DocStoreItemLogs GetLogs(bool getCreated, bool getUpdated, bool getDeleted)
        {
            return Store.OnFillContainerLogs(this, null, getCreated, getUpdated, getDeleted);
        }

        public DocStoreItemLogs GetLogs(string itemCorrelationID)
        {
            return Store.OnFillContainerLogs(this, itemCorrelationID, true, true, true);
        }

        public DocStoreItemLogs GetLogs(string itemCorrelationID, bool getCreated, bool getUpdated, bool getDeleted)
        {
            return Store.OnFillContainerLogs(this, itemCorrelationID, getCreated, getUpdated, getDeleted);
        }
       

        private void Initialize()
        {
            _totalItems = 0;
            Categories = new DocCategories();
        }
                   
    }
}
