/*
 * Exposes document store operations to COM clients, where each call builds a fresh DocStore from
 * the caller's correlation IDs, fills it through a DocStoreDataProvider, and then acts on it. The
 * data adapter is chosen per call from m_DataLayerID, so the data layer must be set, through the
 * two-argument constructor or Initialize, before any store call that should not use SQL Server.
 * The view methods need m_Unlock, which only unlockAPI sets; they pick a translated or default
 * BindStorePresenter from m_LocalID and hand the filled store to a DocStorePresenterProvider.
 * Exceptions are caught, written to the console and turned into a false result, so COM callers see
 * only the boolean.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Sage.DigitalArchive.Model;
using Sage.DigitalArchive.Data;
using Sage.DigitalArchive.Presenter;

namespace Sage.DigitalArchive
{
    /// <summary>
    /// This class implements the <see cref="IDocStoreServices">IDocStoreServices</see> API.
    /// </summary>
    [ProgId("DigitalArchive2.10.Services")]
    [ComDefaultInterface(typeof(IDocStoreServices))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public partial class DocStoreServices : IDocStoreServices
    {
        #region Constructors
        /// <summary>
        /// Creates an instance of the API classes
        /// </summary>
        public DocStoreServices()
        {
        }


        /// <summary>
        /// Creates and initializes an instance of the API used in COM-Enabled clients. 
        /// </summary>
        /// <param name="key">The unlock key used to initialize the API</param>
        public DocStoreServices(String key)
        {
            // unlockAPI sets m_Unlock from this key; a null key throws out of the constructor,
            // because the ASCII encoder rejects null and nothing here catches it.
            unlockAPI(key);
        }


        /// <summary>
        /// Creates and initializes an instance of the API used in COM-Enabled clients. 
        /// </summary>
        /// <param name="key">The unlock key used to initialize the API</param>
        /// <param name="dataLayerID">Determines the document store data layer</param>
        public DocStoreServices(String key, DocStoreDataLayerID dataLayerID)
            :this(key)
        {
            // Runs after the chained constructor, so the instance is unlocked (or left locked)
            // first and then switched to the requested data layer.
            m_DataLayerID = dataLayerID;
        }
        #endregion Constructors


        #region IDocStoreServices members
        /// <summary>
        /// Initializes the API used in COM-Enabled clients. 
        /// </summary>
        /// <param name="unlockKey">The unlock key used to initialize the API</param>
        /// <param name="dataLayerID">Determines the document store data layer</param>
        void IDocStoreServices.Initialize(String unlockKey, int dataLayerID)
        {
            // Each call rechecks the key and replaces m_Unlock, so a later call with a wrong key
            // locks a previously unlocked instance again.
            unlockAPI(unlockKey);
            // The integer is cast without a range check; a value that is neither SQLServer nor
            // Access falls to the default branch of getDocStoreDataAdapter, which returns null, so
            // every later store call gets a null adapter.
            m_DataLayerID = (DocStoreDataLayerID)dataLayerID;
        }

        /// <summary>
        /// Unlocks only; m_DataLayerID keeps its current value, SQL Server unless a constructor or
        /// the two-argument Initialize changed it.
        /// </summary>
        void IDocStoreServices.Initialize(string unlockKey)
        {
            unlockAPI(unlockKey);
        }

        /// <summary>
        /// Set locale level settings used for formatting foreign language.
        /// </summary>
        /// <param name="localID">The local id</param>
        void IDocStoreServices.SetLocal(String localID)
        {
            // The value is compared later against "ESP", ignoring case, to choose the translated
            // view; a null here makes that comparison throw inside the view methods' try blocks,
            // so the window is not shown and the call returns the store's IsOpen state.
            m_LocalID = localID;
        }

        /// <summary>
        /// Creates the document store data components
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element. 
        /// In its simplest form, if an Access database the .mdb file is passed; 
        /// if SQL Server, the server name is passed.
        /// </param>
        /// <returns>True if the operation completed successfully</returns>
        bool IDocStoreServices.Create(Int32 hostHWnd, String dataSource)
        {
            // The adapter is built outside the try block, and Create does not check m_Unlock; with
            // an unrecognised data layer the adapter is null, and the call on the next line then
            // throws inside the try and ends in a false result.
            IDocStoreDataAdapter dataAdapter = getDocStoreDataAdapter(dataSource);
            try
            {
                // The adapter's own result is returned unchanged, so false can come either from
                // the adapter or from an exception caught below.
                return dataAdapter.Create();
            }
            catch (Exception ex)
            {
                // Errors go only to standard output, prefixed with this instance's ToString(); a
                // COM host usually has no console, so the caller sees nothing but the false
                // result.
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            // Only reached when the adapter threw.
            return false;
        }

        /// <summary>
        /// Opens and views the document store for a given store ID, the document stores are identified by correlation ID a user defined unique field.
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element.
        /// In its simplest form, if an an Access database the .mdb file is passed; 
        /// if SQL Server the server name is passed.
        /// </param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="storeCorrelationDescription">The user defined document store unique identifier's description</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.ViewStore(Int32 hostHWnd, String dataSource, String storeCorrelationID, String storeCorrelationDescription)
        {
            // A locked instance throws rather than returning false, so COM clients receive this as
            // a failed call carrying the resource message, not as a boolean result.
            if (!m_Unlock)
            {
                throw new SystemException(Properties.Resources.UNLOCK_MSG);
            }

            // The store is identified only by the caller's correlation ID and description;
            // everything else is loaded by the provider's Fill.
            DocStore data = new DocStore { CorrelationID = storeCorrelationID, CorrelationDescription = storeCorrelationDescription };
            DocStoreDataProvider dataProvider;
            IDocStorePresenter bindPresenter;
            DocStorePresenterProvider presenterProvider;

            try
            {
                // A new adapter and provider are built for every call, so no connection or cached
                // store outlives this method.
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                // When Fill returns false no window is shown and the method goes straight to
                // returning data.IsOpen.
                if (dataProvider.Fill())
                {
                    // Any case of "ESP" selects the translated view; every other locale ID,
                    // including the default empty string, gets the untranslated one.
                    if (m_LocalID.Equals("ESP", StringComparison.OrdinalIgnoreCase))
                    {
                        // The host's window handle is wrapped so the view is parented to the
                        // calling application's window.
                        bindPresenter = new Sage.DigitalArchive.Presenter.DefaultView.BindStorePresenter(new Win32Window(new IntPtr(hostHWnd)), new Sage.DigitalArchive.Presenter.ESPDocStoreTranslator());
                    }
                    else
                    {
                        bindPresenter = new Sage.DigitalArchive.Presenter.DefaultView.BindStorePresenter(new Win32Window(new IntPtr(hostHWnd)));
                    }

                    // The presenter provider pairs the filled store with the chosen presenter;
                    // View is the only call made on it here.
                    presenterProvider = new DocStorePresenterProvider(data, bindPresenter);
                    // Shows the whole store, with no container or item chosen in advance.
                    presenterProvider.View();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from filling or from the window are logged and swallowed; the result
                // still comes from data.IsOpen.
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            // The result is the store's IsOpen state after all the steps, not a direct flag of
            // whether the window was shown, and it is also returned after Fill fails or an
            // exception is logged.
            return data.IsOpen;
        }

        /// <summary>
        /// Opens and views a container item inside a document store. Store and containers are identifed by a correlation ID, providing an user defined unique identifier
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element.
        /// In its simplest form, if an an Access database the .mdb file is passed; 
        /// if SQL Server the server name is passed.
        /// </param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="storeCorrelationDescription">The user defined document store unique identifier's description</param>
        /// <param name="containerCorrelationID">The user defined document store container unique identifier to look up</param>
        /// <param name="containerCorrelationDescription">The user defined document store container unique identifier's description</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.ViewContainer(Int32 hostHWnd, String dataSource, String storeCorrelationID, String storeCorrelationDescription, String containerCorrelationID, String containerCorrelationDescription)
        {
            // Forwards through the interface with String.Empty as the final argument, so both
            // overloads go through one implementation.
            return (this as IDocStoreServices).ViewContainer(hostHWnd, dataSource, storeCorrelationID, storeCorrelationDescription, containerCorrelationID, containerCorrelationDescription, String.Empty);
        }

        /// <summary>
        /// Opens and views a container inside a document store, offering the given categories.
        /// Store and containers are identifed by a correlation ID, providing an user defined unique identifier
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element, if an Access database the .mdb file is passed, if SQL Server, the server name is passed</param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="storeCorrelationDescription">The user defined document store unique identifier's description</param>
        /// <param name="containerCorrelationID">The user defined document store container unique identifier to look up</param>
        /// <param name="containerCorrelationDescription">The user defined document store container unique identifier's description</param>
        /// <param name="categories">The container's document categories, separated by '|'</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.ViewContainer(Int32 hostHWnd, String dataSource, String storeCorrelationID, String storeCorrelationDescription, String containerCorrelationID, String containerCorrelationDescription, String categories)
        {
            if (!m_Unlock)
            {
                throw new SystemException(Properties.Resources.UNLOCK_MSG);
            }

            DocStoreContainer container;
            DocStore data = new DocStore { CorrelationID = storeCorrelationID, CorrelationDescription = storeCorrelationDescription };
            DocStoreDataProvider dataProvider;
            IDocStorePresenter bindPresenter;
            DocStorePresenterProvider presenterProvider;

            try
            {
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                if (dataProvider.Fill())
                {
                    data.Open(containerCorrelationID);
                    container = data.Containers.FindByCorrelationID(containerCorrelationID);
                    if (container == null)
                    {
                        container = new DocStoreContainer { CorrelationID = containerCorrelationID, CorrelationDescription = containerCorrelationDescription };
                        data.Containers.Add(container);
                    }

                    container.Categories.Add(categories.Split(new char[] {'|'}));

                    if (m_LocalID.Equals("ESP", StringComparison.OrdinalIgnoreCase))
                    {
                        bindPresenter = new Sage.DigitalArchive.Presenter.DefaultView.BindStorePresenter(new Win32Window(new IntPtr(hostHWnd)), new Sage.DigitalArchive.Presenter.ESPDocStoreTranslator());
                    }
                    else
                    {
                        bindPresenter = new Sage.DigitalArchive.Presenter.DefaultView.BindStorePresenter(new Win32Window(new IntPtr(hostHWnd)));
                    }

                    presenterProvider = new DocStorePresenterProvider(data, bindPresenter);
                    presenterProvider.View(container);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            return data.IsOpen;
        }

        /// <summary>
        /// Opens and views a container item contaenr item inside a document store.
        /// Store and containers and items are identifed by a correlation ID, providing an user defined unique identifier.
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element, if an Access database the .mdb file is passed, if SQL Server, the server name is passed</param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="storeCorrelationDescription">The user defined document store unique identifier's description</param>
        /// <param name="containerCorrelationID">The user defined document store container unique identifier to look up</param>
        /// <param name="containerCorrelationDescription">The user defined document store container unique identifier's description</param>
        /// <param name="itemsCorrelationID">The user defined container's items correlation to look up</param>
        /// <param name="itemsCorrelationDescription">The user defined document store container item's unique identifier's description</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.ViewItems(int hostHWnd, string dataSource, string storeCorrelationID, string storeCorrelationDescription, string containerCorrelationID, string containerCorrelationDescription, string itemsCorrelationID, string itemsCorrelationDescription)
        {
            // Forwards to the nine-argument overload with String.Empty as the categories string;
            // after splitting, that adds a single empty entry to the container's categories.
            return (this as IDocStoreServices).ViewItems(hostHWnd, dataSource, storeCorrelationID, storeCorrelationDescription, containerCorrelationID, containerCorrelationDescription, itemsCorrelationID, itemsCorrelationDescription, String.Empty);
        }


        /// <summary>
        /// Opens and views a container item contaenr item inside a document store.
        /// Store and containers and items are identifed by a correlation ID, providing an user defined unique identifier.
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element, if an Access database the .mdb file is passed, if SQL Server, the server name is passed</param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="storeCorrelationDescription">The user defined document store unique identifier's description</param>
        /// <param name="containerCorrelationID">The user defined document store container unique identifier to look up</param>
        /// <param name="containerCorrelationDescription">The user defined document store container unique identifier's description</param>
        /// <param name="itemsCorrelationID">The user defined container's items correlation to look up</param>
        /// <param name="itemsCorrelationDescription">The user defined document store container item's unique identifier's description</param>
        /// <param name="categories">The user defined container's items correlation to look up</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.ViewItems(int hostHWnd, string dataSource, string storeCorrelationID, string storeCorrelationDescription, string containerCorrelationID, string containerCorrelationDescription, string itemsCorrelationID, string itemsCorrelationDescription, string categories)
        {
            // Same lock check as ViewStore: a locked instance throws before any data access.
            if (!m_Unlock)
            {
                throw new SystemException(Properties.Resources.UNLOCK_MSG);
            }

            DocStoreContainer container;
            DocStore data = new DocStore { CorrelationID = storeCorrelationID, CorrelationDescription = storeCorrelationDescription };
            DocStoreDataProvider dataProvider;
            IDocStorePresenter bindPresenter;
            DocStorePresenterProvider presenterProvider;

            try
            {
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                if (dataProvider.Fill())
                {
                    // The store is opened on the requested container before that container is
                    // looked up, and the lookup is done whether or not the container already
                    // exists.
                    data.Open(containerCorrelationID);
                    // Looks up the container in the filled store by the caller's correlation ID; a
                    // null result leads to an in-memory container being built below.
                    container = data.Containers.FindByCorrelationID(containerCorrelationID);
                    if (container == null)
                    {
                        // The new container carries only the caller's ID and description and is
                        // added to the in-memory store; nothing in this method writes it to the
                        // database.
                        container = new DocStoreContainer { CorrelationID = containerCorrelationID, CorrelationDescription = containerCorrelationDescription };
                        data.Containers.Add(container);
                    }
                    
                    // The categories string is split on '|', so "Invoices|Receipts" becomes two
                    // entries, and an empty string becomes one empty entry; a null string throws
                    // here, and the catch below logs it without showing the window.
                    container.Categories.Add(categories.Split(new char[] {'|'}));

                    // The container is opened on the requested item correlation before the
                    // presenter is built, so the view starts on those items.
                    container.Open(itemsCorrelationID, itemsCorrelationDescription);

                    if (m_LocalID.Equals("ESP", StringComparison.OrdinalIgnoreCase))
                    {
                        bindPresenter = new Sage.DigitalArchive.Presenter.DefaultView.BindStorePresenter(new Win32Window(new IntPtr(hostHWnd)), new Sage.DigitalArchive.Presenter.ESPDocStoreTranslator());
                    }
                    else
                    {
                        bindPresenter = new Sage.DigitalArchive.Presenter.DefaultView.BindStorePresenter(new Win32Window(new IntPtr(hostHWnd)));
                    }

                    presenterProvider = new DocStorePresenterProvider(data, bindPresenter);
                    // Unlike ViewStore, the view starts on the chosen container and item
                    // correlation rather than on the whole store.
                    presenterProvider.View(container, itemsCorrelationID, itemsCorrelationDescription);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            // As in ViewStore, the result is the store's IsOpen state after the work, whatever
            // happened to the window.
            return data.IsOpen;
        }

        /// <summary>
        /// Imports a file inside a document store container. 
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element. 
        /// In its simplest, if an Access database the .mdb file is passed; 
        /// if SQL Server, the server name is passed.
        /// </param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="containerCorrelationID">The user defined container correlation ID.</param>
        /// <param name="storeCorrelationDescription">The user defined document store unique identifier's description</param>
        /// <param name="containerCorrelationDescription">The user defined document store container unique identifier's description</param>
        /// <param name="itemCorrelationID">The user defined container item to look correlation to</param>
        /// <param name="itemCorrelationDescription">The user defined document store container unique identifier's description</param>
        /// <param name="fileName">The file name to import and assicate with the container</param>
        /// <param name="originalFileName">
        /// The original file name to be stored with the container instead of the actuall file name. 
        /// If an empty string or null it is ignored.</param>
        /// <returns>True if the operation completed successfully</returns>
        bool IDocStoreServices.ImportItem(int hostHWnd, string dataSource, string storeCorrelationID, string storeCorrelationDescription, string containerCorrelationID, string containerCorrelationDescription, string itemCorrelationID, string itemCorrelationDescription, string fileName, string originalFileName)
        {
            // Null descriptions are replaced with empty strings before any model object is built,
            // so the store, container and item receive "" rather than null; the correlation IDs,
            // file name and original file name are passed on unchanged.
            if (storeCorrelationDescription == null)
            {
                storeCorrelationDescription = "";
            }

            if (containerCorrelationDescription == null)
            {
                containerCorrelationDescription = "";
            }

            if (itemCorrelationDescription == null)
            {
                itemCorrelationDescription = "";
            }

            DocStoreItem docStoreItem;
            DocStoreContainer container;
            // There is no m_Unlock check here, so importing works on a locked instance.
            DocStore data = new DocStore { CorrelationID = storeCorrelationID, CorrelationDescription = storeCorrelationDescription };
            DocStoreDataProvider dataProvider;

            try
            {
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                if (dataProvider.Fill())
                {
                    // Same open-then-find order as ViewItems: the store is opened on the
                    // container's correlation ID, and the container is then looked up by that ID.
                    data.Open(containerCorrelationID);
                    container = data.Containers.FindByCorrelationID(containerCorrelationID);
                    if (container == null)
                    {
                        container = new DocStoreContainer { CorrelationID = containerCorrelationID, CorrelationDescription = containerCorrelationDescription };
                        data.Containers.Add(container);
                    }
                    // Import gets the container's Items collection, the source file, the original
                    // file name and the item correlation pair; a null return marks a failed
                    // import.
                    docStoreItem = container.Items.Import(fileName, originalFileName, itemCorrelationID, itemCorrelationDescription);

                    // True only when Import returned an item; a failed Fill falls through to the
                    // false below.
                    return (docStoreItem != null);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            // Reached when Fill returned false or any step threw.
            return false;
        }



        /// <summary>
        /// Creates a container for a given document store. 
        /// Store and items are identifed by a correlation ID, providing an user defined unique identifier.
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element. 
        /// In its simplest, if an Access database the .mdb file is passed; 
        /// if SQL Server, the server name is passed.
        /// </param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="containerCorrelationID">The user defined container correlation ID.</param>
        /// <param name="containerCorrelationDescription">The user defined document store container unique identifier's description</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.CreateContainer(int hostHWnd, string dataSource, string storeCorrelationID, string containerCorrelationID, string containerCorrelationDescription)
        {
            // Only the correlation ID is set; there is no description for the store here, and no
            // m_Unlock check.
            DocStore data = new DocStore { CorrelationID = storeCorrelationID };
            DocStoreDataProvider dataProvider;

            try
            {
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                if (dataProvider.Fill())
                {
                    // Container creation is left to the provider after Fill, and its result is
                    // returned as is; hostHWnd is not used.
                    return dataProvider.CreateContainer(containerCorrelationID, containerCorrelationDescription);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Removes a container from a document store.
        /// Store and items are identifed by a correlation ID, providing an user defined unique identifier.
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element. 
        /// In its simplest, if an Access database the .mdb file is passed; 
        /// if SQL Server, the server name is passed.
        /// </param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="containerCorrelationID">The user defined container correlation ID.</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.RemoveContainer(int hostHWnd, string dataSource, string storeCorrelationID, string containerCorrelationID)
        {
            // Same pattern as CreateContainer: build the store from its ID, fill it, then hand the
            // work to the provider.
            DocStore data = new DocStore { CorrelationID = storeCorrelationID };
            DocStoreDataProvider dataProvider;

            try
            {
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                if (dataProvider.Fill())
                {
                    // The provider's result is returned directly; false also covers a failed Fill
                    // or a logged exception.
                    return dataProvider.RemoveContainer(containerCorrelationID);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Updates an association between a document store container and item as defined by the correlation id
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element. 
        /// In its simplest, if an Access database the .mdb file is passed; 
        /// if SQL Server, the server name is passed.
        /// </param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="containerCorrelationID">The user defined container correlation ID.</param>
        /// <param name="itemCorrelationID">The current item correllation ID</param>
        /// <param name="itemNewCorrelationID">The new item correlation ID</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.UpdateItemCorrelationID(int hostHWnd, string dataSource, string storeCorrelationID, string containerCorrelationID, string itemCorrelationID, string itemNewCorrelationID)
        {
            // Store built from its correlation ID only; the correlation change itself is done by
            // the provider after Fill.
            DocStore data = new DocStore { CorrelationID = storeCorrelationID };
            DocStoreDataProvider dataProvider;

            try
            {
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                if (dataProvider.Fill())
                {
                    // Moves the items of the container from itemCorrelationID to
                    // itemNewCorrelationID and returns the provider's result unchanged.
                    return dataProvider.UpdateItemCorrelationID(containerCorrelationID, itemCorrelationID, itemNewCorrelationID);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Removes the items of a document store container that match the item correlation id
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The data source element. 
        /// In its simplest, if an Access database the .mdb file is passed; 
        /// if SQL Server, the server name is passed.
        /// </param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="containerCorrelationID">The user defined container correlation ID.</param>
        /// <param name="itemCorrelationID">The current item correllation ID</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.RemoveItems(int hostHWnd, string dataSource, string storeCorrelationID, string containerCorrelationID, string itemCorrelationID)
        {
            // Same fill-then-delegate pattern; there is no unlock check and no window.
            DocStore data = new DocStore { CorrelationID = storeCorrelationID };
            DocStoreDataProvider dataProvider;

            try
            {
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                if (dataProvider.Fill())
                {
                    // Removes the container's items that match itemCorrelationID, as the provider
                    // decides, and returns its result.
                    return dataProvider.RemoveItems(containerCorrelationID, itemCorrelationID);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            return false;
        }
        /// <summary>
        /// Copies Document Store Items from one databse to another.
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The from data source element 
        /// In its simplest, if an Access database the .mdb file is passed; 
        /// if SQL Server, the server name is passed.
        /// </param>
        /// <param name="toDataSource">The to data source element. In its simplest, if an Access database the .mdb file is passed; 
        /// if SQL Server, the server name is passed.</param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <param name="containerCorrelationID">The user defined container correlation ID.</param>
        /// <param name="itemCorrelationID">The current item correllation ID</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.CopyStoreItems(int hostHWnd, string dataSource, string toDataSource, string storeCorrelationID, string containerCorrelationID, string itemCorrelationID)
        {
            // Only the source adapter is built here, from dataSource; the target is passed to the
            // provider as a raw toDataSource string.
            DocStore data = new DocStore { CorrelationID = storeCorrelationID };
            DocStoreDataProvider dataProvider;

            try
            {
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                if (dataProvider.Fill())
                {
                    // Copies the items of one container and item correlation from the filled
                    // source store to toDataSource.
                    return dataProvider.CopyStoreItems(toDataSource, containerCorrelationID, itemCorrelationID);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Copies Document Store Container from one databse to another.
        /// </summary>
        /// <param name="hostHWnd">The hosting form's handle</param>
        /// <param name="dataSource">The from data source element In its simplest, if an Access database the .mdb file is passed; 
        /// if SQL Server, the server name is passed.
        /// </param>
        /// <param name="toDataSource">The to data source element. In its simplest, 
        /// if an Access database the .mdb file is passed;  if SQL Server, the server name is passed.</param>
        /// <param name="storeCorrelationID">The user defined document store unique identifier to look up</param>
        /// <returns>True if the operation succeeded</returns>
        bool IDocStoreServices.CopyStoreContainers(int hostHWnd, string dataSource, string toDataSource, string storeCorrelationID)
        {
            // Store built from its correlation ID only, then filled from the source data source.
            DocStore data = new DocStore { CorrelationID = storeCorrelationID };
            DocStoreDataProvider dataProvider;

            try
            {
                dataProvider = new DocStoreDataProvider(data, getDocStoreDataAdapter(dataSource));
                if (dataProvider.Fill())
                {
                    // Copies the store's containers to toDataSource and returns the provider's
                    // result.
                    return dataProvider.CopyStoreContainers(toDataSource);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ToString() + ":" + ex.Message);
            }

            return false;
        }
        #endregion IDocStoreServices members

        #region Utility Methods
        /// <summary>
        /// Sets m_Unlock by comparing the Base64 form of the key's MD5 hash with a value held in
        /// the resources.
        /// </summary>
        private void unlockAPI(String key)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // The key is encoded as ASCII, so each non-ASCII character becomes the same
            // replacement byte before hashing, and keys that differ only in such characters hash
            // alike.
            Byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(key);
            // MD5 always yields 16 bytes, so the Base64 string compared below is always 24
            // characters long.
            inputBytes = provider.ComputeHash(inputBytes);
            // String.Equals is an ordinal, case-sensitive comparison, so the Base64 text must
            // match the resource exactly.
            m_Unlock = Convert.ToBase64String(inputBytes).Equals(Properties.Resources.UNLOCK_MD5);
        }

        /// <summary>
        /// Returns a new adapter of the kind chosen by m_DataLayerID, built from the dataSource
        /// string: a server name for SQL Server, a database file for Access.
        /// </summary>
        private IDocStoreDataAdapter getDocStoreDataAdapter(String dataSource)
        {
            // The field is read on every call, so a later Initialize with another data layer
            // switches the adapter kind for all following calls.
            switch (m_DataLayerID)
            {
                case DocStoreDataLayerID.SQLServer:
                    return new SQLDocStoreDataAdapter(dataSource);
                case DocStoreDataLayerID.Access:
                    return new AccessDocStoreDataAdapter(dataSource);
                default:
                    // An unrecognised data layer yields null; the callers pass that straight on
                    // without checking it.
                    return null;
            }
        }

        #endregion Utility Methods


        #region Protected members
        /// <summary>
        /// False until unlockAPI sees a matching key; only ViewStore, the seven-argument
        /// ViewContainer and the nine-argument ViewItems read it.
        /// </summary>
        bool m_Unlock = false;
        /// <summary>
        /// Starts as an empty string so the locale comparison in the view methods works before
        /// SetLocal is ever called.
        /// </summary>
        String m_LocalID = String.Empty;
        /// <summary>
        /// SQL Server is the default, so the parameterless and key-only constructors build SQL
        /// adapters unless Initialize with a data layer is called.
        /// </summary>
        DocStoreDataLayerID m_DataLayerID = DocStoreDataLayerID.SQLServer;
        #endregion Protected members
    }
}
