using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using Dapper;
using Npgsql;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.objects;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Keeps only letters, digits and white space of a search term, so the term can be matched
        /// and logged as plain words.
        /// </summary>
        private static string RemoveSpecialCharacters(string str)
        {
            return str == null ? null : Regex.Replace(str, @"[^\p{L}\p{N}\s]", "").Trim();
        }

        /// <summary>
        /// Stores a search in log_search; the categories are kept as their comma separated values.
        /// </summary>
        private void LogSearch(SearchInfo info)
        {
            db.log_search.Add(new log_search
            {
                person_id = info.person_id,
                ip = info.ip,
                device_info = info.device_info,
                search_date = info.search_date,
                search_term = info.search_term,
                search_categories = string.Join(",", (info.search_categories ?? new List<SearchCategoryEnum>()).Select(c => (int)c))
            });
            db.SaveChanges();
        }

        /// <summary>
        /// The company's questionnaire categories named in a questionnaire's categories column (a
        /// comma separated list of questionnaire_category ids).
        /// </summary>
        private List<POCOs.Generic_ListItem> SearchQuestionnairesCategoriesByQuestID(string categories, int companyID)
        {
            using (var conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
            {
                return conn.Query<POCOs.Generic_ListItem>(@"select questionnaire_category_id::text customid, description
                                                              from questionnaire_category
                                                             where company_id = @companyID
                                                               and questionnaire_category_id::text = any(string_to_array(replace(@categories, ' ', ''), ','))",
                                                          new { categories = categories ?? "", companyID }).ToList();
            }
        }
    }
}
