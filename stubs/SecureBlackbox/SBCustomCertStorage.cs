/*
 * Stands in for SecureBlackbox's SBCustomCertStorage namespace: TElCertificateLookup, the search
 * criteria a certificate storage's FindFirst/FindNext match against. Only the criteria the project
 * sets are known: key usage (256) and serial number (1024).
 */
using System.Linq;
using SBX509;
using SBX509Ext;

namespace SBCustomCertStorage
{
    public class TElCertificateLookup
    {
        private const int CriteriaKeyUsage = 256;
        private const int CriteriaSerialNumber = 1024;

        /// <summary>Bits of the criteria to match; each set bit must match.</summary>
        public int Criteria { get; set; }

        /// <summary>
        /// Key usage bits: 1 digital signature, 2 non-repudiation, 4 key encipherment, ...,
        /// 256 decipher only.
        /// </summary>
        public int KeyUsage { get; set; }

        /// <summary>
        /// 0: a certificate matches when its key usage extension has every requested bit;
        /// any other value: when it has at least one of them.
        /// </summary>
        public int KeyUsageLookupOptions { get; set; }

        public byte[] SerialNumber { get; set; }

        internal bool Matches(TElX509Certificate Certificate)
        {
            if ((Criteria & CriteriaKeyUsage) != 0)
            {
                TElKeyUsageExtension ku = Certificate.Extensions.KeyUsage;
                int bits = ku == null ? 0 : ku.Bits;
                if (KeyUsageLookupOptions == 0 ? (bits & KeyUsage) != KeyUsage : (bits & KeyUsage) == 0)
                    return false;
            }
            if ((Criteria & CriteriaSerialNumber) != 0)
            {
                if (SerialNumber == null || Certificate.SerialNumber == null || !SerialNumber.SequenceEqual(Certificate.SerialNumber))
                    return false;
            }
            return true;
        }
    }
}
