/*
 * Turns X.509 certificate extensions into readable "Label=value" text, one static method per
 * extension kind. AddSt is the common joiner: it skips empty parts and collapses doubled line
 * breaks. BuildHexString shows raw bytes and object identifiers as spaced hex. General names are
 * collected into a shared Hashtable through AddValue, which joins repeated keys with commas.
 * GetHashTableText then prints the table as one line per key. Most results end up as lines
 * separated by "\r\n" or lists separated by ", ".
 */
using System;
using System.Collections;

using SBRDN;
using SBUtils;
using SBX509Ext;
using SBX509;

namespace SyroLin.Certificates
{
    internal class ExtensionEncoder
    {
        /// <summary>
        /// Joins St and AddSt with Separator, or returns St unchanged when AddSt is null or empty.
        /// For example, ("a","b",", ") gives "a, b" and ("","b",", ") gives "b". The final Replace
        /// makes one pass: "x\r\n" joined to "y" with "\r\n" becomes "x\r\ny", so text that already
        /// ends with a line break does not leave a blank line.
        /// </summary>
        public static string AddSt(string St, string AddSt, string Separator)
        {
            string result = "";
            if ((St != ""))
            {
                result = St + Separator + AddSt;
            } else {
                result = AddSt;
            }
            if ((AddSt == "" || AddSt == null))
            {
                result = St;
            }
            if ((result == null))
            {
                result = "";
            }
            result = result.Replace("\r\n\r\n", "\r\n");
            return result;
        }
        /// <summary>
        /// Each byte is written in lowercase hex without zero padding and followed by a space. So
        /// {0x0A, 0x1F} becomes "a 1f ", and null becomes "".
        /// </summary>
        public static string BuildHexString(byte[] bytes)
        {
            if ((bytes == null))
            {
                return "";
            }
            string result = "";
            for (int i = 0; i <= (bytes.Length - 1); i++)
            {
                result = result + bytes[i].ToString("x") + " ";
            }
            return result;
        }
        /// <summary>
        /// Gives "OID=hex" for each attribute of the distinguished name, joined with ", ". The OID
        /// is shown as text by the library's OIDToStr, and the value as raw bytes through
        /// BuildHexString.
        /// </summary>
        public static string GetRDNValue(TElRelativeDistinguishedName Value)
        {
            string result = "";
            int i = 0;
            for (i = 0; i <= (Value.Count - 1); i++)
            {
                result = AddSt(result, (SBUtils.__Global.OIDToStr(Value.get_OIDs(i)) + '=' + BuildHexString(Value.get_Values(i))), ", ");
            }
            return result;
        }
        /// <summary>
        /// Writes one "Key=Value\r\n" line per entry. Hashtable enumeration order is not insertion
        /// order, so the line order is not fixed.
        /// </summary>
        public static string GetHashTableText(ref Hashtable Hash)
        {
            string result = "";
            foreach (object Key in Hash.Keys)
            {
                if ((Key != null))
                {
                    result = result + Key.ToString() + "=" + Hash[Key].ToString() + "\r\n";
                }
            }
            return result;
        }
        /// <summary>
        /// Null or empty values are ignored. A missing key makes the indexer return null, so
        /// ToString throws and the catch starts from "". Repeated keys are joined with a bare
        /// comma: adding DNS names "a" then "b" stores "a,b".
        /// </summary>
        public static void AddValue(ref Hashtable Hash, string Key, string Value)
        {
            if ((Value == null))
            {
                return;
            }
            if ((Value.Length == 0))
            {
                return;
            }
            string CurVal = "";
            try
            {
                CurVal = Hash[Key].ToString();
            }
            catch (Exception)
            {
                CurVal = "";
            }
            if ((CurVal.Length == 0))
            {
                CurVal = Value;
            }
            else
            {
                CurVal = CurVal + "," + Value;
            }
            Hash[Key] = CurVal;
        }
        /// <summary>
        /// Adds one name to Target under a label chosen by its type, then returns the text of the
        /// whole table. A shared table therefore yields text for every name added so far. Types
        /// that match no branch add nothing.
        /// </summary>
        public static string GetGeneralName(ref Hashtable Target, TElGeneralName Name, string StartTag)
        {
            if ((Name.NameType == TSBGeneralName.gnRFC822))
            {
                AddValue(ref Target, "RFC822 Name", Name.RFC822Name);
            }
            else if ((Name.NameType == TSBGeneralName.gnDNS))
            {
                AddValue(ref Target, "DNS Name", Name.DNSName);
            }
            else if ((Name.NameType == TSBGeneralName.gnDirectory))
            {
                AddValue(ref Target, "Directory Name", GetRDNValue(Name.DirectoryName));
            }
            else if ((Name.NameType == TSBGeneralName.gnEdi))
            {
                AddValue(ref Target, "Edi Party Name.Name Assigner", Name.EdiPartyName.NameAssigner);
                AddValue(ref Target, "Edi Party Name.Party Name", Name.EdiPartyName.PartyName);
            }
            else if ((Name.NameType == TSBGeneralName.gnUri))
            {
                AddValue(ref Target, "URI", Name.UniformResourceIdentifier);
            }
            else if ((Name.NameType == TSBGeneralName.gnIpAddr))
            {
                AddValue(ref Target, "IP Address", Name.IpAddress);
            }
            else if ((Name.NameType == TSBGeneralName.gnRID))
            {
                AddValue(ref Target, "Registered ID", BuildHexString(Name.RegisteredID));
            }
            else if ((Name.NameType == TSBGeneralName.gnOtherName))
            {
                AddValue(ref Target, "Other Name", SBUtils.__Global.OIDToStr(Name.OtherName.OID) + '=' + BuildHexString(Name.OtherName.Value));
            }
            else if ((Name.NameType == TSBGeneralName.gnUnknown))
            {
                AddValue(ref Target, "Unknown", "Unknown");
            }
            return GetHashTableText(ref Target);
        }
        /// <summary>
        /// Every name goes into one table, so the last call's text covers them all. Zero names give
        /// "".
        /// </summary>
        public static string GetGeneralNames(TElGeneralNames Names, string StartTag)
        {
            System.Collections.Hashtable Hash = new Hashtable();
            string result = "";
            int i = 0;
            for (i = 0; i <= (Names.Count - 1); i++)
            {
                result = GetGeneralName(ref Hash, Names.get_Names(i), StartTag);
            }
            return result;
        }
        public static string GetNameConstraint(TElNameConstraint constraint, string StartTag)
        {
            System.Collections.Hashtable Hash = new System.Collections.Hashtable();
            // The general-name text ends in "\r\n". AddSt's collapse therefore keeps Minimum and
            // Maximum on the next lines with no blank line between them.
            string result = GetGeneralName(ref Hash, constraint.Base, StartTag);
            result = AddSt(result, "Minimum=" + constraint.Minimum.ToString(), "\r\n");
            result = AddSt(result, "Maximum=" + constraint.Maximum.ToString(), "\r\n");

            return result;
        }
        public static string GetAuthorityInformationAccess(TElAuthorityInformationAccessExtension Ext)
        {
            string result = "";
            string methods = "";
            System.Collections.Hashtable Hash = new Hashtable();

            for (int i = 0; i <= (Ext.Count - 1); i++)
            {
                GetGeneralName(ref Hash, Ext.get_AccessDescriptions(i).AccessLocation, "Access Location.");
                methods = AddSt(methods, SBUtils.__Global.OIDToStr(Ext.get_AccessDescriptions(i).AccessMethod), ", ");
            }
            result = AddSt(GetHashTableText(ref Hash), "Access Method=" + methods, "\r\n");
            return result;
        }
        /// <summary>
        /// The serial and key identifier lines appear only when their byte arrays are present. An
        /// issuer with no names adds nothing, because AddSt ignores the empty part.
        /// </summary>
        public static string GetAuthorityKeyIdentifierValue(TElAuthorityKeyIdentifierExtension Ext)
        {
            string result = "";
            if ((Ext.AuthorityCertSerial != null))
            {
                result = AddSt(result, "Authority Cert Serial=" + BuildHexString(Ext.AuthorityCertSerial), "\r\n");
            }
            if ((Ext.KeyIdentifier != null))
            {
                result = AddSt(result, "Key Identifier=" + BuildHexString(Ext.KeyIdentifier), "\r\n");
            }
            result = AddSt(result, GetGeneralNames(Ext.AuthorityCertIssuer, "Authority Cert Issuer."), "\r\n");
            return result;
        }
        public static string GetBasicConstraintValue(TElBasicConstraintsExtension Ext)
        {
            string result = null;
            // Only CA certificates produce text, for example "Subject Type=CA, Path length
            // constraint=0". Non-CA certificates give "".
            if ((Ext.CA))
            {
                result = "Subject Type=CA, Path length constraint=" + Ext.PathLenConstraint.ToString();
            }
            else
            {
                result = "";
            }
            return result;
        }
        public static string GetCertificatePoliciesValue(TElCertificatePoliciesExtension Ext)
        {
            string result = "";
            string Notices = "";
            // All policies are written into one block of lines. CPS URI and Organization appear
            // only when they are not empty, but Explicit Text is always written, even when empty.
            for (int i = 0; i <= (Ext.Count - 1); i++)
            {
                if ((Ext.get_PolicyInformation(i).CPSURI != ""))
                {
                    Notices = AddSt(Notices, "CPS URI=" + Ext.get_PolicyInformation(i).CPSURI, "\r\n");
                }
                Notices = AddSt(Notices, "Policy Identifier=" + BuildHexString(Ext.get_PolicyInformation(i).PolicyIdentifier), "\r\n");
                SBX509Ext.TElUserNotice UserNotice = Ext.get_PolicyInformation(i).UserNotice;
                if ((UserNotice.Organization != ""))
                {
                    Notices = AddSt(Notices, "Organization=" + UserNotice.Organization, "\r\n");
                }
                string NoticeNumbers = "";
                for (int j = 0; j <= (UserNotice.NoticeNumbersCount - 1); j++)
                {
                    // Notice numbers are joined with spaces as hex, so 1 and 10 give "1 a".
                    NoticeNumbers = AddSt(NoticeNumbers, UserNotice.get_NoticeNumbers(j).ToString("x"), " ");
                }
                if ((NoticeNumbers != ""))
                {
                    Notices = AddSt(Notices, "Notice Numbers=" + NoticeNumbers, "\r\n");
                }
                Notices = AddSt(Notices, "Explicit Text=" + UserNotice.ExplicitText, "\r\n");
            }
            result = Notices;
            return result;
        }
        public static string GetDistributionPointValue(TElCRLDistributionPointsExtension Ext)
        {
            string result = null;
            string Reason = null;
            string points = "";
            for (int i = 0; i <= (Ext.Count - 1); i++)
            {
                TElDistributionPoint point = Ext.get_DistributionPoints(i);
                // The separator is empty because each general-name text already ends with "\r\n".
                points = AddSt(points, GetGeneralNames(point.CRLIssuer, "CRL Issuer."), "");
                points = AddSt(points, GetGeneralNames(point.Name, "Name."), "");
                // Reasons are reset for each distribution point, so labels from one point never
                // carry over to the next.
                Reason = "";
                // A label is added when the point's ReasonFlags contain the matching value. The
                // labels always come out in the fixed order of these checks, whatever order the
                // flags are stored in.
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)1))
                {
                    Reason = AddSt(Reason, "Unspecified", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)2))
                {
                    Reason = AddSt(Reason, "Key Compromise", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)4))
                {
                    Reason = AddSt(Reason, "CA Compromise", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)8))
                {
                    Reason = AddSt(Reason, "Affiliation Changed", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)16))
                {
                    Reason = AddSt(Reason, "Superseded", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)32))
                {
                    Reason = AddSt(Reason, "Cessation Of Operation", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)64))
                {
                    Reason = AddSt(Reason, "Certificate Hold", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)128))
                {
                    Reason = AddSt(Reason, "Obsolete1", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)256))
                {
                    Reason = AddSt(Reason, "Remove From CRL", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)512))
                {
                    Reason = AddSt(Reason, "Privilege Withdrawn", ", ");
                }
                if (new System.Collections.ArrayList(point.ReasonFlags).Contains((short)1024))
                {
                    Reason = AddSt(Reason, "AA Compromise", ", ");
                }
                if ((Reason != ""))
                {
                    points = AddSt(points, "Reason=" + Reason, "\r\n");
                }
            }
            result = points;
            return result;
        }
        public static string GetExtendedKeyUsageValue(TElExtendedKeyUsageExtension Ext)
        {
            string result = "";
            if ((Ext.ServerAuthentication))
            {
                result = AddSt(result, "Server authentication", ", ");
            }
            if ((Ext.ClientAuthentication))
            {
                result = AddSt(result, "Client authentication", ", ");
            }
            if ((Ext.CodeSigning))
            {
                result = AddSt(result, "Code signing", ", ");
            }
            if ((Ext.EmailProtection))
            {
                result = AddSt(result, "E-mail protection", ", ");
            }
            if ((Ext.TimeStamping))
            {
                result = AddSt(result, "Time stamping", ", ");
            }
            // The custom usage count is always written, even when it is 0. It is followed by the
            // hex of each custom usage identifier.
            result = AddSt(result, "Custom Usage : " + Ext.CustomUsageCount.ToString(), ", ");
            for (int i = 0; i <= (Ext.CustomUsageCount - 1); i++)
            {
                result = AddSt(result, BuildHexString(Ext.get_CustomUsages(i)), ", ");
            }
            return result;
        }
        public static string GetKeyUsageValue(TElKeyUsageExtension Ext)
        {
            string result = "";
            // The flags are tested in a fixed order and joined with ", ". A key usage with no
            // flags set gives "".
            if ((Ext.DigitalSignature))
            {
                result = AddSt(result, "Digital signature", ", ");
            }
            if ((Ext.NonRepudiation))
            {
                result = AddSt(result, "Non-repudation", ", ");
            }
            if ((Ext.KeyEncipherment))
            {
                result = AddSt(result, "Key encipherment", ", ");
            }
            if ((Ext.DataEncipherment))
            {
                result = AddSt(result, "Data encipherment", ", ");
            }
            if ((Ext.KeyAgreement))
            {
                result = AddSt(result, "Key agreement", ", ");
            }
            if ((Ext.KeyCertSign))
            {
                result = AddSt(result, "Certificate signing", ", ");
            }
            if ((Ext.CRLSign))
            {
                result = AddSt(result, "CRL signing", ", ");
            }
            if ((Ext.EncipherOnly))
            {
                result = AddSt(result, "Encipher only", ", ");
            }
            if ((Ext.DecipherOnly))
            {
                result = AddSt(result, "Decipher only", ", ");
            }
            return result;
        }
        public static string GetNameConstraints(TElNameConstraintsExtension Ext)
        {
            string result = null;
            string constraints = "";
            // Each group gets a header line, then one block per subtree. Groups with a count of 0
            // are left out completely.
            if ((Ext.ExcludedCount > 0))
            {
                constraints = AddSt(constraints, "Excluded : ", "\r\n");
                for (int i = 0; i <= (Ext.ExcludedCount - 1); i++)
                {
                    constraints = AddSt(constraints, GetNameConstraint(Ext.get_ExcludedSubtrees(i), ""), "\r\n");
                }
            }
            if ((Ext.PermittedCount > 0))
            {
                constraints = AddSt(constraints, "Permitted : ", "\r\n");
                for (int i = 0; i <= (Ext.PermittedCount - 1); i++)
                {
                    constraints = AddSt(constraints, GetNameConstraint(Ext.get_PermittedSubtrees(i), ""), "\r\n");
                }
            }
            result = constraints;
            return result;
        }
        public static string GetIssuerAlternativeNameValue(TElAlternativeNameExtension Ext)
        {
            // Issuer and subject alternative names are formatted the same way, through
            // GetGeneralNames over the extension's Content.
            return ExtensionEncoder.GetGeneralNames(Ext.Content, "");
        }
        public static string GetNetscapeCertType(TElNetscapeCertTypeExtension Ext)
        {
            int certType = Ext.CertType;
            string result = "";
            // Each bit adds one label. For example, CertType 3 gives "SSL Client, SSL Server", and
            // 0 gives "".
            if (((certType & 1)) != 0)
            {
                result = AddSt(result, "SSL Client", ", ");
            }
            if (((certType & 2)) != 0)
            {
                result = AddSt(result, "SSL Server", ", ");
            }
            if (((certType & 4)) != 0)
            {
                result = AddSt(result, "S/MIME", ", ");
            }
            if (((certType & 8)) != 0)
            {
                result = AddSt(result, "Object Signing", ", ");
            }
            if (((certType & 16)) != 0)
            {
                result = AddSt(result, "SSL CA", ", ");
            }
            if (((certType & 32)) != 0)
            {
                result = AddSt(result, "S/MIME CA", ", ");
            }
            if (((certType & 64)) != 0)
            {
                result = AddSt(result, "Object Signing CA", ", ");
            }
            return result;
        }
        public static string GetPolicyConstraintsValue(TElPolicyConstraintsExtension Ext)
        {
            string result = null;
            // Both values are always written on two lines, whatever their values.
            result = "Require Explicit Policy=" + Ext.RequireExplicitPolicy.ToString() + "\r\nInhibit Policy Mapping=" + Ext.InhibitPolicyMapping.ToString();
            return result;
        }
        public static string GetPoliciesMappingValue(TElPolicyMappingsExtension Ext)
        {
            string result = "";
            string Issuer = "";
            string Subject = "";
            // Issuer and subject policies are collected into two separate lists, which pair up
            // only by position. Two mappings give "Issuer Domain Policy=x, y" and a matching
            // subject list.
            for (int i = 0; i <= (Ext.Count - 1); i++)
            {
                Issuer = AddSt(Issuer, BuildHexString(Ext.get_Policies(i).IssuerDomainPolicy), ", ");
                Subject = AddSt(Subject, BuildHexString(Ext.get_Policies(i).SubjectDomainPolicy), ", ");
            }
            result = "Issuer Domain Policy=" + Issuer + "\r\nSubject Domain Policy=" + Subject;
            return result;
        }
        public static string GetUsagePeriodValue(TElPrivateKeyUsagePeriodExtension Ext)
        {
            string result = null;
            // Not after is written before Not before, each using its default ToString.
            result = "Not after=" + Ext.NotAfter.ToString() + "\r\nNot before=" + Ext.NotBefore.ToString();
            return result;
        }
        public static string GetSubjectAltNameValue(TElAlternativeNameExtension Ext)
        {
            string result = ExtensionEncoder.GetGeneralNames(Ext.Content, "");
            return result;
        }
    }
}
