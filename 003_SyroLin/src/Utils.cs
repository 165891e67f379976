/*
 * Converts between byte arrays and hex text. This is used to pass certificate serial numbers as
 * strings and turn them back into bytes for store lookups.
 */
using System;

namespace SyroLin
{
    internal class Utils
    {
        public static byte[] Hex2Bytes(string hex)
        {
            // Two hex digits make one byte, so an odd trailing character is ignored: "ABC" gives
            // {0xAB}.
            int TamArray = hex.Length/2;
            byte[] Ret = new System.Byte[TamArray];
            for (int i = 0; (i < TamArray); i++)
            {
                Ret[i] = System.Convert.ToByte(hex.Substring((int)(i * 2), 2), 16);
            }
            return Ret;
        }

        public static string Bytes2Hex(byte[] p)
        {
            char[] c = new char[p.Length * 2];

            byte b;
            for (int y = 0, x = 0; y < p.Length; ++y, ++x)
            {
                b = ((byte)(p[y] >> 4));
                // 0x37 plus a nibble from 10 to 15 gives 'A' to 'F', and 0x30 plus 0 to 9 gives
                // '0' to '9'. So 0xAF becomes "AF", in uppercase and always two characters per
                // byte.
                c[x] = (char)(b > 9 ? b + 0x37 : b + 0x30);
                b = ((byte)(p[y] & 0xF));
                c[++x] = (char)(b > 9 ? b + 0x37 : b + 0x30);
            }

            return new string(c);
        }
    }
}
