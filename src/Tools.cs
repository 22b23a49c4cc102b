/*
 * Static helpers for phone numbers, string formatting and environment checks. FormatPhone
 * normalizes the input and passes it to the PhoneNumbers library, with a fixed split as a fallback
 * when parsing fails. Other helpers query WMI for the OS name, the local administrators group
 * through directory services, and user settings for a persistent analytics client id. Several
 * helpers log failures through Logger and return a fallback value.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using PhoneNumbers;
using System.Management;
using System.DirectoryServices;
using System.Linq;
using Common.Properties;
using Common.Enums;
using Common.Models;

namespace Common
{
    public static class Tools
    {
        /// <summary>
        /// Accepts a US ten-digit number written as (555) 123-4567 or 555-123-4567, with spaces
        /// allowed around the separators. A bare "5551234567" does not match.
        /// </summary>
        public static readonly Regex regexUS10DigitsPhoneNumber = new Regex(@"^(\([0-9]{3}\)|[0-9]{3}[ ]*-)[ ]*[0-9]{3}[ ]*-[ ]*[0-9]{4}$");

        public const string DATETIME_FORMAT = "ddd M/d/yyyy h:mm tt";

        public static bool IntegerNumber(string p_string)
        {
            if (p_string == null || p_string.Length == 0)
                return false;
            string strRegex = @"^\d+$";
            // In .NET, \d matches any Unicode decimal digit, not only 0 through 9.
            return Regex.IsMatch(p_string, strRegex);
        }

        public static string RemoveNonNumericCharacters(string sFormatPhoneNo)
        {
            // Null and strings that are already all digits are returned unchanged. Otherwise each
            // character is tested alone and only digits are kept, so "(555) 123-4567" becomes
            // "5551234567".
            if (sFormatPhoneNo != null && !Common.Tools.IntegerNumber(sFormatPhoneNo))
            {
                string sResult = "";
                for (int i = 0; i < sFormatPhoneNo.Length; i++)
                {
                    string s = sFormatPhoneNo[i].ToString();
                    if (Common.Tools.IntegerNumber(s))
                    {
                        sResult += s;
                    }
                }
                return sResult;
            }
            return sFormatPhoneNo;
        }

        public static string FormatString(string input, char separator, int interval)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < input.Length; i++)
            {
                // The separator goes before every interval-th character, so "123456789" with '-'
                // and 3 gives "123-456-789". interval must be positive, because zero makes the
                // modulo throw.
                if (i > 0 && (i % interval) == 0)
                {
                    sb.Append(separator);
                }

                sb.Append(input[i]);
            }

            return sb.ToString();
        }

        public static string FormatPhone(string phoneNo)
        {
            PhoneNumbers.PhoneNumberUtil phoneNumberUtil = PhoneNumberUtil.GetInstance();
            try
            {
                // A matching US form keeps its punctuation and gains a leading 1, so
                // "555-123-4567" becomes "1555-123-4567" before "+" is added.
                if (regexUS10DigitsPhoneNumber.IsMatch(phoneNo))
                {
                    phoneNo = "1" + phoneNo;
                }

                // The "00" international prefix is removed so the "+" added below takes its place.
                if (phoneNo.StartsWith("00"))
                    phoneNo = phoneNo.Substring(2, phoneNo.Length - 2);
                // With a leading "+", the number carries its own country code, so no default
                // region is passed.
                PhoneNumbers.PhoneNumber number = phoneNumberUtil.Parse("+" + phoneNo, "");
                return phoneNumberUtil.Format(number, PhoneNumberFormat.INTERNATIONAL);
            }
            catch (NumberParseException exept)
            {
                Common.Logger.LogError(exept);
                // The fallback splits the number as "+", the first digit, the next three, then the
                // rest, so "1555123456" gives "+1 555 123456". Strings shorter than four
                // characters are returned as they are.
                if (phoneNo.Length < 4)
                {
                    return phoneNo;
                }
                return String.Format("+{0} {1} {2}", phoneNo.Substring(0, 1), phoneNo.Substring(1, 3), phoneNo.Substring(4, phoneNo.Length - 4));
            }
        }

        public static string EncodeURL(string url)
        {
            return HttpUtility.UrlEncode(url);
        }

        public static bool IsOutlookInstalled()
        {
            // Only checks that the COM ProgID is registered; it does not start the application.
            Type type = Type.GetTypeFromProgID("Outlook.Application");

            if (type != null)
            {
                return true;
            }

            return false;
        }

        public static string ToWords(this string CamelCase)
        {
            if (String.IsNullOrEmpty(CamelCase))
            {
                return String.Empty;
            }

            // The first letter is upper-cased, and each later character equal to its upper form
            // starts a new lower-case word. "LoginSucceeded" becomes "Login succeeded", and
            // because digits have no case, "Item2" becomes "Item 2".
            String result = CamelCase[0].ToString().ToUpper();
            for (int i = 1; i < CamelCase.Length; i++)
            {
                String c = CamelCase[i].ToString();
                if (c != c.ToUpper())
                {
                    result += c;
                }
                else
                {
                    result += " " + c.ToLower();
                }
            }

            return result;
        }

        public static string GetOSFriendlyName()
        {
            string result = string.Empty;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
                using (ManagementObjectCollection osList = searcher.Get())
                {
                    // Only the first result's Caption is used. On any exception, an empty string
                    // is returned.
                    foreach (ManagementObject os in osList)
                    {
                        result = os["Caption"].ToString();
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                Common.Logger.LogError(e);
            }
            return result.Trim();
        }

        public static bool IsLoggedUserAdmin()
        {
            return IsLocalAdministrator(Environment.UserName);
        }

        static bool IsLocalAdministrator(string name)
        {
            var machineName = Environment.MachineName; //Or IP   

            using (var localMachine = new DirectoryEntry("WinNT://" + machineName))
            using (var admGroup = localMachine.Children.Find("administrators", "group"))
            {
                // Each member of the local administrators group is compared by name with the given
                // user name. Exceptions here reach the caller.
                object members = admGroup.Invoke("members", null);

                foreach (object groupMember in (System.Collections.IEnumerable)members)
                {
                    using (DirectoryEntry member = new DirectoryEntry(groupMember))
                    {
                        if (member.Name == name)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static string GetGAClientID(out bool isFirstInstall)
        {
            isFirstInstall = false;
            try
            {
                // The first call with no stored id creates a GUID, saves it and sets
                // isFirstInstall, and later calls return the saved value. If settings access
                // throws, a new unsaved GUID is returned each time.
                if (string.IsNullOrEmpty(Settings.Default.GAClientID))
                {
                    isFirstInstall = true;
                    Settings.Default.GAClientID = Guid.NewGuid().ToString();
                    Settings.Default.Save();
                }
                return Settings.Default.GAClientID;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return Guid.NewGuid().ToString();
            }
        }

        public static string StripGUID(this Guid guid)
        {
            // The result is 32 lowercase hex digits with no dashes.
            return guid.ToString().ToLower().Replace("-", "");
        }

        public static void CallUsingVOD(string phone)
        {
            Logger.LogInfo("Calling number using new method: " + phone);
            try
            {
                // Hands the number to the handler registered for the votel: URI scheme. Failures,
                // such as no handler being registered, are logged.
                System.Diagnostics.Process.Start("votel:" + phone);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }


        }
    }
}
