/*
 * Reads and writes wallet entries: selectSql and countSql read mywallet_entries_view, while
 * inserts, updates and hard deletes go to the mywallet_entries table. UpsertMywalletEntries stamps
 * audit fields on the caller's object and chooses Insert or Update by id. DeleteMyWalletEntries
 * and UpdateMyWalletEntriesStatus each run one UPDATE on a single row and return the id they were
 * given. GetEntries and GetMyWalletBalance build their own SELECTs and, on an exception, log it
 * through ErrorHandler and return null instead of throwing.
 */
using SynoTo.Data.Dapper;
using Npgsql;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet
{
    public class MyWalletEntriesRepository : DapperRepository<MyWalletEntries>
    {
        #region Constructor

        public MyWalletEntriesRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public MyWalletEntriesRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        #endregion  Constructor

        #region SQL

        public override string selectSql
        {
            get
            {
                // Reads use mywallet_entries_view while insertSql, updateSql and deleteSql use the
                // mywallet_entries table; the brace tokens must be replaced before the text runs.
                return @"SELECT	* FROM mywallet_entries_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_entries_view {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // The action_id column is bound from a parameter named action_id_id, the same name
                // GetEntries gives the column through its alias when reading; create_date and
                // last_update come from now().
                return @"INSERT INTO mywallet_entries(action_id, rewardtype_group_id, rewardtype_id, amount, reward_valid_from, reward_valid_to, status_id,source_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:action_id_id, :rewardtype_group_id, :rewardtype_id, :amount, :reward_valid_from, :reward_valid_to, :status_id,:source_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,action_id, rewardtype_group_id, rewardtype_id, amount, reward_valid_from, reward_valid_to, status_id,source_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // last_update is set by now() here, so the DateTime.Now value
                // UpsertMywalletEntries puts on data is not stored; company_id, is_deleted and the
                // create_* columns are not in SET and keep their values.
                return @"UPDATE mywallet_entries 
                            SET action_id=:action_id_id,
                                rewardtype_group_id=:rewardtype_group_id,
                                rewardtype_id=:rewardtype_id,
                                amount=:amount,
                                reward_valid_from=:reward_valid_from,
                                reward_valid_to=:reward_valid_to,
                                status_id=:status_id,
                                source_id=:source_id,
                                last_update=now(),
                                last_user=:last_user
                         WHERE id=:id
                            RETURNING id,action_id, rewardtype_group_id, rewardtype_id, amount, reward_valid_from, reward_valid_to, status_id,source_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mywallet_entries WHERE id=:id;";
            }
        }

        #endregion SQL

        #region Methods

        /// <summary>
        /// Upserts the mywallet entries.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="personID">The person identifier.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public MyWalletEntriesDetail UpsertMywalletEntries(MyWalletEntriesDetail data, int personID, int companyID)
        {
            MyWalletEntries walletentries = new MyWalletEntries();

            // An id of 0 inserts; any other id, negative included, updates.
            if (data.id == 0)
            {
                // These assignments change the caller's object too, not only the entity built from
                // it.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                walletentries = new MyWalletEntries(data);
                walletentries = Insert(walletentries);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                walletentries = new MyWalletEntries(data);
                walletentries = Update(walletentries);
            }

            // Built from the entity that Insert or Update returned.
            return new MyWalletEntriesDetail(walletentries);
        }

        /// <summary>
        /// Deletes the mywallet entries.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int DeleteMyWalletEntries(int id)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // The row stays in the table with is_deleted true, unlike deleteSql; an id of 0
                // skips the query and is returned unchanged.
                query = string.Format(@"UPDATE mywallet_entries SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }
            return id;
        }

        /// <summary>
        /// Updates the user mywallet entries status.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="status_id">The status identifier.</param>
        /// <returns></returns>
        public int UpdateMyWalletEntriesStatus(int id, int status_id)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // {0} is the row id and {1} the new status; only status_id changes, so last_update
                // and last_user keep their old values.
                query = string.Format(@"UPDATE mywallet_entries SET status_id = {1} WHERE id = {0};", id,status_id);
                ExecuteQuery(query);
            }
            return id;
        }



        /// <summary>
        /// Gets the entries.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public MyWalletEntriesDetail GetEntries(int id, int companyID)
        {
            try
            {
                // For an id of 0 or below this empty detail object is returned, not null; null
                // comes back only from a logged exception or when no row has the id, since
                // FirstOrDefault yields null for this reference type.
                MyWalletEntriesDetail list = new MyWalletEntriesDetail();
                if (id > 0)
                {
                    // The table is read directly by id alone, so a row with is_deleted true is
                    // still returned; the action_id_id alias matches the parameter name used in
                    // insertSql and updateSql.
                    string Query = $@"SELECT c.*, c.action_id AS action_id_id FROM mywallet_entries c WHERE id = " + id;
                    list = this.QueryContext<MyWalletEntriesDetail>(Query).FirstOrDefault();
                }

                return list;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so here null stands for a failure.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MyWalletEntriesRepository:GetEntries", "id: " + id);
                return null;
            }
        }


        /// <summary>
        /// Gets the balance.
        /// </summary>
        /// <param name="personid">The personid.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public List<MyWalletEntriesDetail> GetMyWalletBalance(int personid, int companyID)
        {
            try
            {
                // A personid of 0 or below returns this empty list without a query.
                List<MyWalletEntriesDetail> list = new List<MyWalletEntriesDetail>();
                if (personid > 0)
                {
                    // Gives one row per mywallet_account row of this company and user, with the
                    // reward type's title in rewardtype_name and total_reward_balance in amount;
                    // the inner join drops an account whose reward_type has no matching
                    // mywallet_reward_type row.
                    string Query = $@"select mywallet_reward_type.title as rewardtype_name, mywallet_account.total_reward_balance as amount from mywallet_account inner join mywallet_reward_type on mywallet_reward_type.id = mywallet_account.reward_type where mywallet_account.company_id = " + companyID + " and user_id = " + personid + " ";
                    list = this.QueryContext<MyWalletEntriesDetail>(Query).ToList();
                }

                return list;
            }
            catch (Exception ex)
            {
                // Callers can get rows, an empty list, or null after a logged exception.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MyWalletEntriesRepository:GetMyWalletBalance", "id: " + personid);
                return null;
            }
        }


        #endregion Methods 
    }
}
