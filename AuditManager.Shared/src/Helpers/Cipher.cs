/*
 * Encrypt and Decrypt pass no state between calls. The salt and IV travel at the front of the
 * text, so Decrypt needs only that text and the same pass phrase. The key is derived again on
 * every call, paying 10,000 PBKDF2 rounds each time.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AuditManager.Shared.Helpers
{
    /// <summary>
    /// Pass-phrase encryption shared by the app and its backend: AES-256-CBC with a key drawn from
    /// the pass phrase (PBKDF2, SHA-256) and a random salt and IV, sent as Base64(salt|iv|data).
    /// </summary>
    public static class Cipher
    {
        const int SaltSize = 16;
        const int Iterations = 10000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            using (var aes = CreateAes(passPhrase, salt))
            {
                aes.GenerateIV();
                // Null text is encrypted as empty, so it decrypts to "" rather than null.
                var plain = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                var data = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                using (var ms = new MemoryStream())
                {
                    ms.Write(salt, 0, salt.Length);
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    ms.Write(data, 0, data.Length);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            var all = Convert.FromBase64String(cipherText);
            using (var aes = CreateAes(passPhrase, all.AsSpan(0, SaltSize).ToArray()))
            {
                aes.IV = all.AsSpan(SaltSize, 16).ToArray();
                // The data starts after the 32 bytes of salt and IV. A wrong pass phrase yields a
                // different key, and the padding check then usually fails with a
                // CryptographicException.
                var plain = aes.CreateDecryptor().TransformFinalBlock(all, SaltSize + 16, all.Length - SaltSize - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }

        static Aes CreateAes(string passPhrase, byte[] salt)
        {
            var aes = Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
