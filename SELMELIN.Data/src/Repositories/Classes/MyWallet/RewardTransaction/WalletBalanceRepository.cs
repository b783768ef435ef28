/*
 * Stores per-period wallet balances, with year and month columns, in mywallet_balance, each linked
 * to a mywallet_balance_current row, and recomputes balances from reward transactions.
 * BalanceRecalculate chooses which wallet and reward-type pairs to redo and, for each pair, calls
 * UpdateUserWiseBalance and then UpdateUserWisePendingBalance. Each of those sums the reward
 * values of non-deleted detail rows, signed by the operator column of the header's
 * transaction_type (1 adds, 2 subtracts), and writes the total into both mywallet_balance and
 * mywallet_balance_current. Completed-and-approved rows feed balance_value; the others feed
 * balance_pending_value.
 */
using SynoTo.Data.Dapper;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction
{
    /// <summary>
    /// Works like WalletBalanceCurrentRepository, but on mywallet_balance, which adds year, month
    /// and mywallet_balance_current_id.
    /// </summary>
    public class WalletBalanceRepository : SynoTo.Data.Dapper.DapperRepository<POCOs.MyWallet.RewardTransaction.WalletBalance>
    {
        public WalletBalanceRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {

        }
        public WalletBalanceRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string countSql => "SELECT count(id) FROM mywallet_balance_view {where};";
        public override string deleteSql => throw new NotSupportedException();
        public override string insertSql => @"INSERT INTO mywallet_balance(mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,year,month,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:mywallet_balance_current_id,:entity_id,:wallet_id,:reward_type_id,:year,:month,:balance_value,:gained_value,:redeemed_value,:balance_pending_value,:gained_pending_value,:redeemed_peding_value,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,year,month,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted;";
        public override string selectSql => "SELECT	* FROM mywallet_balance_view {where} {orderby} {page_offset} {page_limit};";
        public override string updateSql => @"UPDATE mywallet_balance 
                            SET mywallet_balance_current_id=:mywallet_balance_current_id,
                                entity_id=:entity_id,
                                wallet_id=:wallet_id,
                                reward_type_id=:reward_type_id,
                                year=:year,
                                month=:month,
                                balance_value=:balance_value,
                                gained_value=:gained_value,
                                redeemed_value=:redeemed_value,
                                balance_pending_value=:balance_pending_value,
                                gained_pending_value=:gained_pending_value,
                                redeemed_peding_value=:redeemed_peding_value,
                                last_update=now(),
                                last_user=:last_user
                         WHERE id=:id
                            RETURNING id,mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,year,month,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id;";

        /// <summary>
        /// Id 0 inserts with personID as creator and companyID as owner; any other id updates. Both
        /// branches set is_deleted to false.
        /// </summary>
        public POCOs.MyWallet.RewardTransaction.WalletBalanceDetail UpsertWalletBalance(POCOs.MyWallet.RewardTransaction.WalletBalanceDetail data, int personID, int companyID)
        {
            WalletBalance obj = new WalletBalance();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                obj = new WalletBalance(data);
                obj = Insert(obj);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                data.company_id = companyID;
                obj = new WalletBalance(data);
                obj = Update(obj);
            }
            return new WalletBalanceDetail(obj);
        }
        /// <summary>
        /// The filter names no year or month, so when several period rows exist for the pair, the
        /// one returned is not fixed (there is no ORDER BY). Returns null when none match.
        /// </summary>
        public WalletBalance GetWalletDetail(int wallet_id, int reward_type_id)
        {
            var sql = string.Format(@"select * from mywallet_balance where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} ;", wallet_id, reward_type_id, CurrentProfile.LoginUser.company);
            return QueryContext<WalletBalance>(sql).FirstOrDefault();
        }
        /// <summary>
        /// type is compared with RecalculationType values as integers. User redoes every reward
        /// type that user_id already has in mywallet_balance; All does the same for every wallet
        /// found there, with no company filter. Any other type does nothing, and 1 is returned in
        /// every case. A reward type with transactions but no mywallet_balance row for that wallet
        /// is not recalculated.
        /// </summary>
        public int BalanceRecalculate(int type, int user_id)
        {
            string sql = string.Empty;
            if (type == Convert.ToInt32(RecalculationType.User))
            {
                sql = string.Format(@"select distinct reward_type_id from mywallet_balance where wallet_id = {0};", user_id);
                List<int> reward_type_ids = QueryContext<int>(sql).ToList();
                foreach (int reward_type_id in reward_type_ids)
                {
                    UpdateUserWiseBalance(reward_type_id, user_id);
                    UpdateUserWisePendingBalance(reward_type_id, user_id);
                }
            }
            if (type == Convert.ToInt32(RecalculationType.All))
            {
                sql = string.Format(@"select distinct wallet_id from mywallet_balance order by wallet_id;", user_id);
                List<int> wallet_ids = QueryContext<int>(sql).ToList();
                foreach (int wallet_id in wallet_ids)
                {
                    sql = string.Format(@"select distinct reward_type_id from mywallet_balance where wallet_id = {0};", wallet_id);
                    List<int> reward_type_ids = QueryContext<int>(sql).ToList();
                    foreach (int reward_type_id in reward_type_ids)
                    {
                        // Each pair is written before the next is read, so an exception part-way
                        // stops the loop with the earlier pairs already updated.
                        UpdateUserWiseBalance(reward_type_id, wallet_id);
                        UpdateUserWisePendingBalance(reward_type_id, wallet_id);
                    }
                }
            }
            return 1;
        }
        /// <summary>
        /// The settled balance is the sum over completed, approved, non-deleted detail rows whose
        /// transaction type has operator 1, minus the same sum for operator 2. For example,
        /// additions of 100 and 50 and a subtraction of 30 give 120. The CASE turns the null sum of
        /// an empty set into 0, so a side with no rows counts as zero.
        /// </summary>
        public int UpdateUserWiseBalance(int reward_type_id, int user_id)
        {
            string sql = string.Empty;
            decimal Balance_Value = new decimal();
            sql = string.Format(@"select case when sum(reward_value) != 0 then sum(reward_value) else 0 end as Addvalue from mywallet_reward_trans_detail detail
                                            inner join mywallet_reward_trans_header header on header.id = detail.mywallet_reward_trans_header_id
                                            inner join transaction_type on transaction_type.id = header.transaction_type 
                                            where operator = 1 and wallet_id = {0} and detail.is_deleted = false and detail.transaction_status_id = {1} 
                                            and detail.approval_status_id = {2} and detail.reward_type_id = {3};"
                                                 , user_id, Convert.ToInt32(TransactionStatus.Completed), Convert.ToInt32(ApprovalStatus.Approved), reward_type_id);
            // The sums are read as decimal, so a fractional reward_value total is held here
            // and carried into Balance_Value.
            decimal Addvalue = QueryContext<decimal>(sql).FirstOrDefault();
            sql = string.Format(@"select case when sum(reward_value) != 0 then sum(reward_value) else 0 end as subtractvalue from mywallet_reward_trans_detail detail
                                            inner join mywallet_reward_trans_header header on header.id = detail.mywallet_reward_trans_header_id
                                            inner join transaction_type on transaction_type.id = header.transaction_type 
                                            where operator = 2 and wallet_id = {0} and detail.is_deleted = false and detail.transaction_status_id = {1} 
                                            and detail.approval_status_id = {2} and detail.reward_type_id = {3};"
                                            , user_id, Convert.ToInt32(TransactionStatus.Completed), Convert.ToInt32(ApprovalStatus.Approved), reward_type_id);
            decimal subtractvalue = QueryContext<decimal>(sql).FirstOrDefault();
            // No floor is applied, so the result is negative when subtractions exceed additions.
            Balance_Value = Addvalue - subtractvalue;
            // The filter has only wallet and reward type, so every year/month row for the pair
            // gets the same total. gained_value is reset to 0 here and in
            // mywallet_balance_current.
            sql = string.Format(@"Update mywallet_balance set balance_value = {0}, gained_value = 0 where wallet_id = {1} and reward_type_id = {2};",
                                    Balance_Value, user_id, reward_type_id);
            ExecuteQuery(sql);
            sql = string.Format(@"Update mywallet_balance_current set balance_value = {0}, gained_value = 0 where wallet_id = {1} and reward_type_id = {2};",
                                   Balance_Value, user_id, reward_type_id);
            ExecuteQuery(sql);
            return 1;
        }
        /// <summary>
        /// Counts the detail rows that are not both completed and approved: a row lands here when
        /// its status is anything but Completed or its approval is anything but Approved. With
        /// non-null status ids, each non-deleted row falls into exactly one of the two methods.
        /// Example: an approved addition of 40 still in a non-completed status raises
        /// balance_pending_value by 40 and leaves balance_value alone.
        /// </summary>
        public int UpdateUserWisePendingBalance(int reward_type_id, int user_id)
        {
            string sql = string.Empty;
            decimal Balance_Value = new decimal();
            // The parentheses keep the OR inside the wallet, deletion and reward-type filters;
            // without them, rows of other wallets and types would match the status test.
            sql = string.Format(@"select case when sum(reward_value) != 0 then sum(reward_value) else 0 end as Addvalue from mywallet_reward_trans_detail detail
                                            inner join mywallet_reward_trans_header header on header.id = detail.mywallet_reward_trans_header_id
                                            inner join transaction_type on transaction_type.id = header.transaction_type 
                                            where operator = 1 and wallet_id = {0} and detail.is_deleted = false and (detail.transaction_status_id != {1} 
                                            or detail.approval_status_id != {2}) and detail.reward_type_id = {3};"
                                                 , user_id, Convert.ToInt32(TransactionStatus.Completed), Convert.ToInt32(ApprovalStatus.Approved), reward_type_id);
            decimal Addvalue = QueryContext<decimal>(sql).FirstOrDefault();
            sql = string.Format(@"select case when sum(reward_value) != 0 then sum(reward_value) else 0 end as subtractvalue from mywallet_reward_trans_detail detail
                                            inner join mywallet_reward_trans_header header on header.id = detail.mywallet_reward_trans_header_id
                                            inner join transaction_type on transaction_type.id = header.transaction_type 
                                            where operator = 2 and wallet_id = {0} and detail.is_deleted = false and (detail.transaction_status_id != {1} 
                                            or detail.approval_status_id != {2}) and detail.reward_type_id = {3};"
                                            , user_id, Convert.ToInt32(TransactionStatus.Completed), Convert.ToInt32(ApprovalStatus.Approved), reward_type_id);
            decimal subtractvalue = QueryContext<decimal>(sql).FirstOrDefault();
            Balance_Value = Addvalue - subtractvalue;
            // The total goes into balance_pending_value, with gained_pending_value reset to 0, on
            // every period row for the pair and then on the current row.
            sql = string.Format(@"Update mywallet_balance set balance_pending_value = {0}, gained_pending_value = 0 where wallet_id = {1} and reward_type_id = {2};",
                                    Balance_Value, user_id, reward_type_id);
            ExecuteQuery(sql);

            sql = string.Format(@"Update mywallet_balance_current set balance_pending_value = {0}, gained_pending_value = 0 where wallet_id = {1} and reward_type_id = {2};",
                                    Balance_Value, user_id, reward_type_id);
            ExecuteQuery(sql);
            return 1;
        }
    }
}
