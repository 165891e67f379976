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
            int length = hex.Length/2;
            byte[] bytes = new System.Byte[length];
            for (int i = 0; (i < length); i++)
            {
                bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        public static string Bytes2Hex(byte[] bytes)
        {
            char[] chars = new char[bytes.Length * 2];

            byte nibble;
            for (int y = 0, x = 0; y < bytes.Length; ++y, ++x)
            {
                nibble = ((byte)(bytes[y] >> 4));
                // 0x37 plus a nibble from 10 to 15 gives 'A' to 'F', and 0x30 plus 0 to 9 gives
                // '0' to '9'. So 0xAF becomes "AF", in uppercase and always two characters per
                // byte.
                chars[x] = (char)(nibble > 9 ? nibble + 0x37 : nibble + 0x30);
                nibble = ((byte)(bytes[y] & 0xF));
                chars[++x] = (char)(nibble > 9 ? nibble + 0x37 : nibble + 0x30);
            }

            return new string(chars);
        }
    }
}
