// Stand-in for the maker's MjLib Crypto: AES-128 (CBC, PKCS7) with key and IV taken from SHA-256 of the key text, Base64 output.
using System;
using System.Security.Cryptography;
using System.Text;

namespace MjLib
{
    public static class Crypto
    {
        //---------------------------------------------------------------------
        public static string EncryptAES128(string text, string key)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            using (Aes aes = CreateAes(key))
            using (ICryptoTransform enc = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(enc.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        //---------------------------------------------------------------------
        public static string DecryptAES128(string text, string key)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            try
            {
                byte[] cipher = Convert.FromBase64String(text);
                using (Aes aes = CreateAes(key))
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        //---------------------------------------------------------------------
        private static Aes CreateAes(string key)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
            }

            byte[] bKey = new byte[16];
            byte[] bIv = new byte[16];
            Array.Copy(hash, 0, bKey, 0, 16);
            Array.Copy(hash, 16, bIv, 0, 16);

            Aes aes = Aes.Create();
            aes.KeySize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = bKey;
            aes.IV = bIv;
            return aes;
        }
    }
}
