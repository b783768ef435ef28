/*
 * Loads questionnaire rendering types with a display name in the requested language, falling back
 * to the English name and then to the type's own description. A single query joins each type to
 * its optional requested-language translation and its required English translation, then rows are
 * mapped to list items; any failure is logged and yields null.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        public List<Generic_ListItem> QuestionnaireRenderTypes(string language)
        {
            try
            {
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Doubling single quotes keeps the language inside the quoted literal; null
                    // becomes empty and matches no translation.
                    string safeLanguage = (language ?? string.Empty).Replace("'", "''");

                    // The inner join drops types without an English translation, while the left
                    // join keeps types lacking the requested language.
                    string query = string.Format(@"select type.type_id, type.render_code, type.description, translation_lang.render_name, translation_eng.render_name as render_name_eng, type.""order"" from sys_questionnaire_rendering_type as type
                                                   left join sys_questionnaire_rendering_type_translation as translation_lang
                                                   on type.type_id = translation_lang.type_id and translation_lang.language = '{0}'
                                                   inner join sys_questionnaire_rendering_type_translation as translation_eng
                                                   on type.type_id = translation_eng.type_id and translation_eng.language = 'en'", safeLanguage);

                    var res = sqlExecute.Query<dynamic>(query).OrderByDescending(x => x.order).Select(o => new Generic_ListItem
                    {
                        id = o.type_id,
                        code = o.render_code,
                        description = ((!string.IsNullOrEmpty(o.render_name)) ? o.render_name : ((!string.IsNullOrEmpty(o.render_name_eng)) ? o.render_name_eng : o.description))
                    }).ToList();

                    // Reversing the descending sort leaves items in ascending "order".
                    res.Reverse();

                    return res.ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:QuestionnaireRenderTypes", "");
                // Callers must treat null as a failed lookup, not an empty list.
                return null;
            }
        }
    }
}
