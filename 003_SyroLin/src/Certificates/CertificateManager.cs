/*
 * Lets COM clients choose, import and view certificates through ICertificateManager, using Windows
 * Forms dialogs backed by a CertificateStoreManager. Choosing opens a CertificateList dialog that
 * fills itself with local-machine certificates of the requested key usage when it is shown, and
 * again after each confirmed import. Choose and import both return the picked certificate's serial
 * number as the hex produced by Bytes2Hex, or an empty string when the dialog is not confirmed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SBUtils;
using System.Data.SqlClient;
using SBX509;
using SyroLin.Certificates;
using SBWinCertStorage;


namespace SyroLin.Certificates
{
    /// <summary>
    /// Each value is a single bit, so usages can be OR-ed together; the value is cast straight to
    /// the lookup's KeyUsage integer.
    /// </summary>
    [Guid("5A632070-0101-DBFC-AF17-96FE89A3CABD")]
    public enum KeyUsage
    {
        DigitalSignature = 1,
        NonRepudiation =2,
        KeyEncipherment =4,
        DataEncipherment = 8,
        KeyAgreement = 16,
        KeyCertSign =32,
        CRLSign=64,
        EncipherOnly=128,
        DecipherOnly=256
    }

    [Guid("5A632070-0101-2D56-48A0-7EC8A1744CAC")]
    public enum LookupCriteria
    {
        Issuer = 1,
        Subject=2,
        Validity=4,
        PublicKeyAlgorithm=8,
        SignatureAlgorithm=16,
        PublicKeySize=32,
        AuthorityKeyIdentifier=64,
        SubjectKeyIdentifier=128,
        KeyUsage=256,
        Email=512,
        SerialNumber=1024,
        PublicKeyHash=2048,
        CertificateHash=4096
    }
    
    /// <summary>
    /// Default COM interface of CertificateManager; both pickers return "" when cancelled.
    /// </summary>
    [Guid("5A632070-0101-F300-7193-2A980A410D34")]
    public interface ICertificateManager
    {
        string ChooseCertificateByKeyUsage(KeyUsage keyUsages);
        string ImportCertificate();
        void ShowCertificateInfo(string serialNumber);

    }

    /// <summary>
    /// ClassInterfaceType.None together with ComDefaultInterface means COM clients see only
    /// ICertificateManager's members, and the ProgId allows creation by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("5A632070-0101-68F9-3D09-6BE2D1621394")]
    [ProgId("SyroLin10.CertificateManager")]
    [ComDefaultInterface(typeof(ICertificateManager))]
    public class CertificateManager : ICertificateManager
    {
        private CertificateStoreManager _StoreManager = new CertificateStoreManager();

        /// <summary>
        /// Sets the SecureBlackbox license key through __Global each time an instance is created.
        /// </summary>
        public CertificateManager()
        {
            __Global.SetLicenseKey("YOUR-SECUREBLACKBOX-LICENSE-KEY");
        }

        /// <summary>
        /// Always searches the local-machine store, whatever key usage is requested, and returns ""
        /// when the dialog closes without OK.
        /// </summary>
        public string ChooseCertificateByKeyUsage(KeyUsage keyUsage)
        {
            CertificateList List = new CertificateList();
            // The list is loaded in Shown, so it fills once the dialog is on screen. Clearing
            // first keeps entries from being duplicated.
            List.Shown += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    IList<TElX509Certificate> certs = _StoreManager.GetCertificatesByKeyUsage(CertificateStoreManager.CertificateStores.LocalMachine, keyUsage);                    
                    List.Certificates.Clear();
                    foreach (TElX509Certificate cert in certs)
                    {
                        List.Certificates.Add(cert);
                    }
                }
                );

            // After a confirmed import the list is rebuilt from the store, so the new certificate
            // appears only if it carries the requested usage.
            List.ImportCertificate+= new EventHandler(
                (object sender, EventArgs e) =>
                {
                    using (ImportCertificate dialog = new ImportCertificate())
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        IList<TElX509Certificate> certs = _StoreManager.GetCertificatesByKeyUsage(CertificateStoreManager.CertificateStores.LocalMachine, keyUsage);
                        List.Certificates.Clear();
                        foreach (TElX509Certificate certificate in certs)
                        {
                            List.Certificates.Add(certificate);
                        }
                        List.ReloadCertificates();
                    }
                }
                );
            // Each dialog is disposed once it has answered.
            using (List)
            if (List.ShowDialog() == DialogResult.OK)
            {
                return Utils.Bytes2Hex(List.SelectedCertificate.SerialNumber);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the serial only when the dialog reports OK and produced a certificate.
        /// </summary>
        public string ImportCertificate()
        {
            using (ImportCertificate dialog = new ImportCertificate())
            if (dialog.ShowDialog() == DialogResult.OK && dialog.Certificate != null)
            {
                return Utils.Bytes2Hex(dialog.Certificate.SerialNumber);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Passes the serial string unchanged to a modal CertificateInfo dialog and returns
        /// nothing.
        /// </summary>
        public void ShowCertificateInfo(string serialNumber)
        {
            using (CertificateInfo info = new CertificateInfo(serialNumber))
                info.ShowDialog();
        }

        private void List_Shown(object sender, EventArgs e)
        {
            CertificateList list = (CertificateList)sender;
            TElWinCertStorage storage = new TElWinCertStorage();
            storage.AccessType = TSBStorageAccessType.atLocalMachine;
            storage.SystemStores.Add("MY");
            for (int i = 0; i < storage.Count; )
            {
                TElX509Certificate cert = new TElX509Certificate();
                storage.get_Certificates(i++).Clone(cert, false);
                list.Certificates.Add(cert);
            }
        }


    
    }
}
