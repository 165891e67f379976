/*
 * Imports a certificate file into the Windows "MY" system store and lists that store's
 * certificates that match a key-usage lookup, using SecureBlackbox storage and X.509 types. Both
 * public methods build their own TElWinCertStorage, point it at the current-user or local-machine
 * location through ConvertStorageType, and reset its system-store list to "MY" before using it, so
 * no storage state is shared between calls. An import tries the file as PFX, then PEM, then SPC,
 * and turns known library error codes into Portuguese exceptions. A search walks the
 * FindFirst/FindNext matches and returns clones keyed and ordered by subject common name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SBUtils;
using SBWinCertStorage;
using SBCustomCertStorage;
using SBX509;


namespace SyroLin.Certificates
{   
    /// <summary>
    /// Holds no fields, and each call opens its own storage, so one instance can serve any number
    /// of calls.
    /// </summary>
    class CertificateStoreManager
    {
        /// <summary>
        /// Return codes from the SecureBlackbox certificate loaders. PfxNotPfxData and
        /// PemInvalidFormat drive the format fallback, and the other codes select an exception
        /// message.
        /// </summary>
        private const int PfxNotPfxData = 793;
        private const int PemInvalidFormat = 7425;
        private const int PemInvalidPassword = 7426;
        private const int PemNotEnoughSpace = 7427;
        private const int PemUnknownCipher = 7428;
        private const int PfxNoCertificates = 7938;
        private const int PfxInvalidParameterObject = 7939;
        private const int PfxInvalidVersion = 7940;
        private const int PfxInvalidContents = 7941;
        private const int PfxInvalidAuthenticatedSafe = 7942;
        private const int PfxInvalidMac = 7943;
        private const int PfxInvalidEntity = 7945;
        private const int PfxInvalidPrivateKey = 7946;
        private const int PfxUnknownPbeAlgorithm = 7947;
        private const int PfxInternalError = 7948;
        private const int PfxInvalidPbeParams = 7949;
        private const int PfxInvalidCert = 7950;
        private const int PfxUnsupportedCertType = 7951;
        private const int PfxUnsupportedPrivateKey = 7952;
        private const int PfxInvalidMacValue = 7953;
        private const int PfxNothingToWrite = 7954;
        private const int PfxInvalidPassword = 7955;
        private const int PfxBufferTooSmall = 7956;

        /// <summary>
        /// The store location that callers choose; ConvertStorageType maps it onto the library's
        /// access type.
        /// </summary>
        public enum CertificateStores
        {
            CurrentUser = 1,
            LocalMachine = 2
        }        

        /// <summary>
        /// Reads the file's bytes, decodes them as a certificate, adds it to the "MY" store of the
        /// chosen location and returns the loaded object. A missing or unreadable file fails in
        /// File.ReadAllBytes before anything is added. The password is used only for the PFX and
        /// PEM attempts.
        /// </summary>
        public TElX509Certificate AddCertificateFromFile(CertificateStores store, string filename, string password)
        {
            TElWinCertStorage CertificateStore = new TElWinCertStorage();
            CertificateStore.AccessType = ConvertStorageType(store);
            // BeginUpdate and EndUpdate bracket the list edit. The finally block ends the update
            // even if Clear or Add throws, and the list is left holding only "MY".
            CertificateStore.SystemStores.BeginUpdate();
            try
            {
                CertificateStore.SystemStores.Clear();
                CertificateStore.SystemStores.Add("MY");
            }
            finally
            {
                CertificateStore.SystemStores.EndUpdate();
            }
            TElX509Certificate Cert = new TElX509Certificate();
            byte[] raw = File.ReadAllBytes(filename);
            int retVal = 0;
            // PFX is tried first, and a return of 0 means success, which skips every fallback.
            retVal = Cert.LoadFromBufferPFX(raw, 0, raw.Length, password);
            if (retVal != 0)
            {
                // Only the not-PFX code moves on to PEM. Any other PFX code is treated as a PFX
                // failure and mapped to a message below.
                if (retVal == PfxNotPfxData)
                {
                    retVal = Cert.LoadFromBufferPEM(raw, 0, raw.Length, password);
                    if (retVal != 0)
                    {
                        // In the same way, only a PEM format error moves on to SPC, which takes no
                        // password. Data that is no SPC either holds no certificate to add.
                        if (retVal == PemInvalidFormat)
                        {
                            retVal = Cert.LoadFromBufferSPC(raw, 0, raw.Length);
                            if (retVal != 0)
                                throw new Exception("O ficheiro não contem nenhum certificado");
                        }
                        else
                        {
                            switch (retVal)
                            {
                                // A wrong PEM password gets the same message as
                                // PfxInvalidPassword.
                                case PemInvalidPassword:
                                    throw new Exception("A chave especificada está errada. Não é possível desencriptar o certificado");
                                case PemNotEnoughSpace:
                                    throw new Exception("Não há espaço disponível para escrever a informação des/codificada");
                                case PemUnknownCipher:
                                    throw new Exception("A mensagem foi encriptada com uma cifra desconhecida");
                            }
                        }
                    }
                }
                else
                {
                    // Each known PFX code becomes an Exception with a Portuguese message. For
                    // example, a wrong PFX password returns PfxInvalidPassword and throws the
                    // "chave especificada está errada" text.
                    switch (retVal)
                    {
                        case PfxNoCertificates:
                            throw new Exception("O ficheiro não contem nenhum certificado");
                        case PfxInvalidParameterObject:
                            throw new Exception("Alguns parâmetros da mensagem PFX são inválidos");
                        case PfxInvalidVersion:
                            throw new Exception("A versão da mensagem PFX é inválida");
                        case PfxInvalidContents:
                            throw new Exception("A mensagem PFX contem conteúdo inválido");
                        case PfxInvalidAuthenticatedSafe:
                            throw new Exception("A secção 'AuthenticatedSafe' da mensagem PFX é inválida");
                        case PfxInvalidMac:
                            throw new Exception("A secção 'MAC' da mensagem PFX é inválida");
                        case PfxInvalidEntity:
                            throw new Exception("A entidade da mensagem PFX está num formato inválido");
                        case PfxInvalidPrivateKey:
                            throw new Exception("A chave privada contida na mensagem PFX tem um formato inválido");
                        case PfxUnknownPbeAlgorithm:
                            throw new Exception("Foi utilizado um algoritmo PBE desconhecido para encriptar a mensagem");
                        case PfxInternalError:
                            throw new Exception("Ocorreu um erro interno.");
                        case PfxInvalidPbeParams:
                            throw new Exception("Parâmetros do algoritmo PBE inválidos");
                        case PfxInvalidCert:
                            throw new Exception("O certificado presente na mensagem PFX tem um formato inválido");
                        case PfxUnsupportedCertType:
                            throw new Exception("O certificado presente na mensagem PFX tem um tipo não suportado");
                        case PfxUnsupportedPrivateKey:
                            throw new Exception("A chave privada contida na mensagem PFX tem um formato inválido");
                        case PfxInvalidMacValue:
                            throw new Exception("A verficação do 'MAC' falhou");
                        case PfxNothingToWrite:
                            throw new Exception("Gravar: Nada a gravar");
                        case PfxInvalidPassword:
                            throw new Exception("A chave especificada está errada. Não é possível desencriptar o certificado");
                        case PfxBufferTooSmall:
                            throw new Exception("O buffer não tem espaço disponível para armazenar o certificado encriptado");
                    }
                }
            }
            // The certificate is written into "MY" of the location chosen above, and the Cert
            // returned is the instance passed to Add.
            CertificateStore.Add(Cert, "MY", true, true, false);
            return Cert;
        }

        /// <summary>
        /// Builds a lookup that matches on key usage only and returns the matches from the "MY"
        /// store, ordered by subject common name. The keyUsage values are bit flags, so
        /// DigitalSignature | NonRepudiation passes 3.
        /// </summary>
        public IList<TElX509Certificate> GetCertificatesByKeyUsage(CertificateStores store, KeyUsage keyUsage)
        {
            TElCertificateLookup lookup = new TElCertificateLookup();
            lookup.Criteria = (int)LookupCriteria.KeyUsage;
            lookup.KeyUsage = (int)keyUsage;
            lookup.KeyUsageLookupOptions = 0;
            return SearchForCertificates(lookup, store).Values;
        }

        /// <summary>
        /// Runs the given lookup over the "MY" store of one location and collects each hit.
        /// FindFirst returns -1 when nothing matches, which gives an empty list.
        /// </summary>
        private SortedList<string, TElX509Certificate> SearchForCertificates(TElCertificateLookup searcher, CertificateStores store)
        {
            SortedList<string, TElX509Certificate> certs = new SortedList<string, TElX509Certificate>();
            TElWinCertStorage CertificateStore = new TElWinCertStorage();
            CertificateStore.AccessType = ConvertStorageType(store);
            CertificateStore.SystemStores.BeginUpdate();
            try
            {
                CertificateStore.SystemStores.Clear();
                CertificateStore.SystemStores.Add("MY");
            }
            finally
            {
                CertificateStore.SystemStores.EndUpdate();
            }
            int index = CertificateStore.FindFirst(searcher);
            if (index > -1)
            {
                do
                {
                    TElX509Certificate cert = new TElX509Certificate();
                    // Each hit is cloned into a new TElX509Certificate object before it is kept.
                    CertificateStore.get_Certificates(index++).Clone(cert, false);
                    // The common name is the key, so results come back sorted by it. The count
                    // of earlier hits keeps two matches that share a common name apart.
                    certs.Add(cert.SubjectName.CommonName + "\t" + certs.Count, cert);
                    // FindNext returns the next match index or -1, and -1 ends the loop.
                    index = CertificateStore.FindNext(searcher);
                }
                while (index > -1);
            }
            return certs;
        }

        /// <summary>
        /// Any value other than CurrentUser, including an out-of-range (CertificateStores)0, falls
        /// back to atLocalMachine.
        /// </summary>
        private TSBStorageAccessType ConvertStorageType(CertificateStores store)
        {
            switch (store)
            {
                case CertificateStores.CurrentUser:
                    return TSBStorageAccessType.atCurrentUser;
                case CertificateStores.LocalMachine:
                    return TSBStorageAccessType.atLocalMachine;
            }
            return TSBStorageAccessType.atLocalMachine;
        }
    }
}
