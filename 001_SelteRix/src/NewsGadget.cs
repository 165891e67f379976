/*
 * Downloads an RSS feed through a Cache, renders it with an XSL template into HTML and hands that
 * to the NewsPanel. Load creates the cache, and Run then wires the cache and frame events and
 * calls RefreshContent, which runs LoadFeed on a new background thread. Whenever the cache needs
 * data, it calls Cache_RequestNewData, which fetches the feed with ReloadFeedFromTheWeb.
 * LoadingCompleted ends the worker, raises EndBackgroundLoad and reports any error left in
 * _NewsException. _RefreshingContents marks a refresh pass: it picks the error message, stops the
 * expiry check from repeating, and is cleared in LoadingCompleted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Net;
using System.Threading;
using System.IO;
using System.Text;

namespace SelteRix
{
    /// <summary>
    /// Passes "NewsGadget" to the base constructor; _Name is used below to build the paths to the
    /// Feed.xsl template and the configuration file.
    /// </summary>
    public class NewsGadget : GenericGadget
    {
        /// <summary>
        /// Maps a country key to a feed address; ReloadFeedFromTheWeb looks up the panel's Country
        /// here and uses "PRT" when Country is empty.
        /// </summary>
        private SortedList<string, string> _FeedUris = new SortedList<string, string>();

        private NewsPanel _Panel;
        /// <summary>
        /// Worker running LoadFeed; non-null means a pass has not yet gone through
        /// LoadingCompleted.
        /// </summary>
        private Thread _LoadFeedThread;
        /// <summary>
        /// Set by Dispose so that a failing LoadFeed does not start its retry.
        /// </summary>
        private bool _Disposing;
        /// <summary>
        /// Error of the current pass, written on the worker thread and reported by
        /// LoadingCompleted.
        /// </summary>
        private NewsGadgetException _NewsException;
        private Cache _Cache;
        /// <summary>
        /// True on a refresh pass (expired feed or a cache Refresh event) rather than a plain load
        /// from cache.
        /// </summary>
        private bool _RefreshingContents;

        public NewsGadget()
            : base("NewsGadget")
        {
            _LoadFeedThread = null;
            _Disposing = false;
            _RefreshingContents = false;

            // Only this key is registered, so a panel Country other than "" or "PRT" makes the
            // SortedList indexer throw KeyNotFoundException.
            _FeedUris.Add("PRT", "http://news.example/rss/rssrender.aspx");
        }

        /// <summary>
        /// Thread entry point: tries once and, on failure, records a temporary error; unless
        /// disposing, it retries once, and any error stays in _NewsException for LoadingCompleted.
        /// </summary>
        private void LoadFeed()
        {
            // Cleared so that an error from an earlier pass is not reported again.
            _NewsException = null;
            try
            {
                TryLoadFeed();
			}
			catch (Exception e) when (!(e is ThreadAbortException))
            {
				// An aborted pass (a newer refresh or Dispose stopped it) ends here without a
				// retry or a reply.
				// The message depends on the pass type: a failed refresh versus a failed load from
				// cache.
				if (_RefreshingContents)
				{
					_NewsException = new NewsGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorRefreshingNews), e);
				}
				else
				{
					_NewsException = new NewsGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorLoadingCachedNews), e);
				}
                // If the retry succeeds, this first exception remains in _NewsException and
                // LoadingCompleted still reports it.
                _NewsException.Data.Add(WorkingAreaShell.RecoverableExceptionId, true);
                if (!_Disposing)
                {
                    // try to refresh reloading everything
					try
					{
						// clear the cache and try loading from there again, which
						// will fetch data from ther web   
						if (!_RefreshingContents)
						{
							// Only a plain load clears the cache here; on a refresh pass the cache
							// is left as it is.
							_Cache.Clear();
						}
                        // If this also fails, the reported exception nests the retry's message
                        // over the first failure, and the panel is given an empty string.
                        TryLoadFeed();
					}
					catch (Exception fe) when (!(fe is ThreadAbortException))
                    {
                        // inform panel about the error...
                        _NewsException = new NewsGadgetException(WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.ErrorLoadingNews), new Exception(fe.Message, _NewsException));
						// ...and load empty news
						_Panel.LoadNews("");
                    }
                }
            }
		}

		/// <summary>
		/// Gets an XSLT transformation document based on the initial feed document and a XSL template file.
		/// </summary>
		/// <param name="feedData">The channel's initial feed document.</param>
		/// <param name="xslLocation">Location of the template file.</param>
		/// <returns>An XML object that represents the XSL to be used in the transformation.</returns>
		/// <remarks>Should be used to build XSLT transforms which can have dynamic elements.</remarks>
		private XmlDocument GenerateXmlTransformation(XmlDocument feedData, string xslLocation)
		{
			XmlDocument returnXml;
			// The two constants pair by index: character i of the first is replaced by character i
			// of the second, so both must keep the same length.
			const string subtitleBulletSpecialC = "çáàãâäéèêëíìîïóòõôöúùûüñ ";
			const string subtitleBulletBasicC = "caaaaaeeeeiiiiooooouuuun_";
			
			// Any failure here, such as a missing template or bad XML, is passed on to the caller.
			try
			{
				// Every channel title in the feed gets its own CSS class and bullet image.
				XmlNodeList aWorkChannels = feedData.SelectNodes("//channel/title");
				XmlNode aElementNode;
				XmlDocument aXmlstyle = new XmlDocument();
				string aStyleCss;
				string aRoute;
				int i;

				aXmlstyle.Load(xslLocation);

				// Only a template with an html/head/style element gets the placeholder replaced;
				// otherwise the template is returned as loaded.
				aElementNode = aXmlstyle.SelectSingleNode("//html/head/style");
				if (aElementNode != null)
				{
					aStyleCss = "";

					foreach (XmlNode aChannelNode in aWorkChannels)
					{
						// creating specific subtitle bullet pointer
						aRoute = aChannelNode.InnerText.ToLower();
						for (i = 0; i < subtitleBulletSpecialC.Length; i++)
						{
							aRoute = aRoute.Replace(subtitleBulletSpecialC[i], subtitleBulletBasicC[i]);
						}
						// Worked example: the title "Sports" gives ".sports\t{ list-style-image:
						// url('@Path\bullet_sports.gif'); }"; TryLoadFeed later swaps @Path for
						// the gadget's files folder.
						aStyleCss = aStyleCss + "." + aRoute + "\t{ list-style-image: url('@Path\\bullet_" + aRoute + ".gif'); }\r\n";
					}
					// With no channel titles, the @ChannelsStylesheet placeholder is replaced by
					// an empty string.
					aElementNode.InnerText = aElementNode.InnerText.Replace("@ChannelsStylesheet", aStyleCss);
				}

				returnXml = aXmlstyle;
			}
			catch (Exception)
			{
				throw;
			}

			return returnXml;
		}

		/// <summary>
		/// Reads the feed from the cache and, once per pass, forces a fresh fetch when the cached
		/// copy is past its update time. It renders the feed and passes the HTML to the panel; on
		/// any exception it closes the cache stream and rethrows to LoadFeed.
		/// </summary>
		private void TryLoadFeed()
        {
            Stream cachedFeedStream = null;

            // initialize the feed, from cache and if entire frame needs refreshing, then reload it
            // from the web
            try
			{
				cachedFeedStream = _Cache.GetData();
				// The expiry check runs only when cached data exists and this is not already a
				// refresh pass, so a refresh never triggers a second clear.
				if (cachedFeedStream != null && !_RefreshingContents)
				{
					// A negative span means the next update time has passed, for example -5
					// minutes; setting the flag before Clear makes the later error message the
					// refresh one.
					if (_Cache.RawNextUpdateIn.Ticks < 0)
					{
						// we're asked to refresh and the feed is older...
						_RefreshingContents = true;
						// ...so we clear the cache and ask it again for the feed data, which 
						// will cause it to reload the data from the web, and not the cache
						cachedFeedStream.Close();
						_Cache.Clear();
						try
						{
							cachedFeedStream = _Cache.GetData();
						}
						catch (Exception ex)
						{
							throw ex;
						}
                    }
                }

				// prepare the Stream to hold the generated feed
				XmlDocument feedXML = new XmlDocument();
				// With no resolver, external resources referenced by the feed, such as a DTD, are
				// not fetched.
				feedXML.XmlResolver = null;
				feedXML.Load(cachedFeedStream);
				// The transform writes into memory so that the output can be read back line by
				// line.
				Stream feedRenderedXML = new MemoryStream();

				// generate the feed template
				XslCompiledTransform feedTemplate = new XslCompiledTransform();
				// The template is read from CommonWorkingAreaFilesPath\<_Name>\Feed.xsl, with
				// per-channel CSS injected first; the feed itself is the transform input, with no
				// arguments.
				feedTemplate.Load(GenerateXmlTransformation(feedXML, Path.Combine(WorkingAreaShell.CommonWorkingAreaFilesPath, _Name + "\\Feed.xsl")));
				feedTemplate.Transform(feedXML, null, feedRenderedXML);

				cachedFeedStream.Close();

                // Transform leaves the position at the end, so the stream is rewound before
                // reading.
                feedRenderedXML.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(feedRenderedXML, Encoding.UTF8);
				string feedData = "";
				string aLineData;
                // ReadLine drops line breaks, so the lines are concatenated without separators,
                // and every @Path, including those in the generated CSS, becomes
                // CommonWorkingAreaFilesPath\<_Name>.
                while ((aLineData = sr.ReadLine()) != null)
                {
					feedData += aLineData.Replace("@Path", Path.Combine(WorkingAreaShell.CommonWorkingAreaFilesPath, _Name));
				}
                sr.Close();

				// Runs on the worker thread started by RefreshContent.
				_Panel.LoadNews(feedData);
            }
			catch (Exception)
            {
				// The stream is closed on failure too, and "throw;" keeps the original stack trace
				// for LoadFeed.
				if (cachedFeedStream != null)
				{
					cachedFeedStream.Close();
				}
				throw;
            }
		}

		/// <summary>
		/// Downloads the feed and returns a copy re-encoded as UTF-8 in a MemoryStream; it is
		/// called only through the cache's RequestNewData event.
		/// </summary>
		private Stream ReloadFeedFromTheWeb()
		{
			string feedUri = (_Panel.Country != "") ? _FeedUris[_Panel.Country] : _FeedUris["PRT"];
			// Only null skips the filter: a filter "sport" gives "<feed>?tag=sport", and an empty
			// filter still appends "?tag=".
			if (_Panel.FeedFilter != null)
			{
				feedUri += "?tag=" + _Panel.FeedFilter;
			}
			HttpWebRequest feedRequest = (HttpWebRequest)HttpWebRequest.Create(feedUri);
			HttpWebResponse feedResponse = null;
			try
			{
				// GetResponse throws on network failure or an error status, and the exception reaches
				// the cache's caller.
				feedResponse = (HttpWebResponse)feedRequest.GetResponse();
				Stream feedStream = feedResponse.GetResponseStream();

				// hook an UTF8 decoder on the remote data
				TextReader feedData = new StreamReader(feedStream, Encoding.UTF8);
				Stream cacheStream = new MemoryStream();
				TextWriter cacheWriter = new StreamWriter(cacheStream, Encoding.UTF8);
                string line;
				// Decodes the remote bytes as UTF-8 whatever charset the server declares and rewrites
				// them line by line, which also normalises the line endings.
				while ((line = feedData.ReadLine()) != null)
				{
					cacheWriter.WriteLine(line);
				}

                // we normalize all channels to UTF8, to avoid encoding problems
                cacheWriter.Flush();
                // Closing the reader also closes the response stream.
                feedData.Close();
                // Returned without rewinding; the position is at the end of the written data.
                return cacheStream;
			}
			finally
			{
				// A fetch stopped halfway, as a newer refresh or the panel closing aborts its thread,
				// gives its connection back; the client keeps only two per server.
				if (feedResponse != null)
					feedResponse.Close();
				else
					feedRequest.Abort();
			}
		}

		/// <summary>
		/// Finishes a pass: it aborts the worker if it is still running, raises EndBackgroundLoad,
		/// then RaiseException for any stored error, and finally clears the refresh flag so that
		/// the next pass starts as a plain load.
		/// </summary>
		public void LoadingCompleted()
		{
			// reset.. (a repeated load notice finds no worker)
			if (_LoadFeedThread != null)
				_LoadFeedThread.Abort();
			_LoadFeedThread = null;

            // ...raise completion event...
            if (EndBackgroundLoad != null)
			    EndBackgroundLoad(_Panel);

            // ...report any exception during load
            if (_NewsException != null)
            {
                // With no handler attached, the stored error is not reported anywhere.
                if (RaiseException != null)
                    RaiseException(_Panel, _NewsException);
            }

			_RefreshingContents = false;
		}

		/// <summary>
		/// Builds text such as "&lt;LastUpdated&gt; dd-MM-yyyy HH:mm.\n&lt;NextUpdateIn&gt;"; it is
		/// null when there is no cache or no update has happened yet (LastUpdate is
		/// DateTime.MinValue).
		/// </summary>
		private void PanelFrame_RequestCacheInformation(out string cacheInformation)
        {
            cacheInformation = null;
            if (_Cache != null)
            {
                DateTime lastUpdate = _Cache.LastUpdate;
                if (lastUpdate > DateTime.MinValue)
                {
                    cacheInformation =  WorkingAreaShell.Localization.GetResourceString(WorkingAreaShell.LocalizationResourceIds.LastUpdated);
                    cacheInformation += " " + lastUpdate.ToString("dd-MM-yyyy HH:mm") + ".\n";
    				cacheInformation += _Cache.NextUpdateIn;
                }
            }
        }

        private void Cache_RequestNewData(Cache sender, out Stream newData)
		{
            newData = ReloadFeedFromTheWeb();
        }

		/// <summary>
		/// A pending pass is completed first, so that only one worker exists and its
		/// EndBackgroundLoad fires before the next StartBackgroundLoad.
		/// </summary>
		private void RefreshContent()
		{
			// ...raise pending completion event (which clears the refresh flag, kept for this pass)...
			if (_LoadFeedThread != null)
			{
				bool refreshing = _RefreshingContents;
				LoadingCompleted();
				_RefreshingContents = refreshing;
			}
            // ...ask for other background loads...
            if (StartBackgroundLoad != null)
                StartBackgroundLoad(_Panel);

			// start loading next thread, at NextUpdate time, at which moment the
			// cache will recognize the feed has expired and start reloading a new one
			_LoadFeedThread = new Thread(LoadFeed);
			_LoadFeedThread.Start();
		}

		private void Cache_Refresh(Cache sender)
		{
			// Marking the pass as a refresh makes TryLoadFeed skip its expiry check and use the
			// refresh error message.
			_RefreshingContents = true;
			RefreshContent();
		}

        private void PanelFrame_RefreshCachedData()
        {
			// Any reload that follows reaches this gadget through the cache events wired in Run.
			_Cache.DoRefresh();
        }

		public override void Load(IWorkingAreaPanel panel)
		{
			// The cast requires a NewsPanel; the cache takes the panel's UpdateFrequency and is
			// created without preloading.
			_Panel = (NewsPanel)panel;
			// we won't preload news cache, we build and load it at the same time we run it, see Run(IWorkingAreaPanel)
			_Cache = new Cache(_Panel, _Panel.UpdateFrequency, false);
		}

        /// <summary>
        /// Requires Load first, since it subscribes to _Cache; the handlers are added on each call.
        /// </summary>
        public override void Run(IWorkingAreaPanel panel)
		{
			_NewsException = null;
			_Cache.RequestNewData += Cache_RequestNewData;
			_Cache.Refresh += Cache_Refresh;
			((PanelFrame)_Panel.Frame).RequestCacheInformation += PanelFrame_RequestCacheInformation;
			((PanelFrame)_Panel.Frame).RefreshCachedData += PanelFrame_RefreshCachedData;
            ((CacheManager)_Shell.Services["Cache"]).RegisterCache(_Cache);

			// let's kick start loading the feed/channels
			RefreshContent();
		}

		public override void Dispose()
		{
			// Set before the worker is aborted so that a LoadFeed still in progress skips its
			// retry.
			_Disposing = true;
			if (_LoadFeedThread != null)
			{
				_LoadFeedThread.Abort();
			}
			if (_Cache != null)
			{
                ((CacheManager)_Shell.Services["Cache"]).UnregisterCache(_Cache);
                _Cache.Dispose();
			}
			base.Dispose();
		}

        /// <summary>
        /// Looks in BaseWorkingAreaFilesPath\&lt;_Name&gt; for "&lt;prefix&gt;.&lt;_Name&gt;.xml",
        /// first with ApplicationPrefix() and then with ApplicationPrefix(""). A found file has its
        /// signature checked and each PanelTemplate becomes a NewsPanelTemplate; when neither file
        /// exists, a single default template is added.
        /// </summary>
        public override void LoadPanelTemplatesConfiguration()
        {
            string applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix();
            string gadgetConfigurationFile = applicationPrefix + "." + _Name + ".xml";
            string gadgetConfigurationFilePath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
            string gadgetConfigurationPath = Path.Combine(gadgetConfigurationFilePath, Path.Combine(_Name, gadgetConfigurationFile));

            // We need to maintain backwards compatibility, this is a new ECF system level, if it does not exist
            // we don't use it, and keep using the default
            if (!File.Exists(gadgetConfigurationPath))
            {
                applicationPrefix = _Shell.Context.ApplicationInfo.ApplicationPrefix("");
                gadgetConfigurationFile = applicationPrefix + "." + _Name + ".xml";
                gadgetConfigurationFilePath = _Shell.Context.PathInfo.BaseWorkingAreaFilesPath;
                gadgetConfigurationPath = Path.Combine(gadgetConfigurationFilePath, Path.Combine(_Name, gadgetConfigurationFile));
            }

            if (File.Exists(gadgetConfigurationPath))
            {
                ((WorkingAreaShell)_Shell).ValidateConfigurationSignature(gadgetConfigurationPath, applicationPrefix);

                XmlDocument gadgetConfiguration = new XmlDocument();
                gadgetConfiguration.Load(gadgetConfigurationPath);

                XmlNodeList panelTemplateNodes;
                // Each PanelTemplate needs an Id and a General element with Height, Width,
                // HeightCanGrow and WidthCanGrow. A missing attribute or an unparsable value
                // throws, leaving the templates already added in _Templates.
                panelTemplateNodes = gadgetConfiguration.DocumentElement.SelectNodes("PanelTemplates/PanelTemplate");
                foreach (XmlNode panelTemplateNode in panelTemplateNodes)
                {
                    // read attributes
                    string panelTemplateName = panelTemplateNode.Attributes["Id"].Value;

                    // read 'general' configuration section
                    XmlNode panelTemplateGeneralConfiguration = panelTemplateNode.SelectSingleNode("General");
                    int height = int.Parse(panelTemplateGeneralConfiguration.Attributes["Height"].Value);
                    int width = int.Parse(panelTemplateGeneralConfiguration.Attributes["Width"].Value);
                    // bool.Parse accepts "true" and "false" in any case but not "1" or "0".
                    bool heightCanGrow = bool.Parse(panelTemplateGeneralConfiguration.Attributes["HeightCanGrow"].Value);
                    bool widthCanGrow = bool.Parse(panelTemplateGeneralConfiguration.Attributes["WidthCanGrow"].Value);

                    // generate template
                    NewsPanelTemplate panelTemplate = new NewsPanelTemplate();
                    panelTemplate.PreferredHeight = height;
                    panelTemplate.PreferredWidth = width;
                    panelTemplate.HeightCanGrow = heightCanGrow;
                    panelTemplate.WidthCanGrow = widthCanGrow;
                    panelTemplate.Name = panelTemplateName;

                    // The Feed section and each of its Country, Cache and Filter parts are
                    // optional; Filter is taken as InnerXml, so any markup inside is kept as text.
                    XmlNode feedConfigurationNode = panelTemplateNode.SelectSingleNode("Feed");
                    if (feedConfigurationNode != null)
                    {
                        if (feedConfigurationNode.Attributes["Country"] != null)
                            panelTemplate.Country = feedConfigurationNode.Attributes["Country"].Value;

                        if (feedConfigurationNode.SelectSingleNode("Cache") != null)
                            panelTemplate.UpdateFrequency = feedConfigurationNode.SelectSingleNode("Cache").Attributes["UpdateFrequency"].Value;
                        
                        if (feedConfigurationNode.SelectSingleNode("Filter") != null)
                            panelTemplate.FeedFilter = feedConfigurationNode.SelectSingleNode("Filter").InnerXml;
                    }

                    // store panel template
                    _Templates.Add(panelTemplate);
                }
            }
            else
            {
                // Only the name is set; size, growth and feed settings keep the template's
                // defaults.
                NewsPanelTemplate defaultPanelTemplate = new NewsPanelTemplate();
                defaultPanelTemplate.Name = "Sage";
                // store default panel template
                _Templates.Add(defaultPanelTemplate);
            }
        }

        public override event OnStartBackgroundLoad StartBackgroundLoad;

        public override event OnEndBackgroundLoad EndBackgroundLoad;

        public override event OnRaiseException RaiseException;
    }
}
