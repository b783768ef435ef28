/*
 * Reads and writes a page's words as a map from key to a map from language code to word, in a file
 * format chosen by the subclass. Reading a missing file gives an empty map, and Write creates the
 * folder first, so a caller can read, change and write back a file that does not exist yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace SELMELIN.Utilities.Translation
{
    /// <summary>
    /// The words of a page kept in a file: key, then language, then word.
    /// </summary>
    internal abstract class WordFile
    {
        public abstract string Extension { get; }

        public abstract Dictionary<string, Dictionary<string, string>> Read(string file);

        public abstract void Write(string file, Dictionary<string, Dictionary<string, string>> words);

        /// <summary>
        /// Keys compare without regard to case, so "Title" and "title" name one word; when a file
        /// holds both, the one read later wins.
        /// </summary>
        protected static Dictionary<string, Dictionary<string, string>> Empty()
        {
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// &lt;translations&gt;&lt;word key="Title"&gt;&lt;en&gt;Title&lt;/en&gt;&lt;el&gt;...&lt;/el&gt;&lt;/word&gt;...&lt;/translations&gt;
    /// </summary>
    internal class XmlWordFile : WordFile
    {
        public override string Extension { get { return ".xml"; } }

        public override Dictionary<string, Dictionary<string, string>> Read(string file)
        {
            Dictionary<string, Dictionary<string, string>> words = Empty();
            // A missing file reads as an empty map instead of failing.
            if (!File.Exists(file))
            {
                return words;
            }
            foreach (XElement word in XDocument.Load(file).Root.Elements("word"))
            {
                // A missing key attribute casts to null; words with no key or an empty key are
                // skipped.
                string key = (string)word.Attribute("key");
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }
                Dictionary<string, string> languages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Each child's element name is taken as a language code and its text as the word;
                // a language repeated within one word keeps its last text.
                foreach (XElement language in word.Elements())
                {
                    languages[language.Name.LocalName] = language.Value;
                }
                words[key] = languages;
            }
            return words;
        }

        public override void Write(string file, Dictionary<string, Dictionary<string, string>> words)
        {
            // Keys are sorted ignoring case and languages in default string order, so the same
            // words save in the same order whatever order the dictionaries hold them in.
            XElement root = new XElement("translations",
                words.OrderBy(w => w.Key, StringComparer.OrdinalIgnoreCase).Select(w => new XElement("word",
                    new XAttribute("key", w.Key),
                    w.Value.OrderBy(l => l.Key).Select(l => new XElement(l.Key, l.Value)))));
            // CreateDirectory makes every missing level of the page folder and does nothing when
            // it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            new XDocument(root).Save(file);
        }
    }

    /// <summary>{ "Title": { "en": "Title", "el": "..." }, ... }</summary>
    internal class JsonWordFile : WordFile
    {
        public override string Extension { get { return ".json"; } }

        public override Dictionary<string, Dictionary<string, string>> Read(string file)
        {
            Dictionary<string, Dictionary<string, string>> words = Empty();
            if (!File.Exists(file))
            {
                return words;
            }
            Dictionary<string, Dictionary<string, string>> read = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file));
            if (read != null)
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> word in read)
                {
                    // Each inner map is copied into a case-insensitive one, and a word given as
                    // null becomes an empty map, matching what the XML reader builds.
                    words[word.Key] = new Dictionary<string, string>(word.Value ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
                }
            }
            return words;
        }

        public override void Write(string file, Dictionary<string, Dictionary<string, string>> words)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The whole map is written indented over any existing file; the comparers are not
            // stored, which is why Read rebuilds them.
            File.WriteAllText(file, JsonConvert.SerializeObject(words, Formatting.Indented));
        }
    }
}
