/*
 * Tests RegistryUtils on the real registry. The refresh token is stored, read and deleted under
 * the current user's key, InstallPath is read from that same key, and the UseTestGA switch is read
 * under the local machine. The constructor creates the current-user key, and xUnit runs it before
 * each test.
 */
using Common.RegistryOperations;
using Microsoft.Win32;
using Xunit;

namespace Common.Tests
{
    public class RegistryTests
    {
        const string Key = @"Software\zaltatro Virtual Office\Outlook";

        public RegistryTests()
        {
            // The installer's part.
            Registry.CurrentUser.CreateSubKey(Key).Dispose();
        }

        [Fact]
        public void StoredTokenComesBackUntilDeleted()
        {
            byte[] token = Encryption.Encryption.EncryptAES("refresh-token");

            RegistryUtils.StoreRefreshToken(token);
            // Assert.Equal compares the byte arrays by content, not by reference.
            Assert.Equal(token, RegistryUtils.GetRefreshToken());

            RegistryUtils.DeleteRefreshToken();
            Assert.Null(RegistryUtils.GetRefreshToken());
        }

        [Fact]
        public void TokenCallsWorkBeforeTheKeyOrTokenExists()
        {
            // With the key removed, reading gives null and deleting doesn't throw. Storing
            // afterwards still works, and the value can be read back.
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
            Assert.Null(RegistryUtils.GetRefreshToken());
            RegistryUtils.DeleteRefreshToken();

            byte[] token = Encryption.Encryption.EncryptAES("refresh-token");
            RegistryUtils.StoreRefreshToken(token);
            Assert.Equal(token, RegistryUtils.GetRefreshToken());

            RegistryUtils.DeleteRefreshToken();
            // Deleting a token that is already gone must not throw.
            RegistryUtils.DeleteRefreshToken();
            Assert.Null(RegistryUtils.GetRefreshToken());
        }

        [Fact]
        public void InstallPathIsRead()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key, true))
            {
                key.SetValue("InstallPath", "/opt/virtual-office");
            }

            Assert.Equal("/opt/virtual-office", RegistryUtils.GetInstallPath());
        }

        [Fact]
        public void TestAnalyticsOnlyForOneUnderLocalMachine()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
            {
                try
                {
                    // "1" gives true, while "0" and a missing value both give false.
                    key.SetValue("UseTestGA", "1");
                    Assert.True(RegistryUtils.UseTestGA());

                    key.SetValue("UseTestGA", "0");
                    Assert.False(RegistryUtils.UseTestGA());

                    key.DeleteValue("UseTestGA");
                    Assert.False(RegistryUtils.UseTestGA());
                }
                finally
                {
                    // throwOnMissingValue false makes this cleanup work whether or not the test
                    // already deleted the value.
                    key.DeleteValue("UseTestGA", false);
                }
            }
        }
    }
}
