/*
 * Converts strings to AES ciphertext bytes and back. Both directions use one key and IV built from
 * constant strings, so anything EncryptAES produces decrypts with DecryptAES in the same build.
 * Encryption writes the text through a StreamWriter into a CryptoStream over a MemoryStream, and
 * decryption reads it back through a StreamReader. A decryption failure is logged as a warning
 * through Logger and returns an empty string instead of an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Common.Encryption
{
    public static class Encryption
    {
        /// <summary>
        /// Both constants are turned into bytes with UTF-8, so their encoded lengths must be sizes
        /// AES accepts. The key must be 16, 24 or 32 bytes and the IV exactly 16, or setting Key or
        /// IV throws.
        /// </summary>
        private const string Key = "AES_KEY_PLACEHOLDER_32_BYTES_XXX";
        private const string IV = "AES_IV_16_BYTES_";

        public static byte[] EncryptAES(string plainText)
        {
            // An empty string is rejected as well as null, so no ciphertext is ever produced for
            // empty text.
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException("plainText");
            byte[] encryptedMssg;

            using (var aesAlg = new AesCryptoServiceProvider())
            {
                aesAlg.Key = Encoding.UTF8.GetBytes(Key);
                aesAlg.IV = Encoding.UTF8.GetBytes(IV);
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        // The array is taken only after the StreamWriter is disposed. That
                        // disposal flushes the writer and closes the CryptoStream, which writes
                        // the final padded block. Reading the MemoryStream earlier would miss that
                        // block.
                        encryptedMssg = msEncrypt.ToArray();
                    }
                }
            }
            return encryptedMssg;

        }

        public static string DecryptAES(byte[] cipherText)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");

            // This value is still empty when anything in the try block throws, such as bad padding
            // or truncated input, so callers see an empty string on failure.
            string plaintext = string.Empty;
            try
            {
                using (var aesAlg = new AesCryptoServiceProvider())
                {
                    aesAlg.Key = Encoding.UTF8.GetBytes(Key);
                    aesAlg.IV = Encoding.UTF8.GetBytes(IV);

                    // Create a decryptor to perform the stream transform.
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    using (var msDecrypt = new MemoryStream(cipherText))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (var srDecrypt = new StreamReader(csDecrypt))
                            {
                                // Read the decrypted bytes from the decrypting stream
                                // and place them in a string.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch
            {
                // Every exception from the block above lands here, and only this fixed warning
                // text is logged.
                Common.Logger.LogWarning("Failed to decrypt refresh token");
            }

            return plaintext;
        }
    }
}
