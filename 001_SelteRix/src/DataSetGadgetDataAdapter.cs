/*
 * Loads a panel's data set on a background thread and publishes it to that panel. Data is read
 * through the gadget's Cache, and when the cache has no usable copy it is pulled either from the
 * company database through the configured provider or from a COM component. A RequestDataSetData
 * event for this panel starts a thread running LoadDataInBackground, which calls TryLoadData. The
 * cache then raises RequestNewData, and Cache_RequestNewData answers it with
 * ReloadDataFromTheSource or ReloadDataFromCOMProxy. The XML stream is read into a DataSet and
 * sent through SendDataSetData, or a null DataSet with an exception is sent when both attempts
 * fail. The flags _RefreshingContents and _Disposing are written by the handler and by Dispose,
 * and read by the background thread.
 */
using System;
using System.Xml;
using System.IO;
using System.Data;
using System.Threading;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;
using SelteRixVB;
using SelteRix.Properties;
using static SelteRix.WorkingAreaShell;

namespace SelteRix
{
    /// <summary>
    /// Classe que lida com os eventos do framework para requisição e carga de dados
    /// da DataSet associada ao painel, e publica o evento SendDataSetData
    /// </summary>
    internal class DataSetGadgetDataAdapter
    {
        // Variáveis de trabalho para facilitar o acesso a objetos de uso freqüente
        IShell _Shell;
        /// <summary>
        /// Panel this adapter serves. Requests whose sender is another panel are ignored, and every
        /// published event names this panel as recipient.
        /// </summary>
        DataSetPanel _Panel;

        // Publicador/Subscritor de eventos em uso
        EventBroker _Events;

        // Thread usado para procurar e carregar o arquivo de dados em background
        Thread _RequestDataThread;

        // Cache associado
        Cache _Cache;

        // Exceção associada
        DataSetGadgetException _DataException;

        // Sinaleiro para determinar se o conteúdo está sendo manualmente atualizado ou não
        bool _RefreshingContents;

        // Sinaleiro para indicar se nos estamos nos finalizando
        bool _Disposing;
        
        /// <summary>
        /// Construtor de DataSetGadgetDataAdapter, só é chamado pelo construtor de DataSetPanel, que
        /// é executado pelo método CreatePanel do gadget.
        /// </summary>
        /// <param name="shell">Interface com o shell para poder publicar (publish)
        /// eventos e se subscrever (subscribe) a eles</param>
        /// <param name="panel">Painel sendo criado, para ser indicado como recipiente dos dados nos
        /// eventos de dados gerados</param>
        public DataSetGadgetDataAdapter(IShell shell, DataSetPanel panel)
        {
            // Guarda as referências
            _Shell = shell;
            _Panel = panel;
            // Both shared services are looked up by name in the shell's service table and cast to
            // their expected types.
            _Events = (EventBroker)_Shell.Services["Events"];
            // The cache comes from the gadget, not from the panel. Every adapter built on the same
            // gadget therefore adds its own handler to the same cache's RequestNewData event.
            _Cache = ((DataSetGadget)panel.Gadget).Cache;

            // Sinaliza um evento para ser informado quando o cache precisar carregar new dados
            _Cache.RequestNewData += Cache_RequestNewData;

            // Publica evento para informar interesse em receber eventos de dados
            _Events.PublishEvent("SendDataSetData");
            
            // Subscreve ao evento de requisição de dados da DataSet
            _Events.SubscribeEvent("RequestDataSetData", RequestDataSetDataHandler);
        }

        /// <summary>
        /// Answers the cache when it needs fresh data. The COM route is used when the panel's
        /// additional configuration has a DataSet element with Id COMProxy containing a Command.
        /// Otherwise the database route is used. Either method returns a stream positioned at its
        /// start, which the cache saves and hands back to GetData.
        /// </summary>
        void Cache_RequestNewData(Cache sender, out Stream newData)
        {
            XmlNode command = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='COMProxy']/Command");
            if (command == null)
            {
                newData = this.ReloadDataFromTheSource();
            }
            else
            {
                newData = this.ReloadDataFromCOMProxy();
            }
        }

        /// <summary>
        /// Carrega o Data Set de forma assíncrona, em caso de atualização não é expurgado o cache nem a tela, 
        /// caso o data set esteja inválido, expura o cache e recarrega
        /// </summary>
        private void LoadDataInBackground()
        {
            // Limpa a exceção
            _DataException = null;
            // The first attempt may be served from the stored copy. Only if it throws is the cache
            // cleared and the source queried again.
            try
            {
                // Carrega os dados
                TryLoadData();
            }
            catch (Exception e) when (!(e is ThreadAbortException))
            {
                // An aborted load (a newer request for the panel or Dispose stopped it) ends here
                // without a retry or a reply.
                // The first error message depends on whether this load was a refresh or a read of
                // the cached copy. The exception is kept in _DataException so that a successful
                // retry still reports it to the panel.
                if (_RefreshingContents)
                {
                    _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.ErrorRefreshingDataSet), e);
                }
                else
                {
                    _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.ErrorLoadingCachedDataSet), e);
                }
                // Marks the first failure as temporary. When the retry succeeds, this exception
                // travels with the data set in eventArgs.DataException.
                _DataException.Data.Add(WorkingAreaShell.RecoverableExceptionId, true);

                // O cache deve estar inválido, apaga e tenta novamente (esperançoso)
                if (!_Disposing)
                {
                    // Skipped once Dispose has run, so a closed panel gets no second load and no
                    // error event.
                    try
                    {
                        // Expurga o cache, a menos que sejamos apenas o comando de atualizar, pois nesse
                        // caso expurgamos o cache antes que cheguemos aqui (assim podemos mostrar ao menos o cache antigo se der problema no novo)
                        if (!_RefreshingContents)
                        {
                            // Clear only sets the cache's must-refresh flag, so the retry's
                            // GetData skips the stored copy and goes to the source.
                            _Cache.Clear();
                        }

                        TryLoadData();
                    }
                    catch (Exception ex) when (!(ex is ThreadAbortException))
                    {
                        // The final exception wraps a new Exception that carries the retry's
                        // message, with the first failure as its inner exception. Both causes
                        // therefore reach the panel.
                        _DataException = new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.ErrorLoadingDataSet), new Exception(ex.Message, _DataException));
                        DataSetDataArgs eventArgs = new DataSetDataArgs();

                        // Retorna Data Set nulo, sinalizando erro na leitura
                        eventArgs.DataSet = null;
                        // A null DataSet together with a set DataException is how the panel learns
                        // that loading failed.
                        eventArgs.RecipientPanel = _Panel;
                        eventArgs.DataException = _DataException;

                        // Notifica que algo deu errado
                        _Events.FireEvent("SendDataSetData", this, eventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Reads from the cache and forces a full reload when the cached copy has expired. It then
        /// parses the XML into a DataSet and publishes it. On failure the stream is closed and the
        /// same exception is rethrown for LoadDataInBackground to handle.
        /// </summary>
        private void TryLoadData()
        {
            Stream cachedData = null;

            try
            {
                // Tenta recuperar do cache (ou puxa dos dados novos)
                cachedData = _Cache.GetData();

                // Verifica se o cache expirou
                if (cachedData != null && !_RefreshingContents)
                {
                    // RawNextUpdateIn is negative only when both a frequency and a last update
                    // time are set and their sum has passed. Example: a last update at 08:00 with
                    // frequency 4h turns negative after 12:00. Zero means no schedule, so such
                    // copies never count as expired here.
                    if (_Cache.RawNextUpdateIn.Ticks < 0)
                    {
                        // Vai precisar atualizar novamente todos os dados, bem mais demorado, sinaliza
                        _RefreshingContents = true;
                        // Setting _RefreshingContents makes LoadDataInBackground report and retry
                        // a failure of this reload as it would a requested refresh. Clear makes
                        // the next GetData bypass the stored copy, which is closed first.
                        cachedData.Close();
                        _Cache.Clear();
                        try
                        {
                            // Pede um novo conjunto de dados
                            cachedData = _Cache.GetData();
                        } 
                        catch (Exception ex) 
                        {
                            // Repassa a mensagem para cima, para ela parar no try-catch de cima para expurgar o cache e tentar novamente

                            throw ex;
                        };
                    }
                }

                // Carrega os dados de XML em um DataSet
                DataSet dataSet = new DataSet();
                // When the stream came from ReloadDataFromTheSource it contains the schema as
                // well, so column types are restored along with the rows.
                dataSet.ReadXml(cachedData);

                DataSetDataArgs eventArgs = new DataSetDataArgs();

                // Recupera os dados e a referência a este Data Set
                eventArgs.DataSet = dataSet;
                eventArgs.RecipientPanel = _Panel;
                // Holds the first failure when this call is the retry in LoadDataInBackground.
                // Otherwise it is null, because that method clears it before the first attempt.
                eventArgs.DataException = _DataException;

                // Publica evento
                _Events.FireEvent("SendDataSetData", this, eventArgs);
            }
            catch (Exception)
            {
                // Houve algum erro, fecha o stream para liberar os recursos
                if (cachedData != null)
                {
                    // The stream is closed here only on the failure path; the exception then
                    // continues upward.
                    cachedData.Close();
                }

                // A bare throw keeps the original exception and its stack trace for the retry
                // logic.
                throw;
            }
        }

        /// <summary>
        /// Obtém os dados da fonte original
        /// </summary>
        private Stream ReloadDataFromTheSource()
        {
            // Obtém os dados da fonte
            DataSet dataSet = this.ReloadData();

            // Escreve eles em XML
            Stream cachedData = new MemoryStream();
            // WriteSchema stores the table structure with the rows, so ReadXml in TryLoadData can
            // rebuild the same column types from a cached copy.
            dataSet.WriteXml(cachedData, XmlWriteMode.WriteSchema);

            // Volta o Stream para a posição inicial
            cachedData.Seek(0, SeekOrigin.Begin);

            // The stream is returned open and rewound. The cache passes it to SaveCachedData and
            // rewinds it again before returning it.
            return cachedData;
        }

        /// <summary>
        /// Gets the data as an XML string from the COM component, passing the command's Expression
        /// attribute and the company's connection string. The string is then wrapped in a rewound
        /// memory stream.
        /// </summary>
        private Stream ReloadDataFromCOMProxy()
        {
            // Protege a reconstituição do cache por vários eventos simultâneos, tanto de atualização quanto paseio
            Semaphor semaphor = (Semaphor)_Shell.Services["Semaphor"];
            // Locking the shared Semaphor service object serializes this with ReloadData for every
            // adapter of the same shell, so only one source load runs at a time.
            lock (semaphor)
            {
                Stream cachedData = null;
                XmlNode command = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='COMProxy']/Command");
                // Called only after Cache_RequestNewData has found this node. A missing Expression
                // attribute throws here, outside the try below.
                string expression = command.Attributes["Expression"].Value;
                DataSetDataArgs eventArgs = new DataSetDataArgs();

                // passo1. Busca o conteúdo do arquivo para formar o XML
                {
                    try
                    {
                        // Busca o conteúdo do arquivo para formar o XML
                        SelteRixVB.ICOMDataAdapter dataLoader = new COMDataAdapterClass();
                        string xmlContent = dataLoader.GetData(expression, _Shell.Context.CompanyInfo.ConnectionString);
                        cachedData = new MemoryStream();
                        // The writer is flushed but not disposed, because disposing a StreamWriter
                        // closes the memory stream it writes to.
                        StreamWriter xmlWriter = new StreamWriter(cachedData);
                        xmlWriter.Write(xmlContent);
                        xmlWriter.Flush();
                        // Reposiciona para guardar no arquivo de cache
                        cachedData.Seek(0, SeekOrigin.Begin);
                    }
                    catch (Exception e)
                    {
                        // Any failure, including one raised inside the COM call, is wrapped with
                        // the localized proxy error message.
                        throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.ErrorLoadingProxyDataSet), e);
                    }
                }

                return cachedData;
            }
        }

        /// <summary>
        /// Método que efetivamente obtém dados da fonte de dados original, chama ainda a atualização do 
        /// cache sempre que atualiza.
        /// </summary>
        /// <returns></returns>
        private DataSet ReloadData()
        {
            // Protege a reconstituição do cache por vários eventos simultâneos, tanto de atualização quanto paseio
            Semaphor semaphor = (Semaphor)_Shell.Services["Semaphor"];
            // Runs the configured query on the company database and returns the result as a
            // DataSet, under the same shell-wide lock as the COM route. Each provider branch only
            // records its error in eventArgs.DataException, and the error is thrown after the
            // switch.
            lock (semaphor)
            {
                // Recupera o comando XML da definição do gadget
                // Primeiro tenta com o provedor específico, se não houver usa o comando geral
                XmlNode command;
                string syntax;
                try
                {
                    // A DataSet element whose Id equals the provider enum name, for example
                    // Id='OdbcProvider', takes priority over the generic DataSet/Command. This
                    // lets one template carry different SQL for each provider.
                    command = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet[@Id='" + _Shell.Context.CompanyInfo.ClientDataProvider.ToString() + "']/Command");
                    if (command == null)
                    {
                        command = _Panel.AdditionalConfiguration.SelectSingleNode("DataSet/Command");
                    }

                    syntax = command.Attributes["Expression"].Value;
                    // Every @Year token is replaced as text with the company's current year, so
                    // the query receives a literal number rather than a bound parameter.
                    syntax = syntax.Replace("@Year", _Shell.Context.CompanyInfo.CurrentYear.ToString());
                }
                catch (Exception e)
                {
                    // A missing command node or Expression attribute ends up here. The panel's
                    // whole configuration XML is appended to the message to show what was
                    // searched.
                    throw new DataSetGadgetException(WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.ErrorDataSetTemplateSyntax) + " " + _Panel.AdditionalConfiguration.OuterXml, e);
                }

                DataSet cachedData = null;
                // eventArgs only holds a provider error here and is never published.
                DataSetDataArgs eventArgs = new DataSetDataArgs();

                // A provider outside these three cases leaves cachedData null, which is returned
                // without an error.
                switch (_Shell.Context.CompanyInfo.ClientDataProvider)
                {

                    // passo1. Busca os dados da base original
                    case ClientDataProviders.SqlNativeClientProvider:
                        {
                            try
                            {
                                {
                                    SqlConnection connection = new SqlConnection(_Shell.Context.CompanyInfo.ConnectionString);
                                    SqlDataAdapter dataAdapter = new SqlDataAdapter(syntax, connection);

                                    // Preenche o conjunto de dados
                                    cachedData = new DataSet();
                                    // Fill opens a closed connection and closes it again itself,
                                    // and each result set becomes its own table.
                                    dataAdapter.Fill(cachedData);

                                    dataAdapter.Dispose();
                                    connection.Close();
                                }
                            }
                            catch (SqlException e)
                            {
                                // The failing SQL is appended in parentheses to the database
                                // message. Other exceptions are recorded unchanged.
                                string message = e.Message + " (" + syntax + ")";
                                eventArgs.DataException = new DataSetGadgetException(message);
                            }
                            catch (Exception e)
                            {
                                eventArgs.DataException = e;
                            }
                        }
                        break;
                    case ClientDataProviders.OdbcProvider:
                        {
                            OdbcConnection connection = null;
                            try
                            {
                                string connectionString = _Shell.Context.CompanyInfo.ConnectionString;

                                connection = new OdbcConnection(connectionString);
                                connection.Open();

                                // Unlike the SQL Server and OLE DB branches, ODBC rows are copied
                                // by hand. Columns are built from the reader's schema table, then
                                // each row is copied by position.
                                cachedData = new DataSet();
                                OdbcCommand odbcCommand = new OdbcCommand(syntax, connection);
                                OdbcDataReader reader = odbcCommand.ExecuteReader();
                                // An empty result adds no table at all, so the returned DataSet
                                // has zero tables rather than one empty table.
                                if (reader.HasRows)
                                {
                                    DataTable schemaTable = reader.GetSchemaTable();
                                    DataTable table = new DataTable();
                                    if (schemaTable != null)
                                    {
                                        foreach (DataRow row in schemaTable.Rows)
                                        {
                                            string columnName = Convert.ToString(row["ColumnName"]);
                                            // Each schema row describes one result column, and its
                                            // name, .NET type, uniqueness, null rule and
                                            // auto-increment setting are copied. A duplicate in a
                                            // Unique column or a null in a non-null column makes
                                            // Rows.Add throw, which the general catch records.
                                            DataColumn column = new DataColumn(columnName, (Type)(row["DataType"]));
                                            column.Unique = (bool)row["IsUnique"];
                                            column.AllowDBNull = (bool)row["AllowDBNull"];
                                            column.AutoIncrement = (bool)row["IsAutoIncrement"];
                                            table.Columns.Add(column);
                                        }
                                    }
                                    while (reader.Read())
                                    {
                                        DataRow dataRow = table.NewRow();
                                        for (int i = 0; i < table.Columns.Count; i++)
                                        {
                                            // Columns were added in reader order, so index i
                                            // refers to the same column in both.
                                            dataRow[i] = reader.GetValue(i);
                                        }
                                        table.Rows.Add(dataRow);
                                    }
                                    // Only the first result set is read, because NextResult is
                                    // never called.
                                    cachedData.Tables.Add(table);
                                }
                                reader.Close();
                                connection.Close();
                            }
                            catch (OdbcException e)
                            {
                                string message = e.Message + " (" + syntax + ")";
                                eventArgs.DataException = new DataSetGadgetException(message);
                            }
                            catch (Exception e)
                            {
                                eventArgs.DataException = e;
                            }
                            finally
                            {
                                // Closing the connection also releases a reader a failure left open.
                                if (connection != null)
                                    connection.Close();
                            }
                        }
                        break;
                    case ClientDataProviders.OleDbProvider:
                        {
                            try
                            {
                                OleDbConnection connection = new OleDbConnection(_Shell.Context.CompanyInfo.ConnectionString);
                                OleDbDataAdapter dataAdapter = new OleDbDataAdapter(syntax, connection);

                                // Preenche o conjunto de dados
                                cachedData = new DataSet();
                                // Same pattern as the SQL Server branch: the adapter opens and
                                // closes the connection during Fill.
                                dataAdapter.Fill(cachedData);

                                dataAdapter.Dispose();
                                connection.Close();

                            }
                            catch (OleDbException e)
                            {
                                string message = e.Message + " (" + syntax + ")";
                                eventArgs.DataException = new DataSetGadgetException(message);
                            }
                            catch (Exception e)
                            {
                                eventArgs.DataException = e;
                            }
                        }
                        break;
                }

                // Sinaliza a exceção, caso tenha acontecido
                if (eventArgs.DataException != null)
                {
                    // Rethrowing here sends the error back through the cache's GetData to
                    // TryLoadData, and from there to the retry in LoadDataInBackground.
                    throw eventArgs.DataException;
                }

                // Retorna os dados para gravação
                return cachedData;
            }
        }

        /// <summary>
        /// Responde a um evento de solicitação de um painel por um novo Data Set
        /// </summary>
        private void RequestDataSetDataHandler(object sender, EventArgs eventArguments)
        {
            DataSetPanel requestingPanel;

            // Obtém o painel que respondeu o evento
            requestingPanel = (DataSetPanel)sender;

            // Verifica se é para esse painel mesmo
            if (requestingPanel.Equals(this._Panel))
            {
                // Se estiver rodando algum outro thread para procurar os dados, aborta ele
                if (_RequestDataThread != null)
                {
                    // Aborting the earlier loader means only the newest request publishes data.
                    // The interrupted thread receives a ThreadAbortException wherever it is
                    // running.
                    _RequestDataThread.Abort();
                }

                // Obtém o args
                if (eventArguments != null)
                {
                    // Null arguments keep the previous refresh flag.
                    _RefreshingContents = ((DataSetDataArgs)eventArguments).RefreshingContent;
                }
                // Undoes a previous Dispose, so the new load may retry on failure.
                _Disposing = false;

                // E carrega o novo arquivo
                _RequestDataThread = new Thread(LoadDataInBackground);
                // Each request gets a fresh thread. The reference is kept so the next request or
                // Dispose can stop it.
                _RequestDataThread.Start();
            }
        }

        /// <summary>
        /// Chamado pelo painel para liberar os recursos associados a esse Adaptador
        /// </summary>
        public void Dispose()
        {
            // Set before aborting, so a load that is already in its error path skips the retry.
            _Disposing = true;

            // Uma requisição não foi completada e o painel acabou de ser fechado, 
            // mata o thread em execução (a não ser que seja este, que está a entregar a sua resposta)
            if (_RequestDataThread != null && _RequestDataThread != Thread.CurrentThread)
            {
                _RequestDataThread.Abort();
            }
        }
    }
}
