// Tests for 003_SyroLin through CertificateManager and PDFSigner, as a host uses them. Each test
// gets its own certificate store folder (SECUREBLACKBOX_CERTSTORE) and makes its certificates with
// openssl; dialogs are driven and closed from a Windows Forms timer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SyroLin;
using SyroLin.Certificates;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyroLin.Tests
{
    public class SyroLinTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temp folder, and Dispose removes it together with the
        /// store and every file openssl wrote there.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "syrolin-" + Guid.NewGuid().ToString("N"));

        public SyroLinTests()
        {
            Directory.CreateDirectory(_dir);
            // The certificate store is placed inside the test folder, so stores never carry over
            // between tests.
            Environment.SetEnvironmentVariable("SECUREBLACKBOX_CERTSTORE", Path.Combine(_dir, "store"));
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ImportPfxAndPem_PutsEachInStoreAndReturnsSerial()
        {
            string pfx = MakePfx(), pem = MakePem();
            CertificateManager manager = new CertificateManager();

            // The returned serials match the -set_serial values that MakePfx and MakePem pass to
            // openssl.
            Assert.Equal("5A01", Drive(() => manager.ImportCertificate(), form => FillImport(form, pfx, "segredo")));
            Assert.Equal("5A02", Drive(() => manager.ImportCertificate(), form => FillImport(form, pem, "")));
            // Each imported certificate adds one file to the store's LocalMachine\MY folder, so
            // two imports leave two files.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(_dir, "store", "LocalMachine", "MY")).Length);
        }

        [Theory]
        [InlineData("errada", "A chave especificada está errada. Não é possível desencriptar o certificado")]
        [InlineData(null, "O ficheiro não contem nenhum certificado")]
        public void ImportFailure_ShowsItsMessage_AndAddsNothing(string password, string expected)
        {
            // A PFX with a wrong password, or a file that is no PFX, PEM or SPC.
            string file = password != null ? MakePfx() : Path.Combine(_dir, "nota.txt");
            if (password == null)
                File.WriteAllText(file, "sem certificado");
            string message = null;
            Form import = null;
            // The handler runs once per dialog. The first dialog is the import form and is filled
            // in; the second is the error message box opened by its confirm click.
            string serial = Drive(() => new CertificateManager().ImportCertificate(), form =>
            {
                if (import == null)
                {
                    import = form;
                    FillImport(form, file, password ?? "");
                }
                else
                {
                    // Mono's MessageBox is a Form that keeps its text in a private field.
                    message = string.Join("|", form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form)));
                    // The message box is closed first. Cancel on the import dialog is posted with
                    // BeginInvoke so it runs after this timer tick rather than inside the handler.
                    form.Close();
                    import.BeginInvoke(new Action(() => Click(import, "ButtonCancel")));
                }
            });
            Assert.Contains(expected, message);
            // A cancelled import returns an empty serial.
            Assert.Equal("", serial);
            // Even the store folder must be missing, not just empty.
            Assert.False(Directory.Exists(Path.Combine(_dir, "store", "LocalMachine", "MY")));
        }

        [Fact]
        public void ChooseByDigitalSignature_ListsOnlyThoseEvenOfOneName_AndReturnsChosenSerial()
        {
            // The store now holds 5A01 (digital signature and non-repudiation) and 5A02 (key
            // encipherment only).
            Import(MakePfx(), "segredo");
            Import(MakePem(), "");
            // A renewed certificate: the same common name, another serial.
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout c.key -out c.crt -days 30 -set_serial 0x5A03 -subj \"/CN=Assinante Teste\" -addext keyUsage=digitalSignature");
            OpenSsl("pkcs12 -export -inkey c.key -in c.crt -out c.pfx -passout pass:segredo");
            // With 5A03 the store has two digital-signature certificates that share the "Assinante
            // Teste" name.
            Import(Path.Combine(_dir, "c.pfx"), "segredo");
            CertificateManager manager = new CertificateManager();
            List<string> listed = null;

            // The dialog opens twice, choosing the first and then the second listed node. Listed
            // keeps the node texts from the last opening.
            string[] chosen = new[] { 0, 1 }.Select(i => Drive(() => manager.ChooseCertificateByKeyUsage(KeyUsage.DigitalSignature), form =>
            {
                TreeView tree = (TreeView)form.Controls.Find("CertificatesTree", true)[0];
                listed = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToList();
                tree.SelectedNode = tree.Nodes[0].Nodes[i];
                Click(form, "ButtonConfirm");
            })).ToArray();
            string cancelled = Drive(() => manager.ChooseCertificateByKeyUsage(KeyUsage.DigitalSignature), form => Click(form, "ButtonCancel"));

            // The key-encipherment certificate is filtered out, and both certificates named
            // "Assinante Teste" are listed.
            Assert.Equal(new[] { "Assinante Teste", "Assinante Teste" }, listed);
            // The chosen serials are sorted before comparing, so the test does not depend on the
            // order the dialog lists them in.
            Assert.Equal(new[] { "5A01", "5A03" }, chosen.OrderBy(c => c));
            // Cancelling the chooser returns an empty serial.
            Assert.Equal("", cancelled);
        }

        [Fact]
        public void ShowCertificateInfo_ShowsSubjectAndExtensions_OrNotFound()
        {
            Import(MakePfx(), "segredo");
            CertificateManager manager = new CertificateManager();
            string title = null, notFound = null;
            Dictionary<string, string> fields = null;

            // ShowCertificateInfo returns nothing, so the call is wrapped to return "" for Drive.
            // Each dialog is closed after it is read so the call can return.
            Drive(() => { manager.ShowCertificateInfo("5A01"); return ""; }, form =>
            {
                title = form.Text;
                // The FieldList rows become a map from field name (first column) to its value
                // (second column).
                fields = ((ListView)form.Controls.Find("FieldList", true)[0]).Items.Cast<ListViewItem>()
                    .ToDictionary(i => i.Text, i => i.SubItems[1].Text);
                form.Close();
            });
            // 0BAD was never imported, so a not-found window opens instead and its title is
            // captured.
            Drive(() => { manager.ShowCertificateInfo("0BAD"); return ""; }, form => { notFound = form.Text; form.Close(); });

            Assert.Equal("Certificado: 5A01", title);
            Assert.Equal("CN=Assinante Teste, O=SyroLin", fields["Requerente"]);
            // These values come from the extensions that MakePfx passes to openssl.
            Assert.Equal("Digital signature, Non-repudation", fields["Utilização da chave"]);
            Assert.Equal("RFC822 Name=assinante@example.com", fields["Nome alternativo do requerente"]);
            Assert.Equal("URI=http://ocsp.example.com,http://ca.example.com/ca.crt; Access Method=1.3.6.1.5.5.7.48.1, 1.3.6.1.5.5.7.48.2",
                fields["Acesso às informações da autoridade"]);
            Assert.Equal("Certificado não encontrado!", notFound);
        }

        [Fact]
        public void SignThenValidate_IsValid_AndChangedOrAppendedCopyIsNot()
        {
            Import(MakePfx(), "segredo");
            string pdf = MakePdf();
            PDFSigner signer = new PDFSigner();

            Assert.True(signer.Sign(pdf, "5A01"));
            Assert.True(signer.Validate(pdf));

            string changed = Path.Combine(_dir, "changed.pdf");
            byte[] bytes = File.ReadAllBytes(pdf);
            // "Amostra" is the document title that MakePdf stores in the file's metadata.
            // Replacing its first byte with 'E' changes the content without shifting any byte
            // offset.
            int at = IndexOf(bytes, Encoding.ASCII.GetBytes("Amostra"));
            bytes[at] = (byte)'E';
            File.WriteAllBytes(changed, bytes);
            Assert.False(signer.Validate(changed));

            // An incremental update appended after signing leaves the signature's own range intact.
            string appended = Path.Combine(_dir, "appended.pdf");
            using (FileStream output = File.Create(appended))
            {
                // The stamper opens in append mode, so the original bytes stay as they are and the
                // new rectangle is written after them as an incremental update.
                PdfStamper stamper = new PdfStamper(new PdfReader(pdf), output, '\0', true);
                stamper.GetOverContent(1).Rectangle(100, 100, 50, 50);
                stamper.GetOverContent(1).Fill();
                stamper.Close();
            }
            // The appended copy must fail validation, so a signature that no longer covers the
            // whole file is rejected.
            Assert.False(signer.Validate(appended));
        }

        [Fact]
        public void SignWithUnknownSerial_DoesNotSign()
        {
            Import(MakePfx(), "segredo");
            string pdf = MakePdf();
            byte[] before = File.ReadAllBytes(pdf);
            PDFSigner signer = new PDFSigner();

            // Signing with a serial missing from the store must throw and leave the file
            // byte-for-byte unchanged. The file must then also fail validation because it has no
            // signature.
            Assert.Throws<DocumentSecurityException>(() => signer.Sign(pdf, "0BAD"));
            Assert.Equal(before, File.ReadAllBytes(pdf));
            Assert.False(signer.Validate(pdf));
        }

        // Runs call (which shows modal dialogs) while a timer hands each new dialog, once it has
        // been on screen for a tick, to act. Whatever is still open after 20 s is closed.
        private static string Drive(Func<string> call, Action<Form> act)
        {
            // A form is acted on only on the second tick it is found on top, after Add has already
            // returned false once, so it has been shown for at least one 150 ms interval. The
            // handled set ensures each form is acted on once.
            HashSet<Form> seen = new HashSet<Form>(), handled = new HashSet<Form>();
            Stopwatch clock = Stopwatch.StartNew();
            using (Timer timer = new Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    // The topmost dialog is taken to be the last visible form in
                    // Application.OpenForms.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    if (clock.Elapsed.TotalSeconds > 20)
                    {
                        // After 20 s every open form is closed, which ends the modal dialogs so
                        // call can return and the test fails instead of hanging.
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                            f.Close();
                    }
                    else if (top != null && !handled.Contains(top) && !seen.Add(top))
                    {
                        handled.Add(top);
                        act(top);
                    }
                };
                timer.Start();
                // The call runs on this thread, and its modal loops process the timer ticks that
                // drive the dialogs.
                return call();
            }
        }

        private static void FillImport(Form form, string file, string password)
        {
            // The controls are searched by name through all nested containers. Indexing the
            // results throws if a name is missing.
            form.Controls.Find("TextFileName", true)[0].Text = file;
            form.Controls.Find("TextPassword", true)[0].Text = password;
            // Clicked later, so a message box opened by the click runs outside this timer tick.
            form.BeginInvoke(new Action(() => Click(form, "ButtonConfirm")));
        }

        private static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();
        }

        // Puts a certificate file into the store through the import dialog.
        private void Import(string file, string password)
        {
            // Each import uses a new CertificateManager, and the store it writes to is the test's
            // own folder.
            Drive(() => new CertificateManager().ImportCertificate(), form => FillImport(form, file, password));
        }

        private string MakePfx()
        {
            // The serial, subject, key usage, e-mail alternative name and
            // authority-information-access URIs set here are exactly what the import and info
            // tests expect to read back.
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout a.key -out a.crt -days 30 -set_serial 0x5A01"
                + " -subj \"/CN=Assinante Teste/O=SyroLin\" -addext \"keyUsage=critical,digitalSignature,nonRepudiation\""
                + " -addext \"subjectAltName=email:assinante@example.com\""
                + " -addext \"authorityInfoAccess=OCSP;URI:http://ocsp.example.com,caIssuers;URI:http://ca.example.com/ca.crt\"");
            // The PFX password "segredo" is the one the tests type into the import dialog.
            OpenSsl("pkcs12 -export -inkey a.key -in a.crt -out a.pfx -passout pass:segredo");
            return Path.Combine(_dir, "a.pfx");
        }

        private string MakePem()
        {
            // Key encipherment only, so this certificate must not be offered when choosing by
            // digital signature.
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout b.key -out b.crt -days 30 -set_serial 0x5A02"
                + " -subj \"/CN=Cifra Teste\" -addext \"keyUsage=keyEncipherment\"");
            string pem = Path.Combine(_dir, "b.pem");
            // The certificate and its unencrypted private key are joined into one PEM file, which
            // is why it imports with an empty password.
            File.WriteAllText(pem, File.ReadAllText(Path.Combine(_dir, "b.crt")) + File.ReadAllText(Path.Combine(_dir, "b.key")));
            return pem;
        }

        private string MakePdf()
        {
            string pdf = Path.Combine(_dir, "amostra.pdf");
            Document document = new Document();
            using (FileStream output = File.Create(pdf))
            {
                // The writer must be attached before Open, and Close writes out the finished PDF
                // before the stream is disposed.
                PdfWriter.GetInstance(document, output);
                document.AddTitle("Amostra");
                document.Open();
                document.Add(new Paragraph("Documento de teste"));
                document.Close();
            }
            return pdf;
        }

        private void OpenSsl(string arguments)
        {
            // Relative file names in the arguments, such as a.key and a.pfx, resolve in the test
            // folder.
            ProcessStartInfo info = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = _dir, UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                // Standard error is read to the end before waiting, which avoids blocking when
                // openssl writes more than the pipe buffer holds. A non-zero exit code fails the
                // test with that output as its message.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, error);
            }
        }

        private static int IndexOf(byte[] data, byte[] part)
        {
            // This checks every start offset where the pattern still fits, so a 7-byte pattern in
            // a 10-byte array tries offsets 0 through 3. It returns the first match, or -1 when
            // there is none.
            for (int i = 0; i + part.Length <= data.Length; i++)
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                    return i;
            return -1;
        }
    }
}
