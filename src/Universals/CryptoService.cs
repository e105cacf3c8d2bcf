/*
 * Offers reversible DES encryption of strings carried as Base64, MD5 digests as lowercase hex, and
 * conversion between strings and hex digits. Encrypt turns text into UTF-16 bytes, encrypts them
 * and Base64-encodes the result, and Decrypt undoes those steps in reverse order; both derive
 * their key from the shared EncryptKey field. Both MD5 methods swallow exceptions and return
 * whatever hex they had built.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MeetingBar.Universals
{
    public static class CryptoService
    {
        //默认密钥向量
        private static string EncryptKey = "XXXX";

        public static string Encrypt(string str)
        {
            if (string.IsNullOrEmpty(str)) return "";

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] key = System.Text.Encoding.Unicode.GetBytes(EncryptKey);
            byte[] data = System.Text.Encoding.Unicode.GetBytes(str);
            MemoryStream Memory = new MemoryStream();
            // The same key bytes serve as both key and IV, so Decrypt must pass them the same way
            // to recover the text.
            CryptoStream Encryptor = new CryptoStream(Memory, des.CreateEncryptor(key, key), CryptoStreamMode.Write);
            Encryptor.Write(data, 0, data.Length);
            // FlushFinalBlock writes the padded last block; without it the final bytes never reach
            // Memory.
            Encryptor.FlushFinalBlock();
            return Convert.ToBase64String(Memory.ToArray());
        }

        public static string Decrypt(string str)
        {
            if (string.IsNullOrEmpty(str)) return "";

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] key = System.Text.Encoding.Unicode.GetBytes(EncryptKey);
            // Input that is not valid Base64 throws FormatException here, before any decryption.
            byte[] data = Convert.FromBase64String(str);
            MemoryStream Memory = new MemoryStream();
            CryptoStream Decryptor = new CryptoStream(Memory, des.CreateDecryptor(key, key), CryptoStreamMode.Write);
            Decryptor.Write(data, 0, data.Length);
            Decryptor.FlushFinalBlock();
            return System.Text.Encoding.Unicode.GetString(Memory.ToArray());
        }

        /// <summary>
        /// md5 加密
        /// </summary>
        public static string GetMd5Hash(string source)
        {
            StringBuilder sb = new StringBuilder();
            using (MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider())
            {
                try
                {
                    // Unlike GetMd5HashStr, which uses UTF-8, this hashes the bytes of
                    // Encoding.Default, whose mapping depends on the runtime, so non-ASCII input
                    // can give a different digest.
                    byte[] result = m5.ComputeHash(System.Text.Encoding.Default.GetBytes(source));

                    m5.Clear();

                    for (int i = 0; i < result.Length; i++)
                    {
                        sb.Append(result[i].ToString("X2"));
                    }
                }
                catch
                {

                }
            }

            // X2 yields uppercase pairs, lowered here, so 0xAB becomes "ab"; if hashing threw, the
            // result is empty.
            return sb.ToString().ToLower();
        }

        internal static string GetMd5HashStr(this string str)
        {
            byte[] btmp;
            string mstrHash = "";
            try
            {
                MD5 md5 = new MD5CryptoServiceProvider();

                btmp = System.Text.Encoding.UTF8.GetBytes(str);
                btmp = md5.ComputeHash(btmp);
                md5.Clear();

                for (int ii = 0; ii < btmp.Length; ii++)
                {
                    // Base-16 Convert.ToString drops a leading zero, so padding restores two
                    // digits: 0x0A gives "a", then "0a".
                    mstrHash += Convert.ToString(btmp[ii], 16).PadLeft(2, '0');
                }

                mstrHash = mstrHash.PadLeft(32, '0');
            }
            catch
            {

            }
            return mstrHash;
        }

        public static string ConvertStringToHex(string str, Encoding encoding = null)
        {
            encoding = encoding ?? Encoding.UTF8;

            StringBuilder sb = null;

            try
            {
                var chars = encoding.GetBytes(str);

                sb = new StringBuilder(chars.Length * 2);

                foreach (var @char in chars)
                {
                    // X2 formats each byte as two uppercase digits, e.g. 10 becomes "0A".
                    sb.AppendFormat("{0:X2}", @char);
                }
            }
            catch
            {

            }

            return sb.ToString();
        }

        public static string ConvertHexToString(string hexStr, Encoding encoding = null)
        {
            encoding = encoding ?? Encoding.UTF8;

            var length = hexStr.Length;

            var bytes = new byte[length / 2];

            for (var i = 0; i < length; i += 2)
            {
                // Each two-digit pair becomes one byte, e.g. "4A" becomes 74; an odd-length string
                // makes the last Substring throw.
                bytes[i / 2] = Convert.ToByte(hexStr.Substring(i, 2), 16);
            }

            return encoding.GetString(bytes);
        }
    }
}
