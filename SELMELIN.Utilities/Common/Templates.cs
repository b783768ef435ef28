using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace SELMELIN.Utilities
{
    /// <summary>
    /// The HTML bodies of the mails, one file per template ("&lt;name&gt;.html"). The folder is
    /// the path given, else the "EmailTemplatesPath" application setting, else the site's (or the
    /// application's) "EmailTemplates" folder.
    /// </summary>
    public static class Templates
    {
        private static readonly ConcurrentDictionary<string, string> cache = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The template's text. With useCache the text read the first time is kept and given
        /// again; without it the file is read on every call.
        /// </summary>
        public static string GetEmailTemplate(string templateName, bool useCache = true, string templatePath = "")
        {
            string file = Path.Combine(TemplateFolder(templatePath), templateName + ".html");
            if (!useCache)
            {
                return File.ReadAllText(file);
            }
            return cache.GetOrAdd(file, f => File.ReadAllText(f));
        }

        private static string TemplateFolder(string templatePath)
        {
            if (!string.IsNullOrWhiteSpace(templatePath))
            {
                return templatePath;
            }
            string setting = ConfigurationManager.AppSettings["EmailTemplatesPath"];
            if (!string.IsNullOrWhiteSpace(setting))
            {
                return setting;
            }
            if (HostingEnvironment.IsHosted)
            {
                return HostingEnvironment.MapPath("~/EmailTemplates");
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailTemplates");
        }
    }
}
