/*
 * Stores the rules of a CAT setting's flow in cat_flow_rule and keeps a per-company library of
 * reusable rules in cat_rule beside them. The SQL properties feed the inherited Insert and Update.
 * The upsert methods stamp audit fields and call those. They then run hand-built SQL to create or
 * find the matching cat_rule row and, when copying, its cat_flow_rule_condition rows. Free text
 * spliced into that SQL passes through EscapeSql, and sort and id-list input through the Safe
 * helpers. Listing, ordering and delete methods query or change the tables directly.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATFlowRuleRepository : DapperRepository<CATFlowRule>
    {
        public CATFlowRuleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public CATFlowRuleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }


        /// <summary>
        /// The braced tokens are not SQL and have to be replaced or removed before the statement
        /// can run; no filter on is_deleted is built in.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT * from cat_flow_rule {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_flow_rule {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Parameters use the ':' prefix and bind by property name; RETURNING hands back
                // the stored row, including the new id, so callers see display_order and the audit
                // columns as saved.
                return @"INSERT INTO cat_flow_rule(cat_setting_id, title, description, active, action, level, create_date, create_user, last_update, last_user, company_id, is_deleted,display_order)
						VALUES (:cat_setting_id, :title, :description, :active, :action, :level, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :display_order)
                        RETURNING id,cat_setting_id, title, description, active, action, level, create_date, create_user, last_update, last_user, company_id, is_deleted, display_order;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Leaves create_date, create_user, company_id and display_order untouched, so
                // values set for them on the object are not written; display_order changes only
                // through UpdateCATRuleOrder.
                return @"UPDATE cat_flow_rule 
                            SET 
                                cat_setting_id=:cat_setting_id, 
                                title=:title, 
                                description=:description, 
                                active=:active, 
                                action=:action, 
                                level=:level, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,cat_setting_id, title, description, active, action, level, create_date, create_user, last_update, last_user, company_id, is_deleted, display_order;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Removes the rule row alone; DeleteCATFlowRule also removes its conditions.
                return @"DELETE FROM cat_flow_rule WHERE id=:id;";
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the text can sit inside a PostgreSQL E'...'
        /// literal, where backslash is an escape character: O'Neil becomes O''Neil.
        /// Convert.ToString turns null into an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Accepts only letters, digits, '_' and '.', so 'title' or 'cfr.title' pass through, while
        /// 'title desc' (it has a space), null or empty fall back to display_order.
        /// </summary>
        private static string SafeSortColumn(string sortBy)
        {
            if (string.IsNullOrEmpty(sortBy) || !sortBy.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.'))
                return "display_order";
            return sortBy;
        }

        /// <summary>
        /// Case-insensitive: 'desc' gives DESC; anything else, null included, gives ASC.
        /// </summary>
        private static string SafeSortOrder(string order)
        {
            return string.Equals(order, "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
        }

        /// <summary>
        /// Splits on commas, trims each piece and keeps only the ones int.TryParse accepts, so ' 4,
        /// x,7 ' becomes '4,7'. Null or empty input is returned unchanged.
        /// </summary>
        private static string SafeIdList(string ids)
        {
            if (string.IsNullOrEmpty(ids))
                return ids;
            int parsed;
            return string.Join(",", ids.Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out parsed)));
        }

        /// <summary>
        /// With id 0, inserts a new flow rule plus a matching cat_rule copy and reads the library
        /// id back. Otherwise it updates the flow rule and finds its library rule by level and
        /// normalized title. cat_rule_id is set only on the returned object, since neither
        /// insertSql nor updateSql writes that column.
        /// </summary>
        public CATFlowRuleDetail UpsertCATFlowRule(CATFlowRuleDetail data, int personID, int companyID)
        {
            CATFlowRule poco = new CATFlowRule();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                poco = new CATFlowRule(data);
                // Insert replaces poco with the RETURNING row, so poco.id and the audit values
                // used below come from the database.
                poco = this.Insert(poco);
                #region Save CATFlowRule as cat_rule
                // The library copy is stamped with now() rather than the C# timestamps, and takes
                // the flow rule's company and users.
                string sqlCATRule = string.Format("INSERT INTO cat_rule(title, description, active, action, level, create_date, create_user, last_update, last_user, company_id, is_deleted) VALUES(E'" + EscapeSql(poco.title) + "',E'" + EscapeSql(poco.description) + "','" + poco.active + "',E'" + EscapeSql(poco.action) + "',E'" + EscapeSql(poco.level) + "',now(),'" + poco.create_user + "',now(),'" + poco.last_user + "','" + poco.company_id + "','" + data.is_deleted + "') RETURNING id; ");
                dynamic data1 = QueryContext(sqlCATRule);
                // Re-reads the id returned by the insert, limited to rows not deleted; max over
                // that single id yields the id itself, or null if no such row is found.
                string sqlCATRule1 = string.Format(@"SELECT max(id) as cat_rule_id FROM cat_rule where is_deleted = false and id = " + data1[0].id + ";");
                List<CATFlowRuleDetail> question = QueryContext<CATFlowRuleDetail>(sqlCATRule1).ToList();
                poco.cat_rule_id = question[0].cat_rule_id;
                #endregion
            }
            else
            {
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                poco = new CATFlowRule(data);
                #region Save CATFlowRule as cat_rule
                // Matches the library rule by equal level and by title with spaces removed and
                // case ignored, so "My Rule" matches "myrule". The lookup runs on the stored row
                // before the update; if nothing matches, cat_rule_id is left unset.
                string sqlCATRule1 = string.Format(@"SELECT cat_rule.id FROM cat_rule inner join cat_flow_rule on cat_rule.level=cat_flow_rule.level and lower(REPLACE(cat_rule.title, ' ', '')) = lower(REPLACE(cat_flow_rule.title, ' ', '')) where cat_rule.is_deleted = FALSE AND cat_flow_rule.ID = {0};", data.id);
                List<CATFlowRuleDetail> question = QueryContext<CATFlowRuleDetail>(sqlCATRule1).ToList();
                poco = this.Update(poco);
                // Reads id, the selected cat_rule.id, not cat_rule_id; with several matches the
                // first returned row wins.
                if (question.Count > 0)
                    poco.cat_rule_id = question[0].id;
                #endregion
            }
            return new CATFlowRuleDetail(poco);
        }

        /// <summary>
        /// Same insert/update split as UpsertCATFlowRule, but links to the library by exact title
        /// instead of level and normalized title. A title with no match creates a new cat_rule. On
        /// insert, a match copies the conditions that flow rules in the same setting already hold
        /// for that library rule; on update, a match adds only the caller's conditions whose id is
        /// 0.
        /// </summary>
        public CATFlowRuleDetail UpsertCopyCATFlowRule(CATFlowRuleDetail data, int personID, int companyID)
        {
            #region Copy 
            CATFlowRule poco = new CATFlowRule();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                poco = new CATFlowRule(data);
                poco = this.Insert(poco);
                #region Save CATFlowRule as cat_rule
                string sqlCATRule = string.Format(@"SELECT * FROM cat_rule where is_deleted = false and title = E'" + EscapeSql(data.title) + "';");
                List<CATFlowRuleDetail> question = QueryContext<CATFlowRuleDetail>(sqlCATRule).ToList();

                if (question.Count == 0)
                {
                    // No RETURNING here; the new id is found afterwards by the max(id) title
                    // lookup.
                    String sqlCATrule = string.Format("INSERT INTO cat_rule(title, description, active, action, level, create_date, create_user, last_update, last_user, company_id, is_deleted) VALUES(E'" + EscapeSql(poco.title) + "',E'" + EscapeSql(poco.description) + "','" + poco.active + "',E'" + EscapeSql(poco.action) + "',E'" + EscapeSql(poco.level) + "',now(),'" + poco.create_user + "',now(),'" + poco.last_user + "','" + poco.company_id + "','" + data.is_deleted + "'); ");
                    ExecuteQuery(sqlCATrule);


                }
                else
                {
                    #region Inser CatRule
                    // {0} is the matched library rule id and {1} the caller's cat_setting_id, so
                    // only conditions already used in this setting are copied.
                    String sqlCATQuestionRuleCondition = string.Format(@"SELECT cfrc.ID,cfrc.parameter_id,cfrc.operator_value,cfrc.operator_name,cfrc.VALUE FROM cat_flow_rule_condition cfrc inner join cat_flow_rule cfr on cfrc.cat_flow_rule_id=cfr.id WHERE	cfrc.is_deleted = FALSE and cfr.cat_setting_id={1} AND cat_rule_id ={0} ;", question[0].id, data.cat_setting_id);

                    List<CATFlowRuleConditionDetail> flowcondition = QueryContext<CATFlowRuleConditionDetail>(sqlCATQuestionRuleCondition).ToList();
                    if (flowcondition.Count > 0)
                    {
                        //Insert CatRule Condition
                        for (int i =0 ; i < flowcondition.Count; i++)
                        {
                            // Each copy points at the new flow rule (poco.id) and the matched
                            // library rule, with fresh timestamps and the new rule's users and
                            // company.
                            String sqlCATrule = string.Format("INSERT INTO cat_flow_rule_condition(cat_flow_rule_id, parameter_id, operator_value, value, operator_name, create_date, create_user, last_update, last_user, company_id, is_deleted, cat_rule_id) VALUES('" + poco.id + "','" + flowcondition[i].parameter_id + "',E'" + EscapeSql(flowcondition[i].operator_value) + "',E'" + EscapeSql(flowcondition[i].value) + "',E'" + EscapeSql(flowcondition[i].operator_name) + "',now(),'" + poco.create_user + "',now(),'" + poco.last_user + "','" + poco.company_id + "','" + data.is_deleted + "','" + question[0].id + "'); ");
                            ExecuteQuery(sqlCATrule);
                        }

                    }

                    #endregion
                }
                // max(id) picks the newest live library row with this title, covering both a row
                // just inserted and an existing match. An aggregate always returns one row, so
                // question1[0] exists even when nothing matches, holding a null.
                string sqlCATRule1 = string.Format(@"SELECT max(id) as cat_rule_id FROM cat_rule where is_deleted = false and title = E'" + EscapeSql(poco.title) + "';");
                List<CATFlowRuleDetail> question1 = QueryContext<CATFlowRuleDetail>(sqlCATRule1).ToList();
                poco.cat_rule_id = question1[0].cat_rule_id;
                #endregion
            }
            else
            {
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                poco = new CATFlowRule(data);
                // Update runs before the title lookup, so poco holds the stored row when its id is
                // used for new conditions.
                poco = this.Update(poco);
                #region Save CATQuestion as cat_rule

                string sqlCATRule = string.Format(@"SELECT * FROM cat_rule where is_deleted = false and title = E'" + EscapeSql(data.title) + "';");
                List<CATFlowRuleDetail> question = QueryContext<CATFlowRuleDetail>(sqlCATRule).ToList();

                if (question.Count == 0)
                {
                    String sqlCATrule = string.Format("INSERT INTO cat_rule(title, description, active, action, level, create_date, create_user, last_update, last_user, company_id, is_deleted) VALUES(E'" + EscapeSql(poco.title) + "',E'" + EscapeSql(poco.description) + "','" + poco.active + "',E'" + EscapeSql(poco.action) + "',E'" + EscapeSql(poco.level) + "',now(),'" + poco.create_user + "',now(),'" + poco.last_user + "','" + poco.company_id + "','" + data.is_deleted + "'); ");
                    ExecuteQuery(sqlCATrule);


                }
                else
                {
                    #region Inser CatRule
                    // Conditions with a non-zero id are left as stored, and the matched library
                    // row itself is not changed.
                    if (data.conditions.Count > 0)
                    {
                        //Insert CatQuestion Condition
                        for (int i = 0; i < data.conditions.Count; i++)
                        {
                            if (data.conditions[i].id == 0)
                            {
                                String sqlCATrule = string.Format("INSERT INTO cat_flow_rule_condition " +
                                    "(cat_flow_rule_id, parameter_id, operator_value, value, operator_name, create_date, create_user, last_update, last_user, company_id, is_deleted, cat_rule_id) " +
                                    "VALUES('" + poco.id + "','" + data.conditions[i].parameter_id + "',E'" + EscapeSql(data.conditions[i].operator_value) + "',E'" + EscapeSql(data.conditions[i].value) + "',E'" + EscapeSql(data.conditions[i].operator_name) + "', now(),'" + poco.create_user + "',now(),'" + poco.last_user + "','" + poco.company_id + "','" + data.is_deleted + "','" + data.conditions[0].cat_rule_id + "'); ");
                                ExecuteQuery(sqlCATrule);
                            }
                        }
                    }
                    #endregion
                }
                string sqlCATRule1 = string.Format(@"SELECT max(id) as cat_rule_id FROM cat_rule where is_deleted = false and title = E'" + EscapeSql(poco.title) + "';");
                List<CATFlowRuleDetail> question1 = QueryContext<CATFlowRuleDetail>(sqlCATRule1).ToList();
                poco.cat_rule_id = question1[0].cat_rule_id;
                #endregion
            }
            return new CATFlowRuleDetail(poco);
            #endregion
        }

        /// <summary>
        /// Returns every non-deleted rule of the setting, active or not; GetCATFlowRule adds active
        /// = true. Sorting defaults to display_order ascending, and rejected sort input falls back
        /// the same way.
        /// </summary>
        public List<CATFlowRuleDetail> SearchCATFlowRule(int cat_setting_id, string sortBy = "display_order", string order = "ASC")
        {
            string sSQL;
            sSQL = sSQL = string.Format("SELECT * FROM cat_flow_rule WHERE is_deleted = false AND cat_setting_id = {0} ORDER BY {1} {2};", cat_setting_id, SafeSortColumn(sortBy), SafeSortOrder(order));
            return QueryContext<CATFlowRuleDetail>(sSQL).ToList();
        }

        /// <summary>
        /// Deletes the conditions first, then the rule, so no condition row is left pointing at a
        /// removed rule. An id of 0 does nothing.
        /// </summary>
        public void DeleteCATFlowRule(int id)
        {
            string sqlUpdate = string.Empty;
            string sqlQuestion = string.Empty;
            if (id != 0)
            {
                sqlQuestion = string.Format("DELETE FROM cat_flow_rule_condition WHERE cat_flow_rule_id = {0};", id);
                sqlUpdate = string.Format("DELETE FROM cat_flow_rule WHERE id = {0};", id);
                ExecuteQuery(sqlQuestion);
                ExecuteQuery(sqlUpdate);
            }
        }

        /// <summary>
        /// An id of 0 is ignored; order is written as given, with no check for range or duplicates
        /// among rules of the same setting.
        /// </summary>
        public void UpdateCATRuleOrder(int id, int order)
        {
            string sqlUpdate = string.Empty;


            if (id != 0)
            {

                sqlUpdate = string.Format("UPDATE cat_flow_rule SET display_order = {0} WHERE id = {1};", order, id);

                ExecuteQuery(sqlUpdate);

            }
        }

        /// <summary>
        /// Reads the cat_rule library, not flow rules: active, non-deleted rows of one company, as
        /// candidates for copying.
        /// </summary>
        public List<CATFlowRuleDetail> GetCATCopyRules(int company_id)
        {
            string sSQL;

            sSQL = sSQL = string.Format(@"SELECT id, title, description, active, action, level FROM cat_rule where is_deleted = false and active = true AND company_id = {0};", company_id);
            return QueryContext<CATFlowRuleDetail>(sSQL).ToList();
        }

        /// <summary>
        /// ids is a comma-separated list cleaned by SafeIdList, which drops non-numeric entries.
        /// </summary>
        public List<CATFlowRuleDetail> GetCATCopyRulesByIds(string ids, int company_id)
        {
            string sSQL;

            sSQL = sSQL = string.Format(@"SELECT id, title, description, active, action, level FROM cat_rule where is_deleted = false and active = true AND company_id={0} AND id IN ({1});", company_id, SafeIdList(ids));
            return QueryContext<CATFlowRuleDetail>(sSQL).ToList();
        }

        /// <summary>
        /// Active rules only, with the same sorting fallbacks as SearchCATFlowRule.
        /// </summary>
        public List<CATFlowRuleDetail> GetCATFlowRule(int cat_setting_id, string sortBy = "display_order", string order = "ASC")
        {
            string sSQL;
            sSQL = sSQL = string.Format("SELECT * FROM cat_flow_rule WHERE is_deleted = false AND cat_setting_id = {0} AND active = true ORDER BY {1} {2};", cat_setting_id, SafeSortColumn(sortBy), SafeSortOrder(order));
            return QueryContext<CATFlowRuleDetail>(sSQL).ToList();
        }
    }
}
