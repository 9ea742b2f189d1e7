/*
 * Encrypts the password kept in the player preferences ("remember password"): DES in CBC mode with
 * the client's fixed key, UTF-8 text, Base64 result. DecryptDES gives an empty string for text it
 * can not decrypt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace FenteDex
{
    public static class DES
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("Fd#7kLq2");
        private static readonly byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        public static string EncryptDES(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            using (System.Security.Cryptography.DES des = System.Security.Cryptography.DES.Create())
            using (ICryptoTransform encryptor = des.CreateEncryptor(Key, IV))
            {
                byte[] input = Encoding.UTF8.GetBytes(text);
                byte[] output = encryptor.TransformFinalBlock(input, 0, input.Length);
                return Convert.ToBase64String(output);
            }
        }

        public static string DecryptDES(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            try
            {
                using (System.Security.Cryptography.DES des = System.Security.Cryptography.DES.Create())
                using (ICryptoTransform decryptor = des.CreateDecryptor(Key, IV))
                {
                    byte[] input = Convert.FromBase64String(text);
                    byte[] output = decryptor.TransformFinalBlock(input, 0, input.Length);
                    return Encoding.UTF8.GetString(output);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
