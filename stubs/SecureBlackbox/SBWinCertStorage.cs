/*
 * Stands in for SecureBlackbox's SBWinCertStorage namespace: TElWinCertStorage, which reaches the
 * Windows system certificate stores ("MY", ...) of the current user or the local machine. Here a
 * store is a folder of PEM files, one per certificate with its private key when it has one:
 *   <root>/CurrentUser/<store>/  and  <root>/LocalMachine/<store>/
 * <root> is the SECUREBLACKBOX_CERTSTORE environment variable, or else the folder
 * SecureBlackbox/CertStores in the user's local application data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBCustomCertStorage;
using SBUtils;
using SBX509;

namespace SBWinCertStorage
{
    public enum TSBStorageAccessType
    {
        atCurrentUser,
        atLocalMachine
    }

    public class TElWinCertStorage
    {
        private readonly TElStringList _systemStores = new TElStringList();
        private List<TElX509Certificate> _certificates;
        private int _findIndex = -1;

        public TElWinCertStorage()
        {
            AccessType = TSBStorageAccessType.atCurrentUser;
            _systemStores.Changed += (sender, e) => _certificates = null;
        }

        private TSBStorageAccessType _accessType;

        public TSBStorageAccessType AccessType
        {
            get { return _accessType; }
            set { _accessType = value; _certificates = null; }
        }

        /// <summary>Names of the system stores whose certificates this storage lists.</summary>
        public TElStringList SystemStores
        {
            get { return _systemStores; }
        }

        public static string RootFolder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SECUREBLACKBOX_CERTSTORE");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SecureBlackbox"), "CertStores");
                return root;
            }
        }

        private string StoreFolder(string storeName)
        {
            string location = AccessType == TSBStorageAccessType.atLocalMachine ? "LocalMachine" : "CurrentUser";
            return Path.Combine(Path.Combine(RootFolder, location), storeName.ToUpperInvariant());
        }

        private List<TElX509Certificate> Certificates
        {
            get
            {
                if (_certificates == null)
                {
                    _certificates = new List<TElX509Certificate>();
                    foreach (string store in _systemStores.Items)
                    {
                        string folder = StoreFolder(store);
                        if (!Directory.Exists(folder))
                            continue;
                        foreach (string file in Directory.GetFiles(folder, "*.pem").OrderBy(f => f, StringComparer.Ordinal))
                        {
                            byte[] raw = File.ReadAllBytes(file);
                            TElX509Certificate cert = new TElX509Certificate();
                            if (cert.LoadFromBufferPEM(raw, 0, raw.Length, "") == 0)
                                _certificates.Add(cert);
                        }
                    }
                }
                return _certificates;
            }
        }

        public int Count
        {
            get { return Certificates.Count; }
        }

        public TElX509Certificate get_Certificates(int Index)
        {
            return Certificates[Index];
        }

        /// <summary>
        /// Writes the certificate (and its private key when CopyPrivateKey is set) into the named
        /// store of the current location, replacing a file of the same certificate.
        /// Exportable and Protected have no meaning for a folder and are not used.
        /// </summary>
        public void Add(TElX509Certificate X509Certificate, string StoreName, bool CopyPrivateKey, bool Exportable, bool Protected)
        {
            X509Certificate cert = X509Certificate.BCCertificate;
            if (cert == null)
                throw new InvalidOperationException("O certificado não foi carregado");
            string folder = StoreFolder(StoreName);
            Directory.CreateDirectory(folder);
            string name = BitConverter.ToString(DigestUtilities.CalculateDigest("SHA1", cert.GetEncoded())).Replace("-", "");
            using (StreamWriter writer = new StreamWriter(Path.Combine(folder, name + ".pem")))
            {
                PemWriter pem = new PemWriter(writer);
                pem.WriteObject(cert);
                if (CopyPrivateKey && X509Certificate.BCPrivateKey != null)
                    pem.WriteObject(X509Certificate.BCPrivateKey);
            }
            _certificates = null;
        }

        /// <summary>Index of the first certificate matching the lookup, or -1.</summary>
        public int FindFirst(TElCertificateLookup Lookup)
        {
            _findIndex = -1;
            return FindNext(Lookup);
        }

        /// <summary>Index of the next certificate after the last match, or -1.</summary>
        public int FindNext(TElCertificateLookup Lookup)
        {
            for (int i = _findIndex + 1; i < Certificates.Count; i++)
            {
                if (Lookup.Matches(Certificates[i]))
                {
                    _findIndex = i;
                    return i;
                }
            }
            _findIndex = Certificates.Count;
            return -1;
        }
    }
}
