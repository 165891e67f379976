/*
 * These tests drive the archive's operations through IDocStoreServices on the SQL Server data
 * layer and check the results by calling the archive's stored procedures through the fixture. A
 * test usually starts by creating a named database with NewArchive and importing small files with
 * Import. The other helpers then resolve names in a fixed order: the store GUID from its
 * correlation ID, then the container inside that store, then its items or log entries. Correlation
 * IDs are sorted before they are compared, so the checks do not depend on the order in which rows
 * come back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Sage.DigitalArchive;
using Sage.DigitalArchive.Model;
using Xunit;

namespace SageDigitalArchive.Tests
{
    /// <summary>
    /// The archive's jobs as a host calls them through IDocStoreServices on the SQL Server layer
    /// (the stand-in); what they wrote is read back through the archive's own procedures. Each test
    /// uses a database of its own.
    /// </summary>
    public class DocStoreServicesTests : IClassFixture<ArchiveFixture>
    {
        /// <summary>
        /// Store correlation ID used by every import and container call; Items and Log first turn
        /// it into the store's GUID through CDOC_FindStore.
        /// </summary>
        const string Store = "LOJA01";
        readonly ArchiveFixture _f;
        /// <summary>
        /// xUnit builds a new test class object for each test, so each test gets its own services
        /// instance, initialized once in the constructor.
        /// </summary>
        readonly IDocStoreServices _services = new DocStoreServices();

        public DocStoreServicesTests(ArchiveFixture fixture)
        {
            _f = fixture;
            // The data layer is chosen by casting the SQL Server enum member to int.
            // ViewStore_WithAWrongKey treats the key given here as a wrong one, yet the other
            // calls in these tests still succeed with it.
            _services.Initialize("no known key", (int)DocStoreDataLayerID.SQLServer);
        }

        string NewArchive(string database)
        {
            // Create must succeed before anything is imported. The connection string goes back to
            // the caller to use as the data source, while the lookup helpers keep addressing the
            // database by its bare name through _f.Call.
            Assert.True(_services.Create(0, _f.ConnectionString(database)));
            return _f.ConnectionString(database);
        }

        bool Import(string dataSource, string container, string item, string file)
        {
            // The descriptions are built from the IDs, so container "C001" is stored as "Cliente
            // C001" and item "FT 1" as "Fatura FT 1"; every import goes to the same store.
            return _services.ImportItem(0, dataSource, Store, "Loja", container, "Cliente " + container, item, "Fatura " + item, file, null);
        }

        string Doc(string name)
        {
            // Each document's text includes its own name, so no two documents have the same bytes;
            // the value from _f.Document is what Import takes as the file.
            return _f.Document(name, Encoding.UTF8.GetBytes("conteúdo de " + name));
        }

        /// <summary>The container's documents, or null when the container does not exist.</summary>
        List<Dictionary<string, object>> Items(string database, string container)
        {
            // A missing container gives null, while an existing container with no items gives an
            // empty list. The tests rely on this to tell a removed container from an emptied one.
            var found = _f.Call(database, "CDOC_FindContainer", "@StoreGUID", StoreGUID(database), "@CorrelationID", container);
            return found.Count == 0 ? null : _f.Call(database, "CDOC_GetItems", "@ContainerGUID", found[0]["GUID"].ToString());
        }

        string StoreGUID(string database)
        {
            return _f.Call(database, "CDOC_FindStore", "@CorrelationID", Store)[0]["GUID"].ToString();
        }

        List<Dictionary<string, object>> Log(string database, string container, bool created, bool updated, bool deleted)
        {
            var found = _f.Call(database, "CDOC_FindContainer", "@StoreGUID", StoreGUID(database), "@CorrelationID", container);
            // The three flags select which log tasks come back; the tests set just one of them to
            // see only updates or only deletions.
            return _f.Call(database, "CDOC_GetContainerLog", "@ContainerGUID", found[0]["GUID"].ToString(),
                "@Created", created, "@Updated", updated, "@Deleted", deleted);
        }

        static string[] CorrelationIDs(List<Dictionary<string, object>> rows)
        {
            // Duplicates are kept, so two renamed items show up as two equal entries after
            // sorting.
            return rows.Select(r => (string)r["CorrelationID"]).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void Create_BuildsTheSchema_AndASecondCreateKeepsTheData()
        {
            string cs = NewArchive("create");
            // A freshly created archive reports schema version 3 through CDOC_GetVersion.
            Assert.Equal(3, (int)Assert.Single(_f.Call("create", "CDOC_GetVersion"))["Version"]);
            Assert.True(Import(cs, "C001", "FT 1", Doc("create.txt")));

            // Calling Create again on a database that already has the schema still returns true;
            // the Items check below shows the imported row survives it.
            Assert.True(_services.Create(0, cs));

            Assert.Single(Items("create", "C001"));
        }

        [Fact]
        public void TheSchemaScripts_AreSqlServer2022TSql()
        {
            var resources = new ResourceManager("Sage.DigitalArchive.Properties.Resources", typeof(DocStoreServices).Assembly);
            foreach (string name in new[] { "CDOCStore", "CDOCStore_v2", "CDOCStore_v3" })
            {
                IList<ParseError> errors;
                // TSql160Parser is ScriptDom's SQL Server 2022 parser, and true turns quoted
                // identifiers on. Each of the three resource scripts is only parsed, never run,
                // and must produce no errors.
                new TSql160Parser(true).Parse(new StringReader(resources.GetString(name)), out errors);
                Assert.Empty(errors);
            }
        }

        [Fact]
        public void ImportItem_StoresEachFileWithSizeDateAndContents_AndLogsItsCreation()
        {
            string cs = NewArchive("import");
            var random = new byte[5000];
            // The fixed seed 4 gives the same 5000 bytes on every run, so a failure can be
            // repeated.
            new Random(4).NextBytes(random);
            var files = new Dictionary<string, byte[]>
            {
                { "nota.txt", Encoding.UTF8.GetBytes("Fatura 1\r\nTotal: 100,00") },
                { "foto.png", Png() },
                { "dados.bin", random },
            };
            // All three files go to the same container and item ID, so C001 ends up with three
            // rows, all under "FT 1".
            foreach (var file in files)
                Assert.True(Import(cs, "C001", "FT 1", _f.Document(file.Key, file.Value)));

            var items = Items("import", "C001");
            Assert.Equal(3, items.Count);
            foreach (var item in items)
            {
                string guid = item["GUID"].ToString();
                // DocSource keeps the path the file came from. Backslashes are turned into '/' so
                // that Path.GetFileName also splits it on systems where '/' is the only separator.
                // The file name then maps back to the bytes that were written.
                byte[] expected = files[Path.GetFileName(((string)item["DocSource"]).Replace('\\', '/'))];
                Assert.Equal(expected.Length, (int)item["DocSize"]);
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), (DateTime)item["DocDate"]);
                Assert.Equal(expected, (byte[])Assert.Single(_f.Call("import", "CDOC_GetContents", "@ItemGUID", guid))["DocContents"]);
                // Each imported item has exactly one log entry, and that entry is a Create task.
                Assert.Equal((int)DocStoreLogTasks.Create, (int)Assert.Single(_f.Call("import", "CDOC_GetItemLog", "@ItemGUID", guid))["Task"]);
            }
            // The picture's thumbnail is made by the image agent.
            Assert.NotEmpty((byte[])items.Single(i => ((string)i["DocSource"]).EndsWith("foto.png"))["DocThumbnail"]);
        }

        [Fact]
        public void DocTypes_FindAPostScriptFileByItsWholeExtension()
        {
            // The lookup is by the whole file name "carta.ps", and it must resolve to the type
            // named PS.
            Assert.Equal("PS", DocStore.RegisteredDocTypes.FindByDocName("carta.ps").Name);
        }

        [Fact]
        public void CreateContainer_AddsAContainer_AndRefusesOneThatExists()
        {
            string cs = NewArchive("containers");
            Assert.True(Import(cs, "C001", "FT 1", Doc("containers.txt")));

            // The first call creates C002. Repeating it with the same correlation ID returns false
            // instead of throwing.
            Assert.True(_services.CreateContainer(0, cs, Store, "C002", "Cliente 2"));
            Assert.False(_services.CreateContainer(0, cs, Store, "C002", "Cliente 2"));

            Assert.Empty(Items("containers", "C002"));
            // Two containers: C001 from the import and the empty C002.
            Assert.Equal(2, _f.Call("containers", "CDOC_GetContainers", "@StoreGUID", StoreGUID("containers")).Count);
        }

        [Fact]
        public void CreateContainer_OnANeverUsedStore_AddsItAtTheFirstCall()
        {
            string cs = NewArchive("newstore");
            // No import has touched this store yet, so the call has to add the store as well;
            // Items can only find C001 if CDOC_FindStore finds the store.
            Assert.True(_services.CreateContainer(0, cs, Store, "C001", "Cliente 1"));
            Assert.Empty(Items("newstore", "C001"));
        }

        [Fact]
        public void UpdateItemCorrelationID_ChangesOnlyTheNamedItems_AndLogsIt()
        {
            string cs = NewArchive("rename");
            Assert.True(Import(cs, "C001", "FT 1", Doc("r1.txt")));
            Assert.True(Import(cs, "C001", "FT 1", Doc("r2.txt")));
            Assert.True(Import(cs, "C001", "FT 2", Doc("r3.txt")));
            Assert.True(Import(cs, "C002", "FT 1", Doc("r4.txt")));

            // Only the two "FT 1" items of C001 change. C001's "FT 2" and C002's "FT 1" keep their
            // IDs, and the update log has one entry for each renamed item, carrying the new ID.
            Assert.True(_services.UpdateItemCorrelationID(0, cs, Store, "C001", "FT 1", "FT 9"));

            Assert.Equal(new[] { "FT 2", "FT 9", "FT 9" }, CorrelationIDs(Items("rename", "C001")));
            Assert.Equal(new[] { "FT 1" }, CorrelationIDs(Items("rename", "C002")));
            Assert.Equal(new[] { "FT 9", "FT 9" }, CorrelationIDs(Log("rename", "C001", false, true, false)));
        }

        [Fact]
        public void RemoveItems_RemovesOnlyTheNamedItems_AndLogsIt()
        {
            string cs = NewArchive("removeitems");
            Assert.True(Import(cs, "C001", "FT 1", Doc("i1.txt")));
            Assert.True(Import(cs, "C001", "FT 2", Doc("i2.txt")));
            Assert.True(Import(cs, "C001", "FT 2", Doc("i3.txt")));
            Assert.True(Import(cs, "C002", "FT 2", Doc("i4.txt")));

            // Both "FT 2" items in C001 go, while C002's "FT 2" stays. The deletion log still
            // lists the removed items under their IDs.
            Assert.True(_services.RemoveItems(0, cs, Store, "C001", "FT 2"));

            Assert.Equal(new[] { "FT 1" }, CorrelationIDs(Items("removeitems", "C001")));
            Assert.Equal(new[] { "FT 2" }, CorrelationIDs(Items("removeitems", "C002")));
            Assert.Equal(new[] { "FT 2", "FT 2" }, CorrelationIDs(Log("removeitems", "C001", false, false, true)));
        }

        [Fact]
        public void RemoveContainer_RemovesIt()
        {
            string cs = NewArchive("removecontainer");
            Assert.True(Import(cs, "C001", "FT 1", Doc("c1.txt")));
            Assert.True(_services.CreateContainer(0, cs, Store, "C002", "Cliente 2"));

            Assert.True(_services.RemoveContainer(0, cs, Store, "C001"));

            // Null shows the container itself is gone. C002, which never had items, must still
            // exist.
            Assert.Null(Items("removecontainer", "C001"));
            Assert.NotNull(Items("removecontainer", "C002"));
        }

        [Fact]
        public void CopyStoreContainers_AndCopyStoreItems_CopyIntoTheSecondDatabase()
        {
            string cs = NewArchive("source");
            NewArchive("copyall");
            NewArchive("copysome");
            Assert.True(Import(cs, "C001", "FT 1", Doc("k1.txt")));
            Assert.True(Import(cs, "C001", "FT 2", Doc("k2.txt")));
            Assert.True(Import(cs, "C002", "FT 1", Doc("k3.txt")));

            // The target is given as the bare database name NewArchive used, while the source is a
            // full connection string.
            Assert.True(_services.CopyStoreContainers(0, cs, "copyall", Store));
            // Only C001's "FT 2" items are copied, so "copysome" gets C001 with one row and no
            // C002 at all.
            Assert.True(_services.CopyStoreItems(0, cs, "copysome", Store, "C001", "FT 2"));

            Assert.Equal(new[] { "FT 1", "FT 2" }, CorrelationIDs(Items("copyall", "C001")));
            Assert.Equal(new[] { "FT 1" }, CorrelationIDs(Items("copyall", "C002")));
            var copied = Assert.Single(Items("copysome", "C001"));
            Assert.Equal("FT 2", copied["CorrelationID"]);
            // The copied contents are compared with the file on disk in the fixture's folder,
            // which shows the document bytes travelled too and not just the row.
            Assert.Equal(File.ReadAllBytes(Path.Combine(_f.Folder, "k2.txt")),
                (byte[])Assert.Single(_f.Call("copysome", "CDOC_GetContents", "@ItemGUID", copied["GUID"].ToString()))["DocContents"]);
            Assert.Null(Items("copysome", "C002"));
        }

        [Fact]
        public void CallsNamingAnUnknownContainer_ReturnFalse()
        {
            string cs = NewArchive("unknown");
            NewArchive("unknowncopy");
            Assert.True(Import(cs, "C001", "FT 1", Doc("u1.txt")));

            Assert.False(_services.RemoveContainer(0, cs, Store, "C999"));
            Assert.False(_services.RemoveItems(0, cs, Store, "C999", "FT 1"));
            Assert.False(_services.UpdateItemCorrelationID(0, cs, Store, "C999", "FT 1", "FT 2"));
            // The item ID is null here, and the call still returns false because the container is
            // unknown.
            Assert.False(_services.CopyStoreItems(0, cs, "unknowncopy", Store, "C999", null));
        }

        [Fact]
        public void ViewStore_WithAWrongKey_IsRefusedWithoutAWindow()
        {
            string cs = NewArchive("view");
            Assert.True(Import(cs, "C001", "FT 1", Doc("v1.txt")));

            // A locked instance refuses the call with the unlock message (a failed call for a COM host).
            var refused = Assert.Throws<SystemException>(() => _services.ViewStore(0, cs, Store, "Loja"));

            // The refusal is recognized by a word of its message. No form may be left open
            // afterwards, which shows the call stopped before building its window.
            Assert.Contains("desbloqueado", refused.Message);
            Assert.Empty(Application.OpenForms.Cast<Form>());
        }

        static byte[] Png()
        {
            // A real 300 by 200 PNG in a single solid colour gives the import a decodable picture
            // for the thumbnail check.
            using (var bitmap = new Bitmap(300, 200))
            using (var g = Graphics.FromImage(bitmap))
            using (var data = new MemoryStream())
            {
                g.Clear(Color.SteelBlue);
                bitmap.Save(data, ImageFormat.Png);
                return data.ToArray();
            }
        }
    }
}
