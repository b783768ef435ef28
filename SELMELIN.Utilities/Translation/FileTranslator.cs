/*
 * Serves a page's words from word files read and written through a `WordFile` format, shaped as
 * key to language to word. There is always a general file named from the page code, and a second
 * file with the company id in its name when the company id is above 0. `Load` reads both files
 * once and caches them for `Find` and `getTranslations`, which prefer the company word over the
 * general one. `upSert` rewrites only one file (the company file if there is one, otherwise the
 * general file) under a lock shared by every instance, then clears both caches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SELMELIN.Utilities.Translation
{
    /// <summary>
    /// The words of a page in a word file, with the company's own words (company id above 0)
    /// over the general ones. Translator 0 writes the general words, a company's translator its
    /// own words; an empty word given to a company's translator drops its own word.
    /// </summary>
    internal class FileTranslator : ITranslator
    {
        /// <summary>
        /// Static, so read-modify-write cycles of all instances in the process run one at a time;
        /// `Load` does not take it.
        /// </summary>
        private static readonly object writeLock = new object();
        private readonly int companyID;
        private readonly string language;
        private readonly string generalFile;
        private readonly string companyFile;
        private readonly WordFile format;
        /// <summary>
        /// Both are null until `Load` and are reset together by `upSert`.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> general;
        private Dictionary<string, Dictionary<string, string>> company;

        public FileTranslator(int companyID, string language, string folder, string pageCode, WordFile format)
        {
            this.companyID = companyID;
            this.language = string.IsNullOrWhiteSpace(language) ? "en" : language.Trim().ToLowerInvariant();
            this.format = format;
            string name = TranslatorFactory.SafeName(pageCode ?? string.Empty);
            generalFile = Path.Combine(folder, name + format.Extension);
            // If `Extension` were ".json", page "orders" with company 7 would use "orders.7.json"
            // next to "orders.json".
            companyFile = companyID > 0 ? Path.Combine(folder, name + "." + companyID + format.Extension) : null;
        }

        public string Translate(string key)
        {
            return Translate(key, key);
        }

        public string Translate(string key, string defaultValue)
        {
            string word = Find(key);
            return string.IsNullOrEmpty(word) ? defaultValue : word;
        }

        /// <summary>The word of the key in the translator's language, or null.</summary>
        internal string Find(string key)
        {
            if (key == null)
            {
                return null;
            }
            Load();
            string word = Word(company, key, language);
            // An empty or missing company word falls back to the general word; the result is null
            // when neither file has one.
            return string.IsNullOrEmpty(word) ? Word(general, key, language) : word;
        }

        public List<WordTranslation> getTranslations(string baseLanguage)
        {
            Load();
            string baseCode = string.IsNullOrWhiteSpace(baseLanguage) ? "en" : baseLanguage.Trim().ToLowerInvariant();
            // Each key takes the company word, then the general word in the translator's language,
            // then the general word in `baseCode`, then "". For example, with language "de" and
            // base "en", a key found only as general {"en": "Title"} gives translation "Title" and
            // company_override "". The base language is looked up only in the general file.
            return general.Keys.Union(company.Keys, StringComparer.OrdinalIgnoreCase)
                .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
                .Select(k =>
                {
                    string own = Word(company, k, language) ?? string.Empty;
                    string word = Word(general, k, language);
                    return new WordTranslation
                    {
                        key = k,
                        translation = !string.IsNullOrEmpty(own) ? own : (!string.IsNullOrEmpty(word) ? word : Word(general, k, baseCode) ?? string.Empty),
                        company_override = own
                    };
                }).ToList();
        }

        public void upSert(Dictionary<string, string> translations)
        {
            lock (writeLock)
            {
                // The file is read fresh rather than from the cache, so changes made by other
                // instances are kept.
                string file = companyFile ?? generalFile;
                Dictionary<string, Dictionary<string, string>> words = format.Read(file);
                foreach (KeyValuePair<string, string> entry in translations)
                {
                    Dictionary<string, string> languages;
                    if (!words.TryGetValue(entry.Key, out languages))
                    {
                        languages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        words[entry.Key] = languages;
                    }
                    // For a company file, a blank word removes the company's word so lookups fall
                    // back to the general word. The general file stores the value as given, with
                    // null stored as "".
                    if (companyFile != null && string.IsNullOrWhiteSpace(entry.Value))
                    {
                        languages.Remove(language);
                    }
                    else
                    {
                        languages[language] = entry.Value ?? string.Empty;
                    }
                }
                // Keys left with no language are dropped, for example after a company's only word
                // is removed. `ToList` copies the keys first, because removing entries while
                // enumerating the dictionary would throw.
                foreach (string key in words.Where(w => w.Value.Count == 0).Select(w => w.Key).ToList())
                {
                    words.Remove(key);
                }
                format.Write(file, words);
                general = null;
                company = null;
            }
        }

        private void Load()
        {
            if (general == null)
            {
                general = format.Read(generalFile);
                // Without a company file, an empty case-insensitive dictionary stands in, so
                // `Word` and the key union need no null checks.
                company = companyFile != null ? format.Read(companyFile) : new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Returns null when the key or the language is absent.
        /// </summary>
        private static string Word(Dictionary<string, Dictionary<string, string>> words, string key, string languageCode)
        {
            Dictionary<string, string> languages;
            string word;
            if (words.TryGetValue(key, out languages) && languages.TryGetValue(languageCode, out word))
            {
                return word;
            }
            return null;
        }
    }
}
