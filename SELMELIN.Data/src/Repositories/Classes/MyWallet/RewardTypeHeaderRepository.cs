/*
 * Maps the mywallet_reward_type_header table onto the Dapper-based repository base class. The SQL
 * properties supply its select, count, insert, update and delete statements, and
 * UpsertRewardTypeHeader picks insert or update by id. The upsert stamps audit fields on the
 * caller's object, copies it into a RewardTypeHeader for the base Insert or Update, then builds a
 * RewardTypeHeaderDetail from the row the statement returns.
 */
using SynoTo.Data.Dapper;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;

namespace SELMELIN.Data.Repositories.Classes.MyWallet
{
    /// <summary>
    /// Repository for mywallet_reward_type_header, the parent of the rows in
    /// mywallet_reward_type_detail.
    /// </summary>
    public class RewardTypeHeaderRepository : DapperRepository<RewardTypeHeader>
    {
        #region Constructor

        public RewardTypeHeaderRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public RewardTypeHeaderRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        #endregion  

        #region SQL

        public override string selectSql
        {
            get
            {
                // No is_deleted condition is built in, so soft-deleted headers are listed unless
                // the caller's filter excludes them.
                return @"SELECT	* FROM mywallet_reward_type_header {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_reward_type_header {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), so the DateTime.Now values set in
                // UpsertRewardTypeHeader are not stored on insert; is_deleted is taken from the
                // object.
                return @"INSERT INTO mywallet_reward_type_header(title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,visible_in_rules, comment)
						VALUES (:title,:description,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:visible_in_rules, :comment)
                        RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,visible_in_rules, comment;";
            }
        }

        public override string updateSql
        {
            get
            {
                // The update changes title, description, visible_in_rules and comment, and writes the
                // audit values last_update and last_user on update.
                return @"UPDATE mywallet_reward_type_header 
                            SET title=:title, description=:description, visible_in_rules=:visible_in_rules, comment=:comment, last_update=now(), last_user=:last_user
                         WHERE id=:id
                            RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,visible_in_rules, comment;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Removes the row outright, while RewardTypeRepository.DeleteRewardTypeHeader only
                // sets is_deleted on it.
                return "DELETE FROM mywallet_reward_type_header WHERE id=:id;";
            }
        }

        #endregion SQL

        #region --Methods--

        /// <summary>
        /// Upserts the reward type header.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="personID">The person identifier.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public RewardTypeHeaderDetail UpsertRewardTypeHeader(RewardTypeHeaderDetail data, int personID, int companyID)
        {
            // Replaced in both branches; this first instance is never returned.
            RewardTypeHeader rewardheader = new RewardTypeHeader();

            // An id of 0 inserts with fresh audit values and is_deleted false; any other id
            // updates that row.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;


                rewardheader = new RewardTypeHeader(data);
                rewardheader = Insert(rewardheader);
            }
            else
            {
                // The update SQL writes now() for last_update, so this value is not stored;
                // company_id, create_* and is_deleted are absent from its SET list, so an update
                // cannot move a header to another company or undelete it.
                data.last_update = DateTime.Now;
                data.last_user = personID;

                rewardheader = new RewardTypeHeader(data);
                rewardheader = Update(rewardheader);
            }

            // Built from the RETURNING row, so the caller gets the stored values, including the id
            // the database assigned on insert.
            return new RewardTypeHeaderDetail(rewardheader);
        }
        #endregion
    }
}
