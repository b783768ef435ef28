/*
 * Maps wallet account rows for Dapper: reads come from mywallet_account_view, while inserts,
 * updates and hard deletes go to the mywallet_account table. UpsertTarget decides between Insert
 * and Update by id and stamps audit fields first. The other methods build SQL strings and run them
 * through ExecuteQuery or QueryContext. GetMyAccountDetails combines two queries in memory,
 * nesting balances under the person's favourite POIs.
 */
using BTInfra.Data.Dapper;
using Dapper;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using SELMELIN.POCOs.MyWallet.Walletentries;
using System;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Mywalletentries
{
    public class AccountRepository : DapperRepository<MyWallateAccount>
    {
        public AccountRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public AccountRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        /// <summary>
        /// The {where}, {orderby}, {page_offset} and {page_limit} tokens are left as literal text,
        /// and nothing in this class fills them.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mywallet_account_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mywallet_account_view {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Values bind by the colon-prefixed names. On insert, last_update comes from the
                // database's now(), so the DateTime.Now that UpsertTarget sets is not what gets
                // stored.
                return @"INSERT INTO mywallet_account(user_id,reward_type,mywallet_entries_id,total_reward_balance,last_update,last_user,company_id,is_deleted)
						VALUES (:user_id,:reward_type,:mywallet_entries_id,:total_reward_balance,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,user_id,reward_type,mywallet_entries_id,total_reward_balance,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only the balance, last_update and last_user change, and last_update here comes
                // from the parameter rather than now(). User, reward type, entry link, company and
                // is_deleted keep their stored values.
                return @"UPDATE mywallet_account 
                            SET total_reward_balance=:total_reward_balance,last_update =:last_update,last_user =:last_user
                         WHERE id=:id
                            RETURNING id,user_id,reward_type,mywallet_entries_id,total_reward_balance,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mywallet_account WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 means insert, and any other id means update by id. The caller's object is
        /// changed in place: an insert stamps company, audit fields and is_deleted=false, while an
        /// update stamps only last_update and last_user, so companyID is ignored there.
        /// </summary>
        public MyWallateAccount_Detail UpsertTarget(MyWallateAccount_Detail data, int personID, int companyID)
        {
            MyWallateAccount returnData = new MyWallateAccount();

            if (data.id == 0)
            {
                data.company_id = companyID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                var insertData = new MyWallateAccount(data);
                returnData = Insert(insertData);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                var updateData = new MyWallateAccount(data);
                returnData = Update(updateData);
            }
            return new MyWallateAccount_Detail(returnData);
        }

        /// <summary>
        /// Flags every account whose mywallet_entries_id equals the argument, not the account with
        /// that id. It returns the input whether or not any row changed, and 0 skips the query.
        /// </summary>
        public int DeleteTarget(int id)
        {
            var SQLstr = string.Empty;
            if (id != 0)
            {
                SQLstr = string.Format(@"UPDATE mywallet_account SET is_deleted = true WHERE mywallet_entries_id = {0};", id);

                this.ExecuteQuery(SQLstr);
            }

            return id;
        }

        /// <summary>
        /// Filters on user_id and returns the int that ExecuteQuery yields for this SELECT, not any
        /// account fields. An id of 0 returns 0 without querying.
        /// </summary>
        public int GetAccountDetailById(int id)
        {
            var SQLstr = string.Empty;
            int result = 0;
            if (id != 0)
            {
                SQLstr = string.Format(@"Select * From mywallet_account WHERE user_id = {0};", id);

                result = this.ExecuteQuery(SQLstr);
            }

            return result;
        }
        public List<MyWallateAccount_Detail> GetAccountList(int user_id, int reward_type)
        {
            // Only four columns are selected, so every other property of the returned details
            // stays at its default.
            var SQLstr = string.Format(@"SELECT total_reward_balance,id,user_id,reward_type FROM mywallet_account WHERE user_id = {0} and reward_type = {1};",user_id, reward_type);

            var queryResult = this.QueryContext<MyWallateAccount_Detail>(SQLstr);

            return queryResult.ToList();
        }

        /// <summary>
        /// Example: favourites 5 and 7 with balances whose poi_id is 5, 5 and 9 give POI 5 two
        /// items and POI 7 an empty list, and the balance for 9 is dropped. With no favourites, the
        /// result is empty even if balances exist.
        /// </summary>
        public List<user_favorite_poi_Dto> GetMyAccountDetails(int user_id, int company_id)
        {
            List<user_favorite_poi_Dto> result = new List<user_favorite_poi_Dto>();

            var SQLpoistr = string.Format(@"SELECT  poi_id, poi.name as Poi_name  FROM user_favorite_poi poifav inner join mobile_app_POI poi on poifav.poi_id =  poi.id  WHERE poifav.person_id = {0} and poifav.company_id = {1};",user_id, company_id);

            List<user_favorite_poi_Dto> queryPOIResult = this.QueryContext<user_favorite_poi_Dto>(SQLpoistr).ToList();

            // The user id is matched against wallet_id in the balance view. balance_value and
            // rewardtypename are aliased to match MyWallateAccountdata's properties.
            var SQLAccountstr = string.Format(@"SELECT balance_value as total_reward_balance,id,rewardtypename as title ,poi_id FROM mywallet_balance_view WHERE wallet_id = {0} and company_id = {1};", user_id, company_id);

            List<MyWallateAccountdata> Accountdetails = this.QueryContext<MyWallateAccountdata>(SQLAccountstr).ToList();

            if(queryPOIResult != null && queryPOIResult.Count > 0)
            {
                // The nested items copy only id, title and balance, so their poi_id stays at its
                // default.
                result = queryPOIResult.Select(p => new user_favorite_poi_Dto()
                {
                    poi_id = p.poi_id,
                    Poi_name = p.Poi_name,
                    data = Accountdetails.Where(x=> x.poi_id == p.poi_id).ToList().Select(r => new MyWallateAccountdata(){
                        id = r.id,
                        title = r.title,
                        total_reward_balance = r.total_reward_balance
                    }).ToList(),
                }).ToList();
            }

            return result;
        }
    }
}
