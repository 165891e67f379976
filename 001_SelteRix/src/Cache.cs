/*
 * Holds one cached copy of a panel's data and decides when it must be fetched again. The actual
 * storage and fetching are left to the owner through events. GetData asks LoadCachedData for the
 * stored copy unless Clear has set the must-refresh flag. If nothing comes back, it raises
 * RequestNewData, passes the new stream to SaveCachedData and rewinds it. The storage name
 * combines the company code with a hash of the panel's filter. A frequency parsed from text such
 * as 4h or 20d drives RawNextUpdateIn and the readable NextUpdateIn. DoRefresh clears the cache
 * and raises Refresh while recording the refreshing thread, which Dispose may abort.
 */
using System;
using System.IO;
using System.Threading;
using static SelteRix.WorkingAreaShell;
using SelteRix.Properties;

namespace SelteRix
{
    /// <summary>
    /// Works only when the owner subscribes LoadCachedData, SaveCachedData and RequestNewData. With
    /// no handlers, GetData returns null.
    /// </summary>
    internal class Cache
    {
        // Eventos que precisam ser "sublcassificados" pelas entidades que o usam, basicamente abstrato, NÃO construa a instância da classe diretamente
        public delegate void OnRequestNewData(Cache sender, out Stream newData);
        /// <summary>
        /// Raised by GetData whenever the stored copy is skipped or missing. The handler must
        /// return a seekable stream or null, because GetData calls Seek on it.
        /// </summary>
        public event OnRequestNewData RequestNewData;

        public delegate void OnLoadCachedData(Cache sender, out Stream cachedData);
        /// <summary>
        /// The handler returns the stored copy, or null to make GetData go to the source.
        /// </summary>
        public event OnLoadCachedData LoadCachedData;

        public delegate void OnSaveCachedData(Cache sender, Stream rawData);
        /// <summary>
        /// Receives the freshly fetched stream before GetData rewinds it, so a handler may read it
        /// to the end.
        /// </summary>
        public event OnSaveCachedData SaveCachedData;

        public delegate void OnRefresh(Cache sender);
        /// <summary>
        /// Raised by both DoRefresh overloads on the calling thread, after the cache has been
        /// cleared or the pending clear cancelled.
        /// </summary>
        public event OnRefresh Refresh;

        /// <summary>
        /// Used as the storage key by the owner's load and save handlers.
        /// </summary>
        string _Name;                           // Name usado para salvar e identificar o Cache do painel que o requisitou
        bool _Encrypted;                             // Flag indicando se os dados do cache devem ser criptografados (true) ou não (false)
        DateTime _LastUpdate;                   // Data/hora da última atualização dos dados
        TimeSpan _UpdateFrequency;              // Intervalo de tempo entre as atualizações
        /// <summary>
        /// Set by Clear and consumed by the next GetData, which then skips the stored copy once.
        /// </summary>
        bool _MustRefresh;                      // Sinalizador que dispara a atualização do cache
        /// <summary>
        /// Set only through the property, and reset by GetData and by both DoRefresh overloads.
        /// </summary>
        bool _WasRefreshedElsewhere;            // Sinalizador para indicar que outro thread atualizou
        bool _Refreshing;                       // Sinalizador que indica que estamos atualizando
        /// <summary>
        /// Non-null only while a DoRefresh call is running. Dispose uses it to stop that thread.
        /// </summary>
        Thread _RefreshingThread;               // objeto thread para atualização

        IWorkingAreaPanel _Panel;

        /// <summary>
        /// Inicializa uma nova instância da classe Cache com as peculiaridades de um arquivo de cache
        /// </summary>
        /// <param name="name">string com o nome do arquivo de cache que será criado</param>
        /// <param name="updateFrequency">string com a freqüência de atualização do cache (padrão: sempre atualiza, nunca se atualiza em background)</param>
        public Cache(IWorkingAreaPanel panel, string updateFrequency, bool encrypted)
        {
            // The filter decides which panels share a cache. News panels use their feed filter,
            // and data set panels use their gadget's DataSetCommand. Any other panel, or an empty
            // command, falls back to the panel name.
            string filter = panel.Name;
            // Any failure while reading these values keeps the panel name as the filter.
            try
            {
                if (panel is NewsPanel)
                {
                    filter = ((NewsPanel)panel).FeedFilter;
                }
                else
                {
                    if (panel is DataSetPanel)
                    {
                        filter = ((DataSetGadget)((DataSetPanel)panel).Gadget).DataSetCommand;
                        if (filter == "")
                        {
                            filter = panel.Name;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            // MinValue marks that no update time is known yet, and RawNextUpdateIn then reports
            // zero.
            _LastUpdate = DateTime.MinValue;
            _UpdateFrequency = TimeSpan.Zero;
            _Encrypted = encrypted;

            // Calcula a freqüência de atualização e o próximo tempo para cache
            if (updateFrequency != null)
            {
                TimeSpan frequency;
                // The returned flag is not used. Text that does not parse leaves the frequency at
                // zero, which turns expiry off.
                TryParseUpdateFrequency(updateFrequency, out frequency);
                _UpdateFrequency = frequency;
            }

            _Panel = panel;

            // Sistema que guarda um cache ou feed distinto por companhia e empresa, atende os dois pois o nome do arquivo é completamente distinto
            try
            {
                // The company code prefix keeps caches of different companies apart even for the
                // same query text.
                _Name = panel.Gadget.Shell.Context.CompanyInfo.Code + "." + CacheManager.GetMD5Hash(filter);
            }
            catch (Exception e)
            {
                // If hashing throws, the panel name takes the place of the hash.
                _Name = panel.Gadget.Shell.Context.CompanyInfo.Code + "." + panel.Name;
            }

            _MustRefresh = false;
            _WasRefreshedElsewhere = false;
            _Refreshing = false;
        }

        /// <summary>
        /// Name identificador do cache
        /// </summary>
        /// <value>Name identificador do cache</value>
        public string Name
        {
            get
            {
                return this._Name;
            }
        }

        internal bool WasRefreshedElsewhere
        {
            get
            {
                return _WasRefreshedElsewhere;
            }
            set
            {
                _WasRefreshedElsewhere = value;
            }
        }

        /// <summary>
        /// Encrypted se este cache deve ser encriptado ou não, por exemplo: no caso de feed não pode ser encriptado, pois cada máquina pode gerar cache independentemente.
        /// </summary>
        /// <value>Encrypted se este cache deve ser encriptado ou não, por exemplo: no caso de feed não pode ser encriptado, pois cada máquina pode gerar cache independentemente.</value>
        public bool Encrypted
        {
            get
            {
                return _Encrypted;
            }
            set
            {
                _Encrypted = value;
            }
        }

        /// <summary>
        /// Última vez que os dados do cache foram atualizados
        /// </summary>
        /// <value>Última vez que os dados do cache foram atualizados</value>
        public DateTime LastUpdate
        {
            get
            {
                return _LastUpdate;
            }
            set
            {
                _LastUpdate = value;
            }
        }

        /// <summary>
        /// Informação de quanto tempo resta até o próximo update, caso negativo já expirou e deve atualizar novamente, e ele identifica
        /// o intervalo entre a próxima atualizacao
        /// </summary>
        /// <value>Informação de quanto tempo resta até o próximo update</value>
        public TimeSpan RawNextUpdateIn
        {
            get
            {
                // Calcula a freqüência de atualização
                if (_UpdateFrequency == TimeSpan.Zero || _LastUpdate == DateTime.MinValue)
                {
                    // Zero stands both for no schedule and for never updated, and NextUpdateIn
                    // shows both as not updated.
                    return TimeSpan.Zero;
                }

                // Example: a last update at 10:00 with frequency 2h gives 12:00 as the next time.
                // At 11:30 the result is +30 minutes, and at 12:15 it is -15 minutes.
                DateTime nextTime = _LastUpdate.Add(_UpdateFrequency);
                // The comparison uses local time from DateTime.Now, so LastUpdate must also be in
                // local time.
                TimeSpan expiration = nextTime - DateTime.Now;

                return expiration;
            }

        }

        /// <summary>
        /// Mostra quando os dados serão atualizados
        /// </summary>
        public string NextUpdateIn
        {
            get
            {
                string message;
                TimeSpan expiration = this.RawNextUpdateIn;

                // Exactly zero, which includes the no-schedule case, gives the not-updated text.
                if (expiration == TimeSpan.Zero)
                {
                    message = WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.CacheNotUpdated);
                }
                else
                {
                    // Usa o futuro se deve atualizar no futuro, senão o passado, se deveria ter se atualizado no passado
                    if (expiration.Ticks < 0)
                    {
                        message = WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.CacheShouldHaveBeenUpdated) + " ";
                    }
                    else
                    {
                        message = WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.CacheWillBeUpdated) + " ";
                    }

                    if (expiration.Ticks < 0)
                    {
                        // Negated so that the same day, hour and minute breakdown serves both past
                        // and future times.
                        expiration = -expiration;
                    }

                    int days = expiration.Days;
                    int hours = expiration.Hours;
                    int minutes = expiration.Minutes;
                    int secs = expiration.Seconds;

                    // Arredonda os minutos, 31 segundos em diante escreve um minuto no lugar
                    if (secs > 30)
                    {
                        // Seconds above 30 round up to a whole minute, with carries into hours and
                        // days. Example: 1 hour 59 minutes 45 seconds becomes 2 hours 0 minutes.
                        secs = 0;
                        minutes++;

                        if (minutes >= 60)
                        {
                            hours++;
                            minutes -= 60;
                            if (hours >= 24)
                            {
                                days++;
                                hours -= 24;
                            }
                        }
                    }

                    // Com mais de 30 minutos arredonda para a hora, onze horas e pouco passa para doze
                    if (minutes > 30 && days > 0)
                    {
                        // Minutes round into hours only when at least a day remains, because the
                        // day text shows hours but not minutes. Example: 1 day 5 hours 40 minutes
                        // becomes 1 day 6 hours.
                        minutes = 0;
                        hours++;
                        if (hours >= 24)
                        {
                            days++;
                            hours -= 24;
                        }
                    }

                    // Escreve a mensagem, arredondada
                    if (days > 0)
                    {
                        // The plural is formed by appending s to the localized unit word for any
                        // count other than one.
                        message += days.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.Day);
                        if (days != 1)
                        {
                            message += "s";
                        }

                        // Escreve as horas se menor que 24 caso contrário escreve os minutos que ficam
                        if (hours > 0)
                        {
                            // Escreve sempre junto com os próximos parâmetros
                            message += " " + WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.And) + " " + hours.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.Hour);
                            if (hours != 1)
                            {
                                message += "s";
                            }
                        }
                    }
                    else
                    {
                        if (hours > 0)
                        {
                            // Under a day, hours are followed by the remaining minutes. Seconds
                            // are never shown.
                            message += hours.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.Hour);
                            if (hours != 1)
                            {
                                message += "s";
                            }

                            // Escreve os minutos que ainda faltam para fechar a hora
                            if (minutes > 0)
                            {
                                // Escreve sempre junto com os próximos parâmetros
                                message += " " + WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.And) + " " + minutes.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.Minute);
                                if (minutes != 1)
                                {
                                    message += "s";
                                }
                            }
                        }
                        else
                        {
                            if (minutes > 0)
                            {
                                message += minutes.ToString() + " " + WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.Minute);
                                if (minutes != 1)
                                {
                                    message += "s";
                                }
                            }
                            else
                            {
                                // Under one minute after rounding, for example 25 seconds, a
                                // dedicated text replaces the count.
                                message += WorkingAreaShell.Localization.GetResourceString(LocalizationResourceIds.LessThan1Minute);
                            }
                        }
                    }
                }

                // Example: 2 hours 5 minutes ahead gives the will-be-updated text, then 2 with the
                // plural hour word, the localized and, and 5 with the plural minute word, ending
                // in a period.
                return message + ".";
            }
        }

        /// <summary>
        /// Frequência de update do cache, tempo que deve se manter em cache antes de se atualizar
        /// </summary>
        /// <value>Frequência de update do cache, tempo que deve se manter em cache antes de se atualizar</value>
        public TimeSpan UpdateFrequency
        {
            get
            {
                return this._UpdateFrequency;
            }
            set
            {
                _UpdateFrequency = value;
            }
        }

        /// <summary>
        /// Atualiza se o cache é exatamente igual ao que está em cache ou não, se o cache está inválido, atualiza também.
        /// </summary>
        public bool DoRefresh()
        {
            // Refreshes only when the panel's client area is visible and no refresh is running.
            // Returns whether Refresh was raised.
            bool refresh = false;

            // Só atualiza se o painel estiver visível e não houver outra atualização em andamento
            if (_Panel.Frame.Client.Visible && !_Refreshing)
            {
                {
                    // Está atualizando, marca isso nos sinalizadores
                    _Refreshing = true;
                    // Guarda a thread associada a essa atualização
                    _RefreshingThread = Thread.CurrentThread;

                    try
                    {
                        // Clearing before raising Refresh means a GetData made while handling Refresh
                        // goes to the source rather than the stored copy.
                        Clear();
                        if (Refresh != null)
                        {
                            Refresh(this);
                        }
                    }
                    finally
                    {
                        _Refreshing = false;
                        // Não precisa [mais] guardar qual é o thread atual, ele só foi guardado durante a atualização
                        _RefreshingThread = null;
                    }
                }
                refresh = true;
            }
            // limpa o flag independentemente de ter conseguido atualizar
            _WasRefreshedElsewhere = false;

            return refresh;
        }

        /// <summary>
        /// Atualiza o cache forçando a limpeza do cache caso fromCacheOnly seja falso, mesmo se a tela está invisível
        /// </summary>
        public bool DoRefresh(bool fromCacheOnly)
        {
            // Unlike the parameterless overload, this one ignores visibility. With fromCacheOnly
            // true it cancels a pending Clear, so handlers get the stored copy. With false it
            // clears, so they get fresh data.
            bool refresh = false;

            // Só atualiza se não houver outra atualização em andamento
            if (!_Refreshing)
            {
                // Está atualizando, marca isso nos sinalizadores
                _Refreshing = true;
                // Guarda a thread associada a essa atualização
                _RefreshingThread = Thread.CurrentThread;

                // Apaga o cache
                if (fromCacheOnly)
                {
                    // Undoes any earlier Clear, so the next GetData reads the stored copy.
                    _MustRefresh = false;
                }
                else
                {
                    // Same effect as the parameterless overload: the next GetData goes to the
                    // source.
                    Clear();
                }

                try
                {
                    // Repassa o evento, para ser atendido pelo cliente
                    if (Refresh != null)
                    {
                        Refresh(this);
                    }
                }
                finally
                {
                    // Informa quem perguntar que não mais está sendo feita uma atualização, nem referência ao thread que estava fazendo
                    _Refreshing = false;
                    // Não precisa [mais] guardar qual é o thread atual, ele só foi guardado durante a atualização
                    _RefreshingThread = null;
                }
                refresh = true;
            }
            // limpa o flag independentemente de ter conseguido atualizar
            _WasRefreshedElsewhere = false;

            return refresh;
        }

        /// <summary>
        /// Tenta desmembrar a definição de freqüência de atualização e retorna o resultado em TimeSpan
        /// </summary>
        /// <param name="definition">Definição de freqüência de atualização a ser analisada: um número seguido de h (horas) ou d (dias), por exemplo 4h ou 20d</param>
        /// <param name="Frequency">Freqüência atualização desmembrada, em formato de TimeSpan</param>
        private bool TryParseUpdateFrequency(string definition, out TimeSpan frequency)
        {
            // Takes the last character as the unit and the rest as the count. For example, " 4H "
            // becomes 4h, meaning 4 hours, and "20d" gives 20 days. Any other unit letter, a
            // missing count such as "h", or text that is not a number leaves the frequency at
            // zero. The text must not be null, which the constructor checks.
            bool parsed = false;
            frequency = TimeSpan.Zero;

            // Tira isso logo, evita muitos ifs siameses
            definition = definition.Trim().ToLower();

            // Avança se a definição não é nula e nem "" (Tira o espaço em branco antes, remove o espaço em branco de fora)
            if (definition.Length > 0)
            {
                // Guarda se é horas ou dias, pois é a diferença de cálculo
                string suffix = definition.Substring(definition.Length - 1);

                // Tenta desmembrar o restante
                int factor;
                if (int.TryParse(definition.Substring(0, definition.Length - 1).Trim(), out factor))
                {
                    switch (suffix)
                    {
                        case "h": // hora
                            frequency = new TimeSpan(factor, 0, 0);
                            break;
                        case "d": // dia
                            frequency = new TimeSpan(factor, 0, 0, 0);
                            break;
                    }
                }
            }

            return parsed;
        }

        /// <summary>
        /// Guarda os dados no cache
        /// </summary>
        private void SaveDataToCache(Stream content)
        {
            // A null stream from the source is not saved.
            if (content != null)
            {
                if (SaveCachedData != null)
                {
                    SaveCachedData(this, content);
                }
            }
        }

        /// <summary>
        /// Lê os dados do cache
        /// </summary>
        private Stream LoadDataFromCache()
        {
            Stream cachedData = null;

            // With no handler the result is null, so GetData always asks the source.
            if (LoadCachedData != null)
            {
                LoadCachedData(this, out cachedData);
            }

            return cachedData;
        }

        /// <summary>
        /// Pede um novo conjunto de dados
        /// </summary>
        private Stream LoadNewDataFromSource()
        {
            Stream newData = null;

            if (RequestNewData != null)
            {
                RequestNewData(this, out newData);
            }

            return newData;
        }

        /// <summary>
        /// Retorna os dados do cache ou, se não houver, da fonte de dados original
        /// </summary>
        /// <returns></returns>
        public Stream GetData()
        {
            Stream cachedData = null;

            // Busca os dados do cache, a menos que tenha sido marcado para atualizar
            if (!_MustRefresh)
            {
                // LoadCachedData is consulted only when no Clear is pending.
                cachedData = this.LoadDataFromCache();
            }
            // The flag is reset before fetching. If the source fetch then throws, the next GetData
            // reads the stored copy again unless Clear is called first.
            _MustRefresh = false;

            if (cachedData == null)
            {
                // Pede os dados novos à fonte
                cachedData = this.LoadNewDataFromSource();

                // Atualiza o cache com o novo resultado
                this.SaveDataToCache(cachedData);

                // Volta o Stream para a posição inicial
                if (cachedData != null)
                {
                    // Rewinding after the save handler lets the caller read from the start even if
                    // saving consumed the stream.
                    cachedData.Seek(0, SeekOrigin.Begin);
                }
            }

            // Reached only when no handler threw.
            _WasRefreshedElsewhere = false;

            return cachedData;
        }

        /// <summary>
        /// Limpa os dados do cache, marcando para serem atualizados na próxima chamada
        /// </summary>
        public void Clear()
        {
            // Only sets a flag, and nothing is deleted from the owner's storage here.
            _MustRefresh = true;
        }

        /// <summary>
        /// Interrompe o thread que estiver atualizando o cache, caso não seja o thread atual
        /// </summary>
        public void Dispose()
        {
            // Aborts the thread that is inside DoRefresh unless it is the calling thread, since
            // that would abort this disposal itself.
            if (_Refreshing && !_RefreshingThread.Equals(System.Threading.Thread.CurrentThread))
            {
                _RefreshingThread.Abort();
            }
        }

    }
}
