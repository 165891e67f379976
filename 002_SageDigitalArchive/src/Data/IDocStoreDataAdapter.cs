/*
 * Contract for the storage backend: create, fill, update, remove and copy operations on stores,
 * containers, items and logs, each reporting success as a bool. Fill overloads populate the
 * collection or object passed in, optionally narrowed by a correlation ID. DocStoreItems and
 * DocStoreContainers are filled in place rather than returned.
 */
using Sage.DigitalArchive.Model;
using System.Data.SqlClient;

namespace Sage.DigitalArchive.Data
{
	public interface IDocStoreDataAdapter
	{
        int ID();
		
		#region Create

        bool Create();
		bool Create(DocStore store);
		bool Create(DocStoreContainer container);
		bool Create(DocStoreItem item);
		bool CreateContainer(DocStore store, string containerCorrelationID, string containerCorrelationDescription);
        
		#endregion

		#region Fill
		
        bool Fill(DocStore store);
		bool Fill(DocStoreContainers containers);
		bool Fill(DocStoreContainers containers, string containerCorrelationID);
		bool Fill(DocStoreItems items);
		bool Fill(DocStoreItems items, string itemCorrelationID);
		bool Fill(DocStoreItem item);
		/// <summary>
		/// The three flags choose which log task kinds, create, update or delete, are loaded; the
		/// overloads without flags take none.
		/// </summary>
		bool Fill(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID
									  , bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete);
		bool Fill(DocStoreItemLogs logItems, DocStoreContainer container, string itemCorrelationID);
		
        bool Fill(DocStoreItemLogs logItems, DocStoreContainer container
									  , bool getTaskCreate, bool getTaskUpdate, bool getTaskDelete);
		bool Fill(DocStoreItemLogs logItems, DocStoreContainer container);
		bool Fill(DocStoreItemLogs logItems, DocStoreItem item);

		#endregion

		#region Update

        bool Update(DocStore store);
		bool Update(DocStoreContainer container);
		bool Update(DocStoreItem item);
        /// <summary>
        /// Works from correlation ID strings rather than loaded objects, like RemoveContainer and
        /// RemoveItems below.
        /// </summary>
        bool UpdateItemCorrelationID(DocStore store, string containerCorrelationID, string itemCorrelationID, string itemNewCorrelationID);

		#endregion

		#region Remove

        bool Remove(DocStore store);
		bool Remove(DocStoreContainer container);
		bool Remove(DocStoreItem item);
		bool RemoveContainer(DocStore store, string containerCorrelationID);
		bool RemoveItems(DocStore store, string containerCorrelationID, string itemCorrelationID);

		#endregion

		#region Copy

		bool CopyStoreContainers(DocStore store, string toDataSource);
		bool CopyStoreItems(DocStore store, string toDataSource, string containerCorrelationID, string itemCorrelationID);

		#endregion
    }
}
