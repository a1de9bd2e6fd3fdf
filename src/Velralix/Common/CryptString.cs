/*
 * Converts strings to and from Base64 of their UTF-8 bytes. When a key is given, the bytes are
 * XORed with the repeating key bytes. XOR undoes itself, so Decode reuses EncodeByte. Any
 * exception makes the result an empty string.
 */
using System;
using System.Text;

namespace Velralix.Common
{
    public class CryptString
    {
        public static string Encode(string text, string key = "")
        {
            string result = string.Empty;
            try
            {
                byte[] encByte;
                // An empty key means plain Base64; a null key throws inside the try, so the method
                // returns an empty string.
                if (key.Length > 0)
                {
                    byte[] keys = Encoding.UTF8.GetBytes(key);
                    encByte = EncodeByte(Encoding.UTF8.GetBytes(text), keys);
                }
                else
                {
                    encByte = Encoding.UTF8.GetBytes(text);
                }
                result = Convert.ToBase64String(encByte);
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }

        public static string Decode(string text, string key = "")
        {
            string result = string.Empty;
            try
            {
                byte[] base64Byte;
                if (key.Length > 0)
                {
                    byte[] keys = Encoding.UTF8.GetBytes(key);
                    base64Byte = EncodeByte(Convert.FromBase64String(text), keys);
                }
                else
                {
                    base64Byte = Convert.FromBase64String(text);
                }
                // Text that is not valid Base64 throws a FormatException, which turns into an
                // empty result.
                result = Encoding.UTF8.GetString(base64Byte);
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Changes the array in place and returns it. The key index wraps around, so a 3-byte key
        /// applied to 5 bytes uses key bytes 0, 1, 2, 0, 1.
        /// </summary>
        private static byte[] EncodeByte(byte[] bytes, byte[] key)
        {
            int ik = 0;
            for (int counter = 0; counter < bytes.Length; counter++)
            {
                bytes[counter] = (byte)(bytes[counter] ^ key[ik]);

                if (++ik == key.Length)
                {
                    ik = 0;
                }
            }
            return bytes;
        }
    }
}
