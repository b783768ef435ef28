/*
 * Persists the conditions of smart control rules in mywallet_smart_control_rule_conditions through
 * the DapperRepository base, with SmartControlRulesConditions as the row type.
 * UpsertSmartControlRuleConditions stamps audit fields on the caller's Detail object, converts it
 * to the row type, and inserts when the id is 0 or updates otherwise.
 * DeleteSmartControlRuleConditions flags all conditions of a rule as deleted. GetConditions reads
 * the undeleted conditions of one rule within one company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MyWallet;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class SmartControlRuleConditionsRepository : BTInfra.Data.Dapper.DapperRepository<SmartControlRulesConditions>
    {
        public SmartControlRuleConditionsRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public SmartControlRuleConditionsRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Paging and filter tokens in braces must be replaced before the statement runs.
                return @"SELECT	* FROM mywallet_smart_control_rule_conditions {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts by id over the same {where} text, without paging.
                return @"SELECT count(id) FROM mywallet_smart_control_rule_conditions {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Unlike the approval table, the dates here are bound from the entity, not from
                // now(). The values stored on insert are the DateTime.Now readings taken in the
                // upsert on the application side.
                return @"INSERT INTO mywallet_smart_control_rule_conditions(smart_control_rule_id, parameter_id, operator_value, value, create_date, create_user, last_update, last_user, company_id, is_deleted, operator_name, trigger_id, trigger_name, parameter_name)
						VALUES (:smart_control_rule_id, :parameter_id, :operator_value, :value, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :operator_name, :trigger_id, :trigger_name, :parameter_name)
                        RETURNING id,smart_control_rule_id, parameter_id, operator_value, value, create_date, create_user, last_update, last_user, company_id, is_deleted, operator_name, trigger_id, trigger_name, parameter_name;";
            }
        }

        public override string updateSql
        {
            get
            {
                // The SET list leaves out company_id, create_date and create_user, so those keep
                // their stored values. It does rewrite the operator, trigger and parameter fields
                // from the entity.
                return @"UPDATE mywallet_smart_control_rule_conditions 
                            SET 
                                smart_control_rule_id=:smart_control_rule_id, 
                                parameter_id=:parameter_id, 
                                operator_value=:operator_value, 
                                value=:value,
                                operator_name=:operator_name,
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted,
                                trigger_id=:trigger_id, 
                                trigger_name=:trigger_name,
                                parameter_name=:parameter_name
                         WHERE id=:id
                            RETURNING id,smart_control_rule_id, parameter_id, operator_value, value, create_date, create_user, last_update, last_user, company_id, is_deleted, operator_name, trigger_id, trigger_name, parameter_name;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Hard delete of a single condition by its own id; the soft delete method works by
                // rule id instead.
                return "DELETE FROM mywallet_smart_control_rule_conditions WHERE id=:id;";
            }
        }

        /// <summary>
        /// Decides insert or update from data.id, stamps audit fields on data itself, and returns
        /// the saved row wrapped as a detail object.
        /// </summary>
        public SmartControlRulesConditionsDetail UpsertSmartControlRuleConditions(SmartControlRulesConditionsDetail data, int personID, int companyID)
        {
            SmartControlRulesConditions resultModel = new SmartControlRulesConditions();

            if (data.id == 0) // to check insert/update
            {
                // These DateTime.Now values are the ones stored, because insertSql binds
                // create_date and last_update as parameters.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                resultModel = new SmartControlRulesConditions(data);
                resultModel = base.Insert(resultModel);
            }
            else
            {
                // Only the last-change fields are refreshed. create_date and create_user on data
                // do not matter here, because the update statement does not write them.
                data.last_update = DateTime.Now;
                data.last_user = personID;

                resultModel = new SmartControlRulesConditions(data);
                resultModel = base.Update(resultModel);
            }

            // The base repository's returned entity, not the input, becomes the result.
            return new SmartControlRulesConditionsDetail(resultModel);
        }

        /// <summary>
        /// id is a rule id: every condition whose smart_control_rule_id equals it is flagged
        /// deleted, and none is physically removed. For example, id 12 flags all conditions of rule
        /// 12, and 0 does nothing.
        /// </summary>
        public int DeleteSmartControlRuleConditions(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                query = string.Format("UPDATE mywallet_smart_control_rule_conditions SET is_deleted = true WHERE smart_control_rule_id = {0};", id);
                ExecuteQuery(query);
            }

            return id;
        }

        /// <summary>
        /// Lists the live conditions of one rule. It returns an empty list for non-positive ids and
        /// null on a query error. Only conditions of companyID are returned.
        /// </summary>
        public List<SmartControlRulesConditionsDetail> GetConditions(int id, int companyID)
        {


            try
            {
                // Stays empty when id is 0 or negative, so no query is sent for those ids.
                List<SmartControlRulesConditionsDetail> targets = new List<SmartControlRulesConditionsDetail>();
                if (id > 0)
                {
                    // Both ids are ints, so the built SQL text holds only numbers besides the
                    // fixed words.
                    string query = @"SELECT c.* FROM mywallet_smart_control_rule_conditions c WHERE smart_control_rule_id = " + id + " and company_id = " + companyID + " and is_deleted = false";
                    targets = QueryContext<SmartControlRulesConditionsDetail>(query).ToList();
                }
                return targets;
            }
            catch (Exception ex)
            {
                // On failure the caller gets null, not an empty list.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SmartControlRuleRepository:GetRule", "id: " + id);
                return null;
            }

        }


    }
}
