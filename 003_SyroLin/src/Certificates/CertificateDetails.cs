/*
 * Shows one certificate as a list of fields: subject, issuer, serial number, validity and each
 * extension the certificate carries, the extensions written by ExtensionEncoder. Selecting a field
 * shows its whole value below the list. Certificate may be set to null, which empties the list.
 */
using System;
using System.Windows.Forms;

using SBX509;
using SBX509Ext;

namespace SyroLin.Certificates
{
    internal partial class CertificateDetails : UserControl
    {
        /// <summary>
        /// This is the certificate the list shows; null leaves the list and the value box empty.
        /// </summary>
        private TElX509Certificate _Certificate;

        public CertificateDetails()
        {
            InitializeComponent();
        }

        public TElX509Certificate Certificate
        {
            get
            {
                return _Certificate;
            }
            // Each set rebuilds the list at once, even when the same certificate is assigned
            // again.
            set
            {
                _Certificate = value;
                ShowCertificate();
            }
        }

        /// <summary>
        /// The list and the value box are cleared before anything else, so no row from a previous
        /// certificate survives. With a certificate, five fixed rows come first, then one row for
        /// each extension property that is not null, in the order below.
        /// </summary>
        private void ShowCertificate()
        {
            FieldList.Items.Clear();
            FieldValue.Text = "";
            if (_Certificate == null)
            {
                return;
            }
            AddField("Requerente", GetNameText(_Certificate.SubjectName));
            AddField("Emissor", GetNameText(_Certificate.IssuerName));
            // The serial number's bytes are written as hex by Utils.Bytes2Hex.
            AddField("Número de série", Utils.Bytes2Hex(_Certificate.SerialNumber));
            // Both validity dates are formatted by DateTime.ToString with the current culture.
            AddField("Válido desde", _Certificate.ValidFrom.ToString());
            AddField("Válido até", _Certificate.ValidTo.ToString());

            // Every extension row follows one pattern: it is added only when its property is not
            // null, and its text comes from the matching ExtensionEncoder method.
            TElCertificateExtensions Ext = _Certificate.Extensions;
            if (Ext.KeyUsage != null)
                AddField("Utilização da chave", ExtensionEncoder.GetKeyUsageValue(Ext.KeyUsage));
            if (Ext.ExtendedKeyUsage != null)
                AddField("Utilização avançada da chave", ExtensionEncoder.GetExtendedKeyUsageValue(Ext.ExtendedKeyUsage));
            if (Ext.BasicConstraints != null)
                AddField("Restrições básicas", ExtensionEncoder.GetBasicConstraintValue(Ext.BasicConstraints));
            if (Ext.SubjectAlternativeName != null)
                AddField("Nome alternativo do requerente", ExtensionEncoder.GetSubjectAltNameValue(Ext.SubjectAlternativeName));
            if (Ext.IssuerAlternativeName != null)
                AddField("Nome alternativo do emissor", ExtensionEncoder.GetIssuerAlternativeNameValue(Ext.IssuerAlternativeName));
            if (Ext.AuthorityKeyIdentifier != null)
                AddField("Identificador da chave da autoridade", ExtensionEncoder.GetAuthorityKeyIdentifierValue(Ext.AuthorityKeyIdentifier));
            if (Ext.CRLDistributionPoints != null)
                AddField("Pontos de distribuição da CRL", ExtensionEncoder.GetDistributionPointValue(Ext.CRLDistributionPoints));
            if (Ext.CertificatePolicies != null)
                AddField("Políticas do certificado", ExtensionEncoder.GetCertificatePoliciesValue(Ext.CertificatePolicies));
            if (Ext.AuthorityInformationAccess != null)
                AddField("Acesso às informações da autoridade", ExtensionEncoder.GetAuthorityInformationAccess(Ext.AuthorityInformationAccess));
            if (Ext.NameConstraints != null)
                AddField("Restrições de nomes", ExtensionEncoder.GetNameConstraints(Ext.NameConstraints));
            if (Ext.PolicyConstraints != null)
                AddField("Restrições de políticas", ExtensionEncoder.GetPolicyConstraintsValue(Ext.PolicyConstraints));
            if (Ext.PolicyMappings != null)
                AddField("Mapeamentos de políticas", ExtensionEncoder.GetPoliciesMappingValue(Ext.PolicyMappings));
            if (Ext.PrivateKeyUsagePeriod != null)
                AddField("Período de utilização da chave privada", ExtensionEncoder.GetUsagePeriodValue(Ext.PrivateKeyUsagePeriod));
            if (Ext.NetscapeCertType != null)
                AddField("Tipo de certificado Netscape", ExtensionEncoder.GetNetscapeCertType(Ext.NetscapeCertType));
        }

        /// <summary>
        /// The full value is kept in Tag so that FieldList_SelectedIndexChanged can show it whole.
        /// The value must not be null, because TrimEnd is called on it. For example, "a\r\nb\r\n"
        /// loses its trailing line break and then shows as "a; b" in the list.
        /// </summary>
        private void AddField(string name, string value)
        {
            ListViewItem item = new ListViewItem(name);
            // The list shows the value on one line; the box below shows it whole.
            item.SubItems.Add(value.TrimEnd('\r', '\n').Replace("\r\n", "; "));
            item.Tag = value;
            FieldList.Items.Add(item);
        }

        /// <summary>
        /// Writes the name parts the certificate has, e.g. "CN=Ana, O=Empresa, C=PT".
        /// </summary>
        private static string GetNameText(TName Name)
        {
            string result = "";
            // A part equal to "" is passed on as "", so only parts with text get a prefix such as
            // "CN=". The parts always go in the order CN, OU, O, L, S, C, E.
            result = ExtensionEncoder.AddSt(result, Name.CommonName == "" ? "" : "CN=" + Name.CommonName, ", ");
            result = ExtensionEncoder.AddSt(result, Name.OrganizationUnit == "" ? "" : "OU=" + Name.OrganizationUnit, ", ");
            result = ExtensionEncoder.AddSt(result, Name.Organization == "" ? "" : "O=" + Name.Organization, ", ");
            result = ExtensionEncoder.AddSt(result, Name.Locality == "" ? "" : "L=" + Name.Locality, ", ");
            result = ExtensionEncoder.AddSt(result, Name.StateOrProvince == "" ? "" : "S=" + Name.StateOrProvince, ", ");
            result = ExtensionEncoder.AddSt(result, Name.Country == "" ? "" : "C=" + Name.Country, ", ");
            result = ExtensionEncoder.AddSt(result, Name.EMailAddress == "" ? "" : "E=" + Name.EMailAddress, ", ");
            return result;
        }

        private void FieldList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one row is selected. When the selection is cleared,
            // for instance while it moves to another row, the count is 0 and the box is emptied.
            FieldValue.Text = FieldList.SelectedItems.Count > 0 ? (string)FieldList.SelectedItems[0].Tag : "";
        }
    }
}
