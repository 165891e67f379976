/*
 * Stand-in for the VB6 COM library SelteRixVB (its interop assembly Interop.SelteRixVB), which can't be had
 * here. Only the members the working area calls, doing the real work:
 * - UISchemaValidatorClass.IsSchemaSignatureValid(fileName, key) checks the signature a configuration file
 *   carries on its last line, "<!-- Signature: HEX -->", where HEX is the lower-case HMAC-SHA256, keyed with
 *   the UTF-8 bytes of key, of every byte of the file before that line. Sign a file with (see README.md):
 *     sed -i '/^<!-- Signature: /d' FILE && printf '<!-- Signature: %s -->\n' "$(openssl dgst -sha256 -hmac KEY -r < FILE | cut -c1-64)" >> FILE
 * - COMDataAdapterClass.GetData(expression, connectionString) runs the expression on an ODBC connection and
 *   returns its first result set as DataSet XML with its schema.
 */
namespace Interop.SelteRixVB
{
    /// <summary>The COM interface of the schema validator coclass.</summary>
    public interface _UISchemaValidator
    {
        bool IsSchemaSignatureValid(string fileName, string key);
    }
}

namespace SelteRixVB
{
    using System;
    using System.Data;
    using System.Data.Odbc;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public interface ICOMDataAdapter
    {
        string GetData(string expression, string connectionString);
    }

    public class UISchemaValidatorClass : Interop.SelteRixVB._UISchemaValidator
    {
        const string SignaturePrefix = "<!-- Signature: ";

        public bool IsSchemaSignatureValid(string fileName, string key)
        {
            byte[] content = File.ReadAllBytes(fileName);
            int end = content.Length;
            while (end > 0 && (content[end - 1] == '\n' || content[end - 1] == '\r'))
            {
                end--;
            }
            int lineStart = end;
            while (lineStart > 0 && content[lineStart - 1] != '\n')
            {
                lineStart--;
            }
            string lastLine = Encoding.UTF8.GetString(content, lineStart, end - lineStart).Trim();
            if (!lastLine.StartsWith(SignaturePrefix) || !lastLine.EndsWith("-->"))
            {
                return false;
            }
            string signature = lastLine.Substring(SignaturePrefix.Length, lastLine.Length - SignaturePrefix.Length - 3).Trim();
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? "")))
            {
                byte[] hash = hmac.ComputeHash(content, 0, lineStart);
                return string.Equals(BitConverter.ToString(hash).Replace("-", ""), signature, StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    public class COMDataAdapterClass : ICOMDataAdapter
    {
        public string GetData(string expression, string connectionString)
        {
            DataSet data = new DataSet();
            using (OdbcConnection connection = new OdbcConnection(connectionString))
            using (OdbcDataAdapter adapter = new OdbcDataAdapter(expression, connection))
            {
                adapter.Fill(data);
            }
            using (StringWriter writer = new StringWriter())
            {
                data.WriteXml(writer, XmlWriteMode.WriteSchema);
                return writer.ToString();
            }
        }
    }
}
