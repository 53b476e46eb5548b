/*
 * Encrypts and decrypts strings with AES-256 in CBC mode and returns Base64 text, using a key made
 * from the password's UTF-8 bytes and an IV of 16 zero bytes. Plaintext is zero-padded to whole
 * blocks before encryption, and trailing zero bytes are cut off after decryption. The file methods
 * wrap the string methods, so only text files are handled. Plain Base64 and MD5 hex helpers
 * complete the class.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using TripleDESCryptoServiceProvider = System.Security.Cryptography.TripleDESCryptoServiceProvider;
using CipherMode = System.Security.Cryptography.CipherMode;
using PaddingMode = System.Security.Cryptography.PaddingMode;

namespace WelsaTro
{
    /// <summary>
    /// All members are static, so no instance is needed.
    /// </summary>
    class TGMTcrypto
    {
        private const int AES_BLOCK_SIZE = 16; // AES block size is 16 bytes

        /// <summary>
        /// Resizes the UTF-8 bytes to exactly 32: a 10-byte password is followed by 22 zero bytes,
        /// and a 40-byte one keeps only its first 32 bytes.
        /// </summary>
        private static byte[] NormalizeKey(string password)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(password);
            Array.Resize(ref keyBytes, 32); // Ensure key is 256 bits
            return keyBytes;
        }

        private static byte[] ZeroPad(byte[] data)
        {
            // The outer modulo avoids adding a whole extra block: 20 bytes give (16-4)%16=12, for
            // 32 in total, and 32 bytes give 0.
            int padding = (AES_BLOCK_SIZE - (data.Length % AES_BLOCK_SIZE)) % AES_BLOCK_SIZE;
            byte[] paddedData = new byte[data.Length + padding];
            Array.Copy(data, paddedData, data.Length);
            return paddedData;
        }

        public static string EncryptStringAES(string plainText, string password)
        {
            byte[] key = NormalizeKey(password);
            byte[] iv = new byte[AES_BLOCK_SIZE]; // 16-byte zero IV
            byte[] plainBytes = ZeroPad(Encoding.UTF8.GetBytes(plainText));

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Mode = CipherMode.CBC;
                // PaddingMode.None needs input whose length is a multiple of 16, which ZeroPad
                // guarantees.
                aesAlg.Padding = PaddingMode.None;
                aesAlg.KeySize = 256;
                aesAlg.BlockSize = 128;
                aesAlg.Key = key;
                aesAlg.IV = iv;

                using (ICryptoTransform encryptor = aesAlg.CreateEncryptor())
                {
                    byte[] encrypted = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                    return Convert.ToBase64String(encrypted);
                }
            }
        }

        /// <summary>
        /// Takes Base64 from EncryptStringAES with the same password. Invalid Base64 throws
        /// FormatException, and data that is not a whole number of blocks makes TransformFinalBlock
        /// throw.
        /// </summary>
        public static string DecryptStringAES(string input, string password)
        {
            byte[] encryptedBytes = Convert.FromBase64String(input);
            byte[] key = NormalizeKey(password);
            byte[] iv = new byte[AES_BLOCK_SIZE];

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.None;
                aesAlg.KeySize = 256;
                aesAlg.BlockSize = 128;
                aesAlg.Key = key;
                aesAlg.IV = iv;

                using (ICryptoTransform decryptor = aesAlg.CreateDecryptor())
                {
                    byte[] decrypted = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                    
                    // Remove trailing null bytes (zero padding)
                    int actualLength = decrypted.Length;
                    while (actualLength > 0 && decrypted[actualLength - 1] == 0x00)
                    {
                        actualLength--;
                    }
                    
                    return Encoding.UTF8.GetString(decrypted, 0, actualLength);
                }
            }
        }

        /// <summary>
        /// Reads the whole file as text and overwrites outputFile with the Base64 result.
        /// </summary>
        public static void EncryptFileAES(string inputFile, string outputFile, string password)
        {
            string plainText = File.ReadAllText(inputFile);
            string encrypted = EncryptStringAES(plainText, password);
            File.WriteAllText(outputFile, encrypted);
        }

        public static void DecryptFileAES(string inputFile, string outputFile, string password)
        {
            string encrypted = File.ReadAllText(inputFile);
            string decrypted = DecryptStringAES(encrypted, password);
            File.WriteAllText(outputFile, decrypted);
        }

        /// <summary>
        /// Round-trips with DecodeBase64 through UTF-8: "hi" becomes "aGk=".
        /// </summary>
        public static string EncodeBase64(string input)
        {
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(inputBytes);
        }

        public static string DecodeBase64(string base64EncodedData)
        {
            byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Returns 32 uppercase hex characters. Encoding.ASCII turns each non-ASCII character into
        /// '?' before hashing, so such inputs can give the same hash.
        /// </summary>
        public static string HashMd5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                var inputBytes = Encoding.ASCII.GetBytes(input);
                var hash = md5.ComputeHash(inputBytes);

                var sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }

                return sb.ToString();
            }
        }
    }
}
