/*
 * Shows a modal picker that lists certificates in a tree and returns the one the user confirms.
 * Callers fill the list from Certificates before showing the form, because OnShown rebuilds the
 * tree from that list. Each tree node carries its certificate in Tag. AfterSelect uses that Tag
 * both to show the certificate in Details and to enable Confirm. The Confirm and Cancel handlers
 * then set SelectedCertificate, which the caller reads after the dialog closes. The Import button
 * raises ImportCertificate. A handler can add to Certificates and call ReloadCertificates to
 * refresh the tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using SBUtils;
using SBWinCertStorage;
using SBCustomCertStorage;
using SBX509;

namespace SyroLin.Certificates
{
    internal partial class CertificateList : Form
    {
        /// <summary>
        /// Delegate behind ImportCertificate. It stays null until a handler subscribes, and
        /// ButtonImport_Click checks for that.
        /// </summary>
        private EventHandler ImportCertificateEvent;
        /// <summary>
        /// The Synchronized accessors lock on the instance, so threads that subscribe or
        /// unsubscribe at the same time do not lose handlers.
        /// </summary>
        public event EventHandler ImportCertificate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ImportCertificateEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ImportCertificateEvent -= value; }
        }
        
        /// <summary>
        /// Lista de certificados. 
        /// </summary>
        private List<TElX509Certificate> _Certificates = new List<TElX509Certificate>();
        
        /// <summary>
        /// Armazena o certificado escolhido.
        /// </summary>
        private TElX509Certificate _Certificate;

        /// <summary>
        /// Cria uma nova janela da interface de gerenciamento de certificados.
        /// </summary>
        public CertificateList()
        {
            InitializeComponent();
            BuildInterface();
        }
        
        /// <summary>
        /// Propriedade retorna a lista de certificados.
        /// </summary>
        public List<TElX509Certificate> Certificates
        {
            // Returns the live list, not a copy. Changes made by callers show up at the next
            // ReloadCertificates.
            get
            {
                return _Certificates;
            }
        }

        /// <summary>
        /// Propriedade que retorna o certificado escolhido pelo usuário.
        /// </summary>
        public TElX509Certificate SelectedCertificate
        {
            get
            {
                // Stays null until Confirm is clicked. Cancel resets it to null.
                return _Certificate;
            }
        }

        public void ReloadCertificates()
        {
            // Node 0 is the "Certificados" root created by the designer. Only its children are
            // rebuilt, so the root survives every reload.
            CertificatesTree.Nodes[0].Nodes.Clear();
            foreach (TElX509Certificate cert in _Certificates)
            {
                string certname = GetCertDisplayName(cert);
                // Image index 3 is used as both the normal and the selected image, so the
                // certificate icon does not change on selection.
                TreeNode node = new TreeNode(certname, 3, 3);
                node.Tag = cert;
                CertificatesTree.Nodes[0].Nodes.Add(node);
            }
            CertificatesTree.Nodes[0].Expand();
            // The root has no Tag, so selecting it makes AfterSelect disable Confirm until a
            // certificate node is picked.
            CertificatesTree.SelectedNode = CertificatesTree.Nodes[0];
        }

        /// <summary>
        /// Uses the subject common name, falling back to the organization when the name is empty.
        /// Any exception from reading the subject yields "", so one bad certificate cannot stop the
        /// tree from loading.
        /// </summary>
        private static string GetCertDisplayName(TElX509Certificate Cert)
        {
            string name = null;
            try
            {
                name = Cert.SubjectName.CommonName;
                if (name == "")
                {
                    name = Cert.SubjectName.Organization;
                }
            }
            catch
            {
                name = "";
            }
            return name;
        }

        private void BuildInterface()
        {
            // The designer size becomes the smallest allowed size, so resizing can only grow the
            // window.
            MinimumSize = this.Size;

            this.ButtonConfirm.Click += new EventHandler(this.ButtonConfirm_Click);
            this.ButtonCancel.Click += new EventHandler(this.ButtonCancel_Click);
            this.ButtonImport.Click += new EventHandler(this.ButtonImport_Click);
        }

        private void CertificatesTree_AfterSelect(System.Object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Only nodes whose Tag holds a certificate enable Confirm. This keeps
            // ButtonConfirm_Click's cast from ever seeing the root node.
            if(CertificatesTree.SelectedNode != null && CertificatesTree.SelectedNode.Tag is TElX509Certificate)
            {
                Details.Certificate = (TElX509Certificate)CertificatesTree.SelectedNode.Tag;
                ButtonConfirm.Enabled = true;
            }else
            {
                ButtonConfirm.Enabled = false;
            }
        }
        private void CertificatesTree_BeforeCollapse(System.Object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            // Cancelling every collapse keeps the root open. The designer also hides the
            // plus/minus glyphs.
            e.Cancel = true;
        }

        private void ButtonImport_Click(object sender, EventArgs e)
        {
            // With no subscribers the click does nothing.
            if (ImportCertificateEvent != null)
            {
                ImportCertificateEvent(sender, e);
            }
        }
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.Cancel, so the form closes after the
            // selection is cleared.
            _Certificate = null;
        }
        private void ButtonConfirm_Click(object sender, EventArgs e)
        {
            // Runs only while Confirm is enabled, which AfterSelect allows only for certificate
            // nodes. The designer's DialogResult.OK then closes the form.
            _Certificate = (TElX509Certificate)CertificatesTree.SelectedNode.Tag;
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The tree is filled at show time rather than in the constructor, so certificates
            // added to Certificates after construction still appear.
            ReloadCertificates();
        }
   }
}
