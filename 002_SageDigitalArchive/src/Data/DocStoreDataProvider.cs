/*
 * Binds a DocStore model to a storage adapter in two ways. Public methods forward store-wide
 * operations, copies and correlation changes to the adapter and return its success flag. Event
 * handlers answer the store's fill, update and remove events by calling the matching adapter
 * overload with the objects carried in the event args. The subscriptions are made in the
 * constructor, so the store can load or persist its parts on demand as soon as a provider exists.
 */
using System;
using System.Collections.Generic;
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Data
{
    public class DocStoreDataProvider
    {
        #region Private Variables
        /// <summary>
        /// Receives every call; the provider adds no logic of its own.
        /// </summary>
        private IDocStoreDataAdapter _dataAdapter;

        /// <summary>
        /// The store whose events this provider handles, passed as the first adapter argument by
        /// every public method.
        /// </summary>
        private DocStore _store;
        #endregion

        /// <summary>
        /// Handlers are attached here and never detached by this class, so the store's events keep
        /// the provider alive. A second provider built for the same store would make each event
        /// reach both adapters.
        /// </summary>
        public DocStoreDataProvider(Sage.DigitalArchive.Model.DocStore store, IDocStoreDataAdapter dataAdapter)
        {
            _store = store;
            _dataAdapter = dataAdapter;

            _store.FillStore += new FillStoreEventHandler(_store_FillStore);
            _store.FillContainers += new FillContainersEventHandler(_store_FillContainers);
            _store.FillItems += new FillItemsEventHandler(_store_FillItems);
            _store.FillContents += new FillContentsEventHandler(_store_FillContents);
            _store.FillContainerLogs += new FillContainerLogsEventHandler(_store_FillContainerLogs);
            _store.FillItemLogs += new FillItemLogsEventHandler(_store_FillItemLogs);

            _store.UpdateStore += new UpdateStoreEventHandler(_store_UpdateStore);
            _store.UpdateContainer += new UpdateContainerEventHandler(_store_UpdateContainer);
            _store.UpdateItem += new UpdateItemEventHandler(_store_UpdateItem);

            _store.RemovingStore += new RemoveStoreEventHandler(_store_RemovingStore);
            _store.RemovingContainer += new RemoveContainerEventHandler(_store_RemovingContainer);
            _store.RemovingItem += new RemoveItemEventHandler(_store_RemovingItem);
        }

        #region Public Methods
        /// <summary>
        /// Create, Fill and Update act on the whole store and return the adapter's result
        /// unchanged.
        /// </summary>
        public Boolean Create()
        {
            return _dataAdapter.Create(_store);
        }

        public Boolean Fill()
        {
            return _dataAdapter.Fill(_store);
        }

        public Boolean Update()
        {
            return _dataAdapter.Update(_store);
        }

        /// <summary>
        /// The container and item methods identify their targets by correlation IDs, not by object
        /// references.
        /// </summary>
        public Boolean CreateContainer(String containerCorrelationID, String containerCorrelationDescription)
        {
            return _dataAdapter.CreateContainer(_store, containerCorrelationID, containerCorrelationDescription);
        }

        public bool RemoveContainer(string containerCorrelationID)
        {
            return _dataAdapter.RemoveContainer(_store, containerCorrelationID); ;
        }


        public bool RemoveItems(string containerCorrelationID, string itemCorrelationID)
        {
            return _dataAdapter.RemoveItems(_store, containerCorrelationID, itemCorrelationID);
        }

        public bool UpdateItemCorrelationID(string containerCorrelationID, string itemCorrelationID, string itemNewCorrelationID)
        {
            return _dataAdapter.UpdateItemCorrelationID(_store, containerCorrelationID, itemCorrelationID, itemNewCorrelationID);
        }

        /// <summary>
        /// toDataSource is passed on as given; how it is interpreted is left to the adapter.
        /// </summary>
        public bool CopyStoreItems(String toDataSource, String containerCorrelationID, String itemCorrelationID)
        {
            return _dataAdapter.CopyStoreItems(_store, toDataSource, containerCorrelationID, itemCorrelationID);
        }

        public bool CopyStoreContainers(String toDataSource)
        {
            return _dataAdapter.CopyStoreContainers(_store, toDataSource);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Each Fill handler hands the collection or object named in the event args to the
        /// adapter's Fill overload for that argument type.
        /// </summary>
        private void _store_FillStore(object sender, Sage.DigitalArchive.Model.FillStoreEventArgs e)
        {
            _dataAdapter.Fill(e.Store);
        }

        private void _store_FillContainers(object sender, Sage.DigitalArchive.Model.FillContainersEventArgs e)
        {
            // HasCorrelationID decides between the overload that takes the ID and the one that
            // does not.
            if (e.HasCorrelationID) _dataAdapter.Fill(e.Containers, e.ContainerCorrelationID);
            else _dataAdapter.Fill(e.Containers);
        }

        private void _store_FillItems(object sender, Sage.DigitalArchive.Model.FillItemsEventArgs e)
        {
            _dataAdapter.Fill(e.Items, e.ItemCorrelationID);
        }

        private void _store_FillContents(object sender, Sage.DigitalArchive.Model.FillContentsEventArgs e)
        {
            _dataAdapter.Fill(e.Item);
        }

        private void _store_FillItemLogs(object sender, Sage.DigitalArchive.Model.FillItemLogsEventArgs e)
        {
            _dataAdapter.Fill(e.Logs, e.Item);
        }

        private void _store_FillContainerLogs(object sender, Sage.DigitalArchive.Model.FillContainerLogsEventArgs e)
        {
            // Passes the item correlation ID and the three operation flags through, so filtering
            // by document and by created, updated or deleted entries is left to the adapter.
            _dataAdapter.Fill(e.Logs, e.Container, e.ItemCorrelationID, e.GetCreated, e.GetUpdated, e.GetDeleted);
        }

        /// <summary>
        /// The remove handlers run from the store's Removing events and pass the affected store,
        /// container or item to the adapter.
        /// </summary>
        private void _store_RemovingStore(object sender, Sage.DigitalArchive.Model.RemoveStoreEventArgs e)
        {
            _dataAdapter.Remove(e.Store);
        }

        private void _store_RemovingContainer(object sender, Sage.DigitalArchive.Model.RemoveContainerEventArgs e)
        {
            _dataAdapter.Remove(e.Container);
        }

        private void _store_RemovingItem(object sender, Sage.DigitalArchive.Model.RemoveItemEventArgs e)
        {
            _dataAdapter.Remove(e.Item);
        }

        /// <summary>
        /// The update handlers likewise forward the changed item, container or store.
        /// </summary>
        private void _store_UpdateItem(object sender, Sage.DigitalArchive.Model.UpdateItemEventArgs e)
        {
            _dataAdapter.Update(e.Item);
        }

        private void _store_UpdateContainer(object sender, Sage.DigitalArchive.Model.UpdateContainerEventArgs e)
        {
            _dataAdapter.Update(e.Container);
        }

        private void _store_UpdateStore(object sender, Sage.DigitalArchive.Model.UpdateStoreEventArgs e)
        {
            _dataAdapter.Update(e.Store);
        } 
        #endregion
    }
}
