/*
 * Runs the Common library end to end from the command line. It starts the log, formats the phone
 * number given first and passes its digits to CallUsingVOD, then saves an encrypted refresh token
 * in the registry and checks that it decrypts back, and prints the analytics client id. It sends
 * the second argument as feedback for a built-in profile, after the portal's hosts have been
 * pointed at the VoicePortal app setting.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Common;
using Common.Encryption;
using Common.Enums;
using Common.Models;
using Common.RegistryOperations;
using Microsoft.Win32;
using VoicePortal;

namespace Example
{
    /// <summary>
    /// Uses the Common library as the add-in does: log, phone number, refresh token, analytics id, feedback.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Both the number and the feedback text are needed; any further arguments are ignored.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example.exe <phone number> <feedback text>");
                return 1;
            }

            Logger.InitLog("example.log");
            Console.WriteLine("Log: " + Logger.LogFilePathAndName);

            Console.WriteLine("Phone: " + Tools.FormatPhone(args[0]));
            Tools.CallUsingVOD(Tools.RemoveNonNumericCharacters(args[0]));

            // InstallPath is set to the program's own folder only when none is set yet, so an
            // existing path is left as it is.
            if (string.IsNullOrEmpty(RegistryUtils.GetInstallPath()))
            {
                // The installer's part: the key the refresh token is kept under.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\zaltatro Virtual Office\Outlook"))
                {
                    key.SetValue("InstallPath", AppDomain.CurrentDomain.BaseDirectory);
                }
            }
            string token = "refresh-" + Guid.NewGuid();
            RegistryUtils.StoreRefreshToken(Encryption.EncryptAES(token));
            // Prints True when the bytes read back from the registry decrypt to this run's token,
            // which the GUID makes new on each run.
            Console.WriteLine("Token round trip: " + (Encryption.DecryptAES(RegistryUtils.GetRefreshToken()) == token));

            bool isFirstInstall;
            Console.WriteLine("Analytics client id: " + Tools.GetGAClientID(out isFirstInstall) + (isFirstInstall ? " (first install)" : ""));

            // This must run before SendFeedback, because the redirect is what sends the portal
            // hosts' requests to the configured address.
            Portal.Redirect(ConfigurationManager.AppSettings["VoicePortal"]);
            ProfileInfo profile = new ProfileInfo
            {
                contact = new Contact
                {
                    userId = "example-user",
                    firstName = "Ada",
                    lastName = "Example",
                    emails = new List<Email> { new Email { emailId = "ada@example.com", isPrimary = true } }
                },
                services = new List<Service> { new Service { serviceType = "UE", ipbxId = "pbx1", extNum = "101" } }
            };
            FeedbackMetadata feedback = new FeedbackMetadata(profile, "Example", NetworkType.Production, "example-jwt");
            Console.WriteLine("Feedback sent: " + feedback.SendFeedback(FeedbackType.feedback, args[1], null));
            return 0;
        }
    }
}
