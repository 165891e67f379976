/*
 * Keeps stores, containers and document items in Access tables keyed by GUID strings. Containers
 * link to a store through StoreGUID, and items link to a container through ContainerGUID. Each
 * interface member forwards to a private method that opens a fresh OLE DB connection, runs
 * parameterized SQL and closes the connection in a finally block, so no connection or transaction
 * spans two calls. Create paths look a record up by correlation ID before writing, Update paths
 * upsert by GUID, and UpdateItem, RemoveItem and RemoveItems each append a row to the item log.
 * Database errors are printed to the console and reported as false or Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;

using Sage.DigitalArchive.Data;
using Sage.DigitalArchive.Model;

namespace Sage.DigitalArchive.Data
{
    public partial class AccessDocStoreDataAdapter : IDocStoreDataAdapter
    {
        /// <summary>
        /// Connection string handed to the constructor. Every method builds its own OleDbConnection
        /// from it, so the adapter holds no open connection between calls.
        /// </summary>
        private string _cnnString;

        #region IDocStoreDataProvider Members

        /// <summary>
        /// Stores dataSource as the OLE DB connection string without opening or checking it, so any
        /// problem with it first surfaces in whichever later method builds a connection from it.
        /// </summary>
        public AccessDocStoreDataAdapter(string dataSource)
        {
            _cnnString = dataSource;
        }

        int IDocStoreDataAdapter.ID()
        {
            // Always returns the Access layer's ID without touching the database.
            return (int)DocStoreDataLayerID.Access;
        }

        bool IDocStoreDataAdapter.Create()
        {
            // Runs the private Create, which only reads the setup version; it creates nothing and
            // returns true whatever that read finds.
            return Create();
        }

        bool IDocStoreDataAdapter.Create(DocStore store)
        {
            // Looks the store up by CorrelationID and loads it if found, otherwise writes it under
            // its current GUID; see CreateStore.
            return CreateStore(store);
        }

        bool IDocStoreDataAdapter.Create(DocStoreContainer container)
        {
            return CreateContainer(container);
        }

        bool IDocStoreDataAdapter.Create(DocStoreItem item)
        {
            // Goes straight to the GUID upsert in UpdateItem, with no lookup by correlation ID
            // first and no blob write afterwards.
            return CreateItem(item);
        }

        bool IDocStoreDataAdapter.Fill(DocStore store)
        {
            // A store still marked IsNew is routed to CreateStore, which may find a stored row
            // with the same CorrelationID and adopt its GUID, or insert a new one; a store already
            // saved is reloaded from its GUID.
            if (store.IsNew)
                return CreateStore(store);
            else
                return FillStore(store);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreContainers containers)
        {
            return FillStoreContainers(containers);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreContainers containers, string containerCorrelationID)
        {
            // Reads only the containers of containers.Store whose CorrelationID matches; entries
            // already in the collection are kept and only get TotalItems refreshed.
            return FillStoreContainers(containers, containerCorrelationID);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItems items)
        {
            // Loads every item of items.Container and then fetches each item's metadata and
            // thumbnail with a separate query; document contents are not read here.
            return FillStoreItems(items);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItems items, string itemCorrelationID)
        {
            return FillStoreItems(items, itemCorrelationID);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItem item)
        {
            // Loads only the DocContents blob into the item; metadata comes from the items Fill
            // overloads.
            return FillStoreContents(item);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreItem item)
        {
            // Appends the item's log rows to logItems, oldest first by LogDate; rows already in
            // the collection are not removed.
            return FillLogContents(logItems, item);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID, bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete)
        {
            // Passes the task flags through to the filtering overload, where they become a [Task]
            // condition on the log query.
            return FillLogContents(logItems, container, itemCorrelationID, getTaskCreate, getTaskUpdate, getTaskDelete);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID)
        {
            // Reads every task type for the container's items that carry this correlation ID.
            return FillLogContents(logItems, container, itemCorrelationID);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreContainer container, bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete)
        {
            return FillLogContents(logItems, container, getTaskCreate, getTaskUpdate, getTaskDelete);
        }

        bool IDocStoreDataAdapter.Fill(DocStoreItemLogs logItems, DocStoreContainer container)
        {
		    return FillLogContents(logItems, container);
        }

        bool IDocStoreDataAdapter.Update(DocStore store)
        {
            // Upserts by GUID: updates the row when one exists, otherwise inserts it.
            return UpdateStore(store);
        }

        bool IDocStoreDataAdapter.Update(DocStoreContainer container)
        {
            // Upserts the container under container.Store; the StoreGUID column is set only when a
            // new row is inserted.
            return UpdateContainer(container);
        }

        bool IDocStoreDataAdapter.Update(DocStoreItem item)
        {
            // Writes the item row first. Only if that succeeds and the item is still flagged IsNew
            // are the thumbnail and contents blobs written, because the insert path leaves both
            // columns null and the update path never touches them. Example: an IsNew item gets an
            // insert plus a Create log row, then UpdateContents; an item with IsNew false gets an
            // update plus an Update log row and keeps its stored blobs.
            if (UpdateItem(item))
            {
                if (item.IsNew)
                    return UpdateContents(item);
                else
                    return true;
            }
            else
            {
                return false;
            }
        }

        bool IDocStoreDataAdapter.Remove(DocStore store)
        {
            // Issues one DELETE against CDOC_DocStores by GUID; no statement here deletes the
            // store's containers or items.
            return RemoveStore(store);
        }

        bool IDocStoreDataAdapter.Remove(DocStoreContainer container)
        {
            // Deletes the container row by GUID; no log rows are written, and no statement here
            // deletes its items.
            return RemoveContainer(container);
        }

        bool IDocStoreDataAdapter.Remove(DocStoreItem item)
        {
            // Writes a Delete log row from the item's in-memory values, then deletes the row by
            // GUID.
            return RemoveItem(item);
        }

        bool IDocStoreDataAdapter.CreateContainer(DocStore store, string containerCorrelationID, string containerCorrelationDescription)
        {
            // Returns false for a store still flagged IsNew, before any query runs.
            if (store.IsNew)
                return false;

            DocStoreContainer container = new DocStoreContainer();
            container.CorrelationID = containerCorrelationID;
            container.CorrelationDescription = containerCorrelationDescription;

            // Correlation IDs are kept unique per store: a container under this store with the
            // same CorrelationID makes the call return false instead of inserting a second one. A
            // failed lookup also yields Guid.Empty, so it counts as "not found" and the insert is
            // attempted.
            if (FindContainerGUID(store, containerCorrelationID) != Guid.Empty)
                return false;

            // Uses the two-argument UpdateContainer, so StoreGUID on insert comes from store and
            // not from container.Store.
            return UpdateContainer(store, container);
        }

        bool IDocStoreDataAdapter.UpdateItemCorrelationID(DocStore store, string containerCorrelationID, string itemCorrelationID, string itemNewCorrelationID)
        {
            if (store.IsNew)
                return false;

            // Guid.Empty here means either no match or a failed lookup, and both end the call with
            // false.
            Guid containerGUID = FindContainerGUID(store, containerCorrelationID);
            if (containerGUID == Guid.Empty)
                return false;

            // Renames every item in that container whose CorrelationID equals itemCorrelationID;
            // no log rows are written for the rename.
            return UpdateItemCorrelationID(containerGUID, itemCorrelationID, itemNewCorrelationID);
        }

        bool IDocStoreDataAdapter.RemoveContainer(DocStore store, string containerCorrelationID)
        {
            if (store.IsNew)
                return false;

            Guid containerGUID = FindContainerGUID(store, containerCorrelationID);
            if (containerGUID == Guid.Empty)
                return false;

            // Deletes by the resolved GUID through the Guid overload, the same statement the
            // container-object overload reaches.
            return RemoveContainer(containerGUID);
        }

        bool IDocStoreDataAdapter.RemoveItems(DocStore store, string containerCorrelationID, string itemCorrelationID)
        {
            // No IsNew check here; RemoveItems itself returns false when the container cannot be
            // resolved.
            return RemoveItems(store, containerCorrelationID, itemCorrelationID);
        }

        bool IDocStoreDataAdapter.CopyStoreItems(DocStore store, string toDataSource, string containerCorrelationID, string itemCorrelationID)
        {
            return CopyStoreItems(store, toDataSource, containerCorrelationID, itemCorrelationID);
        }

        bool IDocStoreDataAdapter.CopyStoreContainers(DocStore store, string toDataSource)
        {
            return CopyStoreContainers(store, toDataSource);
        }
        #endregion

        /// <summary>
        /// Returns the GUID of a store whose CorrelationID matches, or Guid.Empty when no row
        /// exists or the query raises an OleDbException. The column is read as text and parsed with
        /// new Guid, so a value that is not a GUID string raises a FormatException, which this
        /// catch does not handle and which reaches the caller.
        /// </summary>
        private Guid FindStoreGUID(string storeCorrelationID)
        {
            Guid storeGUID = Guid.Empty;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;
            // Without an ORDER BY, TOP 1 may return any of the rows when several stores share a
            // CorrelationID.
            sel.CommandText = "SELECT TOP 1 [GUID] FROM CDOC_DocStores WHERE CDOC_DocStores.CorrelationID=@CorrelationID";
            // OLE DB binds these parameters by position, not by name, so each Parameters.Add must
            // follow the order in which the placeholders appear in the SQL; every command in the
            // class relies on this.
            sel.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = storeCorrelationID;

            try
            {
                cnn.Open();
                object result = sel.ExecuteScalar();
                // ExecuteScalar returns null when no row matches, and that case maps to
                // Guid.Empty, the not-found value every caller tests against.
                if (result == null)
                    storeGUID = Guid.Empty;
                else
                    storeGUID = new Guid(Convert.ToString(result));
            }
            catch (OleDbException e)
            {
                Console.WriteLine(e.Message);
                return Guid.Empty;
            }
            finally
            {
                // Runs on every path, including the early return from the catch, so each call
                // releases its connection.
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }
            return storeGUID;
        }

        /// <summary>
        /// Resolves the GUID by correlation ID, copies it onto the store and clears IsNew before
        /// FillStore reloads the description and container count. When nothing is found the store
        /// object is left unchanged, and the false result tells CreateStore to write it.
        /// </summary>
        private bool FindStore(DocStore store)
        {
            Guid storeGUID = FindStoreGUID(store.CorrelationID);

            if (storeGUID != Guid.Empty)
            {
                store.GUID = storeGUID;
                store.IsNew = false;
                // A failed reload makes this return false, so CreateStore falls through to
                // UpdateStore, which then updates the stored row that has this GUID.
                return FillStore(store);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up a container by store GUID and correlation ID under the same rules as
        /// FindStoreGUID: Guid.Empty for no row or an OleDbException, and a FormatException passed
        /// through for a non-GUID value.
        /// </summary>
        private Guid FindContainerGUID(DocStore store, string containerCorrelationID)
        {
            Guid containerGUID = Guid.Empty;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;
            sel.CommandText = "SELECT TOP 1 [GUID] FROM CDOC_DocStoreContainers WHERE StoreGUID=@StoreGUID AND CorrelationID=@CorrelationID";
            // GUIDs are compared as strings in Guid.ToString() form, the same form every write in
            // the class stores.
            sel.Parameters.Add("@StoreGUID", OleDbType.WChar).Value = store.GUID.ToString();
            sel.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = containerCorrelationID;
            try
            {
                cnn.Open();
                object result = sel.ExecuteScalar();
                if (result == null)
                    containerGUID = Guid.Empty;
                else
                    containerGUID = new Guid(Convert.ToString(result));
            }
            catch (OleDbException e)
            {
                Console.WriteLine(e.Message);
                return Guid.Empty;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }
            return containerGUID;
        }

        /// <summary>
        /// On a match the container takes the stored GUID and clears IsNew, then the collection in
        /// container.Containers is filled with the rows that have this correlation ID. False, from
        /// no match or a failed fill, makes CreateContainer write the container through
        /// UpdateContainer.
        /// </summary>
        private bool FindContainer(DocStoreContainer container)
        {
            Guid containerGUID = FindContainerGUID(container.Store, container.CorrelationID);

            if (containerGUID != Guid.Empty)
            {
                container.GUID = containerGUID;
                container.IsNew = false;
                return FillStoreContainers(container.Containers, container.CorrelationID);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Reads Version from the CDOC_DocSetup row with ID 1 and falls back to 1 when the query or
        /// conversion throws. If that row is missing, ExecuteScalar returns null and
        /// Convert.ToInt32 turns null into 0, so 0 rather than 1 comes back.
        /// </summary>
        private int GetVersion()
        {
            int version = 1;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;
            sel.CommandText = "SELECT Version FROM CDOC_DocSetup WHERE ID = 1";

            try
            {
                cnn.Open();
                version = Convert.ToInt32(sel.ExecuteScalar());
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);                    
                return version;  // return default anyway
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }

            return version;
        }

        /// <summary>
        /// Reloads CorrelationID, CorrelationDescription and the container count of the row with
        /// store.GUID, and clears IsNew. When no row matches nothing is assigned and true is still
        /// returned. Any exception, such as GetString on a null column, yields false and leaves the
        /// fields already set in place.
        /// </summary>
        private bool FillStore(DocStore store)
        {
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;
            // TotalContainers is a correlated subquery that counts the CDOC_DocStoreContainers
            // rows whose StoreGUID equals this store's GUID, so the count arrives in the same
            // round trip.
            sel.CommandText = "SELECT TOP 1 " +
                                    "s.[GUID], " +
                                    "s.CorrelationID, " +
                                    "s.CorrelationDescription, " +
                                    "s.Properties, " +
                                    "(Select COUNT(*) From CDOC_DocStoreContainers Where StoreGUID = s.[GUID]) AS TotalContainers " +
                                "FROM CDOC_DocStores AS s " +
                                "WHERE ([GUID] = @StoreGUID)";
            sel.Parameters.Add("@StoreGUID", OleDbType.WChar).Value = store.GUID.ToString();

            try
            {
                cnn.Open();
                using (OleDbDataReader Reader = sel.ExecuteReader())
                {
                    if (Reader.Read())
                    {
                        store.CorrelationID = Reader.GetString(Reader.GetOrdinal("CorrelationID"));
                        store.CorrelationDescription = Reader.GetString(Reader.GetOrdinal("CorrelationDescription"));
                        store.TotalContainers = Reader.GetInt32(Reader.GetOrdinal("TotalContainers"));

                        store.IsNew = false;

                        Reader.Close();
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
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }

            return true;
        }

        /// <summary>
        /// A null correlation ID selects every container of the store.
        /// </summary>
        private bool FillStoreContainers(DocStoreContainers containers)
        {
            return FillStoreContainers(containers, null);
        }

        /// <summary>
        /// Merges the store's containers into the collection. Rows that FindByGUID locates only get
        /// TotalItems updated; the others are built from GUID, CorrelationID and
        /// CorrelationDescription and added. The collection is never cleared, so containers deleted
        /// from the database stay in it.
        /// </summary>
        private bool FillStoreContainers(DocStoreContainers containers, string containerCorrelationID)
        {
            DocStoreContainer container;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;
            sel.CommandText = "SELECT " +
                                    "c.[GUID], " +
                                    "c.StoreGUID, " +
                                    "c.CorrelationID, " +
                                    "c.CorrelationDescription, " +
                                    "c.Properties, " +
                                    "(Select COUNT(*) From [CDOC_DocStoreItems] Where ContainerGUID = c.[GUID]) as TotalItems " +
                                "from [CDOC_DocStoreContainers] c ";
            // The base SELECT ends with a space so the WHERE clause can be appended directly. Both
            // branches bind @StoreGUID first because it comes first in the text.
            if (containerCorrelationID != null)
            {
                sel.CommandText = sel.CommandText + "Where (c.StoreGUID = @StoreGUID) and (c.CorrelationID = @CorrelationID)";
                sel.Parameters.Add("@StoreGUID", OleDbType.WChar).Value = containers.Store.GUID.ToString();
                sel.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = containerCorrelationID;
            }
            else
            {
                sel.CommandText = sel.CommandText + "Where (c.StoreGUID = @StoreGUID)";
                sel.Parameters.Add("@StoreGUID", OleDbType.WChar).Value = containers.Store.GUID.ToString();
            }

            try
            {
                cnn.Open();
                using (OleDbDataReader Reader = sel.ExecuteReader())
                {
                    while (Reader.Read())
                    {
                        // The GUID column is parsed once for the lookup and again for
                        // construction. A value that is not a GUID string throws, which ends the
                        // loop with false but keeps the containers already added.
                        container = containers.FindByGUID(new Guid(Reader.GetString(Reader.GetOrdinal("GUID"))));
                        if (container == null)
                        {
                            container = new DocStoreContainer(new Guid(Reader.GetString(Reader.GetOrdinal("GUID"))), Reader.GetString(Reader.GetOrdinal("CorrelationID")), Reader.GetString(Reader.GetOrdinal("CorrelationDescription")));
                            containers.Add(container);
                        }

                        // Set on new and existing entries alike, so a second call refreshes counts
                        // that changed since the first.
                        container.TotalItems = Reader.GetInt32(Reader.GetOrdinal("TotalItems"));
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
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Copies the metadata columns and thumbnail of the row with item.GUID into the item; the
        /// item keeps the CorrelationID and CorrelationDescription it was built with. No match
        /// leaves the item untouched and still returns true.
        /// </summary>
        private bool FillStoreItem(DocStoreItem item)
        {
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;
            sel.CommandText = "SELECT " +
                                        "i.[GUID], " +
                                        "i.ContainerGUID, " +
                                        "i.CorrelationID, " +
                                        "i.CorrelationDescription, " +
                                        "i.Properties, " +
                                        "i.StoreDate, " +
                                        "i.DocSize, " +
                                        "i.DocDate, " +
                                        "i.DocSource, " +
                                        "i.DocNotes, " +
                                        "i.DocTags, " +
                                        "i.DocThumbnail, " +
                                        "i.LastDocExportDate, " +
                                        "i.LastDocExportFile, " +
                                        "i.LastDocViewDate, " +
                                        "i.Category " +
                                    "FROM [CDOC_DocStoreItems] i " +
                                    "WHERE [GUID] = @GUID";
            sel.Parameters.Add("@GUID", OleDbType.WChar).Value = item.GUID.ToString();

            try
            {
                cnn.Open();
                using (OleDbDataReader Reader = sel.ExecuteReader())
                {
                    if (Reader.Read())
                    {
                        // These columns are read without null checks, so a null in any of them
                        // throws, and the method returns false with the earlier fields already
                        // set.
                        item.StoreDate = Reader.GetDateTime(Reader.GetOrdinal("StoreDate"));
                        item.DocSize = Reader.GetInt32(Reader.GetOrdinal("DocSize"));
                        item.DocDate = Reader.GetDateTime(Reader.GetOrdinal("DocDate"));
                        item.DocSource = Reader.GetString(Reader.GetOrdinal("DocSource"));
                        item.DocNotes = Reader.GetString(Reader.GetOrdinal("DocNotes"));
                        item.DocTags = Reader.GetString(Reader.GetOrdinal("DocTags"));
                        item.LastDocExportFile = Reader.GetString(Reader.GetOrdinal("LastDocExportFile"));
                        item.Category = Reader.GetString(Reader.GetOrdinal("Category"));

                        // Only these two dates and the thumbnail may be null, and a null leaves
                        // the item's current value in place. The write methods store
                        // DateTime.MinValue as null, so this is the matching read side.
                        if (!Reader.GetValue(Reader.GetOrdinal("LastDocExportDate")).GetType().Equals(typeof(DBNull)))
                        {
                            item.LastDocExportDate = Reader.GetDateTime(Reader.GetOrdinal("LastDocExportDate"));
                        };
                        if (!Reader.GetValue(Reader.GetOrdinal("LastDocViewDate")).GetType().Equals(typeof(DBNull)))
                        {
                            item.LastDocViewDate = Reader.GetDateTime(Reader.GetOrdinal("LastDocViewDate"));
                        }

                        if (!Reader.GetValue(Reader.GetOrdinal("DocThumbnail")).GetType().Equals(typeof(DBNull)))
                        {
                            // A non-null thumbnail is cast to byte[] before being handed to
                            // SetThumbnailData.
                            item.SetThumbnailData((byte[])Reader.GetValue(Reader.GetOrdinal("DocThumbnail")));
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
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }

            return true;
        }

        private bool FillStoreItems(DocStoreItems items)
        {
            return FillStoreItems(items, null);
        }

        /// <summary>
        /// Reads GUID and correlation fields of every item in items.Container, optionally limited
        /// to one CorrelationID, and merges them into the collection the same way
        /// FillStoreContainers does. For each row, FillStoreItem runs its own query on a second
        /// connection while this reader is still open, so n items cost n + 1 queries, and
        /// FillStoreItem's result does not affect the return value.
        /// </summary>
        private bool FillStoreItems(DocStoreItems items, string itemCorrelationID)
        {
            DocStoreItem item;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;
            sel.CommandText = "SELECT i.[GUID], " +
                                      "i.[CorrelationID], " +
                                      "i.[CorrelationDescription] " +
                                      "from [CDOC_DocStoreItems] i ";
            // With a correlation ID, both parameters are added in text order, ContainerGUID before
            // CorrelationID.
            if (itemCorrelationID != null)
            {
                sel.CommandText = sel.CommandText + "Where (i.ContainerGUID = @ContainerGUID) and (i.CorrelationID = @CorrelationID)";
                sel.Parameters.Add("@ContainerGUID", OleDbType.WChar).Value = items.Container.GUID.ToString();
                sel.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = itemCorrelationID;
            }
            else
            {
                sel.CommandText = sel.CommandText + "Where (i.ContainerGUID = @ContainerGUID)";
                sel.Parameters.Add("@ContainerGUID", OleDbType.WChar).Value = items.Container.GUID.ToString();
            }

            try
            {
                cnn.Open();
                using (OleDbDataReader Reader = sel.ExecuteReader())
                {
                    while (Reader.Read())
                    {
                        item = items.FindByGUID(new Guid(Reader.GetString(Reader.GetOrdinal("GUID"))));

                        if (item == null)
                        {
                            item = new DocStoreItem(new Guid(Reader.GetString(Reader.GetOrdinal("GUID"))), Reader.GetString(Reader.GetOrdinal("CorrelationID")), Reader.GetString(Reader.GetOrdinal("CorrelationDescription")));
                            items.Add(item);
                        }
                        // Also runs for entries already in the collection, so their metadata and
                        // thumbnail are refreshed from the database.
                        FillStoreItem(item);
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
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Loads the DocContents blob for item.GUID: DBNull becomes null content, and anything else
        /// is cast to byte[]. If no row matches, ExecuteScalar returns null, the GetType call
        /// throws and the catch reports false.
        /// </summary>
        private bool FillStoreContents(DocStoreItem item)
        {
            object result;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;
            sel.CommandText = "SELECT i.DocContents	" +
                                    "from [CDOC_DocStoreItems] i " +
                                        "Where (i.[GUID] = @ItemGUID)";
            sel.Parameters.Add("@ItemGUID", OleDbType.WChar).Value = item.GUID.ToString();

            try
            {
                cnn.Open();
                result = sel.ExecuteScalar();
                if (result.GetType().Equals(typeof(DBNull)))
                {
                    item.SetContentData(null);
                }
                else
                {
                    item.SetContentData((byte[])result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Reads all log rows of one item, across every container and task, in ascending LogDate
        /// order and appends them through GetLogFromReader.
        /// </summary>
        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreItem item)
        {
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;

            // Filters only by ItemGUID in the log table, so rows are still returned after the item
            // row itself has been deleted.
            sel.CommandText = "SELECT [ItemGUID],[Task],[LogDate],[UserID],[ContainerGUID],[CorrelationID],[CorrelationDescription],[Properties],[StoreDate],[DocSource],[DocDate],[DocSize],[DocNotes],[DocTags],[LastDocExportDate],[LastDocExportFile],[LastDocViewDate],[Category] " +
                                "FROM [CDOC_DocStoreItemsLog] " +
                                "WHERE [ItemGUID] = @ItemGUID " +
                                "ORDER BY [LogDate]";
            sel.Parameters.Add("@ItemGUID", OleDbType.WChar).Value = item.GUID.ToString();

            try
            {
                cnn.Open();
                using (OleDbDataReader Reader = sel.ExecuteReader())
                {
                    GetLogFromReader(logItems, Reader);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }
            return true;
        }

        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreContainer container)
        {
            return FillLogContents(logItems, container, null);
        }

        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreContainer container, bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete)
        {
            return FillLogContents(logItems, container, null, getTaskCreate, getTaskUpdate, getTaskDelete);
        }

        /// <summary>
        /// Passing true for all three flags makes the filtering overload add no [Task] condition.
        /// </summary>
        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID)
        {
            return FillLogContents(logItems, container, itemCorrelationID, true, true, true);
        }

        private bool FillLogContents(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID, bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete)
        {
            string filteredTasks = string.Empty;

            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand sel = cnn.CreateCommand();
            sel.CommandType = CommandType.Text;

            // select all records for a given container or filter by item tasks and/or a single item
            sel.CommandText = "SELECT " + 
                                    "[ItemGUID]," +
                                    "[Task]," +
                                    "[LogDate]," +
                                    "[UserID]," +
                                    "[ContainerGUID]," +
                                    "[CorrelationID]," +
                                    "[CorrelationDescription]," +
                                    "[Properties]," +
                                    "[StoreDate]," +
                                    "[DocSource]," +
                                    "[DocDate]," +
                                    "[DocSize]," +
                                    "[DocNotes]," +
                                    "[DocTags]," +
                                    "[LastDocExportDate]," +
                                    "[LastDocExportFile]," +
                                    "[LastDocViewDate]," +
                                    "[Category] " +
                                "FROM [CDOC_DocStoreItemsLog] " +
                                "WHERE {0} [ContainerGUID] = @ContainerGUID {1} " +
                                "ORDER BY [LogDate]";
            // Added before @ItemCorrelationID because the task filter in {0} carries no parameters
            // and the container test comes before {1}; positional binding depends on that order.
            sel.Parameters.Add("@ContainerGUID", OleDbType.WChar).Value = container.GUID.ToString();

            if (getTaskCreate && getTaskUpdate && getTaskDelete)
                filteredTasks = string.Empty;           // no filter
            else
            {
                // Each wanted task adds one equality test, joined with OR, and the empty-string
                // checks decide whether an OR is needed. The flags pair with these values: create
                // 1, update 2, delete 3.
                if (getTaskCreate)
                    filteredTasks = "[Task] = 1";

                if (getTaskUpdate)
                {
                    if (filteredTasks == string.Empty)
                        filteredTasks = "[Task] = 2";
                    else
                        filteredTasks = filteredTasks + " OR [Task] = 2";
                }

                if (getTaskDelete)
                {
                    if (filteredTasks == string.Empty)
                        filteredTasks = "[Task] = 3";
                    else
                        filteredTasks = filteredTasks + " OR [Task] = 3";
                }

                // With no task wanted the group matches no row, as the SQL Server procedure does.
                if (filteredTasks == string.Empty)
                    filteredTasks = "1 = 0";

                // The parentheses keep the OR group from binding to the container test. Without
                // them, [Task] = 1 OR [Task] = 3 AND [ContainerGUID] = ... would return task 1
                // rows from every container, since AND binds tighter than OR.
                filteredTasks = "(" + filteredTasks + ") AND";
            }
            // Each slot appears once in the template, so a single Replace per slot fills it; an
            // empty replacement only leaves extra spaces, which SQL ignores.
            sel.CommandText = sel.CommandText.Replace("{0}", filteredTasks);

            if (itemCorrelationID == null)
                sel.CommandText = sel.CommandText.Replace("{1}", string.Empty);
            else
            {
                // The correlation value is bound as a parameter; only fixed SQL fragments are
                // spliced into the text.
                sel.Parameters.Add("@ItemCorrelationID", OleDbType.WChar).Value = itemCorrelationID;
                sel.CommandText = sel.CommandText.Replace("{1}", "AND [CorrelationID] = @ItemCorrelationID");
            }

            try
            {
                cnn.Open();
                using (OleDbDataReader Reader = sel.ExecuteReader())
                {
                    GetLogFromReader(logItems, Reader);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                sel.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Turns every remaining reader row into a new DocStoreItemLog and adds it to logItems
        /// before its fields are set. A row that throws partway therefore leaves a partly filled
        /// entry in the collection, and the exception goes to the calling FillLogContents, which
        /// returns false.
        /// </summary>
        private void GetLogFromReader(DocStoreItemLogs logItems, OleDbDataReader Reader)
        {
            DocStoreItemLog logItem;
            // An empty result adds nothing, and the caller still returns true.
            while (Reader.Read())
            {
                logItem = new DocStoreItemLog(new Guid(Reader.GetString(Reader.GetOrdinal("ItemGUID"))),
                                         Reader.GetString(Reader.GetOrdinal("CorrelationID")),
                                         Reader.GetString(Reader.GetOrdinal("CorrelationDescription")));
                logItems.Add(logItem);

                // Task is stored as an integer and cast straight to DocStoreLogTasks; LogItem
                // writes the same enum as an integer, so the two sides stay in step.
                logItem.Task = (DocStoreLogTasks)Reader.GetInt32(Reader.GetOrdinal("Task"));
                logItem.LogDate = Reader.GetDateTime(Reader.GetOrdinal("LogDate"));
                logItem.UserID = Reader.GetString(Reader.GetOrdinal("UserID"));

                logItem.StoreDate = Reader.GetDateTime(Reader.GetOrdinal("StoreDate"));
                logItem.DocSize = Reader.GetInt32(Reader.GetOrdinal("DocSize"));
                logItem.DocDate = Reader.GetDateTime(Reader.GetOrdinal("DocDate"));
                logItem.DocSource = Reader.GetString(Reader.GetOrdinal("DocSource"));
                logItem.DocNotes = Reader.GetString(Reader.GetOrdinal("DocNotes"));
                logItem.DocTags = Reader.GetString(Reader.GetOrdinal("DocTags"));
                logItem.LastDocExportFile = Reader.GetString(Reader.GetOrdinal("LastDocExportFile"));
                logItem.Category = Reader.GetString(Reader.GetOrdinal("Category"));

                // Only the two last-activity dates are null-checked, matching the two columns
                // LogItem writes as DBNull when the item holds DateTime.MinValue.
                if (!Reader.GetValue(Reader.GetOrdinal("LastDocExportDate")).GetType().Equals(typeof(DBNull)))
                    logItem.LastDocExportDate = Reader.GetDateTime(Reader.GetOrdinal("LastDocExportDate"));

                if (!Reader.GetValue(Reader.GetOrdinal("LastDocViewDate")).GetType().Equals(typeof(DBNull)))
                    logItem.LastDocViewDate = Reader.GetDateTime(Reader.GetOrdinal("LastDocViewDate"));
            }
        }

        /// <summary>
        /// Deletes the store row by GUID and returns true whenever the statement runs, including
        /// when it matched no row. Only OleDbException is caught; other exceptions reach the
        /// caller.
        /// </summary>
        private bool RemoveStore(DocStore store)
        {
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand del = cnn.CreateCommand();
            del.CommandType = CommandType.Text;
            // Access accepts the DELETE * FROM form; the asterisk does not change which rows are
            // removed.
            del.CommandText = "DELETE * FROM CDOC_DocStores WHERE [GUID] = @GUID";
            del.Parameters.Add("@GUID", OleDbType.WChar).Value = store.GUID.ToString();

            try
            {
                cnn.Open();
                del.ExecuteNonQuery();
            }
            catch (System.Data.OleDb.OleDbException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                del.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Deletes one container row by GUID; both the interface RemoveContainer and the
        /// Remove(container) path end here. Only OleDbException is caught.
        /// </summary>
        private bool RemoveContainer(Guid containerGUID)
        {
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand del = cnn.CreateCommand();
            del.CommandType = CommandType.Text;
            del.CommandText = "Delete * From [CDOC_DocStoreContainers] Where [GUID] = @GUID";
            del.Parameters.Add("@GUID", OleDbType.WChar).Value = containerGUID.ToString();
            try
            {
                cnn.Open();
                del.ExecuteNonQuery();
            }
            catch (OleDbException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                del.Dispose();
            }
            return true;
        }
        private bool RemoveContainer(DocStoreContainer container)
        {
            return RemoveContainer(container.GUID);
        }

        /// <summary>
        /// Appends a Delete log row built from the item object before opening the delete
        /// connection. The delete proceeds whatever LogItem returns, and a delete that then fails
        /// keeps the Delete row already written to the log.
        /// </summary>
        private bool RemoveItem(DocStoreItem item)
        {
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand del = cnn.CreateCommand();
            del.CommandType = CommandType.Text;
            del.CommandText = "Delete * From [CDOC_DocStoreItems] Where [GUID] = @GUID";
            del.Parameters.Add("@GUID", OleDbType.WChar).Value = item.GUID.ToString();

            try
            {
                // LogItem reads item.Store.Session.UserID and item.Container.GUID before its own
                // try block, so both must be set on the item, or an exception that this catch does
                // not handle reaches the caller before the delete.
                LogItem(item, DocStoreLogTasks.Delete);
                cnn.Open();
                del.ExecuteNonQuery();
            }
            catch (OleDbException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                del.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Resolves the container, logs a Delete entry for every matching item, then deletes them
        /// all with one statement on the same connection. Returns false when the container is not
        /// found or an OleDbException occurs, and true otherwise, also when no item matched.
        /// </summary>
        private bool RemoveItems(DocStore store, string containerCorrelationID, string itemCorrelationID)
        {
            bool found = false;

            Guid containerGUID = FindContainerGUID(store, containerCorrelationID);

            if (containerGUID != Guid.Empty)
            {
                OleDbConnection cnn = new OleDbConnection(_cnnString);
                OleDbCommand sel = cnn.CreateCommand();
                sel.CommandType = CommandType.Text;
                sel.CommandText = "SELECT [GUID] From [CDOC_DocStoreItems] Where ContainerGUID = @ContainerGUID And CorrelationID = @CorrelationID";
                sel.Parameters.Add("@ContainerGUID", OleDbType.WChar).Value = containerGUID.ToString();
                sel.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = itemCorrelationID;

                try
                {
                    cnn.Open();
                    using (OleDbDataReader Reader = sel.ExecuteReader())
                    {
                        while (Reader.Read())
                        {
                            // The item is rebuilt with the requested CorrelationID and an empty
                            // description; FillStoreItem does not set the description, so these
                            // Delete log rows carry an empty CorrelationDescription.
                            DocStoreItem item = new DocStoreItem(new Guid(Reader.GetString(Reader.GetOrdinal("GUID"))), itemCorrelationID, string.Empty);
                            // Only items whose metadata loaded are logged. LogItem runs while this
                            // reader and its connection are still open, on a connection of its
                            // own.
                            if (FillStoreItem(item))
                            {
                                LogItem(item, DocStoreLogTasks.Delete);
                            }
                        }
                    }

                    // A new command on the same open connection, run after the using block has
                    // disposed the reader.
                    sel = cnn.CreateCommand();
                    sel.CommandType = CommandType.Text;
                    sel.CommandText = "Delete * From [CDOC_DocStoreItems] Where ContainerGUID = @ContainerGUID And CorrelationID = @CorrelationID";
                    sel.Parameters.Add("@ContainerGUID", OleDbType.WChar).Value = containerGUID.ToString();
                    sel.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = itemCorrelationID;
                    // Deletes every row in the container with that CorrelationID in one statement,
                    // so items are removed even when their logging step was skipped.
                    sel.ExecuteNonQuery();
                }

                catch (OleDbException e)
                {
                    Console.WriteLine(e.Message);
                    return false;
                }
                finally
                {
                    cnn.Close();
                    cnn.Dispose();
                    sel.Dispose();
                }

                found = true;
            }

            return found;
        }

        /// <summary>
        /// Upserts the store: it counts rows with store.GUID, then runs an UPDATE of the
        /// correlation fields, Properties and DBTS when one exists, or an INSERT with the same
        /// values otherwise. DBTS is stamped with the local DateTime.Now on both paths, and any
        /// exception gives false.
        /// </summary>
        private bool UpdateStore(DocStore store)
        {
            int rowCount;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand upd = cnn.CreateCommand();
            upd.CommandType = CommandType.Text;

            // Existence is tested by GUID only; a different store with the same CorrelationID is
            // not considered here, because that check happens in CreateStore through FindStore.
            upd.CommandText = "SELECT count(*) from [CDOC_DocStores] Where ([GUID] = @GUID)";
            upd.Parameters.Add("@GUID", OleDbType.WChar).Value = store.GUID.ToString();

            try
            {
                cnn.Open();
                rowCount = Convert.ToInt32(upd.ExecuteScalar());
                if (rowCount != 0)
                {
                    // update
                    upd = cnn.CreateCommand();
                    upd.CommandType = CommandType.Text;
                    upd.CommandText = "Update [CDOC_DocStores] Set [CorrelationID] = @CorrelationID, " +
                                                                    "[CorrelationDescription] = @CorrelationDescription, " +
                                                                    "[Properties] = @Properties, " +
                                                                    "[DBTS] = @DBTS " +
                                      "Where [GUID] = @GUID";
                    upd.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = store.CorrelationID;
                    upd.Parameters.Add("@CorrelationDescription", OleDbType.WChar).Value = store.CorrelationDescription;
                    // Properties is saved in its ToString form.
                    upd.Parameters.Add("@Properties", OleDbType.WChar).Value = store.Properties.ToString();
                    upd.Parameters.Add("@DBTS", OleDbType.Date).Value = System.DateTime.Now;
                    // Added last because @GUID appears last in the UPDATE text, after the SET
                    // placeholders.
                    upd.Parameters.Add("@GUID", OleDbType.WChar).Value = store.GUID.ToString();
                }
                else
                {
                    // insert into
                    upd = cnn.CreateCommand();
                    upd.CommandType = CommandType.Text;
                    upd.CommandText = "Insert into CDOC_DocStores " +
                                              "([GUID], [CorrelationId], [CorrelationDescription], [Properties], [DBTS]) " +
                                      "Values (@GUID, " +
                                              "@CorrelationID, " +
                                              "@CorrelationDescription, " +
                                              "@Properties, " +
                                              "@DBTS)";
                    upd.Parameters.Add("@GUID", OleDbType.WChar).Value = store.GUID.ToString();
                    upd.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = store.CorrelationID;
                    upd.Parameters.Add("@CorrelationDescription", OleDbType.WChar).Value = store.CorrelationDescription;
                    upd.Parameters.Add("@Properties", OleDbType.WChar).Value = store.Properties.ToString();
                    upd.Parameters.Add("@DBTS", OleDbType.Date).Value = System.DateTime.Now;
                }

                rowCount = upd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                upd.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Upserts the container by GUID in the same way as UpdateStore. StoreGUID is written only
        /// by the INSERT, so this method never moves an existing container to another store, even
        /// when store differs from its current owner.
        /// </summary>
        private bool UpdateContainer(DocStore store, DocStoreContainer container)
        {
            int rowCount;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand upd = cnn.CreateCommand();
            upd.CommandType = CommandType.Text;

            upd.CommandText = "SELECT count(*) from [CDOC_DocStoreContainers] Where ([GUID] = @GUID)";
            upd.Parameters.Add("@GUID", OleDbType.WChar).Value = container.GUID.ToString();

            try
            {
                cnn.Open();
                rowCount = Convert.ToInt32(upd.ExecuteScalar());
                if (rowCount != 0)
                {
                    // update
                    upd = cnn.CreateCommand();
                    upd.CommandType = CommandType.Text;
                    upd.CommandText = "Update [CDOC_DocStoreContainers] Set [CorrelationID] = @CorrelationID, " +
                                                                            "[CorrelationDescription] = @CorrelationDescription, " +
                                                                            "[Properties] = @Properties, " +
                                                                            "[DBTS] = @DBTS " +
                                        "Where [GUID] = @GUID";
                    upd.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = container.CorrelationID;
                    upd.Parameters.Add("@CorrelationDescription", OleDbType.WChar).Value = container.CorrelationDescription;
                    upd.Parameters.Add("@Properties", OleDbType.WChar).Value = container.Properties.ToString();
                    upd.Parameters.Add("@DBTS", OleDbType.Date).Value = System.DateTime.Now;
                    upd.Parameters.Add("@GUID", OleDbType.WChar).Value = container.GUID.ToString();
                }
                else
                {
                    // insert into
                    upd = cnn.CreateCommand();
                    upd.CommandType = CommandType.Text;
                    upd.CommandText = "Insert into CDOC_DocStoreContainers ([GUID], [StoreGUID], [CorrelationID], [CorrelationDescription], [Properties], [DBTS]) " +
                                        "Values (@GUID, " +
                                                "@StoreGUID, " +
                                                "@CorrelationID, " +
                                                "@CorrelationDescription, " +
                                                "@Properties, " +
                                                "@DBTS)";

                    upd.Parameters.Add("@GUID", OleDbType.WChar).Value = container.GUID.ToString();
                    // The owning store comes from the store argument, not from the container
                    // object.
                    upd.Parameters.Add("@StoreGUID", OleDbType.WChar).Value = store.GUID.ToString();
                    upd.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = container.CorrelationID;
                    upd.Parameters.Add("@CorrelationDescription", OleDbType.WChar).Value = container.CorrelationDescription;
                    upd.Parameters.Add("@Properties", OleDbType.WChar).Value = container.Properties.ToString();
                    upd.Parameters.Add("@DBTS", OleDbType.Date).Value = System.DateTime.Now;
                }

                rowCount = upd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                upd.Dispose();
            }

            return true;
        }
        /// <summary>
        /// Uses the container's own Store as the owner when a row has to be inserted.
        /// </summary>
        private bool UpdateContainer(DocStoreContainer container)
        {
            return UpdateContainer(container.Store, container);
        }

        /// <summary>
        /// Upserts the item row by GUID, then appends a log row: Update when the row existed,
        /// Create when it was inserted. The UPDATE leaves DocThumbnail, DocContents and
        /// DocStorageType alone; the INSERT writes null, 0 and null into them. An exception in the
        /// data statement skips the log call, and if LogItem itself throws, the catch reports false
        /// although the row was already written.
        /// </summary>
        private bool UpdateItem(DocStoreItem item)
        {
            int rowCount;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand upd = cnn.CreateCommand();

            upd.CommandType = CommandType.Text;

            upd.CommandText = "SELECT count(*) from [CDOC_DocStoreItems] Where ([GUID] = @GUID)";
            upd.Parameters.Add("@GUID", OleDbType.WChar).Value = item.GUID.ToString();
            try
            {
                cnn.Open();
                rowCount = Convert.ToInt32(upd.ExecuteScalar());
                if (rowCount != 0)
                {
                    // update
                    upd = cnn.CreateCommand();
                    upd.CommandType = CommandType.Text;
                    upd.CommandText = "Update [CDOC_DocStoreItems] Set [CorrelationID] = @CorrelationID, " +
                                            "[CorrelationDescription] = @CorrelationDescription, " +
                                            "[Properties] = @Properties, " +
                                            "[StoreDate] = @StoreDate, " +
                                            "[DocSource] = @DocSource, " +
                                            "[DocDate] = @DocDate, " +
                                            "[DocSize] = @DocSize, " +
                                            "[DocNotes] = @DocNotes, " +
                                            "[DocTags] = @DocTags, " +
                                            "[LastDocExportDate] = @LastDocExportDate, " +
                                            "[LastDocExportFile] = @LastDocExportFile, " +
                                            "[LastDocViewDate] = @LastDocViewDate, " +
                                            "[DBTS] = @DBTS, " +
                                            "[Category] = @Category " +
                                    "Where [GUID] = @GUID";
                    upd.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = item.CorrelationID;
                    upd.Parameters.Add("@CorrelationDescription", OleDbType.WChar).Value = item.CorrelationDescription;
                    upd.Parameters.Add("@Properties", OleDbType.WChar).Value = item.Properties.ToString();
                    upd.Parameters.Add("@StoreDate", OleDbType.Date).Value = item.StoreDate;
                    upd.Parameters.Add("@DocSource", OleDbType.WChar).Value = item.DocSource;
                    upd.Parameters.Add("@DocDate", OleDbType.Date).Value = item.DocDate;
                    upd.Parameters.Add("@DocSize", OleDbType.Integer).Value = item.DocSize;
                    upd.Parameters.Add("@DocNotes", OleDbType.WChar).Value = item.DocNotes;
                    upd.Parameters.Add("@DocTags", OleDbType.WChar).Value = item.DocTags;
                    // Both nullable dates start as DBNull and are replaced below only when the
                    // item holds a real date, with DateTime.MinValue as the "no date" marker.
                    // Example: LastDocViewDate equal to DateTime.MinValue stores null, while any
                    // other value is stored as given.
                    upd.Parameters.Add("@LastDocExportDate", OleDbType.Date).Value = System.DBNull.Value;
                    upd.Parameters.Add("@LastDocExportFile", OleDbType.WChar).Value = item.LastDocExportFile;
                    upd.Parameters.Add("@LastDocViewDate", OleDbType.Date).Value = System.DBNull.Value;
                    upd.Parameters.Add("@DBTS", OleDbType.Date).Value = System.DateTime.Now;
                    upd.Parameters.Add("@Category", OleDbType.WChar).Value = item.Category;
                    // @GUID goes last to match its place in the WHERE clause. The dates are
                    // overwritten by name afterwards, which changes only their values, not their
                    // positions.
                    upd.Parameters.Add("@GUID", OleDbType.WChar).Value = item.GUID.ToString();

                    if (!item.LastDocExportDate.Equals(System.DateTime.MinValue))
                        upd.Parameters["@LastDocExportDate"].Value = item.LastDocExportDate;
                    if (!item.LastDocViewDate.Equals(System.DateTime.MinValue))
                        upd.Parameters["@LastDocViewDate"].Value = item.LastDocViewDate;

                    rowCount = upd.ExecuteNonQuery();
                    // Logged after the UPDATE so the log row reflects the values just written;
                    // whether the log write succeeds does not change the result.
                    LogItem(item, DocStoreLogTasks.Update);
                }
                else
                {
                    // insert into
                    upd = cnn.CreateCommand();
                    upd.CommandType = CommandType.Text;
                    // Thumbnail, storage type and contents are literals in the VALUES list, so no
                    // parameters exist for them, and the parameter order jumps from @DocTags to
                    // @LastDocExportDate.
                    upd.CommandText = "Insert into CDOC_DocStoreItems " +
                                            "([GUID], ContainerGUID, CorrelationID, CorrelationDescription, Properties, StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, DocThumbnail, DocStorageType, DocContents, LastDocExportDate, LastDocExportFile, LastDocViewDate, DBTS, Category) " +
                                        "Values (@GUID, " +
                                                "@ContainerGUID, " +
                                                "@CorrelationID, " +
                                                "@CorrelationDescription, " +
                                                "@Properties, " +
                                                "@StoreDate, " +
                                                "@DocSource, " +
                                                "@DocDate, " +
                                                "@DocSize, " +
                                                "@DocNotes, " +
                                                "@DocTags, " +
                                                "null, " +
                                                "0, " +
                                                "null, " +
                                                "@LastDocExportDate, " +
                                                "@LastDocExportFile, " +
                                                "@LastDocViewDate, " +
                                                "@DBTS, " +
                                                "@Category" +
                                                ")";
                    upd.Parameters.Add("@GUID", OleDbType.WChar).Value = item.GUID.ToString();
                    // ContainerGUID comes from item.Container and is set only on insert; the
                    // UPDATE path never moves an item between containers.
                    upd.Parameters.Add("@ContainerGUID", OleDbType.WChar).Value = item.Container.GUID.ToString();
                    upd.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = item.CorrelationID;
                    upd.Parameters.Add("@CorrelationDescription", OleDbType.WChar).Value = item.CorrelationDescription;
                    upd.Parameters.Add("@Properties", OleDbType.WChar).Value = item.Properties.ToString();
                    upd.Parameters.Add("@StoreDate", OleDbType.Date).Value = item.StoreDate;
                    upd.Parameters.Add("@DocSource", OleDbType.WChar).Value = item.DocSource;
                    upd.Parameters.Add("@DocDate", OleDbType.Date).Value = item.DocDate;
                    upd.Parameters.Add("@DocSize", OleDbType.Integer).Value = item.DocSize;
                    upd.Parameters.Add("@DocNotes", OleDbType.WChar).Value = item.DocNotes;
                    upd.Parameters.Add("@DocTags", OleDbType.WChar).Value = item.DocTags;
                    upd.Parameters.Add("@LastDocExportDate", OleDbType.Date).Value = System.DBNull.Value;
                    upd.Parameters.Add("@LastDocExportFile", OleDbType.WChar).Value = item.LastDocExportFile;
                    upd.Parameters.Add("@LastDocViewDate", OleDbType.Date).Value = System.DBNull.Value;
                    upd.Parameters.Add("@DBTS", OleDbType.Date).Value = System.DateTime.Now;
                    upd.Parameters.Add("@Category", OleDbType.WChar).Value = item.Category;
                    if (!item.LastDocExportDate.Equals(System.DateTime.MinValue))
                        upd.Parameters["@LastDocExportDate"].Value = item.LastDocExportDate;
                    if (!item.LastDocViewDate.Equals(System.DateTime.MinValue))
                        upd.Parameters["@LastDocViewDate"].Value = item.LastDocViewDate;

                    rowCount = upd.ExecuteNonQuery();
                    LogItem(item, DocStoreLogTasks.Create);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                upd.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Writes the thumbnail and contents blobs into the row with item.GUID as VarBinary
        /// parameters. When no row matches, the table is unchanged and true is still returned, and
        /// nothing is logged.
        /// </summary>
        private bool UpdateContents(DocStoreItem item)
        {
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand upd = cnn.CreateCommand();
            upd.CommandType = CommandType.Text;
            upd.Parameters.Add("@DocThumbnail", OleDbType.VarBinary).Value = item.GetThumbnailData();
            upd.Parameters.Add("@DocContents", OleDbType.VarBinary).Value = item.GetContentData();
            // The parameters are added before CommandText is set, which works because binding is
            // positional: thumbnail, contents, then GUID, the same order as in the statement.
            upd.Parameters.Add("@GUID", OleDbType.WChar).Value = item.GUID.ToString();

            upd.CommandText = "Update [CDOC_DocStoreItems] Set [DocThumbnail] = @DocThumbnail, [DocContents] = @DocContents Where [GUID] = @GUID";
            try
            {
                cnn.Open();
                upd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                upd.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Renames items in one container from one CorrelationID to another with a single UPDATE.
        /// It changes every such item, writes no log rows and returns true even when none matched.
        /// </summary>
        private bool UpdateItemCorrelationID(Guid containerGUID, string itemCorrelationID, string itemNewCorrelationID)
        {
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand upd = cnn.CreateCommand();
            upd.CommandType = CommandType.Text;
            upd.CommandText = "Update [CDOC_DocStoreItems] Set [CorrelationID] = @ItemNewCorrelationID Where [CorrelationID] = @ItemCorrelationID And [ContainerGUID] = @ContainerGUID";
            // Parameter order follows the text: the new ID in SET, then the old ID and the
            // container GUID in WHERE.
            upd.Parameters.Add("@ItemNewCorrelationID", OleDbType.WChar).Value = itemNewCorrelationID;
            upd.Parameters.Add("@ItemCorrelationID", OleDbType.WChar).Value = itemCorrelationID;
            upd.Parameters.Add("@ContainerGUID", OleDbType.WChar).Value = containerGUID.ToString();
            try
            {
                cnn.Open();
                upd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                upd.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Appends one row to CDOC_DocStoreItemsLog holding the task, the current local time, the
        /// session user and a copy of the item's metadata, without blobs. The parameter values are
        /// built before the try block, so a missing Store, Session or Container on the item throws
        /// to the caller instead of returning false.
        /// </summary>
        private bool LogItem(DocStoreItem item, DocStoreLogTasks task)
        {
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand ins = cnn.CreateCommand();
            ins.CommandType = CommandType.Text;

            ins.CommandText = "INSERT INTO [CDOC_DocStoreItemsLog] " +
                                    "([ItemGUID],[Task],[LogDate],[UserID],[ContainerGUID],[CorrelationID],[CorrelationDescription],[Properties],[StoreDate],[DocSource],[DocDate],[DocSize],[DocNotes],[DocTags],[LastDocExportDate],[LastDocExportFile],[LastDocViewDate],[Category]) " +
                            "VALUES (@GUID, @Task, @LogDate, @SessionID, @ContainerGUID, @CorrelationID, @CorrelationDescription, @Properties, @StoreDate, @DocSource, @DocDate, @DocSize, @DocNotes, @DocTags, @LastDocExportDate, @LastDocExportFile, @LastDocViewDate, @Category)";

            ins.Parameters.Add("@GUID", OleDbType.WChar).Value = item.GUID.ToString();
            // The enum value is bound as an integer; GetLogFromReader casts it back to the same
            // enum.
            ins.Parameters.Add("@Task", OleDbType.Integer).Value = task;
            ins.Parameters.Add("@LogDate", OleDbType.Date).Value = System.DateTime.Now;
            // The placeholder is named @SessionID but fills the UserID column, because OLE DB
            // binds by position: it is the fourth placeholder and the fourth column listed.
            ins.Parameters.Add("@SessionID", OleDbType.WChar).Value = item.Store.Session.UserID;
            ins.Parameters.Add("@ContainerGUID", OleDbType.WChar).Value = item.Container.GUID.ToString();
            ins.Parameters.Add("@CorrelationID", OleDbType.WChar).Value = item.CorrelationID;
            ins.Parameters.Add("@CorrelationDescription", OleDbType.WChar).Value = item.CorrelationDescription;
            ins.Parameters.Add("@Properties", OleDbType.WChar).Value = item.Properties.ToString();
            ins.Parameters.Add("@StoreDate", OleDbType.Date).Value = item.StoreDate;
            ins.Parameters.Add("@DocSource", OleDbType.WChar).Value = item.DocSource;
            ins.Parameters.Add("@DocDate", OleDbType.Date).Value = item.DocDate;
            ins.Parameters.Add("@DocSize", OleDbType.Integer).Value = item.DocSize;
            ins.Parameters.Add("@DocNotes", OleDbType.WChar).Value = item.DocNotes;
            ins.Parameters.Add("@DocTags", OleDbType.WChar).Value = item.DocTags;
            ins.Parameters.Add("@LastDocExportDate", OleDbType.Date).Value = System.DBNull.Value;
            ins.Parameters.Add("@LastDocExportFile", OleDbType.WChar).Value = item.LastDocExportFile;
            ins.Parameters.Add("@LastDocViewDate", OleDbType.Date).Value = System.DBNull.Value;
            ins.Parameters.Add("@Category", OleDbType.WChar).Value = item.Category;

            // Applies the same DateTime.MinValue-to-null rule as UpdateItem, so the log and item
            // tables agree on missing dates.
            if (!item.LastDocExportDate.Equals(System.DateTime.MinValue))
                ins.Parameters["@LastDocExportDate"].Value = item.LastDocExportDate;
            if (!item.LastDocViewDate.Equals(System.DateTime.MinValue))
                ins.Parameters["@LastDocViewDate"].Value = item.LastDocViewDate;

            try
            {
                cnn.Open();
                ins.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            finally
            {
                cnn.Close();
                cnn.Dispose();
                ins.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Runs a multi-statement script by splitting it on every occurrence of GO followed by
        /// CRLF, then executes each piece in order on one connection with one reused command.
        /// Example: "A\r\nGO\r\nB\r\nGO\r\n" runs "A\r\n" and then "B\r\n". There is no
        /// transaction, so a failure stops at that piece with the earlier ones already applied, and
        /// the method returns false.
        /// </summary>
        private bool ExecuteScript(string script)
        {
            string[] commands;
            OleDbConnection cnn = new OleDbConnection(_cnnString);
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandType = CommandType.Text;

            try
            {
                // A GO followed by a bare LF does not match the separator and stays inside the
                // piece around it.
                commands = script.Split(new string[] { "GO\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                cnn.Open();
                foreach (var command in commands)
                {
                    if (command.Length > 0)
                    {
                        cmd.CommandText = command;
                        cmd.ExecuteNonQuery();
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
                cnn.Close();
                cnn.Dispose();
                cmd.Dispose();
            }
            return true;

        }
        /// <summary>
        /// Only reads the setup version; the value is discarded and true is returned in every case.
        /// </summary>
        private bool Create()
        {
            GetVersion();
            return true;
        }
        /// <summary>
        /// Adopts a stored store with the same CorrelationID, taking its GUID and reloading it;
        /// otherwise inserts or updates a row under the store's current GUID.
        /// </summary>
        private bool CreateStore(DocStore store)
        {
            if (FindStore(store))
                return true;
            else if (!UpdateStore(store))
                return false;
            // Written: the store is no longer new, so a container can be created under it.
            store.IsNew = false;
            return true;
        }
        /// <summary>
        /// Follows the same pattern for containers under container.Store: a stored container with
        /// the same CorrelationID is adopted, otherwise UpdateContainer writes this one.
        /// </summary>
        private bool CreateContainer(DocStoreContainer container)
        {
            // create container for store else just return yes
            if (FindContainer(container))
                return true;
            else
                return UpdateContainer(container);
        }

        /// <summary>
        /// Items go straight to the GUID upsert, which also writes the Create or Update log row. No
        /// blobs are written here, unlike the interface Update for IsNew items.
        /// </summary>
        private bool CreateItem(DocStoreItem item)
        {
            return UpdateItem(item);
        }

        /// <summary>
        /// Copies the store, the container with containerCorrelationID and its items (only those
        /// with itemCorrelationID, when one is given) into the database of toDataSource, through a
        /// second adapter on that connection string. The items' contents are read from this
        /// database through the store, and each copied item gets a Create row in the target log.
        /// </summary>
        private bool CopyStoreItems(DocStore store, string toDataSource, string containerCorrelationID, string itemCorrelationID)
        {
            Guid containerGUID = FindContainerGUID(store, containerCorrelationID);
            if (containerGUID == Guid.Empty)
                return false;

            AccessDocStoreDataAdapter target = new AccessDocStoreDataAdapter(toDataSource);
            try
            {
                store.Open(containerCorrelationID);
                DocStoreContainer container = store.Containers.FindByGUID(containerGUID);
                DocStoreItems items = container.Items;
                if (!string.IsNullOrEmpty(itemCorrelationID))
                    items = items.FindByCorrelationID(itemCorrelationID);

                if (!target.UpdateStore(store) || !target.UpdateContainer(store, container))
                    return false;

                foreach (DocStoreItem item in items)
                {
                    if (!target.UpdateItem(item) || !target.UpdateContents(item))
                        return false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(this.ToString() + ":" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the store with all its containers and their items into the database of
        /// toDataSource, container by container through CopyStoreItems.
        /// </summary>
        private bool CopyStoreContainers(DocStore store, string toDataSource)
        {
            store.Open();
            DocStoreContainer[] containers = new DocStoreContainer[store.Containers.Count];
            store.Containers.CopyTo(containers, 0);

            foreach (DocStoreContainer container in containers)
            {
                if (!CopyStoreItems(store, toDataSource, container.CorrelationID, null))
                    return false;
            }
            return true;
        }
    }
}
