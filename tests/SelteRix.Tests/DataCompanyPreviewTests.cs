/*
 * These tests put the example host's shell container into a WinForms form, load the Data page, and
 * inspect what each panel produced. The DataSet panels' pages are HTML files named by
 * LoadedDocument, while the company panel's LoadedDocument is the HTML text itself. Private state
 * such as frames' labels, the gadget's data adapter and the shell's gadget list is reached by
 * reflection through TestPaths.GetField. Protected control methods such as OnNavigating,
 * OnDocumentCompleted and OnClick are invoked the same way to play a click or a finished load.
 * Each test object owns a temporary cache folder that Dispose removes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace SelteRix.Tests
{
    /// <summary>
    /// The Data working area (DataSet and CompanyInfo panels) and the layout preview as the example host
    /// shows them, on the demo company database the host builds from Files/Empresa/DEMO.sql (SQLite, ODBC).
    /// Mono's WebBrowser has no engine: the tests read what the panels hand to it, and where a step needs
    /// the browser's own events (a page loaded, a link clicked) they raise them as the browser would.
    /// </summary>
    public class DataCompanyPreviewTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own cache folder and
        /// no two tests share cache files.
        /// </summary>
        readonly string _CacheFolder = Path.Combine(Path.GetTempPath(), "DataCompanyPreviewTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // A panel that was saving its data as the window closed may still write its cache file.
            for (int tries = 0; Directory.Exists(_CacheFolder); tries++)
            {
                // Deletion is retried every 100 ms while tries is below 20, which gives about two
                // seconds. After that the exception filter no longer matches, and the IOException
                // escapes Dispose and fails the test.
                try { Directory.Delete(_CacheFolder, true); }
                catch (IOException) when (tries < 20) { Thread.Sleep(100); }
            }
        }

        /// <summary>Opens the host's window over the shipped files (or the given stored configuration) on the Data page.</summary>
        ShellContainer Open(Form form, string configuration = null, string connectionString = null)
        {
            TestPaths.UseShippedTree();
            // Without a connection string the host uses the ODBC provider on the demo database;
            // with one it uses SqlNativeClientProvider on that connection string.
            ShellContainer container = WorkingAreaHost.Program.CreateContainer("maria", "Users", _CacheFolder,
                connectionString == null ? ClientDataProviders.OdbcProvider : ClientDataProviders.SqlNativeClientProvider, connectionString);
            if (configuration != null)
                container.RequestConfiguration += delegate(out string stored) { stored = configuration; };
            container.Dock = DockStyle.Fill;
            form.Size = new Size(1000, 700);
            form.Controls.Add(container);
            form.Show();
            container.Shell.Load("Data", false);
            return container;
        }

        static PanelFrame Frame(Control container, string title)
        {
            // Frames are found by a Name equal to the panel title; Single fails if there is no
            // such frame or more than one.
            return WorkingAreaTests.Find<PanelFrame>(container).Single(f => f.Name == title);
        }

        /// <summary>The page a DataSet panel handed to its browser, once it has (about:blank after an error).</summary>
        static string DataSetHtml(Control container, string title)
        {
            DataSetPanelContainer panel = WorkingAreaTests.Find<DataSetPanelContainer>(Frame(container, title)).Single();
            // The wait lasts up to 20 seconds. After that LoadedDocument is either "about:blank"
            // or a file URI whose local path holds the page.
            Assert.True(TestPaths.WaitFor(() => panel.LoadedDocument != null, 20000));
            return panel.LoadedDocument == "about:blank" ? panel.LoadedDocument : File.ReadAllText(new Uri(panel.LoadedDocument).LocalPath);
        }

        static void RaiseBrowserEvent(Control panel, string method, EventArgs args)
        {
            WebBrowser browser = WorkingAreaTests.Find<WebBrowser>(panel).Single();
            // The protected instance method is looked up by name and called with its single
            // EventArgs, the same call the control would make when raising the event itself.
            typeof(WebBrowser).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(browser, new object[] { args });
        }

        /// <summary>A click on a link of the panel's page: the browser navigates to the page it was given, then to the link.</summary>
        static void Click(Control panel, string loaded, string link)
        {
            // The empty string is the target frame name of the navigation.
            RaiseBrowserEvent(panel, "OnNavigating", new WebBrowserNavigatingEventArgs(new Uri(loaded), ""));
            RaiseBrowserEvent(panel, "OnNavigating", new WebBrowserNavigatingEventArgs(new Uri(link), ""));
        }

        [Fact]
        public void DataSetPagesHoldTheQueryRowsChartValuesAndMenuLinksByOdbcAndByCom()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                // ODBC route: this year's (@Year) sales per client, biggest first; the chart as "category;value" lines.
                string odbc = DataSetHtml(container, "Vendas por cliente");
                // The chart lines are in descending order of value, and the closing script tag
                // shows that no other line follows the last one.
                Assert.Contains("\nConstruções Atlântico, Lda.;5120.75\nOficina do Norte, S.A.;2310.00\nPapelaria Central, Lda.;1220.00\nMercearia Sol Nascente;219.00</script>", odbc);
                // The link has the form "sage:<data>/<caption>". Amounts are formatted with the
                // current culture's N2, so the check holds in any culture.
                Assert.Contains("<a href=\"sage:DEMO.Vendas.Cliente;C001/Papelaria Central, Lda.\">Papelaria Central, Lda.</a></td><td align=\"right\">3</td><td align=\"right\">" + 1220.ToString("N2") + "</td>", odbc);
                Assert.Contains("href=\"sage:DEMO.Vendas.Fatura\">Nova fatura</a>", odbc);
                DataSetPanelContainer sales = WorkingAreaTests.Find<DataSetPanelContainer>(Frame(container, "Vendas por cliente")).Single();
                // Printed collects the "Execute" output while the click runs. The text after '/'
                // becomes the caption, the text before it becomes the data, and the id stays
                // empty.
                Assert.Contains("Execute: caption=Papelaria Central, Lda. id= data=DEMO.Vendas.Cliente;C001",
                    WorkingAreaTests.Printed(() => Click(sales, sales.LoadedDocument, "sage:DEMO.Vendas.Cliente;C001/Papelaria Central, Lda."), "Execute"));
                // COM route (SelteRixVB's data adapter): the last five documents, a pie with the client as description.
                string com = DataSetHtml(container, "Últimos documentos");
                // The COM route writes six fields per line, with four empty fields between the
                // amount and the description.
                Assert.Contains("\nFT 7;5120.75;;;;Construções Atlântico, Lda.\nNC 6;-45.50;;;;Papelaria Central, Lda.", com);
                // The negative amount is also formatted with the current culture's N2.
                Assert.Contains("<tr><td align=\"\">NC 6</td><td align=\"\">02-04-2026</td><td align=\"right\">" + (-45.5).ToString("N2") + "</td></tr>", com);
                Assert.Contains("href=\"sage:DEMO.Vendas.Documentos\">Documentos de venda</a>", com);
            }
        }

        /// <summary>A click on the refresh button of the panel's frame.</summary>
        static void Refresh(Control container, string title)
        {
            Control button = Frame(container, title).Controls.Find("DoRefresh", true)[0];
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>The gadget behind a DataSet panel (the panel is the target of its container's Execute).</summary>
        static object Gadget(Control container, string title)
        {
            DataSetPanelContainer panel = WorkingAreaTests.Find<DataSetPanelContainer>(Frame(container, title)).Single();
            return TestPaths.GetField(((Delegate)TestPaths.GetField(panel, "Execute")).Target, "_Gadget");
        }

        [Fact]
        public void ARefreshWhileTheEarlierLoadWaitsForTheSourceStopsThatLoadWithoutItsReply()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                DataSetHtml(container, "Vendas por cliente");
                DataSetHtml(container, "Últimos documentos");
                RaiseBrowserEvent(Frame(container, "Vendas por cliente"), "OnDocumentCompleted", new WebBrowserDocumentCompletedEventArgs(new Uri("about:blank")));
                // The handler can run on a loading thread, so the count goes up through
                // Interlocked.
                int replies = 0;
                ((EventBroker)container.Shell.Services["Events"]).SubscribeEvent("SendDataSetData", delegate { Interlocked.Increment(ref replies); });
                // The shared source lock is held, so the first refresh's load waits for it.
                lock (container.Shell.Services["Semaphor"])
                {
                    // While this test holds the monitor of the "Semaphor" service, the first
                    // refresh's load thread blocks on it. The thread is taken from the gadget's
                    // data adapter, and WaitSleepJoin confirms it is waiting before the second
                    // refresh is clicked.
                    Refresh(container, "Vendas por cliente");
                    Thread first = (Thread)TestPaths.GetField(TestPaths.GetField(Gadget(container, "Vendas por cliente"), "_DataAdapter"), "_RequestDataThread");
                    Assert.True(TestPaths.WaitFor(() => first.ThreadState == ThreadState.WaitSleepJoin));
                    Refresh(container, "Vendas por cliente");
                }
                // After the lock is released, one reply must arrive within 10 seconds. The
                // unchecked two-second wait gives a late second reply the chance to show up, and
                // exactly one reply means the first, waiting load ended without sending its data.
                Assert.True(TestPaths.WaitFor(() => replies > 0, 10000));
                TestPaths.WaitFor(() => replies > 1, 2000);
                Assert.Equal(1, replies);
            }
        }

        [Fact]
        public void ThePagesLoadedNoticesAfterARefreshReplyEndTheLoading()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                DataSetPanelContainer panel = WorkingAreaTests.Find<DataSetPanelContainer>(Frame(container, "Vendas por cliente")).Single();
                DataSetHtml(container, "Vendas por cliente");
                string first = panel.LoadedDocument;
                // The refresh's reply comes before the browser told the first page was loaded.
                Refresh(container, "Vendas por cliente");
                // The refresh's reply has arrived once LoadedDocument names a different page than
                // the first one.
                Assert.True(TestPaths.WaitFor(() => panel.LoadedDocument != first, 20000));
                // The loaded notices come in the order the pages were given: the first page, then
                // the refreshed one. Afterwards the loading label must be hidden and the panel
                // shown.
                RaiseBrowserEvent(panel, "OnDocumentCompleted", new WebBrowserDocumentCompletedEventArgs(new Uri(first)));
                RaiseBrowserEvent(panel, "OnDocumentCompleted", new WebBrowserDocumentCompletedEventArgs(new Uri(panel.LoadedDocument)));
                Assert.False(((Control)TestPaths.GetField(Frame(container, "Vendas por cliente"), "LoadingLabel")).Visible);
                Assert.True(panel.Visible);
            }
        }

        [Fact]
        public void TheHostPutsTheCompanyOnTheSqlServerStandInWhereTheGeneralCommandRunsThroughSqlClient()
        {
            // The server keeps its files under the test's cache folder. It is given port 0, and
            // the port it actually uses is read from server.Port after Start. The nested usings
            // close the form before the server is disposed.
            using (SqlServerStandIn.TdsServer server = new SqlServerStandIn.TdsServer(Path.Combine(_CacheFolder, "sql"), 0))
            using (Form form = new Form())
            {
                server.Start();
                ShellContainer container = Open(form, connectionString: "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=Empresa;User ID=sa;Password=x;");
                Assert.Contains("\nConstruções Atlântico, Lda.;5120.75\nOficina do Norte, S.A.;2310.00\nPapelaria Central, Lda.;1220.00\nMercearia Sol Nascente;219.00</script>", DataSetHtml(container, "Vendas por cliente"));
                // With this provider the COM-route panel fails, and its error shows as
                // "about:blank".
                Assert.Equal("about:blank", DataSetHtml(container, "Últimos documentos"));
            }
        }

        [Fact]
        public void CompanyInfoHtmlHoldsTheCompanyFieldsAndItsLinksReachTheHost()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                CompanyInfoPanelContainer panel = WorkingAreaTests.Find<CompanyInfoPanelContainer>(container).Single();
                // The default WaitFor timeout applies. LoadedDocument here is the HTML text
                // itself, not a file URI, so it is searched directly.
                Assert.True(TestPaths.WaitFor(() => panel.LoadedDocument != null));
                string html = panel.LoadedDocument;
                Assert.Contains(">Empresa de Demonstração, Lda.</a></div>", html);
                Assert.Contains("<div class=\"detail\">Rua do Comércio 10, 1100-148 Lisboa</div>", html);
                Assert.Contains("Contribuinte: 501234567", html);
                // The logo's src is an absolute local path inside the shipped folder.
                Assert.Contains("<img src=\"" + Path.Combine(TestPaths.SelteRixFolder, "Files", "Empresa", "Logo.png") + "\"", html);
                Assert.Contains("href=\"sage:DEMO.Empresa.Utilizadores/Utilizadores\"", html);
                // The page was handed over as text, so "about:blank" is the page the browser
                // navigates to first.
                Assert.Contains("Execute: caption=Utilizadores id= data=DEMO.Empresa.Utilizadores",
                    WorkingAreaTests.Printed(() => Click(panel, "about:blank", "sage:DEMO.Empresa.Utilizadores/Utilizadores"), "Execute"));
            }
        }

        [Fact]
        public void EveryHandlerOfTheContainersExecuteReceivesALinkClick()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                string second = null;
                // A second handler on the container's Execute keeps the caption and data, joined
                // by '|', and ignores the id.
                container.Execute += delegate(string caption, string id, string data) { second = caption + "|" + data; };
                DataSetHtml(container, "Últimos documentos");
                DataSetHtml(container, "Vendas por cliente");
                DataSetPanelContainer sales = WorkingAreaTests.Find<DataSetPanelContainer>(Frame(container, "Vendas por cliente")).Single();
                // A link with no "/caption" part gives an empty caption.
                Assert.Contains("Execute: caption= id= data=DEMO.Vendas.Fatura",
                    WorkingAreaTests.Printed(() => Click(sales, sales.LoadedDocument, "sage:DEMO.Vendas.Fatura"), "Execute"));
                // The second handler may run later than the printed line, so the test waits for
                // it.
                Assert.True(TestPaths.WaitFor(() => second != null));
                Assert.Equal("|DEMO.Vendas.Fatura", second);
            }
        }

        [Fact]
        public void ThePreviewShowsThePagesPanelsWithTheHighlightedOnesThumbnail()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                // The preview shows the Data page with the "Empresa" panel highlighted.
                PreviewContainer preview = WorkingAreaHost.Program.CreatePreview(container, "Data", "Empresa");
                form.Controls.Add(preview);
                PreviewPanelFrame[] frames = WorkingAreaTests.Find<PreviewPanelFrame>(preview).ToArray();
                // The first three frames are the page's panels in page order. Only the highlighted
                // one has a white client with a thumbnail; the other panels are light gray.
                Assert.Equal(new[] { "Vendas por cliente", "Empresa", "Últimos documentos" }, frames.Take(3).Select(f => f.Name));
                Assert.Equal(new[] { Color.LightGray, Color.White, Color.LightGray }, frames.Take(3).Select(f => f.Client.BackColor));
                Assert.NotNull(frames[1].Client.BackgroundImage);
                Assert.Null(frames[0].Client.BackgroundImage);
                // The sales panel spans two rows of the first column; the other cells of the page are free.
                Assert.Equal(frames[1].Top, frames[0].Top);
                // The sales frame shares its top with the second panel and its bottom with the
                // third, so it spans both rows. The remaining 12 dark gray frames are the free
                // cells.
                Assert.Equal(frames[2].Top + frames[2].Height, frames[0].Top + frames[0].Height);
                Assert.Equal(12, frames.Skip(3).Count(f => f.Client.BackColor == Color.DarkGray));
            }
        }

        /// <summary>The stored page with the sales panel's Localidade parameter set to value.</summary>
        static string PageWithLocalidade(string value)
        {
            XmlDocument page = new XmlDocument();
            // The cast fails unless the shipped page has a Parameter named Localidade. The whole
            // XML is returned for Open to serve as the stored page.
            page.Load(Path.Combine(TestPaths.SelteRixFolder, "Files", "UI", "WorkingArea", "DEMO.PTG.WorkingAreaShell.xml"));
            ((XmlElement)page.SelectSingleNode("//Parameter[@Name='Localidade']")).SetAttribute("Value", value);
            return page.OuterXml;
        }

        [Fact]
        public void APanelParameterFiltersTheQueryAndAnEmptyResultShowsTheNoDataTextWithTheMenuLinks()
        {
            using (Form form = new Form())
            {
                // With "Porto" only one client row is left, so the chart data holds a single line.
                string porto = DataSetHtml(Open(form, PageWithLocalidade("Porto")), "Vendas por cliente");
                Assert.Contains("<script type=\"text/plain\" id=\"ChartData\">\nOficina do Norte, S.A.;2310.00</script>", porto);
            }
            using (Form form = new Form())
            {
                // Each run uses its own form and host. With "Braga" the query has no rows, and the
                // page shows the no-data text while keeping the menu links.
                string braga = DataSetHtml(Open(form, PageWithLocalidade("Braga")), "Vendas por cliente");
                Assert.Contains("<div class=\"nodata\">Não existem dados para apresentar.</div>", braga);
                Assert.Contains("href=\"sage:DEMO.Vendas.Clientes\">Clientes</a>", braga);
            }
        }

        [Fact]
        public void ARangeParameterGivenOneValueRunsFromThatValueToItself()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                // The template is changed inside the shell's private gadget list, so the panel
                // created below is built from the changed configuration.
                GenericGadget gadget = (GenericGadget)((Gadgets)TestPaths.GetField(container.Shell, "_AvailableGadgets"))["DataSetGadget"];
                XmlElement parameter = (XmlElement)((DataSetPanelTemplate)gadget.PanelTemplates["VendasClientes"]).AdditionalConfiguration
                    .SelectSingleNode("DataSet[@Id='OdbcProvider']/Command/Parameters/Parameter");
                parameter.SetAttribute("ValueMultiplicity", "Range");
                parameter.SetAttribute("Expression", "AND c.Localidade BETWEEN '@' AND '@'");
                // The range parameter gets a single value, and both '@' marks in the expression
                // are filled with "Porto".
                IWorkingAreaPanel panel = gadget.CreatePanel("VendasClientes", "<Parameters><Parameter Name=\"Localidade\" Value=\"Porto\" /></Parameters>", "Vendas");
                XmlNode configuration = (XmlNode)TestPaths.GetField(panel, "AdditionalConfiguration");
                Assert.Contains("AND c.Localidade BETWEEN 'Porto' AND 'Porto' GROUP BY",
                    configuration.SelectSingleNode("DataSet[@Id='OdbcProvider']/Command/@Expression").Value);
                // The panel is on no page, so nothing else releases its frame and browser.
                panel.Dispose();
            }
        }

        [Fact]
        public void ADataSetCommandWithASyntaxErrorShowsThatPanelsLocalizedErrorWhileTheOthersStay()
        {
            using (Form form = new Form())
            {
                // The trailing quote in the value makes the query's SQL text invalid, so the sales
                // panel ends on "about:blank" while the other panel still loads its page.
                ShellContainer container = Open(form, PageWithLocalidade("Lisboa'"));
                Assert.Equal("about:blank", DataSetHtml(container, "Vendas por cliente"));
                Assert.Contains("FT 9", DataSetHtml(container, "Últimos documentos"));
                string[] titles = { "Vendas por cliente", "Empresa", "Últimos documentos" };
                // A completed notice on every frame ends each frame's loading before the error and
                // visibility checks.
                foreach (string title in titles)
                    RaiseBrowserEvent(Frame(container, title), "OnDocumentCompleted", new WebBrowserDocumentCompletedEventArgs(new Uri("about:blank")));

                Label error = (Label)TestPaths.GetField(Frame(container, "Vendas por cliente"), "ErrorDescription");
                Assert.True(error.Visible);
                Assert.Equal("Erro ao obter os dados.", error.Text);
                ErrorProvider icon = (ErrorProvider)TestPaths.GetField(Frame(container, "Vendas por cliente"), "PanelErrorProvider");
                // The label shows a fixed localized text, while the error icon's text on the Title
                // control carries the driver's own message, tagged "[SQLite]".
                Assert.Contains("[SQLite]", icon.GetError((Control)TestPaths.GetField(Frame(container, "Vendas por cliente"), "Title")));
                foreach (string title in titles.Skip(1))
                {
                    Assert.False(((Label)TestPaths.GetField(Frame(container, title), "ErrorDescription")).Visible);
                    // The other frames show no error and keep their first UserControl visible.
                    Assert.True(WorkingAreaTests.Find<UserControl>(Frame(container, title)).First().Visible);
                }
            }
        }
    }
}
