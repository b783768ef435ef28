using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;

namespace SELMELIN.Data.Tests
{
    /// <summary>
    /// The site's ASP.NET host (Mono's System.Web) for code that runs only in a hosted site: an application
    /// domain on the folder beside the tests' output (bin/Debug/net48.site), made again at each run, whose
    /// web.config is the tests' configuration with a machineKey and whose bin links to the tests' output.
    /// </summary>
    public sealed class HostedSite : MarshalByRefObject
    {
        private static HostedSite site;

        [DllImport("libc")]
        private static extern int symlink(string target, string path);

        /// <summary>
        /// Runs the call (a lambda that captures nothing) inside the hosted site with the given values; what
        /// it returns comes back by value.
        /// </summary>
        internal static T Run<T>(Func<object[], T> call, params object[] values)
        {
            if (site == null)
            {
                string output = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'), dir = output + ".site";
                if (Directory.Exists(dir + "/Files"))
                    Directory.Delete(dir + "/Files", true);
                Directory.CreateDirectory(dir);
                if (!Directory.Exists(dir + "/bin"))
                    symlink("../" + Path.GetFileName(output), dir + "/bin");
                XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                config.Root.Add(new XElement("system.web", new XElement("machineKey", new XAttribute("validationKey", Key(64)), new XAttribute("decryptionKey", Key(32)), new XAttribute("validation", "SHA1"), new XAttribute("decryption", "AES"))));
                config.Save(dir + "/web.config");
                site = (HostedSite)ApplicationHost.CreateApplicationHost(typeof(HostedSite), "/", dir);
            }
            return (T)site.Call(call, values);
        }

        /// <summary>
        /// Inside the site: a request that posts the file as the form's file field (multipart/form-data) becomes
        /// HttpContext.Current, as while the site serves an upload.
        /// </summary>
        internal static void Post(string field, string fileName, byte[] file)
        {
            string boundary = Guid.NewGuid().ToString("N");
            byte[] body = Encoding.ASCII.GetBytes($"--{boundary}\r\nContent-Disposition: form-data; name=\"{field}\"; filename=\"{fileName}\"\r\nContent-Type: application/octet-stream\r\n\r\n")
                .Concat(file).Concat(Encoding.ASCII.GetBytes($"\r\n--{boundary}--\r\n")).ToArray();
            HttpContext.Current = new HttpContext(new Upload(body, "multipart/form-data; boundary=" + boundary));
        }

        private sealed class Upload : SimpleWorkerRequest
        {
            private readonly byte[] body;
            private readonly string type;

            public Upload(byte[] body, string type) : base("upload", "", TextWriter.Null)
            {
                this.body = body;
                this.type = type;
            }

            public override string GetHttpVerbName() { return "POST"; }
            public override string GetKnownRequestHeader(int index) { return index == HeaderContentType ? type : index == HeaderContentLength ? body.Length.ToString() : base.GetKnownRequestHeader(index); }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        }

        private static string Key(int bytes)
        {
            byte[] key = new byte[bytes];
            RandomNumberGenerator.Create().GetBytes(key);
            return BitConverter.ToString(key).Replace("-", "");
        }

        public object Call(Delegate call, object[] values)
        {
            return call.DynamicInvoke(new object[] { values });
        }

        // The site lives as long as the test run.
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
