/*
 * Reads the key and text pairs of one active page in one language from PostgreSQL and caches them
 * for lookups. `Find` fills the `words` cache with one query on first use and reuses it until
 * `upSert` clears it. `getTranslations` skips the cache and reads the translator's language and
 * the base language fresh, then merges them. `upSert` works inside one transaction: it finds the
 * page, finds or creates each key row, then updates or inserts its text. Each database call opens
 * and disposes its own connection through `Open`.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Npgsql;

namespace SELMELIN.Utilities.Translation
{
    /// <summary>
    /// The words of an active page kept in the database (web_page, web_page_translation_key,
    /// web_page_translation), through the "PgSqlServices" connection string. The database holds
    /// no company words, so company_override stays empty.
    /// </summary>
    internal class DbTranslator : ITranslator
    {
        /// <summary>
        /// Kept trimmed and lower-case because the SQL compares it with lower(language_code), so
        /// the stored code's case does not matter.
        /// </summary>
        private readonly string language;
        /// <summary>
        /// A null page code becomes an empty string, and the value is lower-cased to match
        /// lower(page_code) in both queries.
        /// </summary>
        private readonly string pageCode;
        /// <summary>
        /// Cache of key to text for `language`, with case-insensitive keys; it is null until the
        /// first `Find` and again after `upSert`.
        /// </summary>
        private Dictionary<string, string> words;

        public DbTranslator(string language, string pageCode)
        {
            // For example, " DE " becomes "de", and a null or blank language becomes "en".
            this.language = string.IsNullOrWhiteSpace(language) ? "en" : language.Trim().ToLowerInvariant();
            this.pageCode = (pageCode ?? string.Empty).Trim().ToLowerInvariant();
        }

        public string Translate(string key)
        {
            // The key doubles as the default, so a missing word shows the key itself.
            return Translate(key, key);
        }

        public string Translate(string key, string defaultValue)
        {
            string word = Find(key);
            // A stored empty text counts as missing, so the default is returned; `Read` turns a
            // null text into "", which also ends here.
            return string.IsNullOrEmpty(word) ? defaultValue : word;
        }

        /// <summary>
        /// Returns null for a null key or an unknown key; only the first call after construction or
        /// `upSert` runs a query.
        /// </summary>
        internal string Find(string key)
        {
            if (key == null)
            {
                return null;
            }
            if (words == null)
            {
                words = Read(language);
            }
            string word;
            return words.TryGetValue(key, out word) ? word : null;
        }

        public List<WordTranslation> getTranslations(string baseLanguage)
        {
            // Two queries per call, without touching the `words` cache.
            Dictionary<string, string> own = Read(language);
            Dictionary<string, string> fallback = Read(string.IsNullOrWhiteSpace(baseLanguage) ? "en" : baseLanguage.Trim().ToLowerInvariant());
            // The union is case-insensitive, so "Save" from one language and "save" from the other
            // give one entry, spelled as in `fallback`, which is enumerated first. For example,
            // own {"save": ""} and fallback {"Save": "Save"} give translation "Save", because an
            // empty own word falls back.
            return fallback.Keys.Union(own.Keys, StringComparer.OrdinalIgnoreCase)
                .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
                .Select(k => new WordTranslation
                {
                    key = k,
                    translation = own.ContainsKey(k) && !string.IsNullOrEmpty(own[k]) ? own[k] : (fallback.ContainsKey(k) ? fallback[k] : string.Empty),
                    company_override = string.Empty
                }).ToList();
        }

        public void upSert(Dictionary<string, string> translations)
        {
            // All writes share one transaction; an exception before `Commit` leaves it uncommitted
            // and also skips the cache reset below.
            using (NpgsqlConnection connection = Open())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                int pageID;
                // Uses the same page filter as `Read` (lower-case code, active = 1); `limit 1`
                // picks a single row if several match.
                using (NpgsqlCommand command = new NpgsqlCommand("select page_id from web_page where lower(page_code) = @page_code and active = 1 limit 1", connection, transaction))
                {
                    command.Parameters.AddWithValue("page_code", pageCode);
                    object found = command.ExecuteScalar();
                    if (found == null || found is DBNull)
                    {
                        throw new InvalidOperationException("No active web page with code " + pageCode);
                    }
                    pageID = Convert.ToInt32(found);
                }
                foreach (KeyValuePair<string, string> entry in translations)
                {
                    int keyID;
                    // The key is matched with plain equality, without the lower() used for the
                    // page and language.
                    using (NpgsqlCommand command = new NpgsqlCommand("select id from web_page_translation_key where page_id = @page_id and key = @key limit 1", connection, transaction))
                    {
                        command.Parameters.AddWithValue("page_id", pageID);
                        command.Parameters.AddWithValue("key", entry.Key);
                        object found = command.ExecuteScalar();
                        if (found == null || found is DBNull)
                        {
                            // A missing key gets a new row whose description is the key itself;
                            // `returning id` puts the new id into `found` for the conversion
                            // below.
                            using (NpgsqlCommand insert = new NpgsqlCommand("insert into web_page_translation_key (key, description, page_id) values (@key, @key, @page_id) returning id", connection, transaction))
                            {
                                insert.Parameters.AddWithValue("key", entry.Key);
                                insert.Parameters.AddWithValue("page_id", pageID);
                                found = insert.ExecuteScalar();
                            }
                        }
                        keyID = Convert.ToInt32(found);
                    }
                    // Update first, and insert only when no row was touched, meaning the key had
                    // no text in this language yet; a null value is stored as "".
                    using (NpgsqlCommand update = new NpgsqlCommand("update web_page_translation set text = @text where key_id = @key_id and lower(language_code) = @language_code", connection, transaction))
                    {
                        update.Parameters.AddWithValue("text", entry.Value ?? string.Empty);
                        update.Parameters.AddWithValue("key_id", keyID);
                        update.Parameters.AddWithValue("language_code", language);
                        if (update.ExecuteNonQuery() == 0)
                        {
                            using (NpgsqlCommand insert = new NpgsqlCommand("insert into web_page_translation (key_id, language_code, text) values (@key_id, @language_code, @text)", connection, transaction))
                            {
                                insert.Parameters.AddWithValue("key_id", keyID);
                                insert.Parameters.AddWithValue("language_code", language);
                                insert.Parameters.AddWithValue("text", entry.Value ?? string.Empty);
                                insert.ExecuteNonQuery();
                            }
                        }
                    }
                }
                transaction.Commit();
            }
            // Dropping the cache makes the next `Find` reread, so new words show up.
            words = null;
        }

        /// <summary>
        /// Rows with a null key are skipped and a null text becomes ""; if two keys differ only in
        /// case, the last row read wins in the case-insensitive dictionary.
        /// </summary>
        private Dictionary<string, string> Read(string languageCode)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (NpgsqlConnection connection = Open())
            using (NpgsqlCommand command = new NpgsqlCommand(@"select translation_key.key, translation_page.text from web_page as page
                                                   inner join web_page_translation_key as translation_key on page.page_id = translation_key.page_id
                                                   inner join web_page_translation as translation_page on translation_key.id = translation_page.key_id and lower(translation_page.language_code) = @language_code
                                                   where lower(page.page_code) = @page_code and page.active = 1", connection))
            {
                command.Parameters.AddWithValue("language_code", languageCode);
                command.Parameters.AddWithValue("page_code", pageCode);
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            result[reader.GetString(0)] = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                        }
                    }
                }
            }
            return result;
        }

        private static NpgsqlConnection Open()
        {
            // The caller owns the open connection and disposes it with `using`.
            NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
