/*
 * Round-trips strings through AES: Encrypt turns UTF-8 text into Base64 cipher text and Decrypt
 * undoes it, both using the UTF-8 bytes of the key and IV strings with the default CBC mode and
 * PKCS7 padding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BelsaNor
{
    public static class AesOperation
    {
        public static string Encrypt(string plainText, string iv, string key)
        {
            // The key must encode to 16, 24 or 32 UTF-8 bytes and the IV to 16, or creating the
            // transform throws.
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)))
            {
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string cipherText, string iv, string key)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)))
            {
                byte[] cipher = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
