/*
 * Reads and writes registry values: a test-analytics switch under LocalMachine, plus an install
 * path and a binary refresh token under one CurrentUser key. The token methods only store, fetch
 * and delete the bytes they are given.
 */
using Microsoft.Win32;
using System;

namespace Common.RegistryOperations
{
    public static class RegistryUtils
    {
        public static bool UseTestGA()
        {
            // The path comes from a static field declared at the end of the class. Static
            // initializers run before the first call, so the path is already set.
            using (var registryKey = Registry.LocalMachine.OpenSubKey(installedComponentsRegistryLocator))
            {
                object useTestGA;
                if (registryKey != null && ((useTestGA = registryKey.GetValue("UseTestGA")) != null))
                {
                    // Only a value whose text is exactly "1" turns the switch on. A missing key or
                    // value returns false.
                    return useTestGA.ToString() == "1";
                }

                return false;
            }
        }

        public static string GetInstallPath()
        {
            string result = String.Empty;
            using (var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\zaltatro Virtual Office\Outlook"))
            {
                if (registryKey != null)
                {
                    // If the key exists but has no InstallPath value, GetValue returns null and
                    // the method returns null, not the empty default.
                    result = (string)registryKey.GetValue("InstallPath");
                }
            }
            return result;
        }

        public static void StoreRefreshToken(byte[] refreshToken)
        {
            // CreateSubKey opens the key or creates it, so storing works on first run, and an
            // existing value is overwritten.
            using (var registryKey = Registry.CurrentUser.CreateSubKey(@"Software\zaltatro Virtual Office\Outlook"))
            {
                registryKey.SetValue("RefreshToken", refreshToken, RegistryValueKind.Binary);
            }
        }

        public static void DeleteRefreshToken()
        {
            using (var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\zaltatro Virtual Office\Outlook", true))
            {
                // Passing false makes a missing value a no-op, and the null-conditional operator
                // covers a missing key.
                registryKey?.DeleteValue("RefreshToken", false);
            }
        }

        public static byte[] GetRefreshToken()
        {
            using (var registryKey = Registry.CurrentUser.OpenSubKey(@"Software\zaltatro Virtual Office\Outlook"))
            {
                var refreshToken = registryKey?.GetValue("RefreshToken");

                if (refreshToken != null)
                {
                    // The cast expects the binary kind written by StoreRefreshToken.
                    return (byte[])refreshToken;
                }

                return null;
            }
        }

        readonly static string _root = "Software";
        static int[] processorVersions = { 32, 64 };

        /// <summary>
        /// Joins "Software" with a path constant from InstalledComponentsRegistryConstants.
        /// </summary>
        static string installedComponentsRegistryLocator = $@"{_root}\{InstalledComponentsRegistryConstants.InstalledComponentsRegistryLocator}";
    }
}
