/*
 * Maintains reward type groups per company in mywallet_reward_type_group and feeds dropdown lists.
 * UpsertRewardTypeGroup chooses the base class's Insert or Update by whether the incoming id is 0,
 * and it fills audit and company fields from the caller first. DeleteRewardTypeGroup only flags
 * rows, and both list methods skip flagged rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MyWallet;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class RewardTypeGroupRepository : DapperRepository<RewardType_Group>
    {
        public RewardTypeGroupRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public RewardTypeGroupRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        #region Rules for SQL Queries
        /// <summary>
        /// Rules for Inserting/Updating SQL Queries
        /// 1) If you are doing Insert/Update API do not specify the SELECT * FROM
        /// 2) If you are doing Read APIs SELECT * FROM queries will be automatically added. 
        /// 3) Write the Query form from WHERE
        /// 4) If you need reference table for the foreign key, create a view and use that.
        /// 
        /// {where} - use this placeholder to craft dynamic where conditions in your sql
        /// {orderby} - use this placeholder to craft dynamic order by conditions in your sql
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mywallet_reward_type_group {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mywallet_reward_type_group {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // Both dates are set by now() in SQL, so the DateTime values assigned in the
                // upsert are not what the row stores.
                return @"INSERT INTO mywallet_reward_type_group(title,description,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:description,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Only title and description change on update; company, audit columns and the
                // delete flag stay as stored.
                return @"UPDATE mywallet_reward_type_group 
                            SET title=:title, description=:description
                         WHERE id=:id
                            RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Removes the row outright, unlike DeleteRewardTypeGroup, which only flags it.
                return @"DELETE FROM mywallet_reward_type_group WHERE id=:id;";
            }
        }
        #endregion

        #region "RewardTypeGroup"
        public RewardType_Group_Detail UpsertRewardTypeGroup(RewardType_Group_Detail data, int personID, int companyID)
        {
            RewardType_Group result = new RewardType_Group();
            // id 0 means a new group. Company, creator and is_deleted = false are stamped before
            // Insert, and the generated id comes back in result.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                result = new RewardType_Group(data);
                result = this.Insert(result);
            }
            else
            {
                // Existing groups only get last_update and last_user refreshed before Update.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new RewardType_Group(data);
                result = this.Update(result);
            }
            // The returned detail is built from what Insert or Update handed back, not from the
            // incoming data.
            return new RewardType_Group_Detail(result);
        }

        public int DeleteRewardTypeGroup(int id)
        {
            string sqlQuery = string.Empty;

            if (id != 0)
            {
                // Flags the row with no check on its current state, so a repeated call leaves it
                // flagged. An id of 0 skips the statement and is returned as is.
                sqlQuery = string.Format("UPDATE mywallet_reward_type_group SET is_deleted = true WHERE id = {0};", id);
                this.ExecuteQuery(sqlQuery);
            }
            return id;
        }

        /// <summary>
        /// Get Reward Type Group List
        /// </summary>
        /// <returns></returns>
        public List<POCOs.Generic_DropdownList> GetRewardTypeGroupList(int company_id)
        {
            List<POCOs.Generic_DropdownList> _items = new List<POCOs.Generic_DropdownList>();
            // Lists the company's groups not flagged deleted as value/text pairs for a dropdown.
            var sqlQuery = String.Format("SELECT id,title FROM mywallet_reward_type_group WHERE company_id = {0} and is_deleted = false;", company_id);
            var _listReceived = this.QueryContext<RewardType_Group_Detail>(sqlQuery).ToList();
            foreach (var dr in _listReceived.ToList())
            {
                _items.Add(new POCOs.Generic_DropdownList { value = dr.id, text = dr.title });
            }
            return _items;
        }
        public List<POCOs.Generic_DropdownList> GetRewardTypeGroupList_ByID(int id)
        {
            List<POCOs.Generic_DropdownList> _items = new List<POCOs.Generic_DropdownList>();
            // Reads the reward types from mywallet_reward_type that belong to group id, not the
            // groups themselves. Each type's id and title become one option.
            var sqlQuery = String.Format("SELECT id,title FROM mywallet_reward_type WHERE reward_type_group_id = {0} and is_deleted = false;", id);
            var _listReceived = this.QueryContext<RewardType_Group_Detail>(sqlQuery).ToList();
            foreach (var dr in _listReceived.ToList())
            {
                _items.Add(new POCOs.Generic_DropdownList { value = dr.id, text = dr.title });
            }
            return _items;
        }

        #endregion "RewardTypeGroup"
    }
}
