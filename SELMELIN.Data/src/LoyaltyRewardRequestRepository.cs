/*
 * Stores loyalty reward requests in loyalty_reward_request. The select, insert, update and count
 * templates feed the DapperRepository base, and two direct updates resolve a request as approved
 * or rejected. The statements use colon-prefixed parameters and PostgreSQL now() and RETURNING.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using System;

namespace SELMELIN.Data
{
    public class LoyaltyRewardRequestRepository : DapperRepository<LoyaltyRewardRequest>
    {
        public LoyaltyRewardRequestRepository(string connstr, string providerName, string keyColumn)
                : base(connstr, providerName, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // There are no page_start or page_end tokens here, so the query returns every row
                // matching {where}, ordered by {orderby}.
                return @" SELECT reward_request_id, loyalty_id, person_id, reward_item_id, quantity,
                            resolved, create_date, last_update, company_id, resolution_status
                            FROM loyalty_reward_request {where} {orderby} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // New requests always start with resolution_status 0 and both timestamps set from
                // now(). RETURNING hands back the stored row.
                return @" INSERT INTO loyalty_reward_request(
                            loyalty_id, person_id, reward_item_id, quantity, resolved, create_date, last_update, company_id, resolution_status)
                            VALUES (:loyalty_id, :person_id, :reward_item_id, :quantity, :resolved, now(), now(), :company_id, 0)
                            RETURNING reward_request_id, loyalty_id, person_id, reward_item_id, quantity, resolved, create_date, last_update, company_id, resolution_status ";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date is overwritten with the caller's value, while last_update is always
                // reset to now().
                return @"
                    UPDATE loyalty_reward_request
                    SET loyalty_id=:loyalty_id, person_id=:person_id, reward_item_id=:reward_item_id,
                        quantity=:quantity, resolved=:resolved, create_date=:create_date, last_update=now(), company_id=:company_id, resolution_status=:resolution_status
                    WHERE reward_request_id = :reward_request_id
                ";
            }
        }

        public override string deleteSql
        {
            // Reading deleteSql throws, so requests have no delete template.
            get { throw new NotImplementedException(); }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                            FROM loyalty_reward_request {where} {orderby} ";
            }
        }

        public bool RejectRewardRequest(int rewardRequestID, int personID, int companyID)
        {
            // Marks the request resolved, stores the Rejected enum value as an integer and records
            // personID in resolved_by. The company_id condition leaves other companies' requests
            // unchanged: id 42 with companyID 7 against a row of company 8 updates 0 rows and
            // returns false.
            var cmdText = string.Format(@"UPDATE loyalty_reward_request
											SET resolved=true,resolution_status={1},last_update=now(),resolved_by={2}
											WHERE reward_request_id={0} AND company_id={3};", rewardRequestID, (int)POCOs.Enums.LoyaltyRewardRequestResolutionType.Rejected, personID, companyID);
            return ExecuteQuery(cmdText) > 0;
        }
        public bool ApproveRewardRequest(int rewardRequestID, int personID, int companyID)
        {
            // Runs the same update as the rejection but stores the Approved value instead.
            var cmdText = string.Format(@"UPDATE loyalty_reward_request
											SET resolved=true,resolution_status={1},last_update=now(),resolved_by={2}
											WHERE reward_request_id={0} AND company_id={3};", rewardRequestID, (int)POCOs.Enums.LoyaltyRewardRequestResolutionType.Approved, personID, companyID);
            return ExecuteQuery(cmdText) > 0;
        }
    }
}
