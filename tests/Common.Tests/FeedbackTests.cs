/*
 * Tests FeedbackMetadata.SendFeedback against a local HTTP listener that the portal's hosts are
 * redirected to. The listener keeps the path, headers and Latin-1 body of the last request it got,
 * and answers with whatever Status holds. The tests check the signed-in and public paths, the
 * multipart fields and the zipped log, which host each network type targets, and that a refused
 * post returns false. All tests share the one static listener, so each reads what its own latest
 * SendFeedback sent.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common.Enums;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    public class FeedbackTests
    {
        /// <summary>
        /// Records the last request that the portal's hosts, pointed here by the stand-in's redirect, received.
        /// </summary>
        class Server
        {
            public int Status = 200;
            public string Path;
            public NameValueCollection Headers;
            public string Body;

            public Server()
            {
                // Port 0 lets the system pick a free port, and the TcpListener is stopped at once
                // so that HttpListener can take that port.
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                string address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
                free.Stop();
                var listener = new HttpListener();
                listener.Prefixes.Add(address);
                listener.Start();
                VoicePortal.Portal.Redirect(address);
                new Thread(() =>
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        Path = context.Request.Url.AbsolutePath;
                        Headers = context.Request.Headers;
                        // Latin-1 turns each byte into one char, so the zip's bytes stay intact in
                        // Body for the signature check.
                        Body = new StreamReader(context.Request.InputStream, Encoding.GetEncoding(28591)).ReadToEnd();
                        // Status is read on each request, so a test that changes it changes the
                        // next answer.
                        context.Response.StatusCode = Status;
                        context.Response.Close();
                    }
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// There is one listener for the whole class because Redirect registers process-wide
        /// prefixes, and the tests run one at a time.
        /// </summary>
        static readonly Server server = new Server();

        static ProfileInfo SignedIn()
        {
            return new ProfileInfo
            {
                contact = new Contact
                {
                    userId = "user-1",
                    firstName = "Ada",
                    lastName = "Tester",
                    emails = new List<Email> { new Email { emailId = "old@example.com" }, new Email { emailId = "ada@example.com", isPrimary = true } }
                },
                services = new List<Service> { new Service { serviceType = "VM", ipbxId = "pbx9", extNum = "999" }, new Service { serviceType = "UE", ipbxId = "pbx1", extNum = "101" } }
            };
        }

        static string Field(string name, string value)
        {
            // Gives one multipart field as it must appear in Body: its disposition header, a blank
            // line, the value and the CRLF that ends the part.
            return "Content-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + value + "\r\n";
        }

        [Fact]
        public void SignedInFeedbackPostsItsFieldsAndTheZippedLog()
        {
            var feedback = new FeedbackMetadata(SignedIn(), "Tests", NetworkType.Production, "the-jwt");

            Assert.True(feedback.SendFeedback(FeedbackType.bug, "It broke", "meeting-1"));

            Assert.Equal("/vos-proxy/feedback", server.Path);
            Assert.Equal("Bearer the-jwt", server.Headers["Authorization"]);
            Assert.Contains(Field("emailId", "ada@example.com"), server.Body);
            Assert.Contains(Field("pbxId", "pbx1"), server.Body);
            Assert.Contains(Field("extension", "101"), server.Body);
            Assert.Contains(Field("id", "bug"), server.Body);
            Assert.Contains(Field("description", "It broke"), server.Body);
            Assert.Contains("filename=\"" + feedback.fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\nPK\u0003\u0004", server.Body);
            // The log file's name appears as the zip entry name. Splitting on both separators
            // takes the name from a Windows or a Unix path.
            Assert.Contains(Logger.LogFilePathAndName.Split('\\', '/').Last(), server.Body);
        }

        [Fact]
        public void FeedbackWithNoProfileIsPublic()
        {
            Assert.True(new FeedbackMetadata(null, "Tests", NetworkType.Production, "the-jwt").SendFeedback(FeedbackType.feedback, "Nice", null));

            Assert.Equal("/vos-proxy/public/feedback", server.Path);
            Assert.Null(server.Headers["Authorization"]);
            Assert.Contains(Field("id", "feedback"), server.Body);
        }

        [Fact]
        public void PilotAndLabGoToTheAcceptancePortal()
        {
            foreach (var network in new[] { NetworkType.Pilot, NetworkType.Lab, NetworkType.Production })
            {
                Assert.True(new FeedbackMetadata(SignedIn(), "Tests", network, "the-jwt").SendFeedback(FeedbackType.meeting, "Echo", "meeting-1"));

                // Pilot and Lab must arrive from acceptance.voiceportal.example and Production
                // from voiceportal.example. The Redirector passes the requested host along as
                // X-Forwarded-Host.
                Assert.Equal(network == NetworkType.Production ? "voiceportal.example" : "acceptance.voiceportal.example", server.Headers["X-Forwarded-Host"]);
            }
        }

        [Fact]
        public void RefusedFeedbackReturnsFalse()
        {
            server.Status = 401;
            try
            {
                Assert.False(new FeedbackMetadata(SignedIn(), "Tests", NetworkType.Production, "expired").SendFeedback(FeedbackType.bug, "It broke", null));
            }
            finally
            {
                // Restored in finally so that later tests get 200 even if the assert fails.
                server.Status = 200;
            }
        }
    }
}
