/*
 * Stands in for SecureBlackbox's SBRDN namespace: a distinguished name as parallel lists of
 * attribute OIDs (DER content bytes) and values (the value text as UTF-8 bytes), read from a
 * BouncyCastle X509Name.
 */
using System.Collections.Generic;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace SBRDN
{
    public class TElRelativeDistinguishedName
    {
        private readonly List<byte[]> _oids = new List<byte[]>();
        private readonly List<byte[]> _values = new List<byte[]>();

        internal TElRelativeDistinguishedName(X509Name name)
        {
            if (name == null)
                return;
            IList<DerObjectIdentifier> oids = name.GetOidList();
            IList<string> values = name.GetValueList();
            for (int i = 0; i < oids.Count; i++)
            {
                _oids.Add(SBX509Ext.Asn1Util.OidContent(oids[i]));
                _values.Add(Encoding.UTF8.GetBytes(values[i]));
            }
        }

        public int Count
        {
            get { return _oids.Count; }
        }

        public byte[] get_OIDs(int Index)
        {
            return _oids[Index];
        }

        public byte[] get_Values(int Index)
        {
            return _values[Index];
        }
    }
}
