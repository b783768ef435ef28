/*
 * Stores approval settings of smart control rules in mywallet_smart_control_rule_approval through
 * the DapperRepository base, with SmartControlRulesApproval as the row type.
 * UpsertSmartControlRuleApprovalStatus fills audit fields and then picks the base Insert or Update
 * by whether the id is 0. It converts between the Detail type callers use and the row type the
 * base repository stores. DeleteSmartControlRuleApprovalStatus soft-deletes every approval row of
 * one rule, and GetTargets reads the rows of a rule that are not marked deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MyWallet;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class SmartControlRuleApprovalStatusRepository : BTInfra.Data.Dapper.DapperRepository<SmartControlRulesApproval>
    {
        public SmartControlRuleApprovalStatusRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public SmartControlRuleApprovalStatusRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // SELECT * returns every column. The {where}, {orderby}, {page_offset} and
                // {page_limit} tokens must be replaced before execution.
                return @"SELECT	* FROM mywallet_smart_control_rule_approval {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts rows matching the same {where} text the select uses, ignoring paging.
                return @"SELECT count(id) FROM mywallet_smart_control_rule_approval {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), so the DateTime.Now values set in
                // the upsert are replaced by the database clock for a new row.
                return @"INSERT INTO mywallet_smart_control_rule_approval(smart_control_rule_id, needs_approval, initial_status_id, create_date, create_user, last_update, last_user, company_id, is_deleted)
						VALUES (:smart_control_rule_id, :needs_approval, :initial_status_id, now(), :create_user, now(), :last_user, :company_id, :is_deleted)
                        RETURNING id,smart_control_rule_id, needs_approval, initial_status_id, create_date, create_user, last_update, last_user, company_id, is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // company_id, create_date and create_user are not in the SET list, so an update
                // keeps their stored values.
                return @"UPDATE mywallet_smart_control_rule_approval 
                            SET 
                                smart_control_rule_id=:smart_control_rule_id, 
                                needs_approval=:needs_approval, 
                                initial_status_id=:initial_status_id, 
                                operator_name=:operator_name,
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,smart_control_rule_id, needs_approval, initial_status_id, create_date, create_user, last_update, last_user, company_id, is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Physically deletes one row by its own id, whereas
                // DeleteSmartControlRuleApprovalStatus only flags rows by rule id.
                return "DELETE FROM mywallet_smart_control_rule_approval WHERE id=:id;";
            }
        }

        /// <summary>
        /// Returns the saved row as a detail object. data is changed in place, so the caller's
        /// object carries the stamped audit fields afterwards.
        /// </summary>
        public SmartControlRulesApprovalDetail UpsertSmartControlRuleApprovalStatus(SmartControlRulesApprovalDetail data, int personID, int companyID)
        {
            SmartControlRulesApproval resultModel = new SmartControlRulesApproval();

            if (data.id == 0) // to check insert/update
            {
                // A new row gets the caller's company and person and starts undeleted.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false ;

                resultModel = new SmartControlRulesApproval(data);
                resultModel = base.Insert(resultModel);
            }
            else
            {
                // An update only refreshes last_update and last_user; every other field goes to
                // the update statement as data holds it.
                data.last_update = DateTime.Now;
                data.last_user = personID;

                resultModel = new SmartControlRulesApproval(data);
                resultModel = base.Update(resultModel);
            }

            // The entity returned by the base Insert or Update is converted back into a detail
            // object for the caller.
            return new SmartControlRulesApprovalDetail(resultModel);
        }

        /// <summary>
        /// Matches id against smart_control_rule_id, so id is a rule id and every approval row of
        /// that rule gets is_deleted = true. An id of 0 runs nothing. The same id is returned
        /// whether or not any row matched.
        /// </summary>
        public int DeleteSmartControlRuleApprovalStatus(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                query = string.Format("UPDATE mywallet_smart_control_rule_approval SET is_deleted = true WHERE smart_control_rule_id = {0};",id);
                ExecuteQuery(query);
            }

            return id;
        }

        /// <summary>
        /// A non-positive id gives an empty list without querying. Any exception is logged and
        /// turned into null, so callers must handle both an empty list and null.
        /// </summary>
        public List<SmartControlRulesApprovalDetail> GetTargets(int id, int companyID)
        {


            try
            {
                List<SmartControlRulesApprovalDetail> targets = new List<SmartControlRulesApprovalDetail>();
                if (id > 0)
                {
                    // id is an int, so concatenation puts only a number into the SQL text.
                    string query = @"SELECT c.* FROM mywallet_smart_control_rule_approval c WHERE smart_control_rule_id = " + id + " and is_deleted = false";
                    targets = QueryContext<SmartControlRulesApprovalDetail>(query).ToList();
                }
                return targets;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SmartControlRuleRepository:GetRule", "id: " + id);
                return null;
            }

        }


    }
}
