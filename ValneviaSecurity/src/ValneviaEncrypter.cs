using System;
using System.Security.Cryptography;
using System.Text;

namespace ValneviaSecurity
{
    /// <summary>
    /// Salted SHA-256 hashes for user passwords, and AES encryption of settings, pins and credentials.
    /// A key written "KEY####IV" gives the AES key and the IV apart; a plain key gives both.
    /// The same text and key always give the same cipher text, so callers may compare cipher texts.
    /// </summary>
    public static class ValneviaEncrypter
    {
        private const string KeyIvSeparator = "####";

        public static string GetSHA256(string text, string salt)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text + salt));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public static string Encrypt(string text, string key)
        {
            using Aes aes = CreateAes(key);
            byte[] plain = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV));
        }

        public static string Decrypt(string text, string key)
        {
            using Aes aes = CreateAes(key);
            byte[] cipher = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, aes.IV));
        }

        private static Aes CreateAes(string key)
        {
            int separator = key.IndexOf(KeyIvSeparator, StringComparison.Ordinal);
            string keyPart = separator < 0 ? key : key.Substring(0, separator);
            string ivPart = separator < 0 ? key : key.Substring(separator + KeyIvSeparator.Length);
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(keyPart));
            aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(ivPart));
            return aes;
        }
    }
}
