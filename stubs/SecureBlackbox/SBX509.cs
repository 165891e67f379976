/*
 * Stands in for SecureBlackbox's SBX509 namespace: TElX509Certificate, an X.509 certificate with
 * its private key when it has one. Loading from PFX, PEM and SPC (PKCS#7) buffers, and saving to
 * PFX, are handed to BouncyCastle; the loaders return SecureBlackbox's codes (0 on success).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBX509Ext;

namespace SBX509
{
    /// <summary>The usual parts of a subject or issuer name; "" where the name has none.</summary>
    public struct TName
    {
        public string CommonName;
        public string Organization;
        public string OrganizationUnit;
        public string Locality;
        public string StateOrProvince;
        public string Country;
        public string EMailAddress;

        internal static TName From(X509Name name)
        {
            TName n = new TName();
            n.CommonName = Part(name, X509Name.CN);
            n.Organization = Part(name, X509Name.O);
            n.OrganizationUnit = Part(name, X509Name.OU);
            n.Locality = Part(name, X509Name.L);
            n.StateOrProvince = Part(name, X509Name.ST);
            n.Country = Part(name, X509Name.C);
            n.EMailAddress = Part(name, X509Name.EmailAddress);
            return n;
        }

        private static string Part(X509Name name, Org.BouncyCastle.Asn1.DerObjectIdentifier oid)
        {
            IList<string> values = name.GetValueList(oid);
            return values.Count > 0 ? values[0] : "";
        }
    }

    public class TElX509Certificate
    {
        public const int SB_PFX_ERROR_NOT_PFX_DATA = 793;
        public const int SB_PEM_ERROR_INVALID_FORMAT = 7425;
        public const int SB_PEM_ERROR_INVALID_PASSWORD = 7426;
        public const int SB_PEM_ERROR_UNKNOWN_CIPHER = 7428;
        public const int SB_PFX_ERROR_NO_CERTIFICATES = 7938;
        public const int SB_PFX_ERROR_INVALID_CONTENTS = 7941;
        public const int SB_PFX_ERROR_INVALID_PASSWORD = 7955;
        public const int SB_PFX_ERROR_BUFFER_TOO_SMALL = 7956;
        public const int SB_X509_ERROR_INVALID_DATA = 8193;

        private X509Certificate _cert;
        private AsymmetricKeyParameter _key;
        private TElCertificateExtensions _extensions;

        internal X509Certificate BCCertificate
        {
            get { return _cert; }
        }

        internal AsymmetricKeyParameter BCPrivateKey
        {
            get { return _key; }
        }

        internal void Assign(X509Certificate cert, AsymmetricKeyParameter key)
        {
            _cert = cert;
            _key = key;
            _extensions = null;
        }

        public int LoadFromBufferPFX(byte[] Buffer, int Offset, int Size, string Password)
        {
            byte[] data = Slice(Buffer, Offset, Size);
            try
            {
                Pfx.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(data));
            }
            catch (Exception)
            {
                return SB_PFX_ERROR_NOT_PFX_DATA;
            }
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            try
            {
                store.Load(new MemoryStream(data), (Password ?? "").ToCharArray());
            }
            catch (Exception e)
            {
                return e.Message.IndexOf("MAC invalid", StringComparison.OrdinalIgnoreCase) >= 0
                    || e.Message.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0
                    ? SB_PFX_ERROR_INVALID_PASSWORD : SB_PFX_ERROR_INVALID_CONTENTS;
            }
            // The certificate that has a private key is taken first, else the first certificate.
            string alias = store.Aliases.FirstOrDefault(a => store.IsKeyEntry(a) && store.GetCertificate(a) != null)
                ?? store.Aliases.FirstOrDefault(a => store.GetCertificate(a) != null);
            if (alias == null)
                return SB_PFX_ERROR_NO_CERTIFICATES;
            Assign(store.GetCertificate(alias).Certificate, store.IsKeyEntry(alias) ? store.GetKey(alias).Key : null);
            return 0;
        }

        public int LoadFromBufferPEM(byte[] Buffer, int Offset, int Size, string PassPhrase)
        {
            string text = Encoding.ASCII.GetString(Buffer, Offset, Size);
            X509Certificate cert = null;
            AsymmetricKeyParameter key = null;
            try
            {
                PemReader reader = new PemReader(new StringReader(text), new Password(PassPhrase));
                object o;
                while ((o = reader.ReadObject()) != null)
                {
                    if (o is X509Certificate && cert == null)
                        cert = (X509Certificate)o;
                    else if (o is AsymmetricCipherKeyPair)
                        key = ((AsymmetricCipherKeyPair)o).Private;
                    else if (o is AsymmetricKeyParameter && ((AsymmetricKeyParameter)o).IsPrivate)
                        key = (AsymmetricKeyParameter)o;
                }
            }
            catch (Org.BouncyCastle.OpenSsl.PasswordException)
            {
                return SB_PEM_ERROR_INVALID_PASSWORD;
            }
            catch (InvalidCipherTextException)
            {
                return SB_PEM_ERROR_INVALID_PASSWORD;
            }
            catch (PemException) when (text.Contains("ENCRYPTED"))
            {
                // An encrypted key that does not decode after decryption: the password is wrong.
                return SB_PEM_ERROR_INVALID_PASSWORD;
            }
            catch (SecurityUtilityException)
            {
                return SB_PEM_ERROR_UNKNOWN_CIPHER;
            }
            catch (Exception)
            {
                return SB_PEM_ERROR_INVALID_FORMAT;
            }
            if (cert == null)
                return SB_PEM_ERROR_INVALID_FORMAT;
            Assign(cert, key);
            return 0;
        }

        /// <summary>
        /// Loads the first certificate of a DER or PKCS#7 (SPC) buffer; SPC carries no private key.
        /// </summary>
        public int LoadFromBufferSPC(byte[] Buffer, int Offset, int Size)
        {
            try
            {
                X509Certificate cert = new X509CertificateParser().ReadCertificate(Slice(Buffer, Offset, Size));
                if (cert == null)
                    return SB_X509_ERROR_INVALID_DATA;
                Assign(cert, null);
                return 0;
            }
            catch (Exception)
            {
                return SB_X509_ERROR_INVALID_DATA;
            }
        }

        /// <summary>
        /// Writes the certificate and its private key as a PFX. When Buffer is too small, Size is
        /// set to the length needed and SB_PFX_ERROR_BUFFER_TOO_SMALL is returned.
        /// </summary>
        public int SaveToBufferPFX(ref byte[] Buffer, ref int Size, string Password)
        {
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            X509CertificateEntry entry = new X509CertificateEntry(_cert);
            if (_key != null)
                store.SetKeyEntry("key", new AsymmetricKeyEntry(_key), new X509CertificateEntry[] { entry });
            else
                store.SetCertificateEntry("cert", entry);
            MemoryStream ms = new MemoryStream();
            store.Save(ms, (Password ?? "").ToCharArray(), new SecureRandom());
            byte[] pfx = ms.ToArray();
            if (Buffer == null || Buffer.Length < pfx.Length)
            {
                Size = pfx.Length;
                return SB_PFX_ERROR_BUFFER_TOO_SMALL;
            }
            Array.Copy(pfx, Buffer, pfx.Length);
            Size = pfx.Length;
            return 0;
        }

        /// <summary>The serial number as the bytes of its DER INTEGER content.</summary>
        public byte[] SerialNumber
        {
            get { return _cert == null ? null : _cert.CertificateStructure.SerialNumber.Value.ToByteArray(); }
        }

        public TName SubjectName
        {
            get { return TName.From(_cert.SubjectDN); }
        }

        public TName IssuerName
        {
            get { return TName.From(_cert.IssuerDN); }
        }

        public DateTime ValidFrom
        {
            get { return _cert.NotBefore; }
        }

        public DateTime ValidTo
        {
            get { return _cert.NotAfter; }
        }

        public bool PrivateKeyExists
        {
            get { return _key != null; }
        }

        public TElCertificateExtensions Extensions
        {
            get
            {
                if (_extensions == null)
                    _extensions = new TElCertificateExtensions(_cert.CertificateStructure.TbsCertificate.Extensions);
                return _extensions;
            }
        }

        public void Clone(TElX509Certificate Dest, bool CopyPrivateKey)
        {
            Dest.Assign(_cert, CopyPrivateKey ? _key : null);
        }

        private static byte[] Slice(byte[] buffer, int offset, int size)
        {
            byte[] data = new byte[size];
            Array.Copy(buffer, offset, data, 0, size);
            return data;
        }

        private class Password : IPasswordFinder
        {
            private readonly string _password;

            public Password(string password)
            {
                _password = password;
            }

            public char[] GetPassword()
            {
                return (_password ?? "").ToCharArray();
            }
        }
    }
}
