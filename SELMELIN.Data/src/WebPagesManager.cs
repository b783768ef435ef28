/*
 * Reads page translations from the database for a language and a page code. Each method opens its
 * own SQLExecute on the connection from ConnectionHelpers, lowercases its inputs, doubles their
 * quotes through EscapeSqlLiteral, builds the SQL with string.Format, and disposes the command
 * when the using block ends. Each failure is logged through ErrorHandler and becomes a fallback
 * return value instead of an exception.
 */
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public class WebPagesManager
    {
        public List<WebPageTranslation> GetWebPageTranslations(string language, string pageCode)
        {
            try
            {
                using (SQLExecute sqlCommand = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Both the inputs and the columns are lowercased, so "EN" and "en" match the
                    // same rows; the inner joins drop keys with no translation in that language,
                    // and the active filter drops inactive pages.
                    string webPagetranslationQuery = string.Format(@"select translation_key.key, translation_page.text, translation_page.tooltip from web_page as page
                                                   inner join web_page_translation_key as translation_key
                                                   on page.page_id = translation_key.page_id
                                                   inner join web_page_translation as translation_page
                                                   on translation_key.id  = translation_page.key_id and lower(translation_page.language_code) = '{0}' where lower(page.page_code) = '{1}' and page.active = 1", EscapeSqlLiteral(language.ToLower()), EscapeSqlLiteral(pageCode.ToLower()));

                    // A query that matches nothing yields an empty list, while any exception
                    // yields null below, so callers can tell no rows from a failure.
                    return sqlCommand.Query<WebPageTranslation>(webPagetranslationQuery).ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:WebPagesManager:GetWebPageTranslations", "");
                // Null comes back for any failure, including a null language or pageCode, whose
                // ToLower call throws inside the try.
                return null;
            }
        }

		public int GetWebPageTranslationKeysCount(string pageCode)
		{
			try
			{
				using (SQLExecute sqlCommand = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					// Counts the keys of the active page without regard to language or to whether
					// any translation exists.
					string webPageTranslationKeyQuery = string.Format(@"select count(translation_key.id)from web_page as page
                                                   inner join web_page_translation_key as translation_key
                                                   on page.page_id = translation_key.page_id where lower(page.page_code) = '{0}' and page.active = 1", EscapeSqlLiteral(pageCode.ToLower()));

                    // FirstOrDefault gives 0 when no row comes back, the same value the catch
                    // returns on failure.
                    return sqlCommand.Query<int>(webPageTranslationKeyQuery).FirstOrDefault();
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorLog(ex.Message, "Data:WebPagesManager:GetWebPageTranslationKeysCount", "");
				return 0;
			}
		}

		/// <summary>
		/// Gets the number of translations for the given page code in the given language.
		/// </summary>
		public int GetWebPageTranslationCount(string language, string pageCode)
		{
			try
			{
				using (SQLExecute sqlCommand = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
                    // Counts translation rows in one language, so a key with two rows in that
                    // language counts twice.
                    string webPageTranslationQuery = string.Format(@"select count(translation_page.id)from web_page as page
                                                   inner join web_page_translation_key as translation_key
                                                   on page.page_id = translation_key.page_id
                                                   inner join web_page_translation as translation_page
                                                   on translation_key.id  = translation_page.key_id and lower(translation_page.language_code) = '{0}' where lower(page.page_code) = '{1}' and page.active = 1", EscapeSqlLiteral(language.ToLower()), EscapeSqlLiteral(pageCode.ToLower()));

                    return sqlCommand.Query<int>(webPageTranslationQuery).FirstOrDefault();
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorLog(ex.Message, "Data:WebPagesManager:GetWebPageTranslationCount", "");
				return 0;
			}
		}

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal, e.g. o'brien
            // becomes o''brien; null passes through unchanged.
            return value == null ? value : value.Replace("'", "''");
        }
    }
}
