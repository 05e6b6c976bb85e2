/*
 * AES (CBC, zero padding) over byte arrays. The 32-byte key is the SHA-256 of the key string's
 * UTF-8 bytes and the 16-byte IV the first half of the SHA-256 of the iv string. With zero padding
 * the decrypted bytes keep the trailing NULs, which the caller trims.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Belravio
{
    /// <summary>
    /// AES暗号化/復号
    /// </summary>
    public static class AesCryptography
    {
        public static byte[] Encrypt(byte[] data, string key, string iv)
        {
            using (Aes aes = CreateAes(key))
            {
                return aes.EncryptCbc(data, DeriveIV(iv), PaddingMode.Zeros);
            }
        }

        public static byte[] Decrypt(byte[] data, string key, string iv)
        {
            using (Aes aes = CreateAes(key))
            {
                return aes.DecryptCbc(data, DeriveIV(iv), PaddingMode.Zeros);
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            aes.KeySize = 256;
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return aes;
        }

        private static byte[] DeriveIV(string iv)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(iv));
            byte[] result = new byte[16];
            Array.Copy(hash, result, result.Length);
            return result;
        }
    }
}
