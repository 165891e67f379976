/*
 * Declares the COM-visible service contract a host application calls to drive the archive, plus
 * two model enums. Initialize takes an unlock key and optionally a data-layer number. Every other
 * operation takes a host window handle as an int and a data source. It then addresses a store,
 * container or items by correlation IDs and reports success as a bool.
 */
using System.Runtime.InteropServices;
using System.Collections.Concurrent;

namespace Sage.DigitalArchive
{
	[ComVisible(true)]
	public interface IDocStoreServices
	{
		void Initialize(string unlockKey);
		void Initialize(string unlockKey, int dataLayerID);
		void SetLocal(string LocalID);

		/// <summary>
		/// The window handle is a plain int so COM clients can pass it without interop types.
		/// </summary>
		bool ViewStore          (int hostHWnd, string dataSource, string storeCorrelationID, string storeCorrelationDescription);
		bool ViewContainer      (int hostHWnd, string dataSource, string storeCorrelationID, string storeCorrelationDescription, string containerCorrelationID, string containerCorrelationDescription);
		bool ViewContainer      (int hostHWnd, string dataSource, string storeCorrelationID, string storeCorrelationDescription, string containerCorrelationID, string containerCorrelationDescription, string categories);
		bool ViewItems          (int hostHWnd, string dataSource, string storeCorrelationID, string storeCorrelationDescription, string containerCorrelationID, string containerCorrelationDescription, string itemsCorrelationID, string itemsCorrelationDescription);
		bool ViewItems          (int hostHWnd, string dataSource, string storeCorrelationID, string storeCorrelationDescription, string containerCorrelationID, string containerCorrelationDescription, string itemsCorrelationID, string itemsCorrelationDescription, string categories);
		bool Create             (int hostHWnd, string dataSource);
		bool CreateContainer    (int hostHWnd, string dataSource, string storeCorrelationID, string containerCorrelationID, string containerCorrelationDescription);
		bool RemoveContainer    (int hostHWnd, string dataSource, string storeCorrelationID, string containerCorrelationID);
		bool ImportItem         (int hostHWnd, string dataSource, string storeCorrelationID, string storeCorrelationDescription, string containerCorrelationID, string containerCorrelationDescription, string itemCorrelationID, string itemCorrelationDescription, string fileName, string originalFileName);
		bool UpdateItemCorrelationID(int hostHWnd, string dataSource, string storeCorrelationID, string containerCorrelationID, string itemCorrelationID, string itemNewCorrelationID);
		bool RemoveItems        (int hostHWnd, string dataSource, string storeCorrelationID, string containerCorrelationID, string itemCorrelationID);
		/// <summary>
		/// Copy operations take toDataSource as the destination and dataSource as the origin.
		/// </summary>
		bool CopyStoreContainers(int hostHWnd, string dataSource, string toDataSource, string storeCorrelationID);
		bool CopyStoreItems     (int hostHWnd, string dataSource, string toDataSource, string storeCorrelationID, string containerCorrelationID, string itemCorrelationID);
	}
}

namespace Sage.DigitalArchive.Model
{
	/// <summary>
	/// Identifica a localização das operações do componente, o acesso a dados, as opções do cliente 
	/// e as coleções carregadas na memória podem se basear no valor desta opção.
	/// 0. Não definida, utilizado para não inicializar nenhuma camada de dados
	/// 1. Banco de dados Access - Local] Utilizar quando as operações do componente forem executadas
	/// exclusivamente na máquina local, os dados serão encontrados na base de dados Microsoft Access.
	/// 2. Banco de dados do SQLServer - Local] Utilizar quando as operações do componente forem 
	/// executadas exclusivamente na máquina local, os dados serão encontrados na base de dados do 
	/// Microsoft SQLServer.
	/// </summary>
	public enum DocStoreDataLayerID
	{
        /// <summary>
        /// Member order fixes the numbers None 0, Access 1, SQLServer 2. Reordering would change
        /// what a stored or passed number selects, and a default value is always None.
        /// </summary>
        None,
        Access,
        SQLServer
	}

	/// <summary>
	/// Representa o processo que está sendo observado em um item de log.
	/// </summary>
	public enum DocStoreLogTasks
	{
        /// <summary>
        /// Unknown is 0, so it is the value of any unset DocStoreLogTasks, such as a new
        /// DocStoreItemLogReport's LogTask.
        /// </summary>
        Unknown, 
        Create,     
        Update,   
        Delete
	}
}
