/*
 * Picks the word source of one page from a TranslatorType and gives file sources the page's folder
 * from PageFolder. The folder's name parts pass through SafeName, so a module or page description
 * cannot add separators or other characters a file name may not hold.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace SELMELIN.Utilities.Translation
{
    /// <summary>
    /// Gives the translator of one page. Word files lie under the given path, else the
    /// "TranslationPath" application setting, else the site's (or the application's)
    /// "Translations" folder, in &lt;module&gt;/&lt;page description&gt;/&lt;page code&gt;.xml (or .json);
    /// a company's own words lie beside them in &lt;page code&gt;.&lt;company id&gt;.xml (or .json).
    /// </summary>
    public static class TranslatorFactory
    {
        public static ITranslator GetTranslator(int companyID, string module, string pageDescription, string language, string pageCode, TranslatorType type, string translationPath = null)
        {
            // The folder is worked out before the switch, so it is built even for DB, which does
            // not take it.
            string folder = PageFolder(translationPath, module, pageDescription);
            switch (type)
            {
                case TranslatorType.DB:
                    return new DbTranslator(language, pageCode);
                case TranslatorType.XML:
                    return new FileTranslator(companyID, language, folder, pageCode, new XmlWordFile());
                case TranslatorType.Json:
                    return new FileTranslator(companyID, language, folder, pageCode, new JsonWordFile());
                // Mixed and any value outside the enum land here; the three sources are passed as
                // database, then JSON, then XML.
                default:
                    return new MixedTranslator(
                        new DbTranslator(language, pageCode),
                        new FileTranslator(companyID, language, folder, pageCode, new JsonWordFile()),
                        new FileTranslator(companyID, language, folder, pageCode, new XmlWordFile()));
            }
        }

        private static string PageFolder(string translationPath, string module, string pageDescription)
        {
            string root = translationPath;
            if (string.IsNullOrWhiteSpace(root))
            {
                root = ConfigurationManager.AppSettings["TranslationPath"];
            }
            if (string.IsNullOrWhiteSpace(root))
            {
                // MapPath resolves the virtual folder under a hosted web site; outside ASP.NET the
                // folder sits under the application's base directory.
                root = HostingEnvironment.IsHosted ? HostingEnvironment.MapPath("~/Translations") : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Translations");
            }
            string folder = root;
            // A blank module or description adds no level, so the words then lie directly in the
            // root or module folder.
            if (!string.IsNullOrWhiteSpace(module))
            {
                folder = Path.Combine(folder, SafeName(module));
            }
            if (!string.IsNullOrWhiteSpace(pageDescription))
            {
                folder = Path.Combine(folder, SafeName(pageDescription));
            }
            return folder;
        }

        internal static string SafeName(string name)
        {
            // Each character not allowed in a file name becomes '_', and then outer spaces are
            // trimmed: " Orders: Open " gives "Orders_ Open".
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name.Trim();
        }
    }
}
