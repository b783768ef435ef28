/*
 * Keeps per-entity wallet balances and writes reward transaction headers and details. Balances are
 * read and counted through mywallet_balance_view and inserted or updated in mywallet_balance by
 * the base repository using the templates here, with UpsertWalletBalance choosing the path by id
 * 0. Reward headers and details are written by building whole INSERT or UPDATE statements as text,
 * passing each value through SqlLiteral, and the returned row is mapped back.
 * CheckByItemidRewardidbyBalance looks up an item's current reward in the price list and pairs it
 * with the entity's balance row for that reward type.
 */
using System;
using System.Linq;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using WalletBalance = SELMELIN.POCOs.MyWallet.WalletBalance;
using WalletBalanceDetail = SELMELIN.POCOs.MyWallet.WalletBalanceDetail;

namespace SELMELIN.Data.Repositories.Classes.MyWallet
{
    public class WalletBalanceRepository : DapperRepository<WalletBalance>
    {
        public WalletBalanceRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public WalletBalanceRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mywallet_balance_view {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(). Every balance, gained, redeemed and
                // pending amount is bound from the row, so the caller supplies them all. Parameter
                // names, including redeemed_peding_value, are matched to the row's property names.
                return @"INSERT INTO mywallet_balance(mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,year,month,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,poi_id,create_date,create_user,last_update,last_user,company_id)
						VALUES (:mywallet_balance_current_id,:entity_id,:wallet_id,:reward_type_id,:year,:month,:balance_value,:gained_value,:redeemed_value,:balance_pending_value,:gained_pending_value,:redeemed_peding_value,:poi_id,now(),:create_user,now(),:last_user,:company_id)
                        RETURNING id,mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,year,month,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,poi_id,create_date,create_user,last_update,last_user,company_id;";
            }
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mywallet_balance_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every column except company_id and the creation stamps is overwritten, including
                // entity, wallet, year and month. last_update takes the database now() rather than
                // the bound value.
                return @"UPDATE mywallet_balance 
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
                                poi_id=:poi_id,
                                last_update=now(),
                                last_user=:last_user
                         WHERE id=:id
                            RETURNING id,mywallet_balance_current_id,entity_id,wallet_id,reward_type_id,year,month,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,poi_id,create_date,create_user,last_update,last_user,company_id;";
            }
        }

        #region upsertWalletBalance
        /// <summary>
        /// An id of 0 inserts, with company and creator set. Otherwise only last_update and
        /// last_user change on the input, which is modified in place. The result is rebuilt from
        /// what the database returned.
        /// </summary>
        public WalletBalanceDetail UpsertWalletBalance(WalletBalanceDetail data, int personID, int companyID)
        {
            WalletBalance tempData = new WalletBalance();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                tempData = new WalletBalance(data);

                tempData = this.Insert(tempData);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                tempData = new WalletBalance(data);
                tempData = this.Update(tempData);
            }

            return new WalletBalanceDetail(tempData);
        }
        #endregion


        #region updatebalaceforzero
        public bool updatebalancevalue(int id ,int balance_value)
        {
            string sqlCommand = string.Empty;
            if (id != 0)
            {
                // Overwrites balance_value alone by id and leaves the gained, redeemed and pending
                // columns unchanged. Returns true whether or not a row matched.
                sqlCommand = string.Format("UPDATE mywallet_balance SET balance_value = {1} WHERE id = {0};", id, balance_value);
                this.ExecuteQuery(sqlCommand);
            }
            return true;
        }
        #endregion

        public RewardTransactionDetailDetail UpsertWalletBalanceRewardDetailByApi(RewardTransactionDetailDetail data, int personID, int companyID)
        {
            string sqlCommand = string.Empty;
            if (data.id == 0)
            {
                // An id of 0 inserts a new detail row, with personID filling both create_user and
                // last_user and companyID the company. Every value, numeric ones too, is written
                // as a quoted literal, so PostgreSQL converts the text to each column's type.
                sqlCommand = string.Format(@"INSERT INTO mywallet_reward_trans_detail(mywallet_reward_trans_header_id,rule_id,reward_type_id,reward_value,transaction_status_id,approval_status_id,module_transaction_id,entity_id,type,wallet_id,create_date,create_user,last_update,last_user,company_id,poi_id)
                VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}',now(),'{10}',now(),'{11}','{12}','{13}')
               RETURNING *;", SqlLiteral(data.mywallet_reward_trans_header_id), SqlLiteral(data.rule_id), SqlLiteral(data.reward_type_id), SqlLiteral(data.reward_value), SqlLiteral(data.transaction_status_id), SqlLiteral(data.approval_status_id), SqlLiteral(data.module_transaction_id), SqlLiteral(data.entity_id), SqlLiteral(data.type), SqlLiteral(data.wallet_id), personID, personID, companyID, SqlLiteral(data.poi_id));
            }
            else
            {
                // The update keeps create_user, create_date and company_id, and matches on the
                // detail id, which is also passed as a quoted literal.
                sqlCommand = string.Format(@"UPDATE mywallet_reward_trans_detail 
                              SET mywallet_reward_trans_header_id='{0}',
                                  rule_id='{1}',
                                  reward_type_id='{2}',
                                  reward_value='{3}',
                                  transaction_status_id='{4}',
                                  approval_status_id='{5}',
                                  module_transaction_id='{6}',
                                  entity_id='{7}',
                                  type='{8}',
                                  wallet_id = '{9}',
                                  poi_id = '{10}',
                                  last_update=now(),
                                  last_user='{11}'
                           WHERE id='{12}'
                              RETURNING *;", SqlLiteral(data.mywallet_reward_trans_header_id), SqlLiteral(data.rule_id), SqlLiteral(data.reward_type_id), SqlLiteral(data.reward_value), SqlLiteral(data.transaction_status_id), SqlLiteral(data.approval_status_id), SqlLiteral(data.module_transaction_id), SqlLiteral(data.entity_id), SqlLiteral(data.type), SqlLiteral(data.wallet_id), SqlLiteral(data.poi_id), personID, SqlLiteral(data.id));
            }
            // RETURNING * brings back the stored row with database-set values such as id and
            // timestamps. FirstOrDefault yields null if the UPDATE matched no row.
            return this.QueryContext<RewardTransactionDetailDetail>(sqlCommand).FirstOrDefault();
        }

        /// <summary>
        /// Converts any value to text and doubles single quotes so it can sit inside '...', e.g.
        /// it's becomes it''s. Null becomes an empty string, so it is written as '' rather than SQL
        /// NULL.
        /// </summary>
        private static string SqlLiteral(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        public RewardTransactionHeaderDetail UpsertWalletBalancHeadereByApi(RewardTransactionHeaderDetail data, int personID, int companyID)
        {
            string sqlCommand = string.Empty;
            // The title gets the same quote doubling as SqlLiteral, with a null title written as
            // an empty string.
            string title = (data.title ?? string.Empty).Replace("'", "''");
            if (data.id == 0)
            {
                sqlCommand = string.Format(@"INSERT INTO mywallet_reward_trans_header(title,module_id,transaction_type,create_date,create_user,last_update,last_user,company_id,poi_id)
                VALUES ('{0}','{1}','{2}',now(),'{3}',now(),'{4}','{5}','{6}')
               RETURNING *;", title, SqlLiteral(data.module_id), SqlLiteral(data.transaction_type), personID, personID, companyID, SqlLiteral(data.poi_id));
            }
            else
            {
                // The placeholder order matters here: {3} is last_user, {4} the id in the WHERE
                // clause and {5} poi_id, matching the argument list. Any reordering must keep both
                // sides in step.
                sqlCommand = string.Format(@"UPDATE mywallet_reward_trans_header 
                              SET title='{0}',
                                  module_id='{1}',
                                  transaction_type='{2}',
                                  last_update=now(),
                                  last_user='{3}',
                                   poi_id='{5}'
                           WHERE id='{4}'
                              RETURNING *;", title, SqlLiteral(data.module_id), SqlLiteral(data.transaction_type), personID, SqlLiteral(data.id), SqlLiteral(data.poi_id));
            }
            return this.QueryContext<RewardTransactionHeaderDetail>(sqlCommand).FirstOrDefault();
        }

        public WalletBalanceDetail CheckByItemidRewardidbyBalance(int item_id, int entity_id,int companyID)
        {

            DateTime now = DateTime.Now;
            // Today's local date is formatted as year/month/day with no leading zero on the day,
            // e.g. day 5 gives 5, not 05. It is compared as a text literal with date_from and
            // date_to, so a price-list row applies only when today lies inside its range.
            string nowDate = now.ToString("yyyy/MM/d");
            string sqlCommand2 = string.Empty;
            sqlCommand2 = string.Format("select c.reward_value,mrth.id from mywallet_pricelists_detail c " +
                    "INNER JOIN mywallet_reward_type_header mrth ON mrth.id = c.Reward_type_id " +
                    "where c.item_id = {0} and c.date_from <= '" + nowDate + "' and c.date_to >= '" + nowDate + "' and c.company_id = {1} and  c.is_deleted = false and c.isactive = true;", item_id, companyID);
            // Only reward_value and the reward type header id are read from the row mapped into
            // MarketPlaceItem. The query has no ORDER BY, so when several price-list rows are
            // valid for the item, any one of them may be used.
            var result2 = this.QueryContext<POCOs.MarketPlaceItem.MarketPlaceItem>(sqlCommand2).FirstOrDefault();
            string sqlCommand = string.Empty;
            // Both a nonzero entity and a current price-list entry are required; otherwise an
            // empty detail with id 0 is returned.
            if (entity_id != 0 && result2 != null)
            {
                // Only id is selected, so the rest of the balance row is not loaded.
                sqlCommand = string.Format("SELECT id FROM mywallet_balance WHERE is_deleted = false and reward_type_id = {1} and entity_id = {0};", entity_id, result2.id);
                var result = this.QueryContext<WalletBalanceDetail>(sqlCommand).FirstOrDefault();
                if (result == null)
                {
                    result = new WalletBalanceDetail();
                }
                // balance_value is replaced by the item's price-list reward value, not the
                // wallet's stored balance. The returned object therefore pairs the existing
                // balance row id (0 if none) with that reward value and its reward type.
                result.balance_value = Convert.ToInt32(result2.reward_value);
                result.reward_type_id = result2.id;
                return result;
            }

            return new WalletBalanceDetail();
        }
    }
}
