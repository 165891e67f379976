/*
 * License data with empty or zero defaults, plus IsCertifiable, which tests LicenseCode against a
 * fixed set of codes.
 */
using System;

namespace SelteRix
{
    public class LicenseInfo
    {
        public string LicenseeName;
        public long SerialNumber;
        public string ContractType;
        public string ContractExpirationDate;
        public string LicenseCode;

        public LicenseInfo()
        {
            LicenseeName = ContractType = ContractExpirationDate = LicenseCode = "";
            SerialNumber = 0;
        }

        #region For the Software Certification process

        /// <summary>
        /// True when any listed code appears anywhere in LicenseCode. String.Contains is an
        /// ordinal, case-sensitive substring test, so a lowercase code, or one split by other
        /// characters, does not match.
        /// </summary>
        internal bool IsCertifiable
        {
            get
            {
                if (String.IsNullOrEmpty(LicenseCode))
                {
                    return false;
                }

                // Manufacturer codes
                return (LicenseCode.Contains("VCON") || 
                        LicenseCode.Contains("NGCO") || 
                        LicenseCode.Contains("GGCO") || 
                        LicenseCode.Contains("GGPE") || 
                        LicenseCode.Contains("5FAC") || 
                        LicenseCode.Contains("PRTL") || 
                        LicenseCode.Contains("SGCO") || 
                        LicenseCode.Contains("PPLU"));
            }
        }

        #endregion
    }
}
