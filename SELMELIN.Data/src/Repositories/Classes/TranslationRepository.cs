/*
 * Looks up the application's languages from sys_language, with display names taken from
 * sys_language_translation in a requested language. The base repository is typed to
 * InitializationDbObj, but the query here maps its rows directly to Language objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SynoTo.Data.Dapper;


using SELMELIN.POCOs;
using SELMELIN.POCOs.ProjectConfiguration;
using System.Data.SqlClient;

namespace SELMELIN.Data.Repositories.Classes
{
    public class TranslationRepository : DapperRepository<InitializationDbObj>
    {
        public TranslationRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {

        }


        public override string deleteSql
        {
            get
            {
                return "DELETE FROM company_ticket WHERE ticket_id=:ticket_id;";
            }
        }




        public List<Language> GetApplicationLanguages(string lang)
        {

            // The requested language is lowercased and its quotes doubled, then compared with
            // lower(language), so 'FR' and 'fr' match alike. When there is no name in that
            // language, the English name from the inner join is used, and a language with no
            // English row is left out. A null lang throws NullReferenceException.
            string sql = string.Format(@"SELECT 
                                             lang.language_id AS ""ID"", 
                                             lang.language_code AS code,
                                             CASE WHEN translation_lang.language_name IS NOT NULL THEN translation_lang.language_name ELSE translation_eng.language_name END AS description,
                                             lang.active
                                           FROM sys_language lang
                                           LEFT JOIN sys_language_translation translation_lang ON lang.language_id = translation_lang.language_id and lower(translation_lang.language) = '{0}'
                                           JOIN sys_language_translation translation_eng ON lang.language_id = translation_eng.language_id and translation_eng.language = 'EN';"
                                            , lang.ToLower().Replace("'", "''"));


            return this.QueryContext<Language>(sql).ToList();
        }
    }
}
