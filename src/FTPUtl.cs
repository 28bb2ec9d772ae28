/*
 * Encrypts and decrypts text with DES under one fixed key and IV, so text encrypted here decrypts
 * only with these same two values. Plaintext goes through UTF-8, and ciphertext travels as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MovieMaker.Common.Utls
{
    /// <summary>
    /// DES 加密解密: UTF-8 文本, Base64 结果
    /// </summary>
    public static class FTPUtl
    {
        /// <summary>
        /// DES takes an 8-byte key and IV; each ASCII string here has eight characters, giving
        /// exactly eight bytes.
        /// </summary>
        private static readonly byte[] DES_KEY = Encoding.ASCII.GetBytes("MvMkPerm");

        private static readonly byte[] DES_IV = Encoding.ASCII.GetBytes("PasCheck");

        /// <summary>
        /// DES 加密
        /// </summary>
        /// <param name="text"></param>
        /// <returns>Base64 文本</returns>
        public static string DesEncrypt(string text)
        {
            using (DES des = DES.Create())
            using (ICryptoTransform encryptor = des.CreateEncryptor(FTPUtl.DES_KEY, FTPUtl.DES_IV))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                // The DES default padding fills the last block, so a 1-byte text becomes 8 bytes,
                // which is 12 Base64 characters.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// DES 解密
        /// </summary>
        /// <param name="text">Base64 文本</param>
        /// <returns>解密失败时返回 string.Empty</returns>
        public static string DesDecrypt(string text)
        {
            // Bad Base64, a wrong length, bad padding and null all throw, and each becomes
            // string.Empty, so an empty result stands for any failure.
            try
            {
                using (DES des = DES.Create())
                using (ICryptoTransform decryptor = des.CreateDecryptor(FTPUtl.DES_KEY, FTPUtl.DES_IV))
                {
                    byte[] bytes = Convert.FromBase64String(text);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
