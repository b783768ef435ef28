/*
 * Reads and writes smart control rules in mywallet_smart_control_rule through the DapperRepository
 * base, with SmartControlRules as the stored type and SmartControlRulesDetail as the caller-facing
 * type. UpsertSmartControlRule calls GetRule before updating, so an update goes ahead only for a
 * rule that GetRule finds for the given company. DeleteSmartControlRule marks a rule deleted; the
 * conditions and approval repositories flag their own rows by the same rule id. Two list methods
 * turn a company's undeleted rules of one module into dropdown entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class SmartControlRuleRepository : BTInfra.Data.Dapper.DapperRepository<SmartControlRules>
    {
        public SmartControlRuleRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public SmartControlRuleRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // {where}, {orderby}, {page_offset} and {page_limit} are placeholders that must be
                // replaced before execution.
                return @"SELECT	* FROM mywallet_smart_control_rule {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts by id over the same {where} filter, ignoring paging.
                return @"SELECT count(id) FROM mywallet_smart_control_rule {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // is_deleted is bound from the entity, so the upsert's false is what a new rule
                // starts with. The two dates come from now() on the database.
                return @"INSERT INTO mywallet_smart_control_rule(title,description,is_active, order_no, event_trigger_id, rule_valid_from, rule_valid_to, action, rewardtype_group_id, rewardtype_id, amount, target_id,create_date,create_user,last_update,last_user,company_id,is_deleted,needs_approval,initial_status_id,module,comment)
						VALUES (:title,:description,:is_active,:order_no,:event_trigger_id,:rule_valid_from,:rule_valid_to,:action,:rewardtype_group_id,:rewardtype_id,:amount,:target_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:needs_approval,:initial_status_id,:module,:comment)
                        RETURNING id,title,description,is_active, order_no, event_trigger_id, rule_valid_from, rule_valid_to, action, rewardtype_group_id, rewardtype_id, amount, target_id,create_date,create_user,last_update,last_user,company_id,is_deleted,needs_approval,initial_status_id,module,comment;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Audit columns, company_id and is_deleted are not in the SET list, so an update
                // leaves them as stored. Flagging a rule as deleted goes through
                // DeleteSmartControlRule instead.
                return @"UPDATE mywallet_smart_control_rule 
                            SET title=:title,
                                description=:description,
                                is_active=:is_active,
                                order_no=:order_no,
                                event_trigger_id=:event_trigger_id,
                                rule_valid_from=:rule_valid_from,
                                rule_valid_to=:rule_valid_to,
                                action=:action,
                                rewardtype_group_id=:rewardtype_group_id,
                                rewardtype_id=:rewardtype_id,
                                amount=:amount,
                                target_id=:target_id,
                                needs_approval=:needs_approval,
                                initial_status_id=:initial_status_id,
                                module=:module,
                                comment=:comment
                         WHERE id=:id
                            RETURNING id,title,description,is_active, order_no, event_trigger_id, rule_valid_from, rule_valid_to, action, rewardtype_group_id, rewardtype_id, amount, target_id,create_date,create_user,last_update,last_user,company_id,is_deleted,needs_approval,initial_status_id,module,comment;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Physical delete by id; DeleteSmartControlRule only flags the row.
                return "DELETE FROM mywallet_smart_control_rule WHERE id=:id;";
            }
        }

        /// <summary>
        /// Stamps audit fields on data in place, stores through the base Insert or Update, and
        /// returns the stored entity as a detail object. It returns null when an update target is
        /// not found.
        /// </summary>
        public SmartControlRulesDetail UpsertSmartControlRule(SmartControlRulesDetail data, int personID, int companyID)
        {
            SmartControlRules resultModel = new SmartControlRules();

            // An id of 0 selects insert. Any other id updates in place when the rule belongs to companyID.
            if (data.id == 0) // to check insert/update
            {
                // company_id is set only on insert; later updates cannot move a rule to another
                // company because the update statement does not write company_id.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false ;

                resultModel = new SmartControlRules(data);
                resultModel = base.Insert(resultModel);
            }
            else
            {
                // GetRule returns null both when no rule with this id belongs to companyID and
                // when its query throws, so either case skips the update. A negative id passes
                // this check, because GetRule returns an empty object rather than null for it.
                if (GetRule(data.id, companyID) == null)
                {
                    return null;
                }

                data.last_update = DateTime.Now;
                data.last_user = personID;

                resultModel = new SmartControlRules(data);
                resultModel = base.Update(resultModel);
            }

            return new SmartControlRulesDetail(resultModel);
        }

        public int DeleteSmartControlRule(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                // Marks only the rule row; its conditions and approvals keep their flags until
                // their own delete methods run with this id.
                query = string.Format("UPDATE mywallet_smart_control_rule SET is_deleted = true WHERE id = {0};",id);
                ExecuteQuery(query);
            }

            return id;
        }

        /// <summary>
        /// Returns an empty detail object for a non-positive id, null if no row matches or the
        /// query fails, and the row otherwise. Only rules of companyID are returned; deleted rules
        /// are not filtered out.
        /// </summary>
        public SmartControlRulesDetail GetRule(int id, int companyID)
        {


            try
            {
                SmartControlRulesDetail point_rules = new SmartControlRulesDetail();
                if (id > 0)
                {
                    string query = @"SELECT c.* FROM mywallet_smart_control_rule c WHERE id = " + id + " AND company_id = " + companyID + "";
                    // FirstOrDefault gives null when no row matches; id is the key, so at most one
                    // row is expected.
                    point_rules = QueryContext<SmartControlRulesDetail>(query).FirstOrDefault();
                }
                return point_rules;
            }
            catch (Exception ex)
            {
                // Any exception, connection failures included, is logged and reported as null, the
                // same result as a missing rule.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SmartControlRuleRepository:GetRule", "id: " + id);
                return null;
            }

        }
        /// <summary>
        /// Builds a dropdown list of the company's live rules for the Scorecard module, ordered by
        /// id so new rules appear last.
        /// </summary>
        public List<Generic_DropdownList> GetRewardListForScorecards(int company_id)
        {
            List<Generic_DropdownList> NameSortLists = new List<Generic_DropdownList>();
            // The enum value is converted to a number for the SQL text. Convert.ToInt16 throws if
            // that value lies outside the Int16 range.
            int moduleID = Convert.ToInt16(Modules.Scorecard);

            // The format indexes are swapped: {1} takes moduleID and {0} takes company_id. Both
            // are ints, so only numbers enter the query.
            string query = string.Format("select id,title from mywallet_smart_control_rule where module = {1} and is_deleted = false and company_id = {0} order by id asc;", company_id, moduleID);

            // No try/catch here, so query errors reach the caller, unlike GetRule, which returns
            // null.
            var lists = QueryContext<SmartControlRulesDetail>(query).ToList();
            foreach (var item in lists)
            {
                // Each entry takes the rule id as value and the title as text; a null title passes
                // through unchanged.
                NameSortLists.Add(new Generic_DropdownList { value = item.id, text = item.title });
            }

            return NameSortLists;
        }

        /// <summary>
        /// Same as the scorecard list, but for rules of the Tasks module.
        /// </summary>
        public List<Generic_DropdownList> GetRewardListForTasks(int company_id)
        {
            List<Generic_DropdownList> NameSortLists = new List<Generic_DropdownList>();
            // Same conversion as the scorecard list, with the Tasks module value, and the same
            // Int16 range limit.
            int moduleID = Convert.ToInt16(Modules.Tasks);

            string query = string.Format("select id,title from mywallet_smart_control_rule where module = {1} and is_deleted = false and company_id = {0} order by id asc;", company_id, moduleID);

            // With no matching rules the list is empty, not null; query errors propagate to the
            // caller.
            var lists = QueryContext<SmartControlRulesDetail>(query).ToList();
            foreach (var item in lists)
            {
                NameSortLists.Add(new Generic_DropdownList { value = item.id, text = item.title });
            }

            return NameSortLists;
        }

    }
}
