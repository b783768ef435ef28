/*
 * Stores conditions of CAT flow rules in cat_flow_rule_condition. It supplies the select, count,
 * insert, update and delete SQL for the base repository, using colon-prefixed named parameters. It
 * also adds an upsert and a delete by id. UpsertCATFlowRuleCondition stamps audit and company
 * fields on the incoming detail and converts it to a CATFlowRuleCondition. It then passes that
 * entity to the base Insert or Update and converts the returned entity back to a detail.
 */
using SynoTo.Data;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using System;
using System.Linq;
using SELMELIN.POCOs.CAT;


namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATFlowRuleConditionRepository : DapperRepository<CATFlowRuleCondition>
    {
        public CATFlowRuleConditionRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public CATFlowRuleConditionRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT * from cat_flow_rule_condition {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_flow_rule_condition {where};";
            }
        }

        /// <summary>
        /// RETURNING sends back the stored row, including the generated id, so the inserted
        /// condition can be returned with its new id.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return $@"INSERT INTO cat_flow_rule_condition(cat_flow_rule_id, parameter_id, operator_value, value, create_date, create_user, last_update, last_user, company_id, is_deleted, operator_name, cat_rule_id)
						VALUES (:cat_flow_rule_id, :parameter_id, :operator_value, :value, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :operator_name, :cat_rule_id)
                        RETURNING id,cat_flow_rule_id, parameter_id, operator_value, value, create_date, create_user, last_update, last_user, company_id, is_deleted, operator_name, cat_rule_id;";
            }
        }

        /// <summary>
        /// create_date, create_user and company_id are not in the SET list. An update leaves their
        /// stored values in place, and RETURNING reports those stored values rather than the ones
        /// stamped on the incoming object.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return $@"UPDATE cat_flow_rule_condition 
                            SET 
                                cat_flow_rule_id=:cat_flow_rule_id, 
                                parameter_id=:parameter_id, 
                                operator_value=:operator_value, 
                                value=:value,
                                cat_rule_id=:cat_rule_id,
                                operator_name=:operator_name,
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,cat_flow_rule_id, parameter_id, operator_value, value, create_date, create_user, last_update, last_user, company_id, is_deleted, operator_name, cat_rule_id;";
            }
        }

        /// <summary>
        /// Removes the row outright; this statement does not touch the is_deleted flag.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM cat_flow_rule_condition WHERE id=:id;";
            }
        }

        public CATFlowRuleConditionDetail UpsertCATFlowRuleCondition(CATFlowRuleConditionDetail data, int personID, int companyID)
        {
            CATFlowRuleCondition actionqueue = new CATFlowRuleCondition();

            // An id of 0 marks a new condition; any other id is treated as an existing row to
            // update.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                actionqueue = new CATFlowRuleCondition(data);
                actionqueue = Insert(actionqueue);
            }
            else
            {
                // These assignments change the caller's data object. Of these fields, only
                // last_user and last_update reach the table through updateSql.
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                actionqueue = new CATFlowRuleCondition(data);
                actionqueue = Update(actionqueue);
            }

            // The result is built from the entity that Insert or Update returned, not from the
            // incoming data object.
            return new CATFlowRuleConditionDetail(actionqueue);
        }

        public void DeleteCATFlowRuleCondition(int id)
        {
            string sql = string.Empty;

            // An id of 0 is ignored and nothing runs. Any other id issues a hard DELETE, which
            // affects no row if the id does not exist.
            if (id != 0)
            {
                sql = string.Format("DELETE FROM cat_flow_rule_condition WHERE id = {0};", id);

                ExecuteQuery(sql);
            }
        }
    }
}
