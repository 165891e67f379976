/*
 * Stands in for SecureBlackbox's SBUtils namespace: the __Global helpers the project calls (the
 * licence key and OID text) and the string list behind TElWinCertStorage.SystemStores.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SBUtils
{
    public static class __Global
    {
        /// <summary>
        /// The key last given to SetLicenseKey. This replacement has no licensing of its own: it
        /// only keeps the key.
        /// </summary>
        public static string LicenseKey { get; private set; }

        public static void SetLicenseKey(string Key)
        {
            LicenseKey = Key;
        }

        /// <summary>
        /// Dotted text of an OID given as the content bytes of its DER encoding, e.g.
        /// {0x55, 0x04, 0x03} gives "2.5.4.3".
        /// </summary>
        public static string OIDToStr(byte[] OID)
        {
            if (OID == null || OID.Length == 0)
                return "";
            StringBuilder sb = new StringBuilder();
            ulong value = 0;
            bool first = true;
            foreach (byte b in OID)
            {
                value = (value << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) != 0)
                    continue;
                if (first)
                {
                    ulong top = value < 80 ? value / 40 : 2;
                    sb.Append(top).Append('.').Append(value - top * 40);
                    first = false;
                }
                else
                {
                    sb.Append('.').Append(value);
                }
                value = 0;
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// A list of strings with BeginUpdate/EndUpdate brackets; Changed is raised after each change
    /// made outside an update and once at the end of an update.
    /// </summary>
    public class TElStringList
    {
        private readonly List<string> _items = new List<string>();
        private int _updating;

        internal event EventHandler Changed;

        public int Count
        {
            get { return _items.Count; }
        }

        internal IList<string> Items
        {
            get { return _items; }
        }

        public int Add(string S)
        {
            _items.Add(S);
            OnChanged();
            return _items.Count - 1;
        }

        public void Clear()
        {
            _items.Clear();
            OnChanged();
        }

        public void BeginUpdate()
        {
            _updating++;
        }

        public void EndUpdate()
        {
            if (_updating > 0 && --_updating == 0)
                OnChanged();
        }

        private void OnChanged()
        {
            if (_updating == 0 && Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }
}
