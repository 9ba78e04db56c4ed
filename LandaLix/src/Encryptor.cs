/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, turning text into Base64 and back. Both
 * directions derive a 256-bit key from the pass phrase with PasswordDeriveBytes and no salt, and
 * both use the same fixed initialization vector. Equal inputs therefore always give equal output,
 * and DecryptString undoes EncryptString only when given the same pass phrase. Password exposes a
 * built-in pass phrase decoded from a byte array as UTF-8.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Security.Cryptography;

namespace LandaLix
{
    public static class Encryptor
    {
        public static string Password
        {
            get { return Encoding.UTF8.GetString(passArray); }
        }
        
        /// <summary>
        /// Its 16 characters give the 16 bytes that the initialization vector needs for Rijndael's
        /// default 128-bit block.
        /// </summary>
        private const string initVector = "NorteRia_MXWall_";
        
        /// <summary>
        /// Size in bits; keysize / 8 gives the 32 key bytes drawn from the derived material.
        /// </summary>
        private const int keysize = 256;
        
        private static readonly byte[] passArray = { 0, 0, 0, 0, 0, 0, 0, 0 };

        public static string EncryptString(string plainText, string passPhrase)
        {
            byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null);
            // 256 / 8 = 32 bytes, which RijndaelManaged accepts as a 256-bit key.
            byte[] keyBytes = password.GetBytes(keysize / 8);

            using (var symmetricKey = new RijndaelManaged())
            {
                symmetricKey.Mode = CipherMode.CBC;

                using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // Pads and writes the last block; reading memoryStream before this
                            // would miss it.
                            cryptoStream.FlushFinalBlock();

                            byte[] cipherTextBytes = memoryStream.ToArray();

                            memoryStream.Close();
                            cryptoStream.Close();

                            // Base64 makes the binary ciphertext storable as text; DecryptString
                            // reverses this first.
                            return Convert.ToBase64String(cipherTextBytes);
                        }
                    }
                }
            }
        }

        public static string DecryptString(string cipherText, string passPhrase)
        {
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            // Throws FormatException when the input is not valid Base64.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null);
            byte[] keyBytes = password.GetBytes(keysize / 8);

            using (var symmetricKey = new RijndaelManaged())
            {
                symmetricKey.Mode = CipherMode.CBC;

                using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
                {
                    using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // The padded ciphertext is never shorter than the plaintext, so this
                            // buffer is large enough; only decryptedByteCount bytes are decoded
                            // below.
                            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

                            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

                            memoryStream.Close();
                            cryptoStream.Close();

                            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
        }
    }
}
