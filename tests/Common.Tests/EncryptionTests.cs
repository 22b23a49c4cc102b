/*
 * Checks the AES helpers: text encrypts to bytes unlike its UTF-8 form and decrypts back, empty
 * text throws, and bytes that aren't a ciphertext give empty text and a logged warning.
 */
using System;
using Xunit;

namespace Common.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void DecryptGivesBackWhatEncryptTook()
        {
            byte[] cipher = Encryption.Encryption.EncryptAES("refresh-token");

            Assert.NotEqual("refresh-token", System.Text.Encoding.UTF8.GetString(cipher));
            Assert.Equal("refresh-token", Encryption.Encryption.DecryptAES(cipher));
        }

        [Fact]
        public void EmptyTextThrows()
        {
            Assert.Throws<ArgumentNullException>(() => Encryption.Encryption.EncryptAES(""));
        }

        [Fact]
        public void BytesThatDoNotDecryptGiveEmptyTextAndAWarning()
        {
            string warning = "WARNING - Failed to decrypt refresh token";
            string marker = Guid.NewGuid().ToString();
            Logger.LogInfo(marker);
            // Waiting for a new marker first means only the log after it is searched, so a warning
            // from an earlier test can't make this one pass.
            Log.WaitFor(tail => tail.Contains(marker));

            Assert.Equal("", Encryption.Encryption.DecryptAES(new byte[] { 1, 2, 3 }));
            string log = Log.WaitFor(tail => tail.Substring(tail.IndexOf(marker)).Contains(warning));
            Assert.Contains(warning, log.Substring(log.IndexOf(marker)));
        }
    }
}
