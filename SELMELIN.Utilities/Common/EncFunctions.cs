/*
 * encrypt turns the text into UTF-8 bytes, runs them through an AES encryptor from CreateAes and
 * returns Base64. decrypt reverses each step with a decryptor built the same way. CreateAes
 * derives both key and IV from the key text alone, so decrypt needs only that text to rebuild
 * them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SELMELIN.Utilities
{
    /// <summary>
    /// Reversible encryption of a text under a key text (a user's password under the user name):
    /// AES with a key and IV derived from the key text (PBKDF2), written as Base64.
    /// </summary>
    public static class EncFunctions
    {
        private const int Iterations = 1000;

        public static string encrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    // A null text is encrypted as an empty string, so decrypting the result gives
                    // "" rather than null.
                    byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                    crypto.Write(bytes, 0, bytes.Length);
                }
                // The CryptoStream's using block has closed by this point, which writes the final
                // padded block. ToArray still works on the disposed MemoryStream.
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string decrypt(string encrypted, string key)
        {
            using (Aes aes = CreateAes(key))
            using (MemoryStream input = new MemoryStream(Convert.FromBase64String(encrypted ?? string.Empty)))
            using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
            using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static Aes CreateAes(string key)
        {
            string keyText = key ?? string.Empty;
            byte[] salt;
            using (SHA256 sha = SHA256.Create())
            {
                // The salt is the SHA-256 hash of the key text with a fixed prefix, so it is 32
                // bytes and depends only on the key text.
                salt = sha.ComputeHash(Encoding.UTF8.GetBytes("salt:" + keyText));
            }
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(keyText, salt, Iterations))
            {
                Aes aes = Aes.Create();
                // Both values come from one PBKDF2 stream: the first 32 bytes form an AES-256 key
                // and the next 16 the IV. Swapping these two lines would stop existing ciphertexts
                // from decrypting.
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
                return aes;
            }
        }
    }
}
