/*
 * Checks the multipart bodies built by HttpHelper's upload methods. Each test writes a temporary
 * file with known text, and Parts runs the upload against a local HttpListener. The parsed parts,
 * keyed by name, are then compared with the expected fields and file content.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TorneBex.DJTool.code.util;
using Xunit;

namespace Tests
{
    public class HttpTests
    {
        /// <summary>
        /// xUnit creates a new instance, and so a new file, for each test.
        /// </summary>
        private readonly string file = Path.GetTempFileName();

        public HttpTests()
        {
            File.WriteAllText(file, "file content");
        }

        /// <summary>
        /// Sends one request to a listener on this machine, answers "ok", and returns the parts of
        /// its multipart body as RFC 2046 delimits them: a line break and "--" boundary before each
        /// part, and a line break and "--" boundary "--" after the last. Lines may end in LF, which
        /// is Environment.NewLine under Mono, or CRLF.
        /// </summary>
        private static Dictionary<string, string> Parts(Func<string, string> send)
        {
            // Port 0 has the system choose a free port, which is released at once so HttpListener
            // can bind to it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // The upload runs on another thread, because GetContext blocks until the request
                // arrives.
                Task<string> answer = Task.Run(() => send(url));
                HttpListenerContext context = listener.GetContext();
                string boundary = context.Request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1];
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                byte[] ok = Encoding.UTF8.GetBytes("ok");
                context.Response.OutputStream.Write(ok, 0, ok.Length);
                context.Response.Close();
                // Result waits for the upload to finish and checks that it returned the listener's
                // reply.
                Assert.Equal("ok", answer.Result);

                // The leading "\n" lets the first delimiter match at the start of the body:
                // "--b\nh\n\nv\n--b--" splits into "", "h\n\nv", "--".
                string[] pieces = ("\n" + body.Replace("\r\n", "\n")).Split(new[] { "\n--" + boundary }, StringSplitOptions.None);
                // A last piece that starts with "--" shows that the closing delimiter was present.
                Assert.StartsWith("--", pieces.Last());
                // Drops the preamble and the closing piece; each value is what follows the blank
                // line after the headers, and a repeated name makes ToDictionary throw.
                return pieces.Skip(1).Take(pieces.Length - 2).ToDictionary(
                    p => Regex.Match(p, "\\bname=\"([^\"]*)\"").Groups[1].Value,
                    p => p.Substring(p.IndexOf("\n\n") + 2));
            }
        }

        [Fact]
        public void PostFile_SendsEachFieldAndTheFileAsItsOwnPart()
        {
            Dictionary<string, string> parts = Parts(url => new HttpHelper().postFile(url, file, new NameValueCollection { { "userid", "teacher" }, { "type", "image" } }));

            Assert.Equal(new Dictionary<string, string> { { "userid", "teacher" }, { "type", "image" }, { "file", "file content" } }, parts);
        }

        [Fact]
        public void UploadRequest_SendsEachFieldAndTheZipAsItsOwnPart()
        {
            Dictionary<string, string> parts = Parts(url => new HttpHelper().Upload_Request(url, file, "paper.zip", new NameValueCollection { { "userid", "teacher" } }));

            Assert.Equal(new Dictionary<string, string> { { "userid", "teacher" }, { "imgzip", "file content" } }, parts);
        }

        [Fact]
        public void UploadFileEx_EndsTheBodyAndReleasesTheFile()
        {
            Dictionary<string, string> parts = Parts(url => new HttpHelper().UploadFileEx(url, file, "file", null, new NameValueCollection { { "userid", "teacher" } }, new CookieContainer()));

            // Only the file part is expected, with no part for the userid field.
            Assert.Equal(new Dictionary<string, string> { { "file", "file content" } }, parts);
            // FileShare.None throws if the upload still holds the file open.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }
    }
}
