using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using NewsServer;
using Xunit;

namespace SelteRix.Tests
{
    /// <summary>
    /// The News working area (News and Web panels) as the example host shows it, with the feed
    /// served by stubs/NewsServer, which the client reaches as its HTTP proxy (http_proxy).
    /// </summary>
    public class NewsWebCacheTests : IDisposable
    {
        // Mono reads http_proxy once, when the process first asks for the default proxy: one port
        // for all tests, and the default proxy read again in case another test asked first.
        static readonly int Port = FreePort();
        readonly FeedServer _Server;
        readonly string _CacheFolder = Path.Combine(Path.GetTempPath(), "NewsWebCacheTests-" + Guid.NewGuid().ToString("N"));

        static NewsWebCacheTests()
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
        }

        public NewsWebCacheTests()
        {
            TestPaths.UseShippedTree();
            _Server = new FeedServer(Path.Combine(TestPaths.SelteRixFolder, "..", "stubs", "NewsServer", "feeds"), Port);
            _Server.Start();
        }

        public void Dispose()
        {
            _Server.Dispose();
            Directory.Delete(_CacheFolder, true);
        }

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Opens the host's window over the shipped files and loads the News page.</summary>
        ShellContainer Open(Form form)
        {
            ShellContainer container = WorkingAreaHost.Program.CreateContainer("maria", "Users", _CacheFolder);
            container.Dock = DockStyle.Fill;
            form.Size = new System.Drawing.Size(1000, 700);
            form.Controls.Add(container);
            form.Show();
            container.Shell.Load("News", false);
            return container;
        }

        /// <summary>The HTML the News panel handed to its browser, once it has.</summary>
        static string NewsHtml(ShellContainer container)
        {
            NewsPanelContainer news = WorkingAreaTests.Find<NewsPanelContainer>(container).Single();
            Assert.True(TestPaths.WaitFor(() => news.NewsHtml != null, 20000));
            return news.NewsHtml;
        }

        /// <summary>A text of the shipped Localization file.</summary>
        static string Text(string name)
        {
            XmlDocument localization = new XmlDocument();
            localization.Load(Path.Combine(TestPaths.SelteRixFolder, "Sage/2070/UI/Resources/Localization.PTG.xml"));
            return localization.SelectSingleNode("//Resource[@Name='" + name + "']/@ResString").Value;
        }

        static PanelFrame FrameOf(Control panelContainer)
        {
            Control c = panelContainer;
            while (!(c is PanelFrame)) c = c.Parent;
            return (PanelFrame)c;
        }

        [Fact]
        public void NewsPanelHtmlHoldsTheServedFeedsItemsForItsFilter()
        {
            using (Form form = new Form())
            {
                string html = NewsHtml(Open(form));
                // Filter "empresas": one item of each feed file carries that tag.
                Assert.Contains("Exportações das PME crescem no terceiro trimestre", html);
                Assert.Contains("Novo prazo para a comunicação das faturas", html);
                Assert.Contains("href=\"http://news.example/tecnologia/fatura-eletronica\"", html);
                Assert.DoesNotContain("Taxa de inflação", html);
                Assert.Contains(@"NewsGadget\bullet_fiscalidade.gif", html);
                Assert.Equal(1, _Server.RequestCount);
            }
        }

        [Fact]
        public void WebPanelIsGivenItsSiteUrl()
        {
            using (Form form = new Form())
            {
                WebPanelContainer web = WorkingAreaTests.Find<WebPanelContainer>(Open(form)).Single();
                Assert.True(TestPaths.WaitFor(() => web.SiteUri != null, 10000));
                Assert.Equal("http://www.corvana.example/portal/default.aspx", web.SiteUri);
            }
        }

        [Fact]
        public void SecondStartWithinUpdateFrequencyUsesTheCacheAndRefreshFetchesAgain()
        {
            using (Form form = new Form())
                NewsHtml(Open(form));
            Assert.Equal(1, _Server.RequestCount);
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                Assert.Contains("Novo prazo para a comunicação das faturas", NewsHtml(container));
                Assert.Equal(1, _Server.RequestCount);

                // The panel's refresh button...
                Control refresh = FrameOf(WorkingAreaTests.Find<NewsPanelContainer>(container).Single()).Controls.Find("DoRefresh", true)[0];
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(refresh, new object[] { EventArgs.Empty });
                Assert.True(TestPaths.WaitFor(() => _Server.RequestCount == 2, 10000));

                // ...and the header's WorkingArea.Refresh command fetch again.
                EventArgs command = (EventArgs)Activator.CreateInstance(typeof(ShellContainer).Assembly.GetType("SelteRix.ExecuteEventArgs"), true);
                command.GetType().GetField("CommandData").SetValue(command, "WorkingArea.Refresh");
                ((EventBroker)container.Shell.Services["Events"]).FireEvent("Execute", container.Shell, command);
                Assert.True(TestPaths.WaitFor(() => _Server.RequestCount == 3, 10000));
            }
        }

        static void FailFetch(object cache)
        {
            throw new WebException("The feed could not be fetched.");
        }

        [Fact]
        public void ARefreshWhoseHandlerFailedDoesNotStopTheNextRefresh()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                NewsHtml(container);
                NewsPanelContainer news = WorkingAreaTests.Find<NewsPanelContainer>(container).Single();
                // A second handler of the panel's cache Refresh fails, as a synchronous fetch would.
                object gadget = TestPaths.GetField(((Delegate)TestPaths.GetField(news, "LoadingCompleted")).Target, "_Gadget");
                object cache = TestPaths.GetField(gadget, "_Cache");
                // Each fetch is let finish before the next click and the close, which would abort it:
                // a fetch aborted in flight keeps its HTTP connection from the later tests.
                Action finished = () => ((Thread)TestPaths.GetField(gadget, "_LoadFeedThread")).Join(10000);
                EventInfo refreshed = cache.GetType().GetEvent("Refresh");
                Delegate failing = Delegate.CreateDelegate(refreshed.EventHandlerType, typeof(NewsWebCacheTests).GetMethod("FailFetch", BindingFlags.Static | BindingFlags.NonPublic));
                refreshed.AddEventHandler(cache, failing);
                Control refresh = FrameOf(news).Controls.Find("DoRefresh", true)[0];
                MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
                int fetched = _Server.RequestCount;
                Assert.IsType<WebException>(Assert.Throws<TargetInvocationException>(() => click.Invoke(refresh, new object[] { EventArgs.Empty })).InnerException);
                Assert.True(TestPaths.WaitFor(() => _Server.RequestCount > fetched, 10000));
                finished();

                refreshed.RemoveEventHandler(cache, failing);
                fetched = _Server.RequestCount;
                click.Invoke(refresh, new object[] { EventArgs.Empty });
                Assert.True(TestPaths.WaitFor(() => _Server.RequestCount > fetched, 10000));
                finished();
            }
        }

        [Fact]
        public void RefreshButtonTooltipTellsTheCacheTimesInTheLocalizedTexts()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                NewsHtml(container);
                PanelFrame frame = FrameOf(WorkingAreaTests.Find<NewsPanelContainer>(container).Single());
                string tip;
                ((PanelFrame.OnRequestCacheInformation)TestPaths.GetField(frame, "RequestCacheInformation"))(out tip);
                // Fetched just now with UpdateFrequency 4h.
                Assert.StartsWith(Text("LastUpdated") + " " + DateTime.Now.ToString("dd-MM-yyyy"), tip);
                Assert.EndsWith(".\n" + Text("CacheWillBeUpdated") + " 4 " + Text("Hour") + "s.", tip);
            }
        }

        [Fact]
        public void UnreachableFeedShowsTheLocalizedErrorWhileTheWebPanelStays()
        {
            _Server.Dispose();
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                NewsPanelContainer news = WorkingAreaTests.Find<NewsPanelContainer>(container).Single();
                // After two failed tries the gadget hands empty news to its browser...
                Assert.Equal("", NewsHtml(container));
                // ...and reports its error when the browser has loaded that document. Mono's
                // WebBrowser never raises DocumentCompleted, so it is raised here as an engine would.
                WebBrowser browser = WorkingAreaTests.Find<WebBrowser>(news).Single();
                typeof(WebBrowser).GetMethod("OnDocumentCompleted", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(browser, new object[] { new WebBrowserDocumentCompletedEventArgs(new Uri("about:blank")) });

                string expected = Text("ErrorLoadingNews");
                Control error = FrameOf(news).Controls.Find("ErrorDescription", true)[0];
                Assert.True(TestPaths.WaitFor(() => error.Text == expected));
                Assert.True(error.Visible);

                WebPanelContainer web = WorkingAreaTests.Find<WebPanelContainer>(container).Single();
                Assert.True(FrameOf(web).Visible);
                Assert.Equal("", FrameOf(web).Controls.Find("ErrorDescription", true)[0].Text);
            }
        }
    }
}
