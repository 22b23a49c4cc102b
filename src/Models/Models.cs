/*
 * Holds data types for the user profile and sends user feedback. FeedbackMetadata copies account
 * details from a ProfileInfo. SendFeedback then builds one multipart/form-data POST body by hand:
 * one form part per non-empty field from GetMetadataPairs, then a file part from GetZipMetadata
 * containing the log file zipped with Ionic.Zip. ProfileInfo derives email, PBX name and extension
 * from its nested contact and services lists. ALLOWED_TAGS checks a tag name against a fixed list
 * without regard to case.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Ionic.Zip;
using System;
using Common.Encryption;
using System.Security.Cryptography;
using System.Reflection;
using Common.Enums;

namespace Common.Models
{
    public static class ALLOWED_TAGS
    {
        static string[] _allowedTags = { "BODY", "A", "BLOCKQUOTE", "TBODY", "DIV", "SPAN", "H1", "H2", "H3", "H4", "H5", "H6", "ADDRESS", "EM", "STRONG", "DFN", "CODE", "SAMP", "KBD", "VAR", "CITE", "Q", "SUB", "SUP", "P", "PRE", "INS", "DEL", "LI", "DT", "DD", "CAPTION", "TH", "TD", "TT", "I", "B", "BIG", "SMALL", "FIELDSET", "LEGEND", "NOBR", "FONT" };

        public static bool Contains(string s)
        {
            if(string.IsNullOrEmpty(s))
            {
                return false;
            }

            // The input is upper-cased before lookup, so "div" and "Div" both match. Entries must
            // therefore be stored in upper case.
            return _allowedTags.Contains(s.ToUpper());
        }
    }

    public class FeedbackMetadata
    {
        /// <summary>
        /// This must equal the boundary named in the request's Content-Type header.
        /// GetMetadataPairs, GetZipMetadata and SendFeedback also write the same value as literal
        /// text, so all four must change together.
        /// </summary>
        public const string BOUNDARY = @"----WebKitFormBoundary7MA4YWxkTrZu0gW";
        
        public string application { get; set; }

        public string accountId { get; set; }

        public string pbxId { get; set; }

        public string emailId { get; set; }

        public string fullName { get; set; }

        public string extension { get; set; }

        public string userId { get; set; }

        public bool isLoggedIn { get; set; }

        public FeedbackType id { get; set; }

        public string description { get; set; }

        public string meetingId { get; set; }

        public NetworkType networkType { get; set; }

        public string jwt { get; set; }

        /// <summary>
        /// Set once in the constructor from the application name and the local time. For
        /// application "App" it reads App_debug_, then day.month.year_hour.minute.second, then
        /// .zip. The hour is on a 12-hour clock with no AM/PM marker.
        /// </summary>
        public readonly string fileName;

        public readonly string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Evaluated for each new instance. It runs a WMI query through Tools.GetOSFriendlyName and
        /// is empty if that query fails.
        /// </summary>
        public readonly string deviceOSVersion = Tools.GetOSFriendlyName();

        const int MaxLogSize = 307200;

        private string _logFileName;

        private string base_uri
        {
            get
            {
                // Pilot and Lab use the acceptance host, and every other NetworkType uses the
                // other host.
                switch (networkType)
                {
                    case NetworkType.Pilot:
                    case NetworkType.Lab:
                        return "https://acceptance.voiceportal.example/vos-proxy";
                    default:
                        return "https://voiceportal.example/vos-proxy";
                }
            }
        }

        private ProfileInfo _userInfo;

        public FeedbackMetadata(ProfileInfo userInfo, string applicationName, NetworkType nType, String token, string logFileName = "")
        {
            networkType = nType;
            jwt = token;
            application = applicationName;
            fileName = string.Format("{0}_debug_{1}.zip", application, System.DateTime.Now.ToString("dd.MM.yyyy_hh.mm.ss"));
            // Without a profile, only the network, token, application and file name are set. The
            // account fields stay null and isLoggedIn stays false. _logFileName also stays null,
            // so GetLogZipped falls back to Logger's current file.
            if (userInfo == null)
            {
                return;
            }

            _userInfo = userInfo;
            _logFileName = logFileName;

            accountId = userInfo.AccountID;
            emailId = userInfo.Email;
            pbxId = userInfo.PbxName;
            extension = userInfo.PbxExtension;
            // For PbxName "p" and extension "100" this gives "p.100". Without a "UE" service both
            // parts are null, leaving just ".".
            userId = $"{userInfo.PbxName}.{userInfo.PbxExtension}";
            fullName = $"{userInfo.FirstName} {userInfo.LastName}";
            // Login is judged only by the contact having a user id. This flag chooses the endpoint
            // and decides whether the bearer token is sent.
            isLoggedIn = !string.IsNullOrEmpty(userInfo.AccountID);
        }

        public string GetMetadataPairs()
        {
            // GetMetadataPair skips null or empty fields, so only parts with values are sent. id
            // is always included because the enum's text is never empty. The last line opens the
            // file part whose headers GetZipMetadata supplies.
            return string.Empty +
                GetMetadataPair("accountId", accountId) +
                GetMetadataPair("application", application) +
                GetMetadataPair("appVersion", appVersion) +
                GetMetadataPair("pbxId", pbxId) +
                GetMetadataPair("emailId", emailId) +
                GetMetadataPair("fileName", fileName) +
                GetMetadataPair("fullName", fullName) +
                GetMetadataPair("deviceOSVersion", deviceOSVersion) +
                GetMetadataPair("extension", extension) +
                GetMetadataPair("userId", userId) +
                GetMetadataPair("id", id.ToString()) +
                GetMetadataPair("description", description) +
                GetMetadataPair("meetingId", meetingId) +
                GetMetadataPair("projectKey", "JIT") +
                "------WebKitFormBoundary7MA4YWxkTrZu0gW\r\n";
        }

        private string GetMetadataPair(string name, string value)
        {
            if(string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Each part consists of the dashes and boundary, a Content-Disposition header naming
            // the field, a blank line, the value and a CRLF. Values are inserted as they are.
            return string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n",
                            BOUNDARY, name, value);
        }

        private byte[] GetZipMetadata()
        {
            // This continues the part opened by the final line of GetMetadataPairs, so these bytes
            // must follow that text directly.
            byte[] bytes_filename = Encoding.UTF8.GetBytes("Content-Disposition: form-data; name=\"Filedata\"; filename=\"" + this.fileName + "\"\r\n");

            byte[] bytes_content_type = Encoding.UTF8.GetBytes("Content-Type: application/octet-stream\r\n\r\n");
            byte[] bytes_ctrl = Encoding.UTF8.GetBytes("\r\n");

            byte[] bytes_form_data_ctrl = Encoding.UTF8.GetBytes("------WebKitFormBoundary7MA4YWxkTrZu0gW--");


            var logZipped = GetLogZipped();

            // The order is: headers, blank line, zip bytes, CRLF, then the boundary with a
            // trailing "--" that ends the whole body.
            byte[] output = bytes_filename.Concat(bytes_content_type).Concat(logZipped).Concat(bytes_ctrl).Concat(bytes_form_data_ctrl).ToArray();

            return output;
        }

        private byte[] GetLogZipped()
        {
            // A constructor-supplied name is looked up in the logger's folder; otherwise the
            // logger's own file is used. If that path is empty, an empty file part is sent.
            string filePath = string.IsNullOrEmpty(_logFileName) ? Logger.LogFilePathAndName : Path.Combine(Logger.AppDataPath, _logFileName);
            if (!string.IsNullOrEmpty(filePath))
            {
                using (ZipFile zip = new ZipFile())
                {
                    // The empty directory name puts the log at the archive root. The zip is saved
                    // beside the log with .zip appended and then read back whole.
                    zip.AddFile(filePath, "");
                    zip.Save(filePath + ".zip");
                }

                return System.IO.File.ReadAllBytes(filePath + ".zip");
            }

            return new byte[] { };
        }

        public bool SendFeedback(FeedbackType feedbackType, string descript, string meetId)
        {
            // These values are stored on the instance first because GetMetadataPairs reads them
            // from the properties.
            id = feedbackType;
            description = descript;
            meetingId = meetId;

            HttpWebRequest webRequest = null;
            string uriFeedback = base_uri + (isLoggedIn ? "/feedback" : "/public/feedback");
            try
            {
                // The dash-free, lowercase GUID is both logged and sent as Request-ID, so the log
                // line can be matched to the request.
                var requestId = Tools.StripGUID(Guid.NewGuid());
                Logger.LogInfo("Sending feedback request. Request-ID: " + requestId);
                webRequest = WebRequest.Create(uriFeedback) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.ContentType = @"multipart/form-data; boundary=----WebKitFormBoundary7MA4YWxkTrZu0gW";

                webRequest.Headers.Add("Request-ID", requestId);
                if (isLoggedIn)
                {
                    webRequest.Headers.Add("Authorization", "Bearer " + jwt);
                }

                string metadata = GetMetadataPairs();
                byte[] bytes_metadata = Encoding.UTF8.GetBytes(metadata);
                byte[] output = bytes_metadata.Concat(GetZipMetadata()).ToArray();

                // Setting ContentLength needs the full length up front, which is why the whole
                // body, zip included, is built in memory first.
                webRequest.ContentLength = output.Length;
                webRequest.KeepAlive = true;

                WebResponse response;
                using (var stream = webRequest.GetRequestStream())
                {
                    stream.Write(output, 0, output.Length);
                }
                response = webRequest.GetResponse();

                using (var responseStream = response.GetResponseStream())
                {
                    using (var reader = new StreamReader(responseStream))
                    {
                        // The body is read and discarded. Reaching this line means GetResponse did
                        // not throw, which HttpWebRequest does for error status codes.
                        reader.ReadToEnd();
                    }
                }
                Logger.LogInfo("Success sending feedback");
                response.Close();
                return true;
            }
            catch (Exception e)
            {
                // Any failure, from building the body to an error status, is logged and reported
                // as false.
                Logger.LogError(e);
                return false;
            }
        }
    }

    public class JitsiInvite
    {
        public string conference { get; set; }

        public string fqn { get; set; }

        public bool hasPasscode { get; set; }

        public string htmlInvite { get; set; }

        public string id { get; set; }

        public string passcode { get; set; }

        public string textInvite { get; set; }

        public string url { get; set; }
    }

    public class ProfileInfo
    {
        public string userId { get; set; }

        public string customerId { get; set; }

        public Contact contact { get; set; }

        public Login login { get; set; }

        public List<Service> services { get; set; }

        public List<object> customAttributes { get; set; }

        public List<UserSite> userSites { get; set; }

        public List<object> userRoles { get; set; }

        public List<SiteIdIpbxIdList> siteIdIpbxIdList { get; set; }

        public List<object> userSecurities { get; set; }

        public ProfileDirectoryScope directoryScope { get; set; }

        public VosConfig vosConfig { get; set; }

        /// <summary>
        /// CustomerId, UserId and AccountID all read from the contact, not from the top-level
        /// properties, and are null when there is no contact.
        /// </summary>
        public string CustomerId { get { return contact?.customerId; } }

        public string UserId { get { return contact?.userId; } }

        /// <summary>
        /// Takes the first email flagged as primary. It is null when there is no contact, no email
        /// list or no primary entry.
        /// </summary>
        public string Email { get { return contact?.emails?.Where(email => email.isPrimary)?.FirstOrDefault()?.emailId; } }

        public string FirstName { get { return contact?.firstName; } }      
        
        public string LastName { get { return contact?.lastName; } }

        public string AccountID { get { return contact?.userId; } }

        /// <summary>
        /// PbxName and PbxExtension both come from the first service whose serviceType is "UE", and
        /// are null when the list or a match is missing.
        /// </summary>
        public string PbxName { get { return services?.Find(serv => serv.serviceType == "UE")?.ipbxId; } }

        public string PbxExtension { get { return services?.Find(serv => serv.serviceType == "UE")?.extNum; } }

        /// <summary>
        /// The space is always present, so a first name of "Ann" with no last name gives "Ann ".
        /// </summary>
        public string FullName { get { return FirstName + " " + LastName; } }
    }

    public class Contact
    {
        public string contactId { get; set; }

        public string userId { get; set; }

        public string customerId { get; set; }

        public string contactType { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string nickName { get; set; }

        public string contactFlag { get; set; }

        public string jobTitle { get; set; }

        public string profilePicture { get; set; }

        public string department { get; set; }

        public string location { get; set; }

        public string dttmCreated { get; set; }

        public bool favorite { get; set; }

        public bool dispWhenNoext { get; set; }

        public string customField1 { get; set; }

        public string customField2 { get; set; }

        public string customField3 { get; set; }

        public List<Email> emails { get; set; }
    }

    public class Login
    {
        public string loginId { get; set; }

        public int lockedOut { get; set; }

        public string dttmLocked { get; set; }

        public string googleId { get; set; }
    }

    public class Service
    {
        public string serviceId { get; set; }

        public string serviceType { get; set; }

        public string parentServiceId { get; set; }

        public string ipbxId { get; set; }

        public string phone { get; set; }

        public string extNum { get; set; }

        public string fqExtNum { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string serviceName { get; set; }

        public string branchId { get; set; }

        public string fax { get; set; }

        public string emailId { get; set; }

        public bool hideInAA { get; set; }

        public bool vooEnableFlag { get; set; }

        public bool dispInContDir { get; set; }

        public string tenantId { get; set; }

        public bool devLockDown { get; set; }

        public string siteCustomerId { get; set; }

        public string callParkRange { get; set; }

        public string clusterId { get; set; }

        public string timeZone { get; set; }
    }

    public class UserSite
    {
        public string siteCustomerId { get; set; }

        public string userRole { get; set; }

        public string custName { get; set; }
    }

    public class SiteIdIpbxIdList
    {
        public string serviceId { get; set; }

        public string serviceType { get; set; }

        public string parentServiceId { get; set; }

        public string ipbxId { get; set; }

        public string phone { get; set; }

        public string extNum { get; set; }

        public string fqExtNum { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string serviceName { get; set; }

        public string emailId { get; set; }

        public bool devLockDown { get; set; }

        public string siteCustomerId { get; set; }

        public string clusterId { get; set; }

        public string timeZone { get; set; }
    }

    public class ProfileDirectoryScope
    {
        public string directoryScopeId { get; set; }

        public string myScope { get; set; }

        public List<string> pbxesInvolved { get; set; }
    }

    public class Email
    {
        public string emailId { get; set; }

        public int recordType { get; set; }

        public int purposeType { get; set; }

        public bool isPrimary { get; set; }
    }
    public class VosConfig
    {
        public MultipleConfigurations multipleConfigurations { get; set; }
    }

    public class MultipleConfigurations
    {
        public List<string> ccmsMeetingUrls { get; set; }

        public List<string> jitsiMeetingUrls { get; set; }

        public List<string> plantronicsNameMatch { get; set; }
    }
}
