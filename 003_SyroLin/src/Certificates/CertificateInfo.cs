/*
 * Shows one certificate in a dialog, either from a given certificate object or by serial number
 * lookup. For the lookup, a hex serial is turned into bytes and searched in the local machine "MY"
 * store. Both public constructors first run the private one, which builds the form. They then set
 * Certificate, which updates the title and passes the certificate to the Details control. When no
 * certificate is found, the title says so and Details gets null.
 */
using System.Drawing;
using System.Windows.Forms;

using SBUtils;
using SBWinCertStorage;
using SBCustomCertStorage;
using SBX509;

namespace SyroLin.Certificates
{
    internal partial class CertificateInfo : Form
    {
        private CertificateInfo()
        {
            InitializeComponent();
            BuildInterface();
        }

        public CertificateInfo(TElX509Certificate certificate) 
            : this()
        {
            Certificate = certificate;
        }

        public CertificateInfo(string serialNumber)
            : this()
        {
            // A serial that matches nothing leaves Certificate null, and the setter then shows the
            // not-found title.
            Certificate = GetMYCertificate(serialNumber);
        }

        private TElX509Certificate Certificate
        {
            get
            {
                return Details.Certificate;
            }
            set
            {
                if (value != null)
                {
                    // Title shows the serial as uppercase hex, for example bytes {0x0A, 0x1B}
                    // become "Certificado: 0A1B".
                    Text = string.Format("Certificado: {0}", Utils.Bytes2Hex(value.SerialNumber));
                } else {
                    Text = "Certificado não encontrado!";
                }
                Details.Certificate = value;
            }
        }

        private void BuildInterface()
        {
            MinimumSize = Size;
        }

        private TElX509Certificate GetMYCertificate(string serialNumber)
        {
            TElWinCertStorage Storage = new SBWinCertStorage.TElWinCertStorage();
            TElCertificateLookup Lookup = new TElCertificateLookup();

            // BeginUpdate batches the store-list changes. The finally block makes sure EndUpdate
            // runs even if Clear or Add throws.
            Storage.SystemStores.BeginUpdate();
            Storage.AccessType = TSBStorageAccessType.atLocalMachine;
            try
            {
                Storage.SystemStores.Clear();
                Storage.SystemStores.Add("MY");
            }
            finally
            {
                Storage.SystemStores.EndUpdate();
            }

            Lookup.Criteria = (int)LookupCriteria.SerialNumber;
            // The hex text is read two characters at a time, so "0A1B" becomes {0x0A, 0x1B}.
            Lookup.SerialNumber = Utils.Hex2Bytes(serialNumber);

            // FindFirst returns the index of the first match, or a negative value when nothing
            // matches.
            int Pos = Storage.FindFirst(Lookup);

            if ((Pos >= 0))
            {
                return Storage.get_Certificates(Pos);
            }
            else
            {
                return null;
            }
        }
    }
}
