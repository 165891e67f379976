/*
 * Stands in for SecureBlackbox's SBX509Ext namespace: a certificate's extensions read through
 * BouncyCastle into the shapes the project reads (general names, key usage, policies, ...).
 * TElCertificateExtensions holds one object per extension the certificate carries, null for the
 * others. OIDs are given as the content bytes of their DER encoding.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Misc;
using Org.BouncyCastle.Asn1.X509;
using SBRDN;

namespace SBX509Ext
{
    internal static class Asn1Util
    {
        /// <summary>The content bytes of an OID's DER encoding (tag and length left off).</summary>
        public static byte[] OidContent(DerObjectIdentifier oid)
        {
            byte[] der = oid.GetEncoded();
            int header = der[1] < 0x80 ? 2 : 2 + (der[1] & 0x7F);
            byte[] content = new byte[der.Length - header];
            Array.Copy(der, header, content, 0, content.Length);
            return content;
        }

        public static string Text(Asn1Encodable value)
        {
            IAsn1String s = value as IAsn1String;
            return s != null ? s.GetString() : (value == null ? "" : value.ToString());
        }

        /// <summary>Bits of a DER BIT STRING counted from its first bit: bit i of the result is bit i of the string.</summary>
        public static int BitsFromStart(DerBitString bits)
        {
            byte[] bytes = bits.GetBytes();
            int result = 0;
            for (int i = 0; i < bytes.Length * 8 && i < 31; i++)
                if ((bytes[i / 8] & (0x80 >> (i % 8))) != 0)
                    result |= 1 << i;
            return result;
        }
    }

    public enum TSBGeneralName
    {
        gnRFC822,
        gnDNS,
        gnDirectory,
        gnEdi,
        gnUri,
        gnIpAddr,
        gnRID,
        gnOtherName,
        gnUnknown
    }

    public class TElEdiPartyName
    {
        public string NameAssigner = "";
        public string PartyName = "";
    }

    public class TElOtherName
    {
        public byte[] OID;
        public byte[] Value;
    }

    public class TElGeneralName
    {
        public TSBGeneralName NameType = TSBGeneralName.gnUnknown;
        public string RFC822Name = "";
        public string DNSName = "";
        public TElRelativeDistinguishedName DirectoryName;
        public TElEdiPartyName EdiPartyName = new TElEdiPartyName();
        public string UniformResourceIdentifier = "";
        public string IpAddress = "";
        public byte[] RegisteredID;
        public TElOtherName OtherName = new TElOtherName();

        internal TElGeneralName(GeneralName name)
        {
            switch (name.TagNo)
            {
                case GeneralName.OtherName:
                    Asn1Sequence other = Asn1Sequence.GetInstance(name.Name);
                    NameType = TSBGeneralName.gnOtherName;
                    OtherName.OID = Asn1Util.OidContent(DerObjectIdentifier.GetInstance(other[0]));
                    OtherName.Value = Asn1TaggedObject.GetInstance(other[1]).GetExplicitBaseObject().GetEncoded();
                    break;
                case GeneralName.Rfc822Name:
                    NameType = TSBGeneralName.gnRFC822;
                    RFC822Name = Asn1Util.Text(name.Name);
                    break;
                case GeneralName.DnsName:
                    NameType = TSBGeneralName.gnDNS;
                    DNSName = Asn1Util.Text(name.Name);
                    break;
                case GeneralName.DirectoryName:
                    NameType = TSBGeneralName.gnDirectory;
                    DirectoryName = new TElRelativeDistinguishedName(X509Name.GetInstance(name.Name));
                    break;
                case GeneralName.EdiPartyName:
                    NameType = TSBGeneralName.gnEdi;
                    foreach (Asn1Encodable part in Asn1Sequence.GetInstance(name.Name))
                    {
                        Asn1TaggedObject tagged = Asn1TaggedObject.GetInstance(part);
                        string text = Asn1Util.Text(tagged.GetExplicitBaseObject());
                        if (tagged.TagNo == 0)
                            EdiPartyName.NameAssigner = text;
                        else
                            EdiPartyName.PartyName = text;
                    }
                    break;
                case GeneralName.UniformResourceIdentifier:
                    NameType = TSBGeneralName.gnUri;
                    UniformResourceIdentifier = Asn1Util.Text(name.Name);
                    break;
                case GeneralName.IPAddress:
                    NameType = TSBGeneralName.gnIpAddr;
                    byte[] ip = Asn1OctetString.GetInstance(name.Name).GetOctets();
                    IpAddress = ip.Length == 4 || ip.Length == 16 ? new IPAddress(ip).ToString() : BitConverter.ToString(ip);
                    break;
                case GeneralName.RegisteredID:
                    NameType = TSBGeneralName.gnRID;
                    RegisteredID = Asn1Util.OidContent(DerObjectIdentifier.GetInstance(name.Name));
                    break;
            }
        }
    }

    public class TElGeneralNames
    {
        private readonly List<TElGeneralName> _names = new List<TElGeneralName>();

        internal TElGeneralNames(GeneralNames names)
        {
            if (names == null)
                return;
            foreach (GeneralName name in names.GetNames())
                _names.Add(new TElGeneralName(name));
        }

        public int Count
        {
            get { return _names.Count; }
        }

        public TElGeneralName get_Names(int Index)
        {
            return _names[Index];
        }
    }

    public class TElCustomExtension
    {
        public bool Critical;
    }

    public class TElKeyUsageExtension : TElCustomExtension
    {
        /// <summary>1 digital signature, 2 non-repudiation, 4 key encipherment, ..., 256 decipher only.</summary>
        internal int Bits;

        internal TElKeyUsageExtension(Asn1Object value)
        {
            Bits = Asn1Util.BitsFromStart(DerBitString.GetInstance(value));
        }

        public bool DigitalSignature { get { return (Bits & 1) != 0; } }
        public bool NonRepudiation { get { return (Bits & 2) != 0; } }
        public bool KeyEncipherment { get { return (Bits & 4) != 0; } }
        public bool DataEncipherment { get { return (Bits & 8) != 0; } }
        public bool KeyAgreement { get { return (Bits & 16) != 0; } }
        public bool KeyCertSign { get { return (Bits & 32) != 0; } }
        public bool CRLSign { get { return (Bits & 64) != 0; } }
        public bool EncipherOnly { get { return (Bits & 128) != 0; } }
        public bool DecipherOnly { get { return (Bits & 256) != 0; } }
    }

    public class TElBasicConstraintsExtension : TElCustomExtension
    {
        public bool CA;
        public int PathLenConstraint = -1;

        internal TElBasicConstraintsExtension(Asn1Object value)
        {
            BasicConstraints bc = BasicConstraints.GetInstance(value);
            CA = bc.IsCA();
            if (bc.PathLenConstraint != null)
                PathLenConstraint = bc.PathLenConstraint.IntValue;
        }
    }

    public class TElExtendedKeyUsageExtension : TElCustomExtension
    {
        public bool ServerAuthentication;
        public bool ClientAuthentication;
        public bool CodeSigning;
        public bool EmailProtection;
        public bool TimeStamping;
        private readonly List<byte[]> _custom = new List<byte[]>();

        internal TElExtendedKeyUsageExtension(Asn1Object value)
        {
            foreach (Asn1Encodable usage in Asn1Sequence.GetInstance(value))
            {
                DerObjectIdentifier oid = DerObjectIdentifier.GetInstance(usage);
                switch (oid.Id)
                {
                    case "1.3.6.1.5.5.7.3.1": ServerAuthentication = true; break;
                    case "1.3.6.1.5.5.7.3.2": ClientAuthentication = true; break;
                    case "1.3.6.1.5.5.7.3.3": CodeSigning = true; break;
                    case "1.3.6.1.5.5.7.3.4": EmailProtection = true; break;
                    case "1.3.6.1.5.5.7.3.8": TimeStamping = true; break;
                    default: _custom.Add(Asn1Util.OidContent(oid)); break;
                }
            }
        }

        public int CustomUsageCount
        {
            get { return _custom.Count; }
        }

        public byte[] get_CustomUsages(int Index)
        {
            return _custom[Index];
        }
    }

    public class TElAlternativeNameExtension : TElCustomExtension
    {
        public TElGeneralNames Content;

        internal TElAlternativeNameExtension(Asn1Object value)
        {
            Content = new TElGeneralNames(GeneralNames.GetInstance(value));
        }
    }

    public class TElAuthorityKeyIdentifierExtension : TElCustomExtension
    {
        public byte[] KeyIdentifier;
        public byte[] AuthorityCertSerial;
        public TElGeneralNames AuthorityCertIssuer = new TElGeneralNames(null);

        internal TElAuthorityKeyIdentifierExtension(Asn1Object value)
        {
            foreach (Asn1Encodable part in Asn1Sequence.GetInstance(value))
            {
                Asn1TaggedObject tagged = Asn1TaggedObject.GetInstance(part);
                if (tagged.TagNo == 0)
                    KeyIdentifier = Asn1OctetString.GetInstance(tagged, false).GetOctets();
                else if (tagged.TagNo == 1)
                    AuthorityCertIssuer = new TElGeneralNames(GeneralNames.GetInstance(tagged, false));
                else if (tagged.TagNo == 2)
                    AuthorityCertSerial = DerInteger.GetInstance(tagged, false).Value.ToByteArray();
            }
        }
    }

    public class TElDistributionPoint
    {
        public TElGeneralNames Name = new TElGeneralNames(null);
        public TElGeneralNames CRLIssuer = new TElGeneralNames(null);
        /// <summary>One value per reason present: 1 unspecified, 2 key compromise, ..., 1024 AA compromise.</summary>
        public short[] ReasonFlags = new short[0];

        private static readonly short[] ReasonValues = { 1, 2, 4, 8, 16, 32, 64, 512, 1024 };

        internal TElDistributionPoint(DistributionPoint point)
        {
            if (point.DistributionPointName != null && point.DistributionPointName.Type == DistributionPointName.FullName)
                Name = new TElGeneralNames(GeneralNames.GetInstance(point.DistributionPointName.Name));
            if (point.CrlIssuer != null)
                CRLIssuer = new TElGeneralNames(point.CrlIssuer);
            if (point.Reasons != null)
            {
                int bits = Asn1Util.BitsFromStart(point.Reasons);
                List<short> flags = new List<short>();
                for (int i = 0; i < ReasonValues.Length; i++)
                    if ((bits & (1 << i)) != 0)
                        flags.Add(ReasonValues[i]);
                ReasonFlags = flags.ToArray();
            }
        }
    }

    public class TElCRLDistributionPointsExtension : TElCustomExtension
    {
        private readonly List<TElDistributionPoint> _points = new List<TElDistributionPoint>();

        internal TElCRLDistributionPointsExtension(Asn1Object value)
        {
            foreach (DistributionPoint point in CrlDistPoint.GetInstance(value).GetDistributionPoints())
                _points.Add(new TElDistributionPoint(point));
        }

        public int Count
        {
            get { return _points.Count; }
        }

        public TElDistributionPoint get_DistributionPoints(int Index)
        {
            return _points[Index];
        }
    }

    public class TElUserNotice
    {
        public string Organization = "";
        public string ExplicitText = "";
        internal List<int> NoticeNumbers = new List<int>();

        public int NoticeNumbersCount
        {
            get { return NoticeNumbers.Count; }
        }

        public int get_NoticeNumbers(int Index)
        {
            return NoticeNumbers[Index];
        }
    }

    public class TElSinglePolicyInformation
    {
        public byte[] PolicyIdentifier;
        public string CPSURI = "";
        public TElUserNotice UserNotice = new TElUserNotice();
    }

    public class TElCertificatePoliciesExtension : TElCustomExtension
    {
        private readonly List<TElSinglePolicyInformation> _policies = new List<TElSinglePolicyInformation>();

        internal TElCertificatePoliciesExtension(Asn1Object value)
        {
            foreach (Asn1Encodable item in Asn1Sequence.GetInstance(value))
            {
                PolicyInformation info = PolicyInformation.GetInstance(item);
                TElSinglePolicyInformation policy = new TElSinglePolicyInformation();
                policy.PolicyIdentifier = Asn1Util.OidContent(info.PolicyIdentifier);
                if (info.PolicyQualifiers != null)
                {
                    foreach (Asn1Encodable q in info.PolicyQualifiers)
                    {
                        PolicyQualifierInfo qualifier = PolicyQualifierInfo.GetInstance(q);
                        if (qualifier.PolicyQualifierId.Id == "1.3.6.1.5.5.7.2.1")
                        {
                            policy.CPSURI = Asn1Util.Text(qualifier.Qualifier);
                        }
                        else if (qualifier.PolicyQualifierId.Id == "1.3.6.1.5.5.7.2.2")
                        {
                            UserNotice notice = UserNotice.GetInstance(qualifier.Qualifier);
                            if (notice.ExplicitText != null)
                                policy.UserNotice.ExplicitText = notice.ExplicitText.GetString();
                            if (notice.NoticeRef != null)
                            {
                                policy.UserNotice.Organization = notice.NoticeRef.Organization.GetString();
                                foreach (DerInteger n in notice.NoticeRef.GetNoticeNumbers())
                                    policy.UserNotice.NoticeNumbers.Add(n.Value.IntValue);
                            }
                        }
                    }
                }
                _policies.Add(policy);
            }
        }

        public int Count
        {
            get { return _policies.Count; }
        }

        public TElSinglePolicyInformation get_PolicyInformation(int Index)
        {
            return _policies[Index];
        }
    }

    public class TElAccessDescription
    {
        public byte[] AccessMethod;
        public TElGeneralName AccessLocation;
    }

    public class TElAuthorityInformationAccessExtension : TElCustomExtension
    {
        private readonly List<TElAccessDescription> _descriptions = new List<TElAccessDescription>();

        internal TElAuthorityInformationAccessExtension(Asn1Object value)
        {
            foreach (Asn1Encodable item in Asn1Sequence.GetInstance(value))
            {
                AccessDescription d = AccessDescription.GetInstance(item);
                TElAccessDescription description = new TElAccessDescription();
                description.AccessMethod = Asn1Util.OidContent(d.AccessMethod);
                description.AccessLocation = new TElGeneralName(d.AccessLocation);
                _descriptions.Add(description);
            }
        }

        public int Count
        {
            get { return _descriptions.Count; }
        }

        public TElAccessDescription get_AccessDescriptions(int Index)
        {
            return _descriptions[Index];
        }
    }

    public class TElNameConstraint
    {
        public TElGeneralName Base;
        public int Minimum;
        public int Maximum;

        internal TElNameConstraint(Asn1Encodable subtree)
        {
            Asn1Sequence seq = Asn1Sequence.GetInstance(subtree);
            Base = new TElGeneralName(GeneralName.GetInstance(seq[0]));
            for (int i = 1; i < seq.Count; i++)
            {
                Asn1TaggedObject tagged = Asn1TaggedObject.GetInstance(seq[i]);
                int v = DerInteger.GetInstance(tagged, false).Value.IntValue;
                if (tagged.TagNo == 0)
                    Minimum = v;
                else
                    Maximum = v;
            }
        }
    }

    public class TElNameConstraintsExtension : TElCustomExtension
    {
        private readonly List<TElNameConstraint> _permitted = new List<TElNameConstraint>();
        private readonly List<TElNameConstraint> _excluded = new List<TElNameConstraint>();

        internal TElNameConstraintsExtension(Asn1Object value)
        {
            foreach (Asn1Encodable part in Asn1Sequence.GetInstance(value))
            {
                Asn1TaggedObject tagged = Asn1TaggedObject.GetInstance(part);
                List<TElNameConstraint> target = tagged.TagNo == 0 ? _permitted : _excluded;
                foreach (Asn1Encodable subtree in Asn1Sequence.GetInstance(tagged, false))
                    target.Add(new TElNameConstraint(subtree));
            }
        }

        public int PermittedCount { get { return _permitted.Count; } }
        public int ExcludedCount { get { return _excluded.Count; } }

        public TElNameConstraint get_PermittedSubtrees(int Index)
        {
            return _permitted[Index];
        }

        public TElNameConstraint get_ExcludedSubtrees(int Index)
        {
            return _excluded[Index];
        }
    }

    public class TElPolicyConstraintsExtension : TElCustomExtension
    {
        public int RequireExplicitPolicy = -1;
        public int InhibitPolicyMapping = -1;

        internal TElPolicyConstraintsExtension(Asn1Object value)
        {
            foreach (Asn1Encodable part in Asn1Sequence.GetInstance(value))
            {
                Asn1TaggedObject tagged = Asn1TaggedObject.GetInstance(part);
                int v = DerInteger.GetInstance(tagged, false).Value.IntValue;
                if (tagged.TagNo == 0)
                    RequireExplicitPolicy = v;
                else
                    InhibitPolicyMapping = v;
            }
        }
    }

    public class TElPolicyMapping
    {
        public byte[] IssuerDomainPolicy;
        public byte[] SubjectDomainPolicy;
    }

    public class TElPolicyMappingsExtension : TElCustomExtension
    {
        private readonly List<TElPolicyMapping> _policies = new List<TElPolicyMapping>();

        internal TElPolicyMappingsExtension(Asn1Object value)
        {
            foreach (Asn1Encodable item in Asn1Sequence.GetInstance(value))
            {
                Asn1Sequence pair = Asn1Sequence.GetInstance(item);
                TElPolicyMapping mapping = new TElPolicyMapping();
                mapping.IssuerDomainPolicy = Asn1Util.OidContent(DerObjectIdentifier.GetInstance(pair[0]));
                mapping.SubjectDomainPolicy = Asn1Util.OidContent(DerObjectIdentifier.GetInstance(pair[1]));
                _policies.Add(mapping);
            }
        }

        public int Count
        {
            get { return _policies.Count; }
        }

        public TElPolicyMapping get_Policies(int Index)
        {
            return _policies[Index];
        }
    }

    public class TElPrivateKeyUsagePeriodExtension : TElCustomExtension
    {
        public DateTime NotBefore;
        public DateTime NotAfter;

        internal TElPrivateKeyUsagePeriodExtension(Asn1Object value)
        {
            foreach (Asn1Encodable part in Asn1Sequence.GetInstance(value))
            {
                Asn1TaggedObject tagged = Asn1TaggedObject.GetInstance(part);
                DateTime time = Asn1GeneralizedTime.GetInstance(tagged, false).ToDateTime();
                if (tagged.TagNo == 0)
                    NotBefore = time;
                else
                    NotAfter = time;
            }
        }
    }

    public class TElNetscapeCertTypeExtension : TElCustomExtension
    {
        /// <summary>1 SSL client, 2 SSL server, 4 S/MIME, 8 object signing, 16 SSL CA, 32 S/MIME CA, 64 object signing CA.</summary>
        public int CertType;

        internal TElNetscapeCertTypeExtension(Asn1Object value)
        {
            int bits = Asn1Util.BitsFromStart(DerBitString.GetInstance(value));
            // Bit 4 of the extension is reserved and has no value of its own.
            CertType = (bits & 0x0F) | ((bits >> 1) & 0x70);
        }
    }

    /// <summary>The extensions of one certificate; a property is null when the certificate lacks that extension.</summary>
    public class TElCertificateExtensions
    {
        public TElKeyUsageExtension KeyUsage;
        public TElBasicConstraintsExtension BasicConstraints;
        public TElExtendedKeyUsageExtension ExtendedKeyUsage;
        public TElAlternativeNameExtension SubjectAlternativeName;
        public TElAlternativeNameExtension IssuerAlternativeName;
        public TElAuthorityKeyIdentifierExtension AuthorityKeyIdentifier;
        public TElCRLDistributionPointsExtension CRLDistributionPoints;
        public TElCertificatePoliciesExtension CertificatePolicies;
        public TElAuthorityInformationAccessExtension AuthorityInformationAccess;
        public TElNameConstraintsExtension NameConstraints;
        public TElPolicyConstraintsExtension PolicyConstraints;
        public TElPolicyMappingsExtension PolicyMappings;
        public TElPrivateKeyUsagePeriodExtension PrivateKeyUsagePeriod;
        public TElNetscapeCertTypeExtension NetscapeCertType;

        internal TElCertificateExtensions(X509Extensions extensions)
        {
            if (extensions == null)
                return;
            foreach (DerObjectIdentifier oid in extensions.ExtensionOids)
            {
                X509Extension ext = extensions.GetExtension(oid);
                Asn1Object value = X509Extension.ConvertValueToObject(ext);
                TElCustomExtension made = Make(oid, value);
                if (made != null)
                    made.Critical = ext.IsCritical;
            }
        }

        private TElCustomExtension Make(DerObjectIdentifier oid, Asn1Object value)
        {
            if (oid.Equals(X509Extensions.KeyUsage)) return KeyUsage = new TElKeyUsageExtension(value);
            if (oid.Equals(X509Extensions.BasicConstraints)) return BasicConstraints = new TElBasicConstraintsExtension(value);
            if (oid.Equals(X509Extensions.ExtendedKeyUsage)) return ExtendedKeyUsage = new TElExtendedKeyUsageExtension(value);
            if (oid.Equals(X509Extensions.SubjectAlternativeName)) return SubjectAlternativeName = new TElAlternativeNameExtension(value);
            if (oid.Equals(X509Extensions.IssuerAlternativeName)) return IssuerAlternativeName = new TElAlternativeNameExtension(value);
            if (oid.Equals(X509Extensions.AuthorityKeyIdentifier)) return AuthorityKeyIdentifier = new TElAuthorityKeyIdentifierExtension(value);
            if (oid.Equals(X509Extensions.CrlDistributionPoints)) return CRLDistributionPoints = new TElCRLDistributionPointsExtension(value);
            if (oid.Equals(X509Extensions.CertificatePolicies)) return CertificatePolicies = new TElCertificatePoliciesExtension(value);
            if (oid.Equals(X509Extensions.AuthorityInfoAccess)) return AuthorityInformationAccess = new TElAuthorityInformationAccessExtension(value);
            if (oid.Equals(X509Extensions.NameConstraints)) return NameConstraints = new TElNameConstraintsExtension(value);
            if (oid.Equals(X509Extensions.PolicyConstraints)) return PolicyConstraints = new TElPolicyConstraintsExtension(value);
            if (oid.Equals(X509Extensions.PolicyMappings)) return PolicyMappings = new TElPolicyMappingsExtension(value);
            if (oid.Equals(X509Extensions.PrivateKeyUsagePeriod)) return PrivateKeyUsagePeriod = new TElPrivateKeyUsagePeriodExtension(value);
            if (oid.Equals(MiscObjectIdentifiers.NetscapeCertType)) return NetscapeCertType = new TElNetscapeCertTypeExtension(value);
            return null;
        }
    }
}
