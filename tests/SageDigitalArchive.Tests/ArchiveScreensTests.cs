using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Sage.DigitalArchive;
using Sage.DigitalArchive.Data;
using Sage.DigitalArchive.Model;
using Sage.DigitalArchive.Presenter;
using Sage.DigitalArchive.Presenter.DefaultView;
using Xunit;

// The screens are windows of one UI thread and the services tests check that none is left open.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SageDigitalArchive.Tests
{
    /// <summary>
    /// The archive's screens on the stand-in's data. No unlock key exists, so the tests begin behind
    /// the check: they fill the store as DocStoreServices does after it and show it through
    /// DocStorePresenterProvider and BindStorePresenter; questions are answered from a timer.
    /// </summary>
    public class ArchiveScreensTests : IClassFixture<ArchiveFixture>, IDisposable
    {
        const string Store = "LOJA02";
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly ArchiveFixture _f;
        readonly List<string> _asked = new List<string>();

        public ArchiveScreensTests(ArchiveFixture fixture)
        {
            _f = fixture;
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                form.Close();
        }

        class NoHostWindow : IWin32Window
        {
            public IntPtr Handle { get { return IntPtr.Zero; } }
        }

        /// <summary>A new archive holding "container|item|file" documents, imported by the services.</summary>
        string Archive(string database, params string[] documents)
        {
            IDocStoreServices services = new DocStoreServices();
            services.Initialize("no known key", (int)DocStoreDataLayerID.SQLServer);
            string cs = _f.ConnectionString(database);
            Assert.True(services.Create(0, cs));
            foreach (string[] d in documents.Select(d => d.Split('|')))
                Assert.True(services.ImportItem(0, cs, Store, "Loja", d[0], "Cliente " + d[0], d[1], "Fatura " + d[1],
                    _f.Document(d[2], Encoding.UTF8.GetBytes("conteúdo de " + d[2])), null));
            return cs;
        }

        static DocStore Fill(string cs)
        {
            var store = (DocStore)Activator.CreateInstance(typeof(DocStore), true);
            store.CorrelationID = Store;
            store.CorrelationDescription = "Loja";
            Assert.True(new DocStoreDataProvider(store, new SQLDocStoreDataAdapter(cs)).Fill());
            return store;
        }

        static DocStorePresenterProvider Presenter(DocStore store, string translator = null)
        {
            var t = translator == null ? null : (IDocStoreTranslator)Activator.CreateInstance(
                typeof(DocStore).Assembly.GetType("Sage.DigitalArchive.Presenter." + translator), true);
            return new DocStorePresenterProvider(store, new BindStorePresenter(new NoHostWindow(), t));
        }

        /// <summary>Opens the container's screen and returns its form.</summary>
        static Form ViewContainer(DocStore store, string container, string translator = null, string categories = null)
        {
            store.Open(container);
            DocStoreContainer c = store.Containers.FindByCorrelationID(container);
            // As ViewContainer with categories does behind the check.
            if (categories != null)
                ((DocCategories)typeof(DocStoreContainer).GetField("Categories", Any).GetValue(c)).Add(categories.Split('|'));
            Presenter(store, translator).View(c);
            return Last("BindStoreContainerView");
        }

        static Form Last(string type)
        {
            return Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == type);
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static string[] Column(Form form, string grid, string column)
        {
            return Find<DataGridView>(form, grid).Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();
        }

        /// <summary>Clicks the link of the grid's row whose column shows text.</summary>
        static void Click(Form form, string grid, string column, string rowText, string link)
        {
            var g = Find<DataGridView>(form, grid);
            int row = g.Rows.Cast<DataGridViewRow>().First(r => Convert.ToString(r.Cells[column].Value) == rowText).Index;
            g.CurrentCell = g.Rows[row].Cells[link];
            Call(g, "OnCellContentClick", new DataGridViewCellEventArgs(g.Columns[link].Index, row));
        }

        /// <summary>Runs action, answering each question it asks with the next answer; records the questions.</summary>
        void Answer(Action action, params DialogResult[] answers)
        {
            var queue = new Queue<DialogResult>(answers);
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        _asked.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", Any).GetValue(box));
                        box.DialogResult = queue.Count > 0 ? queue.Dequeue() : DialogResult.Cancel;
                    }
                };
                timer.Start();
                action();
            }
            Assert.Empty(queue);
        }

        static DocStoreItem Stored(string cs, string container, string name)
        {
            DocStore store = Fill(cs);
            store.Open(container);
            return store.Containers.FindByCorrelationID(container).Items.FindByName(name);
        }

        static string Contents(DocStoreItem item)
        {
            return Encoding.UTF8.GetString(item.GetContentData());
        }

        [Fact]
        public void StoreScreen_ListsTheContainersWithTheirTotals_AndRemovesOneAfterConfirmation()
        {
            string cs = Archive("screens-store", "C001|FT 1|s1.txt", "C001|FT 2|s2.txt", "C002|FT 3|s3.txt", "C003|FT 4|s4.txt");
            Presenter(Fill(cs)).View();
            Form form = Last("BindStoreView");

            Assert.Equal(new[] { "Cliente C001, C001", "Cliente C002, C002", "Cliente C003, C003" }, Column(form, "containersDataGridView", "LinkTextColumn"));
            Assert.Equal(new[] { "2", "1", "1" }, Column(form, "containersDataGridView", "TotalItemsColumn"));
            Assert.Equal(new[] { "Remover", "Remover", "Remover" }, Column(form, "containersDataGridView", "RemoveContainerColumn"));

            Answer(() => Click(form, "containersDataGridView", "LinkTextColumn", "Cliente C002, C002", "RemoveContainerColumn"), DialogResult.No);
            Assert.Equal(3, Column(form, "containersDataGridView", "LinkTextColumn").Length);
            Answer(() => Click(form, "containersDataGridView", "LinkTextColumn", "Cliente C002, C002", "RemoveContainerColumn"), DialogResult.Yes);

            Assert.Equal(new[] { "Cliente C001, C001", "Cliente C003, C003" }, Column(form, "containersDataGridView", "LinkTextColumn"));
            Assert.All(_asked, q => Assert.Contains("Remover todos os documentos da entidade 'Cliente C002, C002'", q));
            Assert.Null(Fill(cs).Containers.FindByCorrelationID("C002"));
            // The property grid shows the container of the row now current.
            GridItem root = Find<PropertyGrid>(form, "propertyGrid1").SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            Assert.Equal(new[] { "Entidade: Cliente C003, C003", "Nº Documentos: 1" }, root.GridItems.Cast<GridItem>().Select(i => i.Label + ": " + i.Value));
        }

        [Fact]
        public void ContainerScreen_ListsTheDocuments_AndImportsAFile()
        {
            string cs = Archive("screens-import", "C001|FT 1|i1.txt", "C001|FT 2|i2.pdf", "C002|FT 3|i3.txt");
            Form form = ViewContainer(Fill(cs), "C001");
            Assert.Equal(new[] { "i1.txt", "i2.pdf" }, Column(form, "itemsDataGridView", "DocNameColumn"));

            Call(Find<UserControl>(form, "bindStoreContainerViewControl1"), "OnImportItem", _f.Document("i4.txt", Encoding.UTF8.GetBytes("novo")), null);

            Assert.Equal(new[] { "i4.txt", "i1.txt", "i2.pdf" }, Column(form, "itemsDataGridView", "DocNameColumn"));
            Assert.Equal("novo", Contents(Stored(cs, "C001", "i4.txt")));
        }

        [Fact]
        public void View_ExportsAReadOnlyCopyToTheTempFolder()
        {
            string cs = Archive("screens-view", "C001|FT 1|v1.txt");
            string copy = Path.Combine(Path.GetTempPath(), "SÓ PARA LEITURA - v1.txt");
            File.Delete(copy);
            Form form = ViewContainer(Fill(cs), "C001");

            // Opening goes through Process.Start of the copy, which has no viewer here.
            Click(form, "itemsDataGridView", "DocNameColumn", "v1.txt", "DocNameColumn");

            Assert.Equal("conteúdo de v1.txt", File.ReadAllText(copy));
        }

        [Fact]
        public void ExportForEditing_ThenUpdateFromTheEditedCopy()
        {
            string cs = Archive("screens-edit", "C001|FT 1|e1.txt");
            string copy = Path.Combine(Path.GetTempPath(), "e1.txt");
            File.Delete(copy);
            Form form = ViewContainer(Fill(cs), "C001");

            Answer(() => Click(form, "itemsDataGridView", "DocNameColumn", "e1.txt", "EditItemColumn"), DialogResult.Yes);
            Assert.Equal("conteúdo de e1.txt", File.ReadAllText(copy));
            Assert.Equal(copy, Stored(cs, "C001", "e1.txt").LastDocExportFile);

            File.WriteAllText(copy, "editado");
            File.SetLastWriteTime(copy, DateTime.Now.AddMinutes(1));
            // The edited copy is smaller than the archived document, so the screen asks first.
            Answer(() => Click(form, "itemsDataGridView", "DocNameColumn", "e1.txt", "UpdateItemColumn"), DialogResult.Yes);

            Assert.Contains("Exportar o documento 'e1.txt' para edição?", _asked[0]);
            Assert.Contains("é maior", _asked[1]);
            Assert.Equal("editado", Contents(Stored(cs, "C001", "e1.txt")));
        }

        [Fact]
        public void ExportForEditing_KeepsANewerCopy_AndUpdateRefusesAnOlderFileUnlessConfirmed()
        {
            string cs = Archive("screens-keep", "C001|FT 1|k1.txt");
            string copy = Path.Combine(Path.GetTempPath(), "k1.txt");
            File.WriteAllText(copy, "cópia mais recente");
            Form form = ViewContainer(Fill(cs), "C001");

            Answer(() => Click(form, "itemsDataGridView", "DocNameColumn", "k1.txt", "EditItemColumn"), DialogResult.Yes, DialogResult.No);
            Assert.Contains("é mais recente", _asked[1]);
            Assert.Equal("cópia mais recente", File.ReadAllText(copy));

            File.SetLastWriteTime(copy, new DateTime(2020, 1, 1));
            Answer(() => Click(form, "itemsDataGridView", "DocNameColumn", "k1.txt", "UpdateItemColumn"), DialogResult.No);
            Assert.Contains("O documento arquivado 'k1.txt'", _asked[2]);
            Assert.Equal("conteúdo de k1.txt", Contents(Stored(cs, "C001", "k1.txt")));
        }

        [Fact]
        public void Export_WritesACopyNotYetSeenAsModified()
        {
            DocStoreItem item = Stored(Archive("screens-export", "C001|FT 1|x1.txt"), "C001", "x1.txt");
            Assert.True(item.Export(Path.Combine(_f.Folder, "cópia x1.txt")));
            Assert.False((bool)Call(item, "DocEditSourceWasModified"));
        }

        [Fact]
        public void Watcher_AddsADocumentWhoseFilesAreGone()
        {
            DocStoreItem item = Stored(Archive("screens-gone", "C001|FT 1|g1.txt"), "C001", "g1.txt");
            File.Delete(Path.Combine(_f.Folder, "g1.txt"));
            object watcher = Activator.CreateInstance(typeof(DocStore).Assembly.GetType("Sage.DigitalArchive.Model.DocSourceWatcher"), Any, null, new object[] { item.Container }, null);
            Call(watcher, "Add", item);
            Call(watcher, "Clear");
        }

        [Fact]
        public void CheckDirty_OffersToUpdateFromACopyChangedSinceItsExport()
        {
            string cs = Archive("screens-dirty", "C001|FT 1|d1.txt");
            File.Delete(Path.Combine(Path.GetTempPath(), "d1.txt"));
            Form form = ViewContainer(Fill(cs), "C001");
            var control = Find<UserControl>(form, "bindStoreContainerViewControl1");
            Answer(() => Click(form, "itemsDataGridView", "DocNameColumn", "d1.txt", "EditItemColumn"), DialogResult.Yes);
            Answer(() => Call(control, "OnCheckDirty"));

            File.WriteAllText(Path.Combine(Path.GetTempPath(), "d1.txt"), "conteúdo editado de d1.txt");
            object watcher = control.GetType().GetField("_watcher", Any).GetValue(control);
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!(bool)watcher.GetType().GetProperty("HasChanges").GetValue(watcher) && DateTime.Now < end)
                Thread.Sleep(50);
            Answer(() => Call(control, "OnCheckDirty"), DialogResult.Yes);

            Assert.Contains("O documento arquivado 'd1.txt' foi alterado", Assert.Single(_asked.Skip(1)));
            Assert.Equal("conteúdo editado de d1.txt", Contents(Stored(cs, "C001", "d1.txt")));
        }

        [Fact]
        public void Remove_TakesTheDocumentAwayAfterConfirmation()
        {
            string cs = Archive("screens-remove", "C001|FT 1|r1.txt", "C001|FT 1|r2.txt");
            Form form = ViewContainer(Fill(cs), "C001");

            Answer(() => Click(form, "itemsDataGridView", "DocNameColumn", "r1.txt", "RemoveItemColumn"), DialogResult.Yes);

            Assert.Contains("Remover o documento 'r1.txt' do Arquivo Digital?", Assert.Single(_asked));
            Assert.Equal(new[] { "r2.txt" }, Column(form, "itemsDataGridView", "DocNameColumn"));
            Assert.Null(Stored(cs, "C001", "r1.txt"));
        }

        [Fact]
        public void Filter_OpensTheRecordsDocuments_AndAFilteredFormIgnoresAFurtherFilter()
        {
            string cs = Archive("screens-filter", "C001|FT 1|f1.txt", "C001|FT 2|f2.txt", "C001|FT 2|f3.txt");
            Form all = ViewContainer(Fill(cs), "C001");

            Click(all, "itemsDataGridView", "DocNameColumn", "f2.txt", "LinkTextColumn");
            Form filtered = Last("BindStoreContainerView");

            Assert.NotSame(all, filtered);
            Assert.EndsWith("Cliente C001, C001 > Fatura FT 2, FT 2", filtered.Text);
            Assert.Equal(new[] { "f2.txt", "f3.txt" }, Column(filtered, "itemsDataGridView", "DocNameColumn"));
            Click(filtered, "itemsDataGridView", "DocNameColumn", "f3.txt", "LinkTextColumn");
            Assert.Equal(2, Application.OpenForms.Count);
        }

        [Fact]
        public void History_ShowsTheDocumentsLogEntriesAsHtml()
        {
            string cs = Archive("screens-history", "C001|FT 1|h1.txt", "C001|FT 2|h2.txt");
            Form form = ViewContainer(Fill(cs), "C001");
            Answer(() => Click(form, "itemsDataGridView", "DocNameColumn", "h1.txt", "RemoveItemColumn"), DialogResult.Yes);

            Click(form, "itemsDataGridView", "DocNameColumn", "h2.txt", "HistoryItemColumn");
            Form history = Last("BindStoreReportView");
            string html = (string)history.GetType().GetProperty("Html", Any).GetValue(history);

            Assert.StartsWith("Histórico > Cliente C001, C001 > h2.txt", history.Text);
            Assert.Contains("<h3>Fatura FT 2, FT 2</h3>", html);
            Assert.Contains("<td>Criado</td>", html);
            Assert.DoesNotContain("Removido", html);

            Call(Find<UserControl>(form, "bindStoreContainerViewControl1"), "OnViewHistory", new object[] { null });
            html = (string)Last("BindStoreReportView").GetType().GetProperty("Html", Any).GetValue(Last("BindStoreReportView"));
            Assert.Contains("<h3>Fatura FT 1, FT 1</h3>", html);
            Assert.Contains("<td>Removido</td>", html);
        }

        [Fact]
        public void HistoryReport_LoadsAsXml_AndReadsItsDatesBack()
        {
            DocStoreItem item = Stored(Archive("screens-report", "C001|FT 1|y1.txt"), "C001", "y1.txt");
            Assert.True(item.Export(Path.Combine(_f.Folder, "cópia y1.txt")));
            var report = new DocStoreReport(item);
            string xml = report.ToXml();
            new System.Xml.XmlDocument().LoadXml(xml);
            Thread.Sleep(1100); // read back in a later second than the import's
            var read = (DocStoreReport)new System.Xml.Serialization.XmlSerializer(typeof(DocStoreReport)).Deserialize(new StringReader(xml));

            Func<DocStoreReport, string[]> dates = r => r.ReportItems[0].ItemLogs.Select(l => l.StoreDate + "|" + l.DocDate + "|" + l.LastDocExportDate).ToArray();
            Assert.Equal(dates(report), dates(read));
            Assert.NotEqual(DateTime.MinValue, read.ReportItems[0].ItemLogs.Last().LastDocExportDate);
        }

        [Fact]
        public void Spanish_CaptionsAndPrompts()
        {
            string cs = Archive("screens-esp", "C001|FT 1|p1.txt");
            Form form = ViewContainer(Fill(cs), "C001", "ESPDocStoreTranslator");
            var grid = Find<DataGridView>(form, "itemsDataGridView");

            Assert.StartsWith("Archivo digital > Loja, LOJA02", form.Text);
            Assert.Equal("Nombre", grid.Columns["DocNameColumn"].HeaderText);
            Assert.Equal("Borrar", Column(form, "itemsDataGridView", "RemoveItemColumn")[0]);
            Assert.Equal("Importar", Find<Button>(form, "importButton").Text);
            Answer(() => Click(form, "itemsDataGridView", "DocNameColumn", "p1.txt", "RemoveItemColumn"), DialogResult.No);
            Click(form, "itemsDataGridView", "DocNameColumn", "p1.txt", "HistoryItemColumn");

            Assert.StartsWith("¿", Assert.Single(_asked).Split(new[] { ": " }, 2, StringSplitOptions.None)[1]);
            Assert.StartsWith("Historial", Last("BindStoreReportView").Text);
        }

        [Fact]
        public void ContainerForm_WithoutOwnerHandlers_IgnoresTheControlsRequests()
        {
            DocStore store = Fill(Archive("screens-relay", "C001|FT 1|w1.txt"));
            store.Open("C001");
            var translator = Activator.CreateInstance(typeof(DocStore).Assembly.GetType("Sage.DigitalArchive.Presenter.DefaultDocStoreTranslator"), true);
            var form = (Form)Activator.CreateInstance(typeof(DocStore).Assembly.GetType("Sage.DigitalArchive.Presenter.DefaultView.BindStoreContainerView"),
                Any, null, new object[] { store.Containers.FindByCorrelationID("C001"), translator }, null);
            form.Show();
            Click(form, "itemsDataGridView", "DocNameColumn", "w1.txt", "DocNameColumn");
        }

        [Fact]
        public void ListDropDown_WithoutAMenu_IgnoresItsButton()
        {
            using (var dropDown = new ListDropDown())
                Call(dropDown, "btContextMenu_Click", Find<Button>(dropDown, "btContextMenu"), EventArgs.Empty);
        }

        [Fact]
        public void UniqueCategory_IsRefusedForASecondDocumentOfTheRecord()
        {
            string cs = Archive("screens-category", "C001|FT 1|u1.pdf", "C001|FT 1|u2.pdf");
            Form form = ViewContainer(Fill(cs), "C001", null, "Fatura^|Recibo");
            var dropDown = Find<ListDropDown>(form, "categoryListDropDown");

            foreach (string name in new[] { "u1.pdf", "u2.pdf" })
            {
                Click(form, "itemsDataGridView", "DocNameColumn", name, "CategoryColumn");
                ToolStripItem fatura = dropDown.ContextStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Fatura");
                Answer(() => Call(dropDown, "_strip_ItemClicked", dropDown.ContextStrip, new ToolStripItemClickedEventArgs(fatura)),
                    name == "u2.pdf" ? new[] { DialogResult.OK } : new DialogResult[0]);
            }

            Assert.Equal(new[] { "Fatura", "" }, Column(form, "itemsDataGridView", "CategoryColumn"));
            Assert.Contains("A Categoria 'Fatura' deve ser única!", Assert.Single(_asked));
            Assert.Equal("Fatura", Stored(cs, "C001", "u1.pdf").Category);
        }
    }
}
