/*
 * Holds registry-related string constants: value names and one relative key path, visible only
 * inside this assembly.
 */
namespace Common.RegistryOperations
{
    internal static class InstalledComponentsRegistryConstants
    {
        public const string IsNonAdminNotified = "IsNonAdminNotified";
        /// <summary>
        /// A key path with a backslash separator, not a single value name.
        /// </summary>
        public const string InstalledComponentsRegistryLocator = @"zaltatro Virtual Office\Outlook";
        public const string VomEnabledKeyName = "VomEnabled";
        public const string CallFromOutlookKeyName = "CallWithOutlook";
        public const string CallFromS4BKeyName = "CallWithS4B";
        public const string UseTestGoogleAnalytics = "UseTestGA";
    }
}
