/*
 * Combines three translators for a page: the database, a JSON word file and an XML word file.
 * `Translate` asks them in that order and returns the first non-empty word. `getTranslations`
 * merges their lists and keeps the first entry for each key. `upSert` writes only to the JSON
 * translator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Utilities.Translation
{
    /// <summary>
    /// A page's words from the database first, then from its JSON and XML word files. Lists and
    /// writes go to the word files (JSON), which hold the company's own words.
    /// </summary>
    internal class MixedTranslator : ITranslator
    {
        private readonly DbTranslator database;
        private readonly FileTranslator json;
        private readonly FileTranslator xml;

        public MixedTranslator(DbTranslator database, FileTranslator json, FileTranslator xml)
        {
            this.database = database;
            this.json = json;
            this.xml = xml;
        }

        public string Translate(string key)
        {
            return Translate(key, key);
        }

        public string Translate(string key, string defaultValue)
        {
            string word = database.Find(key);
            if (string.IsNullOrEmpty(word))
            {
                word = json.Find(key);
            }
            if (string.IsNullOrEmpty(word))
            {
                word = xml.Find(key);
            }
            return string.IsNullOrEmpty(word) ? defaultValue : word;
        }

        public List<WordTranslation> getTranslations(string baseLanguage)
        {
            Dictionary<string, WordTranslation> result = new Dictionary<string, WordTranslation>(StringComparer.OrdinalIgnoreCase);
            // The order gives the database precedence; a key's whole entry, including
            // `company_override` (always empty from the database), comes from the first source
            // that lists it.
            foreach (ITranslator source in new ITranslator[] { database, json, xml })
            {
                foreach (WordTranslation word in source.getTranslations(baseLanguage))
                {
                    if (!result.ContainsKey(word.key))
                    {
                        result[word.key] = word;
                    }
                }
            }
            return result.Values.OrderBy(w => w.key, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public void upSert(Dictionary<string, string> translations)
        {
            // Only the JSON file changes; because `Translate` asks the database first, an existing
            // database word for the key still wins over the new one.
            json.upSert(translations);
        }
    }
}
