/*
 * Builds the host's working area inside a shown Form and checks what it displays and forwards.
 * Open creates the container through the host with a fixed temp cache folder, loads the Default
 * page and pumps messages briefly. The tests then walk the control tree with Find, read private
 * fields through TestPaths.GetField and invoke Control's protected input methods by reflection.
 * Printed captures Console output to see the Execute lines the host prints. SignedCopy and the
 * tampered copy build alternative file trees whose folder becomes BaseFilesPath. Every test
 * depends on the current directory that UseShippedTree sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SelteRix.Tests
{
    /// <summary>The Default working area as the example host shows it.</summary>
    public class WorkingAreaTests
    {
        /// <summary>Opens the host's window over the shipped files and loads the Default page.</summary>
        internal static ShellContainer Open(Form form, string user = "maria", string groups = "Users", string baseFilesPath = null, string configFile = null, Size? size = null)
        {
            // Relative file paths used by the shell, such as the "Files" set by hand in the Reset
            // test, resolve against this current directory, so it must be set before the container
            // is created.
            TestPaths.UseShippedTree();
            // The cache folder has a fixed name and is never deleted here, so every test in this
            // class, and every run, shares it.
            ShellContainer container = WorkingAreaHost.Program.CreateContainer(user, groups, Path.Combine(Path.GetTempPath(), "SelteRixTestCache"), configFile: configFile);
            // The override comes after the container is built but before Load, so the page is read
            // from the copy instead of the shipped files.
            if (baseFilesPath != null)
                container.Shell.Context.PathInfo.BaseFilesPath = baseFilesPath;
            container.Dock = DockStyle.Fill;
            form.Size = size ?? new Size(1000, 700);
            form.Controls.Add(container);
            form.Show();
            // An empty page name loads the Default page.
            container.Shell.Load("", false);
            // The condition is always false, so this only pumps the message loop for 300 ms to let
            // the panels lay out and finish their first work before any assertion.
            TestPaths.WaitFor(() => false, 300);
            return container;
        }

        /// <summary>Copies the shipped signed files to a folder of the given name, edits one of them and signs it again.</summary>
        static string SignedCopy(string name, string file, Func<string, string> edit)
        {
            // Each caller passes its own folder name. A leftover folder from an earlier run is
            // deleted first so no stale file mixes in.
            string copy = Path.Combine(Path.GetTempPath(), name), shipped = Path.Combine(TestPaths.SelteRixFolder, "Files", "UI", "WorkingArea");
            if (Directory.Exists(copy)) Directory.Delete(copy, true);
            foreach (string source in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                // Substring drops the shipped prefix and its separator, so
                // ".../WorkingArea/ReportFinderGadget/x.xml" becomes "ReportFinderGadget/x.xml"
                // under copy/UI/WorkingArea. This mirrors the Files layout so the copy can serve
                // as BaseFilesPath.
                string target = Path.Combine(copy, "UI", "WorkingArea", source.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(source, target);
            }
            string edited = Path.Combine(copy, "UI", "WorkingArea", file), text = File.ReadAllText(edited);
            // The edited file must contain the signature marker, because IndexOf returns -1
            // without it and Substring would throw. The old signature and everything after it is
            // dropped before the edit runs.
            text = edit(text.Substring(0, text.IndexOf("<!-- Signature: ")));
            // The new signature is HMAC-SHA256 over the UTF-8 bytes of the edited text.
            // BitConverter gives "AB-CD-…", which becomes "abcd…" once the dashes are removed and
            // the text is lowercased. The result is appended as a trailing comment.
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes("DEMO.PTG")))
                text += "<!-- Signature: " + BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower() + " -->\n";
            File.WriteAllText(edited, text);
            return copy;
        }

        /// <summary>
        /// This is a lazy, depth-first walk. Each child is yielded before its own descendants, and
        /// the root itself is never yielded.
        /// </summary>
        internal static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T) yield return (T)child;
                foreach (T found in Find<T>(child)) yield return found;
            }
        }

        /// <summary>Runs the action while capturing what the host prints, until a line with expected appears.</summary>
        internal static string Printed(Action action, string expected)
        {
            TextWriter old = Console.Out;
            StringWriter output = new StringWriter();
            // The synchronized writer lets output printed from other threads land safely in the
            // buffer. The finally block restores the old writer even when the action throws.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                action();
                // The wait lasts up to 3 s. Whatever was printed is returned even if expected
                // never appeared, so the caller's assertion shows the actual output.
                TestPaths.WaitFor(() => output.ToString().Contains(expected), 3000);
                return output.ToString();
            }
            finally { Console.SetOut(old); }
        }

        static void ClickItem(ProcessFlowDrawingPanel drawing, string commandData)
        {
            // Items are matched by their CommandData through reflection. First throws if no item
            // carries that command.
            object item = ((IEnumerable)TestPaths.GetField(drawing, "_Items")).Cast<object>()
                .First(i => (string)i.GetType().GetProperty("CommandData").GetValue(i) == commandData);
            Func<string, int> get = name => Convert.ToInt32(item.GetType().GetProperty(name).GetValue(item));
            // The event goes to the middle of the item's bounds. For example, Left 10, Width 80,
            // Top 20 and Height 40 give the point (50, 40). It is sent as a move and then a click
            // at the same point, as a real pointer would produce.
            MouseEventArgs at = new MouseEventArgs(MouseButtons.Left, 1, get("Left") + get("Width") / 2, get("Top") + get("Height") / 2, 0);
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(drawing, new object[] { at });
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(drawing, new object[] { at });
        }

        [Fact]
        public void DefaultPageShowsTheProcessFlowAndTheReportTreeWithItsThumbnail()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                ProcessFlowDrawingPanel drawing = Find<ProcessFlowDrawingPanel>(container).Single();
                // Only items whose private _HasIcon is set are counted, and the shipped Default
                // page must have six of them.
                Assert.Equal(6, ((ICollection)TestPaths.GetField(drawing, "_Items")).Cast<object>().Count(i => (bool)TestPaths.GetField(i, "_HasIcon")));
                ReportFinderPanelContainer reports = Find<ReportFinderPanelContainer>(container).Single();
                Assert.Equal(new[] { "Vendas", "Contabilidade" }, reports.Reports.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // The path is the first top menu, then its second child, then that child's first
                // entry, which is a report with an image. Selecting it must load a 160-pixel-wide
                // thumbnail.
                reports.Reports.SelectedNode = reports.Reports.Nodes[0].Nodes[1].Nodes[0];
                Assert.Equal(160, Find<ReportFinderImagePanel>(reports).Single().Image.Width);
            }
        }

        [Fact]
        public void AReportListedInTwoMenusWithItsImageShowsInBothAndItsThumbnail()
        {
            // The edit adds a "Faturas do ano" entry with an Image before "Balancete" in the
            // report finder file and signs the file again. That report then appears in two menus.
            string copy = SignedCopy("SelteRixReportTwice", Path.Combine("ReportFinderGadget", "DEMO.PTG.ReportFinderGadget.xml"), text => text.Replace(
                "<MenuItem Title=\"Balancete\"", "<MenuItem Title=\"Faturas do ano\" CommandData=\"DEMO.Mapa;FaturasEmitidas#ligacao;Imprimir\" Image=\"Faturas\" /><MenuItem Title=\"Balancete\""));
            using (Form form = new Form())
            using (Timer closer = new Timer { Interval = 3000 })
            {
                // A failed page build shows a message box; closing it lets the case fail instead of wait.
                closer.Tick += delegate { foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray()) open.Close(); };
                closer.Start();
                // Open is given the copy's folder, so the shell reads the edited and re-signed
                // file.
                ReportFinderPanelContainer reports = Find<ReportFinderPanelContainer>(Open(form, baseFilesPath: copy)).Single();
                // The added entry must come first in the second top menu, followed by the existing
                // "Balancete".
                Assert.Equal(new[] { "Faturas do ano", "Balancete" }, reports.Reports.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
                reports.Reports.SelectedNode = reports.Reports.Nodes[1].Nodes[0];
                Assert.Equal(160, Find<ReportFinderImagePanel>(reports).Single().Image.Width);
            }
        }

        [Fact]
        public void ClickingAProcessItemAndOpeningAReportReachTheHost()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                ProcessFlowDrawingPanel drawing = Find<ProcessFlowDrawingPanel>(container).Single();
                // The host prints caption, id and data for each Execute. Clicking the item with
                // that CommandData must print its line.
                Assert.Contains("Execute: caption=Fatura id=Vendas.Fatura data=DEMO.Vendas.Fatura",
                    Printed(() => ClickItem(drawing, "DEMO.Vendas.Fatura"), "Fatura"));

                ReportFinderPanelContainer reports = Find<ReportFinderPanelContainer>(container).Single();
                reports.Reports.SelectedNode = reports.Reports.Nodes[0].Nodes[1].Nodes[0];
                Button open = (Button)TestPaths.GetField(reports, "OpenReportButton");
                // A report opened from the finder carries an empty id and its menu item's
                // CommandData as data.
                Assert.Contains("Execute: caption=Faturas emitidas id= data=DEMO.Mapa;FaturasEmitidas;Imprimir",
                    Printed(() => open.PerformClick(), "Faturas"));
            }
        }

        [Fact]
        public void ADisabledProcessItemIsGreyedAndItsClickIsNotForwarded()
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form);
                // The link is disabled through the shell before the drawing is inspected, and the
                // matching item must report Enabled false.
                container.Shell.EnableLink("DEMO.Vendas.Recibo", false);
                ProcessFlowDrawingPanel drawing = Find<ProcessFlowDrawingPanel>(container).Single();
                object item = ((IEnumerable)TestPaths.GetField(drawing, "_Items")).Cast<object>()
                    .First(i => (string)i.GetType().GetProperty("CommandData").GetValue(i) == "DEMO.Vendas.Recibo");
                Assert.False((bool)item.GetType().GetProperty("Enabled").GetValue(item));
                // Nothing is printed for a disabled item, so Printed waits its full 3 s and
                // returns output without "Recibo".
                Assert.DoesNotContain("Recibo", Printed(() => ClickItem(drawing, "DEMO.Vendas.Recibo"), "Recibo"));
                container.Shell.EnableLink("DEMO.Vendas.Recibo", true);
                // Once the link is enabled again, the same click must reach the host.
                Assert.Contains("data=DEMO.Vendas.Recibo", Printed(() => ClickItem(drawing, "DEMO.Vendas.Recibo"), "Recibo"));
            }
        }

        [Fact]
        public void AProcessFlowCollapsedToNoHeightAndShownAgainKeepsItsDiagram()
        {
            using (Form form = new Form())
            {
                ProcessFlowPanelContainer flow = Find<ProcessFlowPanelContainer>(Open(form)).Single();
                ProcessFlowDrawingPanel drawing = Find<ProcessFlowDrawingPanel>(flow).Single();
                // Collapsing the flow to zero height and restoring it must leave the drawing panel
                // still parented to the same container.
                flow.Height = 0;
                flow.Height = 120;
                Assert.Same(flow, drawing.Parent);
            }
        }

        [Fact]
        public void APageLoadedInASmallWindowHasItsPanelsOneBelowTheOther()
        {
            using (Form form = new Form())
            {
                // The window is 500×330. Frames are sorted by name so their order doesn't depend
                // on layout.
                PanelFrame[] frames = Find<PanelFrame>(Open(form, size: new Size(500, 330))).OrderBy(f => f.Name).ToArray();
                Assert.Equal(new[] { "Ciclo de vendas", "Mapas" }, frames.Select(f => f.Name));
                // In a window this small the second frame must start below the first one's bottom.
                // The bounds of both frames form the failure message.
                Assert.True(frames[1].Top > frames[0].Bottom, frames[0].Bounds + " " + frames[1].Bounds);
            }
        }

        [Fact]
        public void AShellWithItsOwnContainerLoadsItsPageAgainAfterReset()
        {
            TestPaths.UseShippedTree();
            // The shell is built directly, without the host, so its application code, file paths
            // and user are set by hand.
            WorkingAreaShell shell = new WorkingAreaShell();
            shell.Context.ApplicationInfo.Code = "DEMO";
            shell.Context.PathInfo.BaseFilesPath = shell.Context.PathInfo.CustomFilesPath = "Files";
            shell.Context.UserInfo.UserName = "maria";
            using (Form form = new Form())
            {
                form.Size = new Size(1000, 700);
                form.Controls.Add(shell.Container);
                form.Show();
                shell.Load("", false);
                // Reset and a second Load must rebuild the same two frames inside the same
                // container, and that container must stay in the form.
                shell.Reset();
                shell.Load("", false);
                Assert.Same(form, shell.Container.Parent);
                Assert.Equal(new[] { "Ciclo de vendas", "Mapas" }, Find<PanelFrame>(shell.Container).Select(f => f.Name));
            }
        }

        [Fact]
        public void DisposingOneShellLeavesTheLocalizedTextsOfAnother()
        {
            using (Form other = new Form())
            using (Form form = new Form())
            {
                // The first shell loads in its own form so that disposing it later can be checked
                // against the second shell.
                Open(other);
                ShellContainer container = Open(form);
                container.Shell.Load("Data", false);
                PanelFrame frame = Find<PanelFrame>(container).Single(f => f.Name == "Vendas por cliente");
                PanelFrame.OnRequestCacheInformation request = (PanelFrame.OnRequestCacheInformation)TestPaths.GetField(frame, "RequestCacheInformation");
                string tip = null;
                // The tooltip text is read through the frame's private delegate. It is retried for
                // up to 20 s until the Data page's panel has cache information.
                Assert.True(TestPaths.WaitFor(() => { request(out tip); return tip != null; }, 20000));
                other.Dispose();
                request(out tip);
                // After the other shell is disposed, this shell's tooltip must still come out in
                // the localized text.
                Assert.StartsWith("Última atualização: ", tip);
            }
        }

        /// <summary>
        /// Groups are passed as a comma-separated string, with or without spaces. Expected panel
        /// titles are listed alphabetically, matching the sort applied below.
        /// </summary>
        [Theory]
        [InlineData("maria", "Users", "Ciclo de vendas,Mapas")]
        [InlineData("joao", "Vendas", "Ciclo de vendas,Tesouraria")]
        [InlineData("rui", "Contabilidade, Tesouraria", "Ciclo de vendas,Mapas,Tesouraria")]
        [InlineData("ana", "Users,Administrators", "Ciclo de vendas,Mapas,Tesouraria")]
        public void PanelsFollowTheirAccessRules(string user, string groups, string expected)
        {
            using (Form form = new Form())
            {
                ShellContainer container = Open(form, user, groups);
                IEnumerable<string> titles = Find<PanelFrame>(container).Select(f => f.Name).OrderBy(t => t);
                Assert.Equal(expected, string.Join(",", titles));
            }
        }

        [Fact]
        public void AFileWhoseSignatureDoesNotMatchShowsTheChecksumErrorInsteadOfThePage()
        {
            string copy = Path.Combine(Path.GetTempPath(), "SelteRixTampered");
            if (Directory.Exists(copy)) Directory.Delete(copy, true);
            string shipped = Path.Combine(TestPaths.SelteRixFolder, "Files", "UI", "WorkingArea");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, "UI", "WorkingArea", file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string shell = Path.Combine(copy, "UI", "WorkingArea", "DEMO.PTG.WorkingAreaShell.xml");
            // The shell file is changed by replacing "maria" with "mallory" but is not signed
            // again, so its stored signature no longer matches its content.
            File.WriteAllText(shell, File.ReadAllText(shell).Replace("\"maria\"", "\"mallory\""));
            using (Form form = new Form())
            {
                ShellContainer container = Open(form, baseFilesPath: copy);
                // No panel frames may be built. The checksum error is attached to ErrorLabel
                // through the container's ErrorProvider, and it must name the failing file.
                Assert.Empty(Find<PanelFrame>(container));
                ErrorProvider errors = (ErrorProvider)TestPaths.GetField(container, "ShellErrorProvider");
                string message = errors.GetError((Control)TestPaths.GetField(container, "ErrorLabel"));
                Assert.StartsWith("O ficheiro de configuração", message);
                Assert.Contains("DEMO.PTG.WorkingAreaShell.xml", message);
            }
        }

        [Fact]
        public void TheHostsStoredPageIsShownAndAStoredErrorShowsTheDefaultPageWithTheChecksumWarning()
        {
            string stored = Path.Combine(Path.GetTempPath(), "SelteRixStoredPage.xml");
            // A stored page with one Tesouraria panel open to the Everyone group is passed as the
            // host's config file, and only that panel must appear.
            File.WriteAllText(stored, "<WorkingAreaShell><WorkingAreas><WorkingArea NavigationBarId=\"Default\"><Pages><Page><Panel><General Name=\"Tesouraria\" Gadget=\"ProcessFlowGadget\" PanelTemplate=\"Tesouraria\" />"
                + "<Accesses><AllowedGroups><Group Name=\"Everyone\" /></AllowedGroups></Accesses></Panel></Page></Pages></WorkingArea></WorkingAreas></WorkingAreaShell>");
            using (Form form = new Form())
                Assert.Equal("Tesouraria", Find<PanelFrame>(Open(form, configFile: stored)).Single().Name);
            // Overwriting the config file with text that is not a valid configuration makes the
            // shell fall back to the shipped Default page and report the signature warning.
            File.WriteAllText(stored, "_ERROR_");
            using (Form form = new Form())
            {
                ShellContainer container = Open(form, configFile: stored);
                Assert.Equal(new[] { "Ciclo de vendas", "Mapas" }, Find<PanelFrame>(container).Select(f => f.Name));
                ErrorProvider errors = (ErrorProvider)TestPaths.GetField(container, "ShellErrorProvider");
                Assert.Equal("A configuração personalizada não tem uma assinatura válida; foi usada a configuração de origem.",
                    errors.GetError((Control)TestPaths.GetField(container, "ErrorLabel")));
            }
        }
    }
}
