/*
 * Implements the document-store adapter contract against SQL Server. Each interface member
 * forwards to a private helper that opens a fresh connection from the stored connection string,
 * runs one named stored procedure or a script from resources, copies the rows onto the model
 * objects and then closes everything. Most failures are written to the console and reported as
 * false or Guid.Empty instead of being thrown. Correlation IDs are first resolved to GUIDs, which
 * then key the fill, update, remove and copy procedures, so a store must be found or created
 * before its containers, and a container before its items. Schema creation reads the database's
 * version and runs only the upgrade scripts it still lacks.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

using Sage.DigitalArchive.Properties;
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Data
{
    /// <summary>
    /// The only state is the connection string. Every operation builds, opens, closes and disposes
    /// its own connection and command, so no connection stays open between calls.
    /// </summary>
    public class SQLDocStoreDataAdapter : IDocStoreDataAdapter
    {
        /// <summary>
        /// Passed to every new SqlConnection. It is set once by the constructor and never changed
        /// afterwards.
        /// </summary>
        private string _cnnString;

        // Constructor for a specified connection string
        public SQLDocStoreDataAdapter(string dataSource)
        {
            // Stored as given. SqlConnection parses it only when a method runs, and each method
            // creates its connection before its try block, so a malformed string throws
            // ArgumentException to the caller instead of producing false.
            _cnnString = dataSource;
        }

        /// <summary>
        /// Fixed value returned through the interface. Nothing in this class reads it.
        /// </summary>
        int IDocStoreDataAdapter.ID()
        {
            return (int)DocStoreDataLayerID.SQLServer;
        }


        #region Create methods
        // This creates an empty repository 
        bool IDocStoreDataAdapter.Create()
        {
            // Delegates to the private Create, which reads the schema version and runs only the
            // scripts the database still needs.
            return this.Create();
        }

        // This method creates a new Store in the repository

        bool IDocStoreDataAdapter.Create(DocStore store)
        {
            // Find-or-create: an existing store with the same correlation ID is loaded into the
            // object before any insert is tried.
            return this.CreateStore(store);
        }

        // This method creates a new child Container in the repository.
        // If the container already exist (in store) we use same.

        bool IDocStoreDataAdapter.Create(DocStoreContainer container)
        {
            // The container must have its Store set, because both the lookup and the insert take
            // the store GUID from container.Store.
            return this.CreateContainer(container);
        }

        // This method creates a new child Item in the repository
        // The Container exsit already we need a valid reference

        bool IDocStoreDataAdapter.Create(DocStoreItem item)
        {
            // Unlike stores and containers, there is no existence check here. The item goes
            // straight to CDOC_UpdateItem, and its thumbnail and contents are not written.
            return this.CreateItem(item);
        }
        #endregion

        #region Fill Methods
        // Fills the Store and any containers.

        bool IDocStoreDataAdapter.Fill(DocStore store)
        {
            // A store still flagged new is looked up or created rather than read. CreateStore may
            // fill it anyway through FindStore.
            if (store.IsNew == true)
            {
                return this.CreateStore(store);
            }
            {
                // Known stores are read by GUID only. The correlation ID on the object is
                // overwritten with the stored one.
                return this.FillStore(store);
            }
        }
        bool IDocStoreDataAdapter.Fill(DocStoreContainers containers)
        {
            // With no correlation ID the filter parameter is left without a value. See
            // FillStoreContainers for how that reaches the procedure.
            return this.FillStoreContainers(containers, null);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreContainers containers, string containerCorrelationID)
        {
            return this.FillStoreContainers(containers, containerCorrelationID);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItems items)
        {
            // Keyed by items.Container.GUID, so the collection's container must already carry a
            // GUID.
            return this.FillStoreItems(items, null);
        }
        
        bool IDocStoreDataAdapter.Fill(DocStoreItems items, string itemCorrelationID)
        {
            return this.FillStoreItems(items, itemCorrelationID);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItem item)
        {
            // Loads only the document bytes. Metadata and thumbnail come from FillStoreItems.
            return this.FillStoreContents(item);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreItem item)
        {
            // Reads the log of one item by its GUID. Entries are appended to logItems, which is
            // not cleared first.
            return this.FillLogContents(logItems, item);
        }

        /// <summary>
        /// The four container-log overloads differ only in their defaults. A missing item
        /// correlation ID becomes null, which is sent as SQL NULL, and missing task flags all
        /// become true.
        /// </summary>
        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID, bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete)
        {
            return this.FillLogContents(logItems, container, itemCorrelationID, getTaskCreate, getTaskUpdate, getTaskDelete);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID)
        {
            return this.FillLogContents(logItems, container, itemCorrelationID);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreContainer container, bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete)
        {
            return this.FillLogContents(logItems, container, getTaskCreate, getTaskUpdate, getTaskDelete);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreContainer container)
        {
            return this.FillLogContents(logItems, container);
        }
        #endregion

        #region Update Methods
        bool IDocStoreDataAdapter.Update(DocStore store)
        {
            // A single procedure both inserts and updates. The GUID, correlation ID, description
            // and Properties text are all sent every time.
            return UpdateStore(store);
        }

        bool IDocStoreDataAdapter.Update(DocStoreContainer container)
        {
            // The store GUID is taken from container.Store, so the container must be attached to a
            // store.
            return UpdateContainer(container);
        }

        bool IDocStoreDataAdapter.Update(DocStoreItem item)
        {
            // The item row is written first. If that write fails, the method returns false here
            // without touching the contents.
            if (this.UpdateItem(item) == true)
            {
                // Only new items get their thumbnail and document bytes written, so updating an
                // existing item changes only its metadata. IsNew is not reset here, so saving the
                // same new item twice writes its contents twice.
                if (item.IsNew == true)
                {
                    return this.UpdateContents(item);
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Remove Methods

        bool IDocStoreDataAdapter.Remove(DocStore store)
        {
            // CDOC_RemoveStore is keyed by GUID only. The store object itself is left unchanged.
            return this.RemoveStore(store);
        }

        bool IDocStoreDataAdapter.Remove(DocStoreContainer container)
        {
            return this.RemoveContainer(container);
        }

        bool IDocStoreDataAdapter.Remove(DocStoreItem item)
        {
            // The removal is tagged with the session user ID of the item's store, so
            // item.Store.Session must be set.
            return this.RemoveItem(item);
        }
        #endregion

        #region Store method overrides

        bool IDocStoreDataAdapter.CreateContainer(DocStore store, string containerCorrelationID, string containerCorrelationDescription)
        {
            // Only a saved store is searched. A store still flagged new returns false without any
            // database call.
            if (store.IsNew == false)
            {
                // container.Store is never assigned here, so the store is passed explicitly to the
                // two-argument UpdateContainer.
                DocStoreContainer container = new DocStoreContainer();
                container.CorrelationID = containerCorrelationID;
                container.CorrelationDescription = containerCorrelationDescription;
                // A container is created only when none with this correlation ID exists under the
                // store; an existing one gives false, not that container. A failed lookup also
                // returns Guid.Empty, so it leads to an insert attempt.
                if (this.FindContainerGUID(store, containerCorrelationID) == Guid.Empty)
                {
                    return this.UpdateContainer(store, container);
                }
            }
            return false;
        }

        bool IDocStoreDataAdapter.UpdateItemCorrelationID(DocStore store, string containerCorrelationID, string itemCorrelationID, string itemNewCorrelationID)
        {
            if (store.IsNew == false)
            {
                // CDOC_UpdateItemCorrelationID is keyed by container GUID, so the container's
                // correlation ID is resolved first. Guid.Empty, meaning either not found or a
                // lookup error, returns false.
                Guid containerGUID = this.FindContainerGUID(store, containerCorrelationID);
                if (containerGUID != Guid.Empty)
                {
                    return this.UpdateItemCorrelationID(containerGUID, itemCorrelationID, itemNewCorrelationID);
                }
            }
            return false;
        }

        bool IDocStoreDataAdapter.RemoveContainer(DocStore store, string containerCorrelationID)
        {
            if (store.IsNew == false)
            {
                // The same resolve-then-act pattern: correlation ID to GUID, then removal by GUID.
                // A new store or an unknown container yields false.
                Guid containerGUID = this.FindContainerGUID(store, containerCorrelationID);
                if (containerGUID != Guid.Empty)
                {
                    return this.RemoveContainer(containerGUID);
                }
            }
            return false;
        }

        bool IDocStoreDataAdapter.RemoveItems(DocStore store, string containerCorrelationID, string itemCorrelationID)
        {
            // No IsNew check is made here. The container lookup happens inside the private
            // RemoveItems.
            return this.RemoveItems(store, containerCorrelationID, itemCorrelationID);
        }

        bool IDocStoreDataAdapter.CopyStoreItems(DocStore store, string toDataSource, string containerCorrelationID, string itemCorrelationID)
        {
            // The copy runs entirely inside the stored procedure on this adapter's connection.
            // toDataSource is only sent as a value and is never opened here.
            return this.CopyStoreItems(store, toDataSource, containerCorrelationID, itemCorrelationID);
        }

        bool IDocStoreDataAdapter.CopyStoreContainers(DocStore store, string toDataSource)
        {
            return this.CopyStoreContainers(store, toDataSource);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns Guid.Empty both when no store matches and when a SqlException occurs. Only
        /// SqlException is caught, so other exception types leave the method.
        /// </summary>
        private Guid FindStoreGUID(string storeCorrelationID)
        {
            Guid guid = Guid.Empty;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_FindStore";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@CorrelationID", SqlDbType.NVarChar);
            command.Parameters[0].Value = storeCorrelationID;
            try
            {
                sqlConnection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {

                    if (dr.Read())
                    {
                        // Only the first row is used. Any further matches from the procedure are
                        // ignored.
                        guid = dr.GetGuid(dr.GetOrdinal("GUID"));
                        dr.Close();
                    }
                }
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                // The finally block still closes and disposes the connection and command before
                // this value reaches the caller.
                return Guid.Empty;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return guid;
        }

        // Helper function to find an existing Store

        private bool FindStore(DocStore store)
        {
            // FillStore queries by store.GUID, so the GUID and the IsNew flag are set on the
            // object before it is filled.
            Guid guid = FindStoreGUID(store.CorrelationID);
            if (guid != Guid.Empty)
            {
                store.GUID = guid;
                store.IsNew = false;
                return this.FillStore(store);
            }
            // When nothing is found, the store is left untouched and still new, which makes
            // CreateStore go on to insert it.
            return false;
        }

        // Helper function to find the GUID of an existing Container

        private Guid FindContainerGUID(DocStore store, string containerCorrelationID)
        {
            // The lookup is scoped to one store by sending that store's GUID together with the
            // container correlation ID.
            Guid guid = Guid.Empty;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_FindContainer";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@StoreGUID", SqlDbType.NVarChar);
            command.Parameters.Add("@CorrelationID", SqlDbType.NVarChar);
            // Throughout this class, GUIDs are sent in their default string form as NVarChar
            // parameters, not as uniqueidentifier.
            command.Parameters[0].Value = store.GUID.ToString();
            command.Parameters[1].Value = containerCorrelationID;
            try
            {
                sqlConnection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {

                    if (dr.Read())
                    {
                        guid = dr.GetGuid(dr.GetOrdinal("GUID"));
                        dr.Close();
                    }
                }
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                // As in FindStoreGUID, Guid.Empty stands for both not found and failure, and
                // callers cannot tell the two apart.
                return Guid.Empty;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return guid;
        }

        // Helper function to find an existing Container.

        private bool FindContainer(DocStoreContainer container)
        {
            // The lookup uses container.Store and container.CorrelationID, so both must be set.
            Guid guid = FindContainerGUID(container.Store, container.CorrelationID);
            if (guid != Guid.Empty)
            {
                container.GUID = guid;
                container.IsNew = false;
                // After a match, the container's own Containers collection is filled with rows
                // matching its correlation ID. The result of that fill becomes the result of the
                // find.
                return FillStoreContainers(container.Containers, container.CorrelationID);
            }
            return false;
        }

        // Helper function to get version

        private int GetVersion()
        {
            // Defaults to 1, so a database without CDOC_GetVersion, an empty result or any error
            // all count as version 1 and make Create run every script.
            int version = 1;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_GetVersion";
            command.CommandType = CommandType.StoredProcedure;
            try
            {
                sqlConnection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {

                    if (dr.Read())
                    {
                        // The value is read as Int32. A row without a readable Version throws, the
                        // exception is caught, and the result stays 1.
                        version = dr.GetInt32(dr.GetOrdinal("Version"));
                        dr.Close();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return version;
        }

        // This method fills the passed store with data.
        // When the method return the store will have a
        // valid data on properties.

        private bool FillStore(DocStore store)
        {
            // Returns true whenever no exception occurs, including when CDOC_GetStore returns no
            // row. In that case the store keeps its previous values and its IsNew flag.
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_GetStore";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@StoreGUID", SqlDbType.NVarChar);
            command.Parameters[0].Value = store.GUID.ToString();
            try
            {
                sqlConnection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {

                    if (dr.Read())
                    {
                        // GetString throws on SQL NULL, so a NULL in any of these three columns
                        // ends in the catch and false. Fields assigned before the failing column
                        // keep their new values.
                        store.CorrelationID = dr.GetString(dr.GetOrdinal("CorrelationID"));
                        store.CorrelationDescription = dr.GetString(dr.GetOrdinal("CorrelationDescription"));
                        store.TotalContainers = dr.GetInt32(dr.GetOrdinal("TotalContainers"));

                        store.IsNew = false;

                        dr.Close();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return true;
        }

        // This method fills the store containers with supplied values
        private bool FillStoreContainers(DocStoreContainers containers, string containerCorrelationID)
        {
            DocStoreContainer container;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_GetContainers";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@StoreGUID", SqlDbType.NVarChar);
            command.Parameters.Add("@CorrelationID", SqlDbType.NVarChar);
            // Containers are read under containers.Store, so the collection must belong to a store
            // that has a GUID.
            command.Parameters[0].Value = containers.Store.GUID.ToString();
            // A null correlation ID leaves this value null, which SqlClient sends as a request for
            // the procedure's default rather than as SQL NULL. The log methods send DBNull
            // explicitly instead.
            command.Parameters[1].Value = containerCorrelationID;
            try
            {
                sqlConnection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {

                    // Rows are merged into the collection. A container whose GUID is already
                    // present only has TotalItems refreshed, so repeated fills add no duplicates,
                    // and containers missing from the result are not removed.
                    while (dr.Read())
                    {
                        container = containers.FindByGUID(dr.GetGuid(dr.GetOrdinal("GUID")));
                        if (container == null)
                        {
                            container = new DocStoreContainer(
                                dr.GetGuid(dr.GetOrdinal("GUID")),
                                dr.GetString(dr.GetOrdinal("CorrelationID")),
                                dr.GetString(dr.GetOrdinal("CorrelationDescription")));
                            containers.Add(container);
                        }
                        // Set for both new and existing containers. The correlation ID and
                        // description of an existing container are not refreshed.
                        container.TotalItems = dr.GetInt32(dr.GetOrdinal("TotalItems"));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return true;
        }

        // This method fills the store items in the supplied container

        private bool FillStoreItems(DocStoreItems items, string itemCorrelationID)
        {
            DocStoreItem item;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_GetItems";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@ContainerGUID", SqlDbType.NVarChar);
            command.Parameters.Add("@CorrelationID", SqlDbType.NVarChar);
            // Keyed by items.Container.GUID, so the collection's container must already have a
            // GUID.
            command.Parameters[0].Value = items.Container.GUID.ToString();
            command.Parameters[1].Value = itemCorrelationID;
            try
            {
                sqlConnection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {

                    while (dr.Read())
                    {
                        // Merges like the container fill: an existing item found by GUID gets all
                        // of the metadata below refreshed, while a new row creates an item from
                        // its GUID, correlation ID and description and appends it.
                        item = items.FindByGUID(dr.GetGuid(dr.GetOrdinal("GUID")));
                        if (item == null)
                        {
                            item = new DocStoreItem(
                                dr.GetGuid(dr.GetOrdinal("GUID")),
                                dr.GetString(dr.GetOrdinal("CorrelationID")),
                                dr.GetString(dr.GetOrdinal("CorrelationDescription")));
                            items.Add(item);
                        }
                        // StoreDate, DocDate, DocSize and the string columns are read without null
                        // checks, so a NULL in any of them throws. Items appended before the
                        // failing row stay in the collection while the method returns false.
                        item.StoreDate = dr.GetDateTime(dr.GetOrdinal("StoreDate"));

                        item.DocSize = dr.GetInt32(dr.GetOrdinal("DocSize"));
                        item.DocDate = dr.GetDateTime(dr.GetOrdinal("DocDate"));
                        item.DocSource = dr.GetString(dr.GetOrdinal("DocSource"));
                        item.DocNotes = dr.GetString(dr.GetOrdinal("DocNotes"));
                        item.DocTags = dr.GetString(dr.GetOrdinal("DocTags"));
                        item.LastDocExportFile = dr.GetString(dr.GetOrdinal("LastDocExportFile"));
                        item.Category = dr.GetString(dr.GetOrdinal("Category"));
                        // Only these three columns may be NULL. A NULL leaves the item's current
                        // value in place, so on an item that was already loaded, a date cleared in
                        // the database stays set.
                        if (!dr.GetValue(dr.GetOrdinal("LastDocExportDate")).GetType().Equals(typeof(DBNull)))
                        {
                            item.LastDocExportDate = dr.GetDateTime(dr.GetOrdinal("LastDocExportDate"));
                        }
                        if (!dr.GetValue(dr.GetOrdinal("LastDocViewDate")).GetType().Equals(typeof(DBNull)))
                        {
                            item.LastDocViewDate = dr.GetDateTime(dr.GetOrdinal("LastDocViewDate"));
                        }
                        if (!dr.GetValue(dr.GetOrdinal("DocThumbnail")).GetType().Equals(typeof(DBNull)))
                        {
                            // The thumbnail is loaded along with the metadata. The full document
                            // bytes are fetched separately by FillStoreContents.
                            item.SetThumbnailData((byte[])dr.GetValue(dr.GetOrdinal("DocThumbnail")));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return true;
        }

        // This method fills the store item (contents) in the supplied container.

        private bool FillStoreContents(DocStoreItem item)
        {
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_GetContents";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@ItemGUID", SqlDbType.NVarChar);
            command.Parameters[0].Value = item.GUID.ToString();
            try
            {
                sqlConnection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {

                    if (dr.Read())
                    {
                        // A NULL column clears any previously loaded contents by passing null. If
                        // no row comes back, the contents are left as they were and the method
                        // still returns true.
                        if (dr.GetValue(dr.GetOrdinal("DocContents")).GetType().Equals(typeof(DBNull)))
                        {
                            item.SetContentData(null);
                        }
                        else
                        {
                            item.SetContentData((byte[])dr.GetValue(dr.GetOrdinal("DocContents")));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return true;
        }

        // This method fills the item log for a specific item.

        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreItem item)
        {
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_GetItemLog";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@ItemGUID", SqlDbType.NVarChar);
            // Log rows for this overload are keyed by item GUID only, with no container,
            // correlation or task filter.
            command.Parameters[0].Value = item.GUID.ToString();
            try
            {
                sqlConnection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {

                    // GetLogFromReader reads every row. The using block then disposes the reader
                    // before finally closes the connection.
                    this.GetLogFromReader(logItems, dr);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return true;
        }

        // This method fills the log for a container

        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID)
        {
            // All three task flags default to true.
            return this.FillLogContents(logItems, container, itemCorrelationID, true, true, true);
        }


        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID, bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete)
        {
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_GetContainerLog";
            command.CommandType = CommandType.StoredProcedure;
            // Parameters are added by name here, so the later lookup of "@ItemCorrelationID" does
            // not depend on their order.
            command.Parameters.Add("@ContainerGUID", SqlDbType.NVarChar).Value = container.GUID.ToString();
            // Starts as DBNull, so with no item filter the procedure receives an explicit SQL
            // NULL.
            command.Parameters.Add("@ItemCorrelationID", SqlDbType.NVarChar).Value = DBNull.Value;
            // Each flag is sent as a bit, and the procedure decides how they filter. Example:
            // true, false, true sends 1, 0, 1 for Created, Updated and Deleted.
            command.Parameters.Add("@Created", SqlDbType.Bit).Value = getTaskCreate;
            command.Parameters.Add("@Updated", SqlDbType.Bit).Value = getTaskUpdate;
            command.Parameters.Add("@Deleted", SqlDbType.Bit).Value = getTaskDelete;

            // Only a non-null ID replaces the DBNull. An empty string is sent as an empty string,
            // unlike CopyStoreItems, which turns it into NULL.
            if (itemCorrelationID != null)
            {
                command.Parameters["@ItemCorrelationID"].Value = itemCorrelationID;
            }
            try
            {
                sqlConnection.Open();
                using (SqlDataReader dr = command.ExecuteReader())
                {
                    this.GetLogFromReader(logItems, dr);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return true;
        }
        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreContainer container, bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete)
        {
            return this.FillLogContents(logItems, container, null, getTaskCreate, getTaskUpdate, getTaskDelete);
        }
        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreContainer container)
        {
            return this.FillLogContents(logItems, container, null, true, true, true);
        }

        /// <summary>
        /// Each row becomes a new log entry with no duplicate check, so filling the same collection
        /// twice appends every entry again.
        /// </summary>
        private void GetLogFromReader(DocStoreItemLogs logItems, SqlDataReader Reader)
        {
            DocStoreItemLog item;
            while (Reader.Read())
            {
                item = new DocStoreItemLog(
                            Reader.GetGuid(Reader.GetOrdinal("ItemGUID")),
                            Reader.GetString(Reader.GetOrdinal("CorrelationID")),
                            Reader.GetString(Reader.GetOrdinal("CorrelationDescription")));
                // The entry is added before its other fields are set, so a throw later in the row
                // leaves a partly filled entry in the collection.
                logItems.Add(item);
                // The integer is cast straight to DocStoreLogTasks. An enum cast does not
                // validate, so a value with no matching member is kept as that number.
                item.Task = (DocStoreLogTasks)Reader.GetInt32(Reader.GetOrdinal("Task"));
                item.LogDate = Reader.GetDateTime(Reader.GetOrdinal("LogDate"));
                item.UserID = Reader.GetString(Reader.GetOrdinal("UserID"));

                // The following is a copy of the store item properties
                // which are available in an Item log entry.

                item.StoreDate = Reader.GetDateTime(Reader.GetOrdinal("StoreDate"));

                item.DocSize = Reader.GetInt32(Reader.GetOrdinal("DocSize"));
                item.DocDate = Reader.GetDateTime(Reader.GetOrdinal("DocDate"));
                item.DocSource = Reader.GetString(Reader.GetOrdinal("DocSource"));
                item.DocNotes = Reader.GetString(Reader.GetOrdinal("DocNotes"));
                item.DocTags = Reader.GetString(Reader.GetOrdinal("DocTags"));
                item.LastDocExportFile = Reader.GetString(Reader.GetOrdinal("LastDocExportFile"));
                item.Category = Reader.GetString(Reader.GetOrdinal("Category"));
                // Log entries get no thumbnail. Only the two dates below may be NULL; the other
                // columns throw on NULL, just as in FillStoreItems.
                if (!Reader.GetValue(Reader.GetOrdinal("LastDocExportDate")).GetType().Equals(typeof(DBNull)))
                {
                    item.LastDocExportDate = Reader.GetDateTime(Reader.GetOrdinal("LastDocExportDate"));
                }
                if (!Reader.GetValue(Reader.GetOrdinal("LastDocViewDate")).GetType().Equals(typeof(DBNull)))
                {
                    item.LastDocViewDate = Reader.GetDateTime(Reader.GetOrdinal("LastDocViewDate"));
                }
            }
        }

        // This method removes a Store and its content

        private bool RemoveStore(DocStore store)
        {
            // Only SqlException is caught here, so any other exception type reaches the caller.
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_RemoveStore";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@GUID", SqlDbType.NVarChar);
            command.Parameters[0].Value = store.GUID.ToString();
            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            // ExecuteNonQuery returns the number of rows affected, or -1 when no count is
            // reported. So -1 also counts as success, and only exactly 0 means nothing was
            // removed.
            return (val != 0);
        }

        private bool RemoveContainer(Guid containerGUID)
        {
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_RemoveContainer";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@GUID", SqlDbType.NVarChar);
            command.Parameters[0].Value = containerGUID.ToString();
            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return (val != 0);
        }

        private bool RemoveContainer(DocStoreContainer container)
        {
            // Removal needs only the GUID. The container object stays in any collection that holds
            // it.
            return RemoveContainer(container.GUID);
        }

        // This method removes an item and its content

        private bool RemoveItem(DocStoreItem item)
        {
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_RemoveItem";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@SessionID", SqlDbType.NVarChar);
            command.Parameters.Add("@GUID", SqlDbType.NVarChar);
            // The session user ID of the item's store is sent as @SessionID, so item.Store and its
            // Session must be set.
            command.Parameters[0].Value = item.Store.Session.UserID;
            command.Parameters[1].Value = item.GUID.ToString();
            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return (val != 0);
        }

        // This method removes items and its content

        private bool RemoveItems(DocStore store, string containerCorrelationID, string itemCorrelationID)
        {
            // Stays false when the container is not found. Otherwise it reflects the delete's row
            // count.
            bool result = false;

            // Find the container guid first

            Guid containerGUID = this.FindContainerGUID(store, containerCorrelationID);
            // If the lookup returned Guid.Empty, meaning no container or a query error, the delete
            // is skipped entirely.
            if (containerGUID != Guid.Empty)
            {
                int val;
                SqlConnection sqlConnection = new SqlConnection(_cnnString);
                SqlCommand command = sqlConnection.CreateCommand();
                command.CommandText = "CDOC_RemoveItems";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@SessionID", SqlDbType.NVarChar);
                command.Parameters.Add("@ContainerGUID", SqlDbType.NVarChar);
                command.Parameters.Add("@CorrelationID", SqlDbType.NVarChar);
                command.Parameters[0].Value = store.Session.UserID;
                command.Parameters[1].Value = containerGUID.ToString();
                // The item correlation ID is sent as given. A null leaves the parameter without a
                // value rather than sending SQL NULL.
                command.Parameters[2].Value = itemCorrelationID;
                try
                {
                    sqlConnection.Open();
                    val = command.ExecuteNonQuery();
                }
                catch (SqlException e)
                {
                    Console.WriteLine(e.Message);
                    return false;
                }
                finally
                {
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                    command.Dispose();
                }
                result = (val != 0);
            }
            return result;
        }
        // Update an existing store or create a new one
        private bool UpdateStore(DocStore store)
        {
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_UpdateStore";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@GUID", SqlDbType.NVarChar);
            command.Parameters.Add("@CorrelationID", SqlDbType.NVarChar);
            command.Parameters.Add("@CorrelationDescription", SqlDbType.NVarChar);
            command.Parameters.Add("@Properties", SqlDbType.NVarChar);
            command.Parameters[0].Value = store.GUID.ToString();
            command.Parameters[1].Value = store.CorrelationID;
            command.Parameters[2].Value = store.CorrelationDescription;
            // Evaluated before the try block, so a null Properties throws NullReferenceException
            // to the caller instead of returning false.
            command.Parameters[3].Value = store.Properties.ToString();
            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            // Any non-zero count counts as success, -1 included.
            return (val != 0);
        }

        // update an existing container or create a new one. 
        private bool UpdateContainer(DocStore store, DocStoreContainer container)
        {
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_UpdateContainer";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@GUID", SqlDbType.NVarChar);
            command.Parameters.Add("@StoreGUID", SqlDbType.NVarChar);
            command.Parameters.Add("@CorrelationID", SqlDbType.NVarChar);
            command.Parameters.Add("@CorrelationDescription", SqlDbType.NVarChar);
            command.Parameters.Add("@Properties", SqlDbType.NVarChar);
            command.Parameters[0].Value = container.GUID.ToString();
            // The store GUID comes from the store argument, not from container.Store. This lets
            // the interface's CreateContainer save a container that is not attached to a store.
            command.Parameters[1].Value = store.GUID.ToString();
            command.Parameters[2].Value = container.CorrelationID;
            command.Parameters[3].Value = container.CorrelationDescription;
            // As in UpdateStore, this runs outside the try, so a null Properties throws to the
            // caller.
            command.Parameters[4].Value = container.Properties.ToString();
            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return (val != 0);
        }
        private bool UpdateContainer(DocStoreContainer container)
        {
            return UpdateContainer(container.Store, container);
        }

        // This method updates an item.

        private bool UpdateItem(DocStoreItem item)
        {
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_UpdateItem";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@SessionID", SqlDbType.NVarChar);
            command.Parameters.Add("@GUID", SqlDbType.NVarChar);
            command.Parameters.Add("@ContainerGUID", SqlDbType.NVarChar);
            command.Parameters.Add("@CorrelationID", SqlDbType.NVarChar);
            command.Parameters.Add("@CorrelationDescription", SqlDbType.NVarChar);
            command.Parameters.Add("@Properties", SqlDbType.NVarChar);
            command.Parameters.Add("@StoreDate", SqlDbType.DateTime);
            command.Parameters.Add("@DocSource", SqlDbType.NVarChar);
            command.Parameters.Add("@DocDate", SqlDbType.DateTime);
            command.Parameters.Add("@DocSize", SqlDbType.Int);
            command.Parameters.Add("@DocNotes", SqlDbType.NVarChar);
            command.Parameters.Add("@DocTags", SqlDbType.NVarChar);
            command.Parameters.Add("@LastDocExportDate", SqlDbType.DateTime);
            command.Parameters.Add("@LastDocExportFile", SqlDbType.NVarChar);
            command.Parameters.Add("@LastDocViewDate", SqlDbType.DateTime);
            command.Parameters.Add("@Category", SqlDbType.NVarChar);
            // Values are assigned by index, so the order must match the Add calls above: index 12
            // is LastDocExportDate and index 14 is LastDocViewDate.
            command.Parameters[0].Value = item.Store.Session.UserID;
            command.Parameters[1].Value = item.GUID.ToString();
            command.Parameters[2].Value = item.Container.GUID.ToString();
            command.Parameters[3].Value = item.CorrelationID;
            command.Parameters[4].Value = item.CorrelationDescription;
            command.Parameters[5].Value = item.Properties.ToString();
            command.Parameters[6].Value = item.StoreDate;
            command.Parameters[7].Value = item.DocSource;
            command.Parameters[8].Value = item.DocDate;
            command.Parameters[9].Value = item.DocSize;
            command.Parameters[10].Value = item.DocNotes;
            command.Parameters[11].Value = item.DocTags;
            // DateTime.MinValue marks a date that was never set. It lies outside the SQL Server
            // datetime range, so the parameter is left without a value instead. StoreDate and
            // DocDate have no such check and must fall within that range.
            if (!item.LastDocExportDate.Equals(DateTime.MinValue))
            {
                command.Parameters[12].Value = item.LastDocExportDate;
            }
            command.Parameters[13].Value = item.LastDocExportFile;
            if (!item.LastDocViewDate.Equals(DateTime.MinValue))
            {
                command.Parameters[14].Value = item.LastDocViewDate;
            }
            command.Parameters[15].Value = item.Category;
            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return (val != 0);
        }

        // This method updates the contents of an item.

        private bool UpdateContents(DocStoreItem item)
        {
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_UpdateContents";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@SessionID", SqlDbType.NVarChar);
            command.Parameters.Add("@GUID", SqlDbType.NVarChar);
            // Image parameters carry raw bytes. The thumbnail and the contents are always written
            // together, so both should be set on the item before saving.
            command.Parameters.Add("@DocThumbnail", SqlDbType.Image);
            command.Parameters.Add("@DocContents", SqlDbType.Image);
            command.Parameters[0].Value = item.Store.Session.UserID;
            command.Parameters[1].Value = item.GUID.ToString();
            // A null array from either getter leaves that parameter without a value rather than
            // sending SQL NULL.
            command.Parameters[2].Value = item.GetThumbnailData();
            command.Parameters[3].Value = item.GetContentData();
            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return (val != 0);
        }

        // This method will update the Items Correlation ID.

        private bool UpdateItemCorrelationID(Guid containerGUID, string itemCorrelationID, string itemNewCorrelationID)
        {
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_UpdateItemCorrelationID";
            command.CommandType = CommandType.StoredProcedure;
            // The rename is keyed by the container GUID together with the old item correlation ID.
            command.Parameters.Add("@containerGUID", SqlDbType.NVarChar);
            command.Parameters.Add("@ItemCorrelationID", SqlDbType.NVarChar);
            command.Parameters.Add("@ItemNewCorrelationID", SqlDbType.NVarChar);
            command.Parameters[0].Value = containerGUID.ToString();
            command.Parameters[1].Value = itemCorrelationID;
            command.Parameters[2].Value = itemNewCorrelationID;
            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return (val != 0);
        }

        // Helper to execute a script split into batches on GO.

        private bool ExecuteScript(string script)
        {
            string[] cmdText;
            // Holds only the last batch's count, so the result shows whether the final batch
            // reported a non-zero count (-1 included) and says nothing about the earlier batches.
            int val = 0;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            // One command object is reused on one open connection, so the batches run in order and
            // share session settings.
            command.CommandType = CommandType.Text;
            try
            {
                // Batches are split only at the exact text GO followed by CR LF, so the scripts
                // must end each GO line that way. Example: "A\r\nGO\r\nB\r\nGO\r\n" gives the
                // batches "A\r\n" and "B\r\n".
                cmdText = script.Split(new string[] { "GO\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                sqlConnection.Open();
                foreach (string cmd in cmdText)
                {
                    if (cmd.Length > 0)
                    {
                        command.CommandText = cmd;
                        // An exception in any batch stops the loop. Earlier batches stay applied,
                        // because the code opens no transaction around them.
                        val = command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return (val != 0);
        }

        // This method create version 3

        private bool Create()
        {
            bool result = true;

            // Each step is chosen from the version read before any script runs. Example: version 2
            // skips the base and v2 scripts and runs only v3; version 1, or an unreadable version,
            // runs all three in order.
            int version = this.GetVersion();
            if (version <= 1)
            {
                // The base script's result is kept, but a failing v2 also turns it false. Both
                // scripts run either way.
                result = this.ExecuteScript(Resources.CDOCStore);
                if (this.ExecuteScript(Resources.CDOCStore_v2) == false)
                {
                    result = false;
                }
            }
            // This is not an else: a version-1 database continues to v3 after v2 in the same call.
            if (version < 3)
            {
                if (this.ExecuteScript(Resources.CDOCStore_v3) == false)
                {
                    result = false;
                }
            }
            // False if any script that ran failed. A database at version 3 or higher runs nothing
            // and gets true.
            return result;
        }

        // This method creates a new Store in the repository

        private bool CreateStore(DocStore store)
        {
            // When found, FindStore fills the store and clears IsNew. A match whose fill fails
            // still falls through to UpdateStore, now carrying the found GUID.
            if (this.FindStore(store) == true)
            {
                return true;
            }
            // Inserts with whatever GUID the store object carries. Once written the store is no
            // longer new, so a container can be created under it in the same call.
            if (this.UpdateStore(store) == false)
            {
                return false;
            }
            store.IsNew = false;
            return true;
        }

        // This method creates a new child Container in the repository.
        // If the container already exist (in store) we use same.

        private bool CreateContainer(DocStoreContainer container)
        {
            // On a match, FindContainer also fills the container's child collection. A match whose
            // fill fails continues to UpdateContainer with the found GUID.
            if (this.FindContainer(container) == true)
            {
                return true;
            }
            return this.UpdateContainer(container);
        }

        // This method creates a new child Item in the repository
        // The Container exsit already we need a valid reference

        private bool CreateItem(DocStoreItem item)
        {
            // Writes metadata only. The thumbnail and contents are saved by the interface Update
            // on a new item.
            return this.UpdateItem(item);
        }

        // this method creates a new data storage unit and populate it with the
        // store itens filtered by container and item correlataion id
        private bool CopyStoreItems(DocStore store, string toDataSource, string containerCorrelationID, string itemCorrelationID)
        {
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_CopyStoreItems";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@ToDBName", SqlDbType.NVarChar);
            command.Parameters.Add("@StoreGUID", SqlDbType.NVarChar);
            command.Parameters.Add("@ContainerCorrelationID", SqlDbType.NVarChar);
            command.Parameters.Add("@ItemCorrelationID", SqlDbType.NVarChar);
            // The target name is only passed as a parameter. The copy itself is done by the
            // procedure on this adapter's connection.
            command.Parameters[0].Value = toDataSource;
            command.Parameters[1].Value = store.GUID.ToString();
            command.Parameters[2].Value = containerCorrelationID;
            // A null or empty item correlation ID is sent as SQL NULL, whereas a null container
            // correlation ID leaves its parameter without a value.
            if (string.IsNullOrEmpty(itemCorrelationID))
                command.Parameters[3].Value = DBNull.Value;
            else
                command.Parameters[3].Value = itemCorrelationID;
            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return (val != 0);
        }

        // this method creates a new data storage unit and populate it with all store containers.
        // to be used with care large volumes will transfer huge amounts of data across rdbms.

        private bool CopyStoreContainers(DocStore store, string toDataSource)
        {
            int val;
            SqlConnection sqlConnection = new SqlConnection(_cnnString);
            SqlCommand command = sqlConnection.CreateCommand();
            command.CommandText = "CDOC_CopyStoreContainers";
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add("@ToDBName", SqlDbType.NVarChar);
            command.Parameters.Add("@StoreGUID", SqlDbType.NVarChar);
            // Only the target name and the store GUID are sent. No container or item filter is
            // passed to the procedure.
            command.Parameters[0].Value = toDataSource;
            command.Parameters[1].Value = store.GUID.ToString();

            try
            {
                sqlConnection.Open();
                val = command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                sqlConnection.Close();
                sqlConnection.Dispose();
                command.Dispose();
            }
            return (val != 0);
        }
        #endregion
    }
}
