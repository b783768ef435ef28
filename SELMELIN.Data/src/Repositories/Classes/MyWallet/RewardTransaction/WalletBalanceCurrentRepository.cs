/*
 * Writes current balance rows for a wallet and reward type to mywallet_balance_current and reads
 * them back. UpsertWalletBalanceCurrent inserts when the id is 0 and otherwise updates, stamping
 * audit fields and the company first. GetWalletDetail fetches the row for a wallet and reward type
 * within the logged-in user's company. Reads and counts go through mywallet_balance_view, the same
 * view WalletBalanceRepository uses.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction
{
    public class WalletBalanceCurrentRepository : SynoTo.Data.Dapper.DapperRepository<POCOs.MyWallet.RewardTransaction.WalletBalanceCurrent>
    {
        public WalletBalanceCurrentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {

        }
        public WalletBalanceCurrentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string countSql => "SELECT count(id) FROM mywallet_balance_view {where};";
        /// <summary>
        /// Reading deleteSql throws NotSupportedException, so these rows have no delete statement.
        /// </summary>
        public override string deleteSql => throw new NotSupportedException();
        /// <summary>
        /// create_date and last_update take the database time from now(). Each :name placeholder is
        /// bound from the property of the same name, so the spelling redeemed_peding_value has to
        /// match the POCO.
        /// </summary>
        public override string insertSql => @"INSERT INTO mywallet_balance_current(entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:entity_id,:wallet_id,:reward_type_id,:balance_value,:gained_value,:redeemed_value,:balance_pending_value,:gained_pending_value,:redeemed_peding_value,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id,is_deleted;";
        public override string selectSql => "SELECT	* FROM mywallet_balance_view {where} {orderby} {page_offset} {page_limit};";
        public override string updateSql => @"UPDATE mywallet_balance_current 
                            SET entity_id=:entity_id,
                                wallet_id=:wallet_id,
                                reward_type_id=:reward_type_id,
                                balance_value=:balance_value,
                                gained_value=:gained_value,
                                redeemed_value=:redeemed_value,
                                balance_pending_value=:balance_pending_value,
                                gained_pending_value=:gained_pending_value,
                                redeemed_peding_value=:redeemed_peding_value,
                                last_update=now(),
                                last_user=:last_user
                         WHERE id=:id
                            RETURNING id,entity_id,wallet_id,reward_type_id,balance_value,gained_value,redeemed_value,balance_pending_value,gained_pending_value,redeemed_peding_value,create_date,create_user,last_update,last_user,company_id;";
        
        /// <summary>
        /// Id 0 inserts a new row for companyID with personID as creator and editor; any other id
        /// updates that row. The update branch also sets is_deleted to false and company_id before
        /// building the record.
        /// </summary>
        public POCOs.MyWallet.RewardTransaction.WalletBalanceCurrentDetail UpsertWalletBalanceCurrent(POCOs.MyWallet.RewardTransaction.WalletBalanceCurrentDetail data, int personID, int companyID)
        {
            WalletBalanceCurrent obj = new WalletBalanceCurrent();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                obj = new WalletBalanceCurrent(data);
                obj = Insert(obj);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                data.company_id = companyID;
                obj = new WalletBalanceCurrent(data);
                obj = Update(obj);
            }
            return new WalletBalanceCurrentDetail(obj);
        }
        /// <summary>
        /// Matches wallet, reward type and CurrentProfile.LoginUser.company. Returns null when
        /// nothing matches; with no ORDER BY, the row chosen among several matches is not fixed.
        /// </summary>
        public WalletBalanceCurrent GetWalletDetail(int wallet_id, int reward_type_id)
        {
            var sql = string.Format(@"select * from mywallet_balance_current where wallet_id = {0} and reward_type_id = {1} 
                                            and company_id = {2} ;", wallet_id, reward_type_id, CurrentProfile.LoginUser.company);
            return QueryContext<WalletBalanceCurrent>(sql).FirstOrDefault();
        }
    }
}
