/*
 * Stores temporary reward transaction detail rows in mywallet_reward_trans_detail_temp through
 * Dapper. An upsert stamps audit fields and then calls the base Insert or Update. There is a soft
 * delete for one row by id and a hard delete that empties the whole table. Select and count read
 * the same table directly.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using System;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction
{
    public class RewardTransactionDetail_Temp_Repository : DapperRepository<RewardTransactionDetail_Temp>
    {
        public RewardTransactionDetail_Temp_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public RewardTransactionDetail_Temp_Repository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The paging and filter tokens stay as literal text, and there is no built-in
                // is_deleted condition.
                return @"SELECT	* FROM mywallet_reward_trans_detail_temp {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mywallet_reward_trans_detail_temp {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), and RETURNING hands back every
                // column so the returned object is fully populated.
                return @"INSERT INTO mywallet_reward_trans_detail_temp(mywallet_reward_trans_header_id,rule_id,reward_type_id,reward_value,transaction_status_id,approval_status_id,module_transaction_id,entity_id,wallet_id,create_date,create_user,last_update,last_user,company_id,is_deleted,type,comment)
						VALUES (:mywallet_reward_trans_header_id,:rule_id,:reward_type_id,:reward_value,:transaction_status_id,:approval_status_id,:module_transaction_id,:entity_id,:wallet_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:type,:comment)
                        RETURNING id,mywallet_reward_trans_header_id,rule_id,reward_type_id,reward_value,transaction_status_id,approval_status_id,module_transaction_id,entity_id,wallet_id,create_date,create_user,last_update,last_user,company_id,is_deleted,type,comment;";
            }
        }


        public override string updateSql
        {
            get
            {
                // entity_id, wallet_id, type, company_id, is_deleted and the creation fields are
                // not changed by an update. last_update is always the database's now().
                return @"UPDATE mywallet_reward_trans_detail_temp 
                            SET mywallet_reward_trans_header_id=:mywallet_reward_trans_header_id,
                                rule_id=:rule_id,
                                reward_type_id=:reward_type_id,
                                reward_value=:reward_value,
                                transaction_status_id=:transaction_status_id,
                                approval_status_id=:approval_status_id,
                                module_transaction_id=:module_transaction_id,
                                last_user=:last_user,
                                last_update=now(),
                                comment=:comment
                         WHERE id=:id
                            RETURNING id,mywallet_reward_trans_header_id,rule_id,reward_type_id,reward_value,transaction_status_id,approval_status_id,module_transaction_id,entity_id,wallet_id,create_date,create_user,last_update,last_user,company_id,is_deleted,type,comment;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mywallet_reward_trans_detail_temp WHERE id=:id;";
            }
        }

        /// <summary>
        /// Inserts or updates the RewardTransactionDetail_Temp
        /// </summary>
        /// <param name="data"></param>
        /// <param name="personID"></param>
        /// <returns>The RewardTransactionDetail_Temp</returns>
        public RewardTransactionDetail_TempDetail UpsertRewardTransactionDetail_Temp(RewardTransactionDetail_TempDetail data, int personID, int companyID)
        {
            RewardTransactionDetail_Temp returnData = new RewardTransactionDetail_Temp();

            // An id of 0 means insert, with company, creator, editor and is_deleted=false stamped
            // onto the caller's object. Any other id updates that row, and companyID is not
            // applied.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                var insertData = new RewardTransactionDetail_Temp(data);
                returnData = Insert(insertData);
            }
            else
            {
                // updateSql sets last_update with now(), so only last_user from these two stamps
                // is stored.
                data.last_update = DateTime.Now;
                data.last_user = personID;

                var updateData = new RewardTransactionDetail_Temp(data);
                returnData = Update(updateData);
            }
            return new RewardTransactionDetail_TempDetail(returnData);
        }

        /// <summary>
        /// Sets is_deleted on one row and returns the input id, and 0 skips the query.
        /// </summary>
        public int DeleteRewardTransactionDetail_TempByID(int id)
        {
            var SQLstr = string.Empty;
            if (id != 0)
            {
                SQLstr = string.Format(@"UPDATE mywallet_reward_trans_detail_temp SET is_deleted = true WHERE id = {0};", id);

                this.ExecuteQuery(SQLstr);
            }

            return id;
        }

        /// <summary>
        /// Removes every row in the table, with no company or id filter. No path in the method
        /// returns false, so any failure can only come from ExecuteQuery itself.
        /// </summary>
        public bool DeleteRewardTransactionDetail()
        {
            var SQLstr = string.Empty;
            SQLstr = string.Format(@"DELETE From mywallet_reward_trans_detail_temp;");

            this.ExecuteQuery(SQLstr);
            
            return true;
        }
    }
}
