// Stand-in for the voice portal's feedback service (the real portal can't be had here), for running
// the Common library on this machine: VoicePortal.exe [address] [folder].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace VoicePortal
{
    public static class Portal
    {
        static readonly string[] hosts = { "https://voiceportal.example/", "https://acceptance.voiceportal.example/" };

        /// <summary>
        /// Points the portal's https hosts at the address, same path; the host asked for goes along
        /// as X-Forwarded-Host.
        /// </summary>
        public static void Redirect(string address)
        {
            foreach (string host in hosts)
            {
                WebRequest.RegisterPrefix(host, new Redirector(new Uri(address)));
            }
        }

        class Redirector : IWebRequestCreate
        {
            readonly Uri _address;

            public Redirector(Uri address)
            {
                _address = address;
            }

            public WebRequest Create(Uri uri)
            {
                HttpWebRequest request = WebRequest.CreateHttp(new Uri(_address, uri.PathAndQuery));
                request.Headers["X-Forwarded-Host"] = uri.Host;
                return request;
            }
        }

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:8765/";
            string folder = args.Length > 1 ? args[1] : "feedback";
            Directory.CreateDirectory(folder);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("Voice portal stand-in on {0}, saving feedback in {1}", address, Path.GetFullPath(folder));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    context.Response.StatusCode = Answer(context.Request, folder);
                    context.Response.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    context.Response.Abort();
                }
            }
        }

        static int Answer(HttpListenerRequest request, string folder)
        {
            string path = request.Url.AbsolutePath;
            bool isPublic = path.EndsWith("/vos-proxy/public/feedback");
            if (request.HttpMethod != "POST" || !(isPublic || path.EndsWith("/vos-proxy/feedback")))
            {
                return 404;
            }
            if (!isPublic && !Regex.IsMatch(request.Headers["Authorization"] ?? "", @"^Bearer \S"))
            {
                return 401;
            }

            // Latin-1 keeps one char a byte, so the zip comes back out of the text as it went in.
            Encoding latin1 = Encoding.GetEncoding(28591);
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, latin1))
            {
                body = reader.ReadToEnd();
            }
            string boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            if (boundary.Length == 0)
            {
                return 400;
            }

            Dictionary<string, string> fields = new Dictionary<string, string>();
            string fileName = null;
            byte[] file = null;
            foreach (string part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int headersEnd = part.IndexOf("\r\n\r\n");
                if (headersEnd < 0)
                {
                    continue;
                }
                string headers = part.Substring(0, headersEnd);
                string content = part.Substring(headersEnd + 4);
                if (content.EndsWith("\r\n"))
                {
                    content = content.Substring(0, content.Length - 2);
                }
                Match name = Regex.Match(headers, "\\bname=\"([^\"]*)\"");
                Match partFileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
                if (partFileName.Success)
                {
                    fileName = Path.GetFileName(partFileName.Groups[1].Value);
                    file = latin1.GetBytes(content);
                }
                else if (name.Success)
                {
                    fields[name.Groups[1].Value] = Encoding.UTF8.GetString(latin1.GetBytes(content));
                }
            }
            if (file == null)
            {
                return 400;
            }

            File.WriteAllBytes(Path.Combine(folder, fileName), file);
            File.WriteAllLines(Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + ".txt"), fields.Select(field => field.Key + "=" + field.Value));
            string id, fullName, description;
            fields.TryGetValue("id", out id);
            fields.TryGetValue("description", out description);
            Console.WriteLine("{0}{1}: {2} from {3}: \"{4}\", {5} ({6} bytes)", request.Headers["X-Forwarded-Host"], path, id,
                fields.TryGetValue("fullName", out fullName) ? fullName : "none", description, fileName, file.Length);
            return 200;
        }
    }
}
