/*
 * Builds value/text and id/description lists for dropdowns and list controls in the scorecard, KPI
 * and article screens. One group formats a SQL string, opens a SQLExecute on
 * ConnectionHelpers.GetConnectionInfo() inside a using block, and maps rows through Query<T> onto
 * columns aliased to the target's property names. Most of these queries limit rows to one company,
 * taken from CurrentProfile.LoginUser.company or from a parameter. The other group walks an enum
 * with Enum.GetValues and pairs each member's integer with the label from
 * Enums.GetEnumDescription. Every method catches any exception, logs it through
 * ErrorHandler.ErrorLog and returns null, so callers must tell null (failure) apart from an empty
 * list (no rows).
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Data;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data
{
    public partial class listManager
    {    
        /// <summary>
        /// Returns rows from any table whose id and text columns are passed by name, keeping only
        /// rows of the given item_type that are not soft-deleted and belong to the logged-in user's
        /// company. The names are spliced into the SQL text, so the table must have item_type,
        /// is_deleted and company_id columns. For example, table "x", columns "id" and "descr" with
        /// type 2 give SELECT id AS value, descr AS text FROM x WHERE item_type = 2 AND is_deleted
        /// = FALSE AND company_id = &lt;company&gt;.
        /// </summary>
        public List<Generic_DropdownList> GetPeriodsQuartalsByType(string table_name, string column_id, string column_descr, int type)
        {
            try
            {
                string s = string.Format(@"SELECT {0} AS value,
                                        {1} AS text FROM {2} WHERE item_type = {3} AND is_deleted = FALSE AND company_id = {4};", column_id, column_descr, table_name, type, CurrentProfile.LoginUser.company);
                // The using block disposes the SQLExecute once Query has returned, even though the
                // return happens inside the block.
                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return q.Query<Generic_DropdownList>(s);
                }

            }
            catch (Exception ex) 
            {
                // Only the table name is logged as context, and null is returned instead of an
                // empty list.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetPeriodsQuartalsByType", "Table Name: " + table_name);
                return null;
            }
        }

        /// <summary>
        /// Like GetPeriodsQuartalsByType but without the item_type filter; an optional extra
        /// condition can be appended after the company filter.
        /// </summary>
        public List<Generic_DropdownList> GetAllActiveFromTable(string table_name, string column_id, string column_descr, string whereClause = null)
        {
            try
            {
                // If a clause already starts with "and" in any letter case after trimming, it is
                // used as it stands. Otherwise " AND " is put in front, so "status = 1" becomes "
                // AND status = 1" and joins the existing WHERE.
                if (!string.IsNullOrEmpty(whereClause) && !whereClause.Trim().ToLower().StartsWith("and"))
                {
                    whereClause = " AND " +whereClause;
                }
                // A null or empty clause formats to nothing, which leaves the query ending at the
                // company filter.
                string s = string.Format(@"SELECT {0} AS value,
                                        {1} AS text FROM {2} WHERE is_deleted = FALSE AND company_id = {3} {4};", column_id, column_descr, table_name, CurrentProfile.LoginUser.company,whereClause);
                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return q.Query<Generic_DropdownList>(s);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllActiveFromTable", "Table Name: " + table_name);
                return null;
            }
        }


        /// <summary>
        /// Lists KPI templates of the current company, one row per KPI at its newest non-deleted
        /// version, sorted by title.
        /// </summary>
        public List<Generic_DropdownList> GetAllKpiTemplates()
        {
            try
            {
                // The correlated subquery finds, for each id, the highest version among
                // non-deleted rows. If id 7 has versions 1, 2 and 3 and version 3 is deleted, the
                // maximum is 2, so only the version 2 row passes.
                string query = string.Format(@"SELECT k.id as value, k.title as text FROM scn_kpi k WHERE version = (SELECT MAX(t.version) FROM scn_kpi t WHERE t.id = k.id AND t.is_deleted = false) AND is_deleted = false AND company_id = {0} ORDER BY title", CurrentProfile.LoginUser.company);

                using (SQLExecute u = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return u.Query<Generic_DropdownList>(query);
                }
            }
            catch (Exception ex) 
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllKpiTemplates", "Company ID: " + CurrentProfile.LoginUser.company);
                return null;
            }
        }


        /// <summary>
        /// Same latest-version rule as GetAllKpiTemplates, but filtered by a title search term and
        /// with a longer display text.
        /// </summary>
        public List<Generic_DropdownList> GetAllKpiTemplatesImport(string param)
        {
            try
            {
                if (param != null)
                {
                    // Lower-casing matches the lower(title) on the SQL side, which makes the
                    // search case-insensitive. Doubling each single quote keeps an apostrophe
                    // inside the SQL string literal, so "o'neil" becomes "o''neil".
                    param = param.ToLower().Replace("'", "''");
                }
                else
                {
                    // A null term becomes empty, which turns the pattern into '%%' and matches
                    // every title.
                    param = string.Empty;
                }

                // The text is "[code] - title -> description", so code A1, title Sales and
                // description Monthly give "[A1] - Sales -> Monthly". In PostgreSQL, || yields
                // NULL when any part is NULL, so a row with no description gets a null text.
                string query = string.Format(@"SELECT id as value, '[' || code || '] - ' || title || ' -> ' || description as  text FROM scn_kpi k WHERE version = (SELECT MAX(t.version) FROM scn_kpi t WHERE t.id = k.id AND t.is_deleted = false) AND is_deleted = false AND company_id = {0} AND lower(title) like '%{1}%' ORDER BY title", CurrentProfile.LoginUser.company, param);

                using (SQLExecute u = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return u.Query<Generic_DropdownList>(query);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllKpiTemplates", "Company ID: " + CurrentProfile.LoginUser.company);
                return null;
            }
        }

        /// <summary>
        /// Enum.GetValues returns members ordered by underlying value, not by declaration, so the
        /// dropdown follows numeric order. Members sharing a value each produce an entry.
        /// </summary>
        public List<Generic_DropdownList> GetAllIncrementalTypes()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                var enums = (IncrementalType[])Enum.GetValues(typeof(IncrementalType));
                foreach (IncrementalType e in enums)
                {
                    var obj = new Generic_DropdownList();
                    // The label comes from Enums.GetEnumDescription, and the stored value is the
                    // enum's integer, which is the number the UI sends back.
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllIncrementalTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum-to-dropdown pattern as GetAllIncrementalTypes, applied to CalculationType.
        /// </summary>
        public List<Generic_DropdownList> GetAllCalculationTypes()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                var enums = (CalculationType[])Enum.GetValues(typeof(CalculationType));
                foreach (CalculationType e in enums)
                {
                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllCalculationTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Same pattern for ScaleItemType. The enum is enumerated inline and not through a local
        /// variable, but the order and content rules are the same.
        /// </summary>
        public List<Generic_DropdownList> GetAllScaleItemTypes()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ScaleItemType e in (ScaleItemType[])Enum.GetValues(typeof(ScaleItemType)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllScaleItemTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Same pattern for ScorecardTargetType.
        /// </summary>
        public List<Generic_DropdownList> GetAllScorecardTargetType()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ScorecardTargetType e in (ScorecardTargetType[])Enum.GetValues(typeof(ScorecardTargetType)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllScorecardTargetType", "");
                return null;
            }
        }

        /// <summary>
        /// Same pattern for ScorecardTitleType.
        /// </summary>
        public List<Generic_DropdownList> GetAllScorecardTitleType()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ScorecardTitleType e in (ScorecardTitleType[])Enum.GetValues(typeof(ScorecardTitleType)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllScorecardTitleType", "");
                return null;
            }
        }

        /// <summary>
        /// Unlike the other queries, this one has no company or is_deleted filter and no ORDER BY,
        /// so it returns every template row in whatever order the database gives.
        /// </summary>
        public List<Generic_DropdownList> GetAllScorecardTemplates()
        {
            try
            {                                
                string s = @"SELECT id AS value, title AS text FROM scn_scorecard_templates ";
                var lReturn = new List<Generic_DropdownList>();

                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return q.Query<Generic_DropdownList>(s);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllScorecardTemplates", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum pattern for ScorecardIncrementalFactorType.
        /// </summary>
        public List<Generic_DropdownList> GetAllScorecardIncrementalFactorType()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ScorecardIncrementalFactorType e in (ScorecardIncrementalFactorType[])Enum.GetValues(typeof(ScorecardIncrementalFactorType)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllScorecardIncrementalFactorType", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum pattern for ScorecardWatcherType.
        /// </summary>
        public List<Generic_DropdownList> GetAllScorecardWatcherType()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ScorecardWatcherType e in (ScorecardWatcherType[])Enum.GetValues(typeof(ScorecardWatcherType)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllScorecardWatcherType", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum pattern for ScorecardStatus; GetAllScorecardStatusListItem builds the same
        /// data as id/description items in a different order.
        /// </summary>
        public List<Generic_DropdownList> GetAllScorecardStatus()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ScorecardStatus e in (ScorecardStatus[])Enum.GetValues(typeof(ScorecardStatus)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllScorecardStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Builds ScorecardStatus items in value order, then moves the last one to second place.
        /// </summary>
        public List<Generic_ListItem> GetAllScorecardStatusListItem()
        {
            try
            {
                var lReturn = new List<Generic_ListItem>();
                foreach (ScorecardStatus e in (ScorecardStatus[])Enum.GetValues(typeof(ScorecardStatus)))
                {
                    var obj = new Generic_ListItem();
                    obj.id = (int)e;
                    obj.description = Enums.GetEnumDescription(e);
                    lReturn.Add(obj);
                }
                // Copy value
                var lastObj = lReturn.Last();

                // With members valued 0, 1, 2 and 3 (A, B, C, D), the list A, B, C, D becomes A,
                // B, C after the removal and A, D, B, C after the insert.
                lReturn.Remove(lastObj);

                // Insert(1) needs at least one item left after the removal. A one-member enum
                // leaves an empty list, and an empty enum makes Last() throw; either way the catch
                // returns null.
                lReturn.Insert(1, lastObj);
                
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllScorecardStatus", "");
                return null;
            }
        }        
        /// <summary>
        /// Same enum pattern for ScorecardRuleOperater.
        /// </summary>
        public List<Generic_DropdownList> GetAllScorecardRuleOperater()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ScorecardRuleOperater e in (ScorecardRuleOperater[])Enum.GetValues(typeof(ScorecardRuleOperater)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllScorecardRuleOperater", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum pattern for ScorecardDataTypeForImport, whose member names are also the codes
        /// GetExcelTemplatesForDataImport compares against.
        /// </summary>
        public List<Generic_DropdownList> GetDataTypeForImport()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ScorecardDataTypeForImport e in (ScorecardDataTypeForImport[])Enum.GetValues(typeof(ScorecardDataTypeForImport)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetDataTypeForImport", "");
                return null;
            }
        }

        /// <summary>
        /// Loads the stored import template files and tags each one with a numeric kind for the
        /// caller.
        /// </summary>
        public List<Generic_ListItem> GetExcelTemplatesForDataImport()
        {
            try
            {

                //s is used to get all templates that can be imported
                string s = @"SELECT table_id AS id, path AS description, code AS code FROM sys_dload_files WHERE code IN ('TemplateValue', 'TemplateTarget', 'TemplateValueTarget', 'TemplateRankings')";
                var lReturn = new List<Generic_ListItem>();

                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The queried list replaces the empty one created above, and its items are
                    // then changed in place.
                    lReturn = q.Query<Generic_ListItem>(s);

                    foreach (Generic_ListItem obj in lReturn)
                    {
                        // Codes are matched by the ScorecardDataTypeForImport member names:
                        // TemplateValue gives 0, TemplateTarget gives 1 and TemplateValueTarget
                        // gives 2. Any other code, including TemplateRankings, falls through to 3.
                        if (obj.code == ScorecardDataTypeForImport.TemplateValue.ToString())
                        {
                            obj.custom_int_id = 0;
                        }
                        else if (obj.code == ScorecardDataTypeForImport.TemplateTarget.ToString())
                        {
                            obj.custom_int_id = 1;
                        }
                        else if (obj.code == ScorecardDataTypeForImport.TemplateValueTarget.ToString())
                        {
                            obj.custom_int_id = 2;
                        }
                        else
                        {
                            obj.custom_int_id = 3;
                        }
                    }

                    return lReturn;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAvailableExcelTemplatesForImportValues", "");
                return null;
            }
        }

        /// <summary>
        /// Lists store areas of the company passed in, not the logged-in one, with no is_deleted
        /// filter. The description joins code and text with a space, so code A1 and "North" give
        /// "A1 North".
        /// </summary>
        public List<Generic_ListItem> GetAreaStores(int companyID)
        {
            try
            {
                string s = string.Format(@"SELECT 
                                                   store_area_id AS id,
                                                   area_code || ' ' || description AS description 
                                               FROM company_store_area
                                               WHERE company_id = {0}", companyID);

                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return q.Query<Generic_ListItem>(s);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAreaStores", companyID.ToString());
                return null;
            }
        }

        /*START MAGAZIN*/

        public List<Generic_DropdownList> SearchArticleCategories(int company_id)
        {
            // Returns the non-deleted article categories of the given company as value/text pairs.
            try
            {
                var sReturn = new List<Generic_DropdownList>();
                string query = string.Format(@"SELECT id as value, description as text FROM mag_article_category WHERE is_deleted=false AND company_id = {0};", company_id);
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sReturn = sqlExecute.Query<Generic_DropdownList>(query);
                }
                return sReturn;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchArticleCategories", "Company ID: " + company_id);
                return null;
            }
        }
        
        /// <summary>
        /// Same enum-to-dropdown pattern for MagRenderingLayoutTemplate. The final ToList returns a
        /// new copy of the built list.
        /// </summary>
        public List<Generic_DropdownList> RenderingLayoutTemplate()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (MagRenderingLayoutTemplate e in (MagRenderingLayoutTemplate[])Enum.GetValues(typeof(MagRenderingLayoutTemplate)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:RenderingLayoutTemplate", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum pattern for MagCategoryTitleAlignment.
        /// </summary>
        public List<Generic_DropdownList> CategoryTitleAlignment()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (MagCategoryTitleAlignment e in (MagCategoryTitleAlignment[])Enum.GetValues(typeof(MagCategoryTitleAlignment)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:RenderingLayoutTemplate", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum pattern for ArticleCategoryStatus.
        /// </summary>
        public List<Generic_DropdownList> CategoryStatuses()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ArticleCategoryStatus e in (ArticleCategoryStatus[])Enum.GetValues(typeof(ArticleCategoryStatus)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CategoryStatuses", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum pattern for ArticleStatus. Its BeingReviewed value is the status that
        /// SuggestedArticleGenericList filters on.
        /// </summary>
        public List<Generic_DropdownList> ArticleStatuses()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (ArticleStatus e in (ArticleStatus[])Enum.GetValues(typeof(ArticleStatus)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ArticleStatuses", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum pattern for CommentStatus.
        /// </summary>
        public List<Generic_DropdownList> CommentStatuses()
        {
            try
            {
                var lReturn = new List<Generic_DropdownList>();
                foreach (CommentStatus e in (CommentStatus[])Enum.GetValues(typeof(CommentStatus)))
                {

                    var obj = new Generic_DropdownList();
                    obj.text = Enums.GetEnumDescription(e);
                    obj.value = (int)e;
                    lReturn.Add(obj);
                }
                return lReturn.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CommentStatuses", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the non-deleted tags of the given company as value/text pairs.
        /// </summary>
        public List<Generic_DropdownList> TagsGenericList(int companyID)
        {
            try
            {
                var sReturn = new List<Generic_DropdownList>();
                string query = string.Format(@"SELECT id as value, description as text FROM mag_tag WHERE is_deleted=false AND company_id = {0};", companyID);
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sReturn = sqlExecute.Query<Generic_DropdownList>(query);
                }
                return sReturn;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ArticleTagsGenericList", "Company ID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns every non-deleted article of the given company, with the title as text, whatever
        /// its status.
        /// </summary>
        public List<Generic_DropdownList> ArticleDropdownList(int companyID)
        {
            try
            {
                var sReturn = new List<Generic_DropdownList>();
                string query = string.Format(@"SELECT id as value, title as text FROM mag_article WHERE is_deleted=false AND company_id = {0};", companyID);
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sReturn = sqlExecute.Query<Generic_DropdownList>(query);
                }
                return sReturn;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ArticleTagsGenericList", "Company ID: " + companyID);
                return null;
            }
        }

        public List<Generic_DropdownList> SuggestedArticleGenericList(int companyID)
        {
            try
            {
                var sReturn = new List<Generic_DropdownList>();
                // The status is written into the SQL as ArticleStatus.BeingReviewed cast to int,
                // so only articles in that state are offered.
                string query = string.Format(@"SELECT id as value, title as text FROM mag_article WHERE is_deleted=false AND status={1} AND company_id = {0};", companyID, (int)ArticleStatus.BeingReviewed);
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sReturn = sqlExecute.Query<Generic_DropdownList>(query);
                }
                return sReturn;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ArticleTagsGenericList", "Company ID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the ids of tags linked to one article through mag_article_tag. Tags are kept
        /// only if they belong to the given company. An article linked to tags 3 and 9, where only
        /// tag 3 is in the company, returns [3].
        /// </summary>
        public List<int> SearchArticleTags(int company_id, int article_id)
        {
            try
            {
                string query = string.Format(@"select mt.id from mag_tag mt where company_id = {0} AND mt.id IN (SELECT mat.tag_id from mag_article_tag mat where article_id = {1})", company_id, article_id);
                var sReturn = new List<int>();

                using (SQLExecute u = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sReturn = u.Query<int>(query);
                }

                return sReturn.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SearchArticleTags", "Company ID: " + company_id + " Article ID: " + article_id);
                return null;
            }
        }

        /// <summary>
        /// Returns the suggested_article_id values stored for one article and company in
        /// mag_article_suggested, in database order; no row gives an empty list.
        /// </summary>
        public List<int> SearchRelatedArticles(int company_id, int article_id)
        {
            try
            {
                string query = string.Format(@"select mas.suggested_article_id from mag_article_suggested mas where company_id = {0} AND mas.article_id = {1}", company_id, article_id);
                var sReturn = new List<int>();

                using (SQLExecute u = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sReturn = u.Query<int>(query);
                }

                return sReturn.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SearchRelatedArticles", "Company ID: " + company_id + " Article ID: " + article_id);
                return null;
            }
        }

        /// <summary>
        /// Reads the user_ids text of one mobile_app_poi row and splits it into separate user id
        /// strings.
        /// </summary>
        public List<string> SearchRelationalUser(int company_id, int user_id)
        {
            try
            {
                string query = string.Format(@"select map.user_ids from mobile_app_poi map where company_id = {0} AND map.id = {1}", company_id, user_id);
                var sReturn = new List<string>();
                var sReturn2 = new List<string>();

                using (SQLExecute u = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sReturn = u.Query<string>(query);
                    
                }
                // Only the first returned row is used. If no row matches, the indexing throws; if
                // user_ids is null, Split throws; both reach the catch and return null. Splitting
                // on both '&' and ',' and dropping empty pieces turns "&12,&15," into "12" and
                // "15".
                foreach(string user in sReturn[0].Split('&',','))
                {
                    if(user != "")
                    {
                        sReturn2.Add(user);
                    }
                }

                return sReturn2.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SearchRelationalUser", "Company ID: " + company_id + " User ID: " + user_id);
                return null;
            }
        }

        /*END MAGAZIN*/
    }
}
