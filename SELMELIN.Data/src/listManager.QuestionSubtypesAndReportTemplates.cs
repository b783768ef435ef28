/*
 * Builds lookup lists for questionnaire screens: question subtypes, related entity types, answer
 * report templates and roles with the questionnaire permission below enabled. Each method runs its
 * own SQL query through a SQLExecute opened and disposed in a using block, or reads JSON files
 * from disk, and maps the results to Generic_ListItem. The methods share no state and can be
 * called in any order. On any exception each method logs through ErrorHandler.ErrorLog and returns
 * null, so callers must tell null (failure) from an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic;
using System.Web;
using BarcodeLib;

using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;

namespace SELMELIN.Data {
    public partial class listManager {

        #region RetrieveData / Questionnaire

        public List<Generic_ListItem> QuestionnaireQuestionSubtypes(string language) {

            try {

                // The English translation is an inner join, so subtypes without an English row are
                // dropped, while the requested language is optional. Single quotes in language are
                // doubled so the value stays inside the SQL string literal; a null language
                // becomes an empty string.
                string query = @"select subtype.subtype_id, subtype.subtype_code, subtype.description, translation_lang.subtype_name, translation_eng.subtype_name as type_name_eng, subtype.""order""
                                from sys_questionnaire_question_sub_type as subtype
                                left join sys_questionnaire_question_subtype_translation as translation_lang
                                on subtype.subtype_id = translation_lang.subtype_id and translation_lang.language = '" + (language ?? string.Empty).Replace("'", "''") + @"'
                                inner join sys_questionnaire_question_subtype_translation as translation_eng
                                on subtype.subtype_id = translation_eng.subtype_id and translation_eng.language = 'en'";

                List<dynamic> result = null;

                using (SQLExecute dbExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                    result = dbExecute.Query<dynamic>(query);
                }

                // Ids of zero or below are dropped and rows sort by the subtype's order column.
                // The description falls back from the requested language to English and then to
                // the raw description; for example, with "de" and no German row, subtype_name is
                // null and the English name is used.
                return result
                .Where(x => x.subtype_id > 0)
                .OrderBy(x => x.order)
                .Select(o => new Generic_ListItem {
                    id = o.subtype_id,
                    code = o.subtype_code,
                    description = !string.IsNullOrEmpty(o.subtype_name) ? o.subtype_name : (string.IsNullOrEmpty(o.type_name_eng) ? o.description : o.type_name_eng)
                }).ToList();

            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:QuestionnaireQuestionSubtypes", "");
                return null;
            }

        }

        public List<Generic_ListItem> QuestRelatedEntities(int company_id) {
            try {

                // company_id is an int, so the concatenation puts only a number into the SQL.
                string query = @"select * from questionnaire_related_entity_type where company_id = " + company_id;

                using (SQLExecute dbExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                    // Items are sorted by type_id before mapping.
                    return dbExecute.Query<dynamic>(query).OrderBy(x => x.type_id).Select(o => new Generic_ListItem {
                        id = o.type_id,
                        code = o.code,
                        description = o.description
                    }).ToList().ToList();
                }

            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:QuestRelatedEntities", "");
                return null;
            }
        }

        #endregion

        public List<Generic_ListItem> GetQuestionnaireAnswerDynamicReportTempates(int companyID, string appDomainPath) {

            List<Generic_ListItem> result = new List<Generic_ListItem>();

            // Plain concatenation: appDomainPath must end with a separator, e.g. "C:\app\" with
            // company 12 gives "C:\app\DynamicReports\QuestionnaireAnswerReportTemplates\12".
            string searchedPath = appDomainPath + "DynamicReports\\QuestionnaireAnswerReportTemplates\\" + companyID;

            try {

                // Every file in the folder is read with no extension filter, and each must hold
                // one Generic_ListItem as JSON. A missing folder or one unreadable file throws, so
                // the whole method returns null rather than a partial list.
                var files = Directory.GetFiles(searchedPath);
                foreach (var file in files) {
                    result.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<Generic_ListItem>(File.ReadAllText(file)));
                }

                return result;

            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetQuestionnaireAnswerDynamicReportTempates", "Company: " + companyID + "| SearchedPath" + (searchedPath != null ? searchedPath : "not valid path"));
                return null;
            }

        }

        #region Roll Group Module Role Permission Values

        public List<Generic_ListItem> GetRolesWithQuestionnaireDisablePermission(int companyID) {
            try {

                // The enums are cast to int so the SQL compares numbers. A role matches when it is
                // active, belongs to the company, and its questionnaire permission value is
                // numerically below Enabled. The columns are aliased id and description to fill
                // Generic_ListItem.
                string query = string.Format(@"SELECT
                                                r.role_id AS id,    
                                                r.description AS description
                                               FROM company_role_module_permissions rmp
                                               JOIN company_role r ON r.role_id = rmp.role_id
                                               WHERE 
                                               		rmp.pcode = {0}
                                               AND r.active = TRUE
                                               AND rmp.permission_value_pcode < {1}
                                               AND r.company_id = {2};", (int)ModulePermission.SelmelinStore_Questionnaires, (int)PermissionType.Enabled, companyID); 

                using (SQLExecute dbExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                    // The result is returned from inside the using block, so the query finishes
                    // before the connection is disposed.
                    return dbExecute.Query<Generic_ListItem>(query);
                }

            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetRolesWithQuestionnaireDisablePermission", "Company: " + companyID);
                return null;
            }
        }

        #endregion



    }
}
