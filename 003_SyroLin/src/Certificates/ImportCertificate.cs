/*
 * Asks for a certificate file (PFX, PEM or SPC) and its password and imports it into the local
 * machine "MY" store through CertificateStoreManager. The messages of the exceptions the import
 * raises are shown and the dialog stays open; a successful import sets Certificate and closes the
 * dialog with OK.
 */
using System;
using System.Windows.Forms;

using SBX509;

namespace SyroLin.Certificates
{
    internal partial class ImportCertificate : Form
    {
        private TElX509Certificate _Certificate;

        public ImportCertificate()
        {
            InitializeComponent();
            MinimumSize = Size;
        }

        /// <summary>
        /// The certificate imported, or null until an import succeeds.
        /// </summary>
        public TElX509Certificate Certificate
        {
            get
            {
                return _Certificate;
            }
        }

        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Certificados (*.pfx;*.p12;*.pem;*.cer;*.crt;*.spc;*.p7b)|*.pfx;*.p12;*.pem;*.cer;*.crt;*.spc;*.p7b|Todos os ficheiros (*.*)|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    TextFileName.Text = dialog.FileName;
                }
            }
        }

        private void ButtonConfirm_Click(object sender, EventArgs e)
        {
            try
            {
                _Certificate = new CertificateStoreManager().AddCertificateFromFile(CertificateStoreManager.CertificateStores.LocalMachine, TextFileName.Text, TextPassword.Text);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
