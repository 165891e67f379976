/*
 * Signs and validates PDF files with iTextSharp. Signing looks the certificate up by its hex serial
 * number in the local machine "MY" store, takes its private key, and adds a signature to the file
 * in place (as an incremental update, so earlier signatures stay valid). Validation reports whether
 * the file carries signatures, every one of them verifies, and the last one covers the whole file
 * (nothing was appended after it).
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

using SBCustomCertStorage;
using SBWinCertStorage;
using SBX509;
using SyroLin.Certificates;

namespace SyroLin
{
    internal class PDFSecurity : DocumentSecurity
    {
        /// <summary>
        /// A serial that matches no certificate with a private key raises DocumentSecurityException
        /// and leaves the file untouched.
        /// </summary>
        public override bool PKISign(string documentPath, string certSerialNumber)
        {
            TElX509Certificate certificate = GetMYCertificate(certSerialNumber);
            if (certificate == null || !certificate.PrivateKeyExists)
            {
                throw new DocumentSecurityException(string.Format("Certificado não encontrado: {0}", certSerialNumber));
            }

            // The certificate and its key pass to iTextSharp through a PFX held in memory.
            byte[] pfx = null;
            int size = 0;
            certificate.SaveToBufferPFX(ref pfx, ref size, "");
            pfx = new byte[size];
            certificate.SaveToBufferPFX(ref pfx, ref size, "");
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.Load(new MemoryStream(pfx, 0, size), new char[0]);
            string alias = store.Aliases.First(a => store.IsKeyEntry(a));
            ICipherParameters key = store.GetKey(alias).Key;
            X509Certificate[] chain = store.GetCertificateChain(alias).Select(e => e.Certificate).ToArray();

            PdfReader reader = new PdfReader(File.ReadAllBytes(documentPath));
            try
            {
                using (FileStream output = new FileStream(documentPath, FileMode.Create))
                {
                    PdfStamper stamper = PdfStamper.CreateSignature(reader, output, '\0', null, true);
                    stamper.SignatureAppearance.SetCrypto(key, chain, null, PdfSignatureAppearance.WincerSigned);
                    stamper.Close();
                }
            }
            finally
            {
                reader.Close();
            }
            return true;
        }

        public override bool PKIValidate(string documentPath)
        {
            PdfReader reader = new PdfReader(documentPath);
            try
            {
                AcroFields fields = reader.AcroFields;
                IList<string> names = fields.GetSignatureNames();
                if (names.Count == 0)
                {
                    return false;
                }
                foreach (string name in names)
                {
                    if (!fields.VerifySignature(name).Verify())
                    {
                        return false;
                    }
                }
                return fields.SignatureCoversWholeDocument(names[names.Count - 1]);
            }
            finally
            {
                reader.Close();
            }
        }

        private static TElX509Certificate GetMYCertificate(string serialNumber)
        {
            TElWinCertStorage Storage = new TElWinCertStorage();
            Storage.AccessType = TSBStorageAccessType.atLocalMachine;
            Storage.SystemStores.Add("MY");

            TElCertificateLookup Lookup = new TElCertificateLookup();
            Lookup.Criteria = (int)LookupCriteria.SerialNumber;
            Lookup.SerialNumber = Utils.Hex2Bytes(serialNumber);

            int Pos = Storage.FindFirst(Lookup);
            return Pos >= 0 ? Storage.get_Certificates(Pos) : null;
        }
    }
}
