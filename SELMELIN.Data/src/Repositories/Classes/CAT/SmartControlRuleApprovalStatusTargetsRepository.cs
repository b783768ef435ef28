/*
 * Keeps the targets of smart control rules in mywallet_smart_control_rule_targets. Each row links
 * a rule to a target id whose meaning depends on type: 1 is a person, 2 is a company role, and 3
 * is a person reached through the company's stores. The upsert stamps audit fields and inserts or
 * updates one row, while DeleteSmartControlRuleTargets flags every target of a rule.
 * GetTargets(string, int) and SearchTargets look up candidate persons or roles by a name fragment,
 * the second with page slicing and counts, and both scope by the logged-in company from
 * CurrentProfile. GetTargets(int, int) loads a rule's saved targets with display names, ordered by
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MyWallet;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class SmartControlRuleApprovalStatusTargetsRepository : DapperRepository<SmartControlRulesTargets>
    {
        public SmartControlRuleApprovalStatusTargetsRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public SmartControlRuleApprovalStatusTargetsRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        #region Rules for SQL Queries
        /// <summary>
        /// Rules for Inserting/Updating SQL Queries
        /// 1) If you are doing Insert/Update API do not specify the SELECT * FROM
        /// 2) If you are doing Read APIs SELECT * FROM queries will be automatically added. 
        /// 3) Write the Query form from WHERE
        /// 4) If you need reference table for the foreign key, create a view and use that.
        /// 
        /// {where} - use this placeholder to craft dynamic where conditions in your sql
        /// {orderby} - use this placeholder to craft dynamic order by conditions in your sql
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mywallet_smart_control_rule_targets {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mywallet_smart_control_rule_targets {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // type comes from the caller's data and decides, when the targets are read back,
                // whether target_id is looked up as a person or as a role; both dates use the
                // database's now().
                return @"INSERT INTO mywallet_smart_control_rule_targets(smart_control_rule_id, target_id, is_mandatory, create_date, create_user, last_update, last_user, company_id, is_deleted, type)
						VALUES (:smart_control_rule_id, :target_id, :is_mandatory, now(), :create_user, now(), :last_user, :company_id, :is_deleted, :type)
                        RETURNING id,smart_control_rule_id, target_id, is_mandatory, create_date, create_user, last_update, last_user, company_id, is_deleted, type;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Unlike the insert, the update writes last_update from the entity and can also
                // change is_deleted and type.
                return @"UPDATE mywallet_smart_control_rule_targets 
                            SET 
                                smart_control_rule_id=:smart_control_rule_id, 
                                target_id=:target_id, 
                                is_mandatory=:is_mandatory, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted,
                                type=:type
                         WHERE id=:id
                            RETURNING id,smart_control_rule_id, target_id, is_mandatory, value, create_date, create_user, last_update, last_user, company_id, is_deleted, type;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Removes the row outright, while DeleteSmartControlRuleTargets only flags rows.
                return @"DELETE FROM mywallet_smart_control_rule_targets WHERE id=:id;";
            }
        }
        #endregion

        #region "SmartControlRuleApprovalStatusTarget"
        /// <summary>
        /// id 0 selects Insert, with company, creator and is_deleted = false stamped. Otherwise
        /// Update runs, and it also writes back whatever is_deleted and type the caller sent.
        /// </summary>
        public SmartControlRulesTargetsDetail UpsertSmartControlRuleTargets(SmartControlRulesTargetsDetail data, int personID, int companyID)
        {
            SmartControlRulesTargets result = new SmartControlRulesTargets();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                result = new SmartControlRulesTargets(data);
                result = this.Insert(result);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new SmartControlRulesTargets(data);
                result = this.Update(result);
            }
            return new SmartControlRulesTargetsDetail(result);
        }
        public int DeleteSmartControlRuleTargets(int id)
        {
            string sqlQuery = string.Empty;

            if (id != 0)
            {
                // The argument is a rule id, not a target row id, so every target row of that rule
                // is flagged deleted in one statement. 0 skips the statement, and the id is
                // returned either way.
                sqlQuery = string.Format("UPDATE mywallet_smart_control_rule_targets SET is_deleted = true WHERE smart_control_rule_id = {0};", id);
                this.ExecuteQuery(sqlQuery);
            }
            return id;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal. Null is treated
        /// as no text, so the name filter then matches any name. % and _ typed by the user still
        /// act as LIKE wildcards.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// type picks the source: 1 reads activated persons by username, 2 reads active roles of
        /// the logged-in company by description, and 3 reads distinct activated persons linked to
        /// that company's stores. Columns are aliased to person_id and person_name so all three
        /// fill the same detail type. No branch covers any other type value.
        /// </summary>
        public List<SmartControlRulesTargetsDetail> GetTargets(string username, int type)
        {
            string query = string.Empty;
            username = EscapeSqlLiteral(username);

            if(type == 1)
            {
                query = query = string.Format("select username as person_name, person_id as person_id from person where activated = 1 and username like '%{0}%' order by person_id asc;", username);
            }
            else if (type == 2)
             {
                // {1} is the company of the current login from CurrentProfile, not a parameter of
                // this method.
                query = query = string.Format("select role_id as person_id, description as person_name from company_role where active = true and company_id = {1} and description like '%{0}%' order by role_id asc;", username, CurrentProfile.LoginUser.company);
            }
            else if (type == 3)
            {
                query = query = string.Format("select distinct username as person_name, person_id as person_id from person join company_store_users s on s.user_id = person.person_id join company_stores cs on cs.store_id = s.store_id where activated = 1 and username like '%{0}%' and cs.company_id = {1} order by person_id asc;", username, CurrentProfile.LoginUser.company);
            }

            // The rows carry only person_id and person_name; the other detail fields stay at their
            // defaults.
            return this.QueryContext<SmartControlRulesTargetsDetail>(query).ToList();
        }

        public object SearchTargets(string username, int type, PagingQuery Paging)
        {
            string query = string.Empty;
            string countQuery = string.Empty;
            username = EscapeSqlLiteral(username);

            // pageIndex is 1-based. pageSize 10 with pageIndex 3 gives skip 20 and limit 10, which
            // is rows 21 to 30 in id order.
            var skip = Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1);
            var limit = Convert.ToInt32(Paging.pageSize);

            if (type == 1)
            {
                query = string.Format("select username as person_name, person_id as person_id from person where activated = 1 and username like '%{0}%' order by person_id asc OFFSET {1} LIMIT {2};", username, skip, limit);
                // The count query repeats the same filter without OFFSET and LIMIT. Its rows are
                // fetched and counted in memory below.
                countQuery = string.Format("select username as person_name, person_id as person_id from person where activated = 1 and username like '%{0}%' order by person_id asc;", username);
            }
            else if (type == 2)
            {
                query = string.Format("select role_id as person_id, description as person_name from company_role where active = true and company_id = {1} and description like '%{0}%' order by role_id asc OFFSET {2} LIMIT {3};", username, CurrentProfile.LoginUser.company, skip, limit);
                countQuery = string.Format("select role_id as person_id, description as person_name from company_role where active = true and company_id = {1} and description like '%{0}%' order by role_id asc;", username, CurrentProfile.LoginUser.company);
            }
            else if (type == 3)
            {
                // distinct keeps a person who works in several of the company's stores from
                // appearing twice, and it applies before the page slice.
                query = string.Format("select distinct username as person_name, person_id as person_id from person join company_store_users s on s.user_id = person.person_id join company_stores cs on cs.store_id = s.store_id where activated = 1 and username like '%{0}%' and cs.company_id = {1} order by person_id asc OFFSET {2} LIMIT {3};", username, CurrentProfile.LoginUser.company, skip, limit);
                countQuery = string.Format("select distinct username as person_name, person_id as person_id from person join company_store_users s on s.user_id = person.person_id join company_stores cs on cs.store_id = s.store_id where activated = 1 and username like '%{0}%' and cs.company_id = {1} order by person_id asc;", username, CurrentProfile.LoginUser.company);
            }

            var list = this.QueryContext<SmartControlRulesTargetsDetail>(query).ToList();
            // Counting the whole unpaged result gives the total across all pages.
            var recordCount = this.QueryContext<SmartControlRulesTargetsDetail>(countQuery).Count();

            // pages rounds up: 25 matches with pageSize 10 give (25 + 9) / 10 = 3. A pageSize of 0
            // makes this division throw. The caller receives an anonymous object holding pages,
            // count and items.
            return new
            {
                pages = (recordCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                count = recordCount,
                items = list
            };
        }

        /// <summary>
        /// Returns the saved, non-deleted targets of rule id with display names: users first, then
        /// roles, then store users. An id of 0 or less yields an empty list. Any exception is
        /// logged and gives null, so callers have to tell null from empty.
        /// </summary>
        public List<SmartControlRulesTargetsDetail> GetTargets(int id, int companyID)
        {
            try
            {
                var result = new List<SmartControlRulesTargetsDetail>();
                var itemsUser = new List<SmartControlRulesTargetsDetail>();
                var itemsUserGroup = new List<SmartControlRulesTargetsDetail>();
                var itemsUserStoreGroup = new List<SmartControlRulesTargetsDetail>();

                if (id > 0)
                {
                    //Users
                    var query = "select mywallet_smart_control_rule_targets.id, mywallet_smart_control_rule_targets.smart_control_rule_id, mywallet_smart_control_rule_targets.is_mandatory, mywallet_smart_control_rule_targets.create_date, mywallet_smart_control_rule_targets.create_user, mywallet_smart_control_rule_targets.last_update, mywallet_smart_control_rule_targets.last_user, mywallet_smart_control_rule_targets.company_id, mywallet_smart_control_rule_targets.is_deleted, mywallet_smart_control_rule_targets.type, mywallet_smart_control_rule_targets.target_id, person.username as person_name from mywallet_smart_control_rule_targets join person  on person.person_id = mywallet_smart_control_rule_targets.target_id WHERE smart_control_rule_id = " + id + " and is_deleted = false and type = 1";
                    // Type 1 targets take their name from person.username. The inner join drops a
                    // target whose person row is gone.
                    result = this.QueryContext<SmartControlRulesTargetsDetail>(query).ToList();

                    //User Group
                    var queryUserGroup = "select mywallet_smart_control_rule_targets.id, mywallet_smart_control_rule_targets.smart_control_rule_id, mywallet_smart_control_rule_targets.is_mandatory, mywallet_smart_control_rule_targets.create_date, mywallet_smart_control_rule_targets.create_user, mywallet_smart_control_rule_targets.last_update, mywallet_smart_control_rule_targets.last_user, mywallet_smart_control_rule_targets.company_id, mywallet_smart_control_rule_targets.is_deleted, mywallet_smart_control_rule_targets.type, mywallet_smart_control_rule_targets.target_id, company_role.description as person_name from mywallet_smart_control_rule_targets join company_role  on company_role.role_id = mywallet_smart_control_rule_targets.target_id WHERE smart_control_rule_id = " + id + " and is_deleted = false and type = 2";
                    // Type 2 target ids are role ids, so the name comes from
                    // company_role.description.
                    itemsUserGroup = this.QueryContext<SmartControlRulesTargetsDetail>(queryUserGroup).ToList();
                    if (itemsUserGroup.Count > 0)
                    {
                        for (int a = 0; a < itemsUserGroup.Count; a++)
                        {
                            result.Add(itemsUserGroup[a]);
                        }
                    }

                    //User From Group Stores
                    var queryUserStoreGroup = "select mywallet_smart_control_rule_targets.id, mywallet_smart_control_rule_targets.smart_control_rule_id, mywallet_smart_control_rule_targets.is_mandatory, mywallet_smart_control_rule_targets.create_date, mywallet_smart_control_rule_targets.create_user, mywallet_smart_control_rule_targets.last_update, mywallet_smart_control_rule_targets.last_user, mywallet_smart_control_rule_targets.company_id, mywallet_smart_control_rule_targets.is_deleted, mywallet_smart_control_rule_targets.type, mywallet_smart_control_rule_targets.target_id, person.username as person_name from mywallet_smart_control_rule_targets join person  on person.person_id = mywallet_smart_control_rule_targets.target_id WHERE smart_control_rule_id = " + id + " and is_deleted = false and type = 3";
                    // Type 3 rows join person the same way as type 1 and are appended after the
                    // roles.
                    itemsUserStoreGroup = this.QueryContext<SmartControlRulesTargetsDetail>(queryUserStoreGroup).ToList();
                    if (itemsUserStoreGroup.Count > 0)
                    {
                        for (int b = 0; b < itemsUserStoreGroup.Count; b++)
                        {
                            result.Add(itemsUserStoreGroup[b]);
                        }
                    }
                }
                return result;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SmartControlRuleRepository:GetRule", "id: " + id);
                return null;
            }
        }
        #endregion "SmartControlRuleApprovalStatusTarget"
    }
}
