/*
 * Manages the reward values attached to redemption items in redemption_item_reward_point. The SQL
 * properties supply full-row select, insert, update, count and hard delete text to the base
 * repository. UpsertRedemptionRewardPoint fills company and audit fields and picks insert or
 * update by id, and DeleteRedmptionItemRewardPoint marks a row deleted instead. The read methods
 * build their own queries, join mywallet_reward_type_header for the reward type title and skip
 * rows with is_deleted set. Errors are logged through ErrorHandler, and the method then returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using log4net;
using SELMELIN.POCOs;
using SELMELIN.POCOs.PoiMember;
using SELMELIN.Utilities;
using Npgsql;

namespace SELMELIN.Data.Repositories.Classes.PoiMember
{
    public class RedemptionItemRewardPointRepository : DapperRepository<RedemptionItemRewardPoint>
    {
        public RedemptionItemRewardPointRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public RedemptionItemRewardPointRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {

        }

        public override string selectSql
        {
            get { return @"SELECT	* FROM redemption_item_reward_point {where} {orderby} {page_offset} {page_limit};"; }
        }
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO redemption_item_reward_point(
                            redemption_item_master_id,
                           
                            reward_type_id,
                            reward_value,
                            create_date,
                            create_user,
                            last_update,
                            last_user,
                            company_id,
                            is_deleted
                           )
						VALUES (:redemption_item_master_id,
                          
                            :reward_type_id,
                            :reward_value,
                            :create_date,
                            :create_user,
                            :last_update,
                            :last_user,
                            :company_id,
                            :is_deleted
                            )
                        RETURNING *;";
            }
        }
        public override string updateSql
        {
            get
            {
                // last_update is taken from now(), and create_date and create_user are not in the
                // SET list, so an update keeps the values the insert stored.
                return @"UPDATE redemption_item_reward_point
                            SET redemption_item_master_id=:redemption_item_master_id,
                           reward_type_id=:reward_type_id, 
                            reward_value=:reward_value,
                            last_update=now(),
                            last_user=:last_user,
                            company_id=:company_id,
                            is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING *;";
            }
        }
        public override string deleteSql
        {
            get { return @"DELETE FROM redemption_item_reward_point WHERE id=:id;"; }
        }
        public override string countSql
        {
            get { return @"SELECT count(id) FROM redemption_item_reward_point {where};"; }
        }

        public RedemptionItemRewardPointDetail UpsertRedemptionRewardPoint(RedemptionItemRewardPointDetail data, int personID, int companyID)
        {
            RedemptionItemRewardPoint dt = new RedemptionItemRewardPoint();

            //if id == 0 then insert data else update data to table
            if (data.id == 0)
            {
                // On insert every audit field comes from personID and the current time, and
                // company_id is set to companyID whatever the caller sent.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                dt = new RedemptionItemRewardPoint(data);
                dt = Insert(dt);
            }
            else
            {
                // On update, create_date and create_user are left as the caller sent them; they
                // reach the constructor, but the update SQL does not write them.
                data.company_id = companyID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                dt = new RedemptionItemRewardPoint(data);
                dt = Update(dt);
            }
            return new RedemptionItemRewardPointDetail(dt);
        }

        public int DeleteRedmptionItemRewardPoint(int id)
        {
            string departmentUpdateString = string.Empty;
            string itemUpdateString = string.Empty;
            //if id != 0 thwn mark is_delete colomon true 
            if (id != 0)
            {
                // Sets is_deleted without checking company, so the row stays in the table but
                // drops out of the reads that filter on is_deleted. An id of 0 runs nothing and is
                // still returned.
                departmentUpdateString = string.Format(@"UPDATE redemption_item_reward_point SET is_deleted=true WHERE id = {0};", id);
                base.ExecuteQuery(departmentUpdateString);
            }
            return id;
        }

        public List<RedemptionItemRewardPointDetail> GetAll(int cat_setting_id, string sortby, string order)
        {
            List<RedemptionItemRewardPointDetail> rtheader = new List<RedemptionItemRewardPointDetail>();
            // cat_setting_id is matched against redemption_item_master_id. The LEFT JOIN keeps a
            // reward point whose reward_type_id has no header row, and its title is then null.
            string query = @"SELECT c.redemption_item_master_id,c.last_update,c.last_user,c.company_id,c.is_deleted,c.reward_type_id,c.reward_value,mrth.title,c.id FROM redemption_item_reward_point c LEFT JOIN mywallet_reward_type_header mrth ON mrth.id = c.reward_type_id LEFT JOIN marketplace_item_master marketplace_item ON marketplace_item.id = c.redemption_item_master_id WHERE c.is_deleted = false and redemption_item_master_id = " + cat_setting_id + "";
            return QueryContext<RedemptionItemRewardPointDetail>(query).ToList();
        }
        public List<RedemptionItemRewardPointDetail> GetRedemptionItemRewartPoint(int id,int companyID)
        {
            try
            {
                List<RedemptionItemRewardPointDetail> rewardPoints = new List<RedemptionItemRewardPointDetail>();
                // An id of 0 or below returns the empty list without a query, while a query error
                // returns null, so callers have to handle both.
                if (id > 0)
                {
                    // Unlike GetAll, this select also returns create_date and create_user.
                    string queryString = @"SELECT c.redemption_item_master_id,c.create_date,c.create_user,c.last_update,c.last_user,c.company_id,c.is_deleted,reward_type_id, c.reward_value,mrth.title,c.id FROM redemption_item_reward_point c LEFT JOIN mywallet_reward_type_header mrth ON mrth.id = c.reward_type_id LEFT JOIN marketplace_item_master marketplace_item ON marketplace_item.id = c.id  WHERE c.is_deleted = false and redemption_item_master_id = " + id + "";
                    rewardPoints = QueryContext<RedemptionItemRewardPointDetail>(queryString).ToList();
                }
                return rewardPoints;
            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:RedemptionItemRewardPointRepository:GetRedemptionItemRewartPoint", "id: " + id);
                return null;
            }
        }

        /// <summary>
        /// Returns the distinct redemption item ids whose title or full title
        /// contains the text in item, ignoring case. A null item returns an empty list.
        /// </summary>
        public List<RedemptionItemId> GetRedemptionItemlistIds(string item, int companyID)
        {
            try
            {
                List<RedemptionItemId> list_redemptionItemIDs = new List<RedemptionItemId>();
                if (item!=null)
                {
                    // Single quotes in item are doubled so the text stays inside the literal; for
                    // example it's becomes it''s. A % or _ in item still acts as a LIKE wildcard,
                    // and lower on both sides makes the match ignore case. Both tables are limited
                    // to companyID, and distinct collapses an item with several reward points to
                    // one id.
                    string queryString = string.Format(@"Select distinct r.redemption_item_master_id as id from redemption_item_master mim JOIN redemption_item_reward_point r ON mim.id = r.redemption_item_master_id where mim.company_id={1} and  r.company_id ={1} and (lower(mim.title)like lower('%{0}%') or lower(mim.item_full_title)like lower('%{0}%')) ;", item.Replace("'", "''"), companyID);
                    list_redemptionItemIDs = QueryContext<RedemptionItemId>(queryString).ToList();

                }
                return list_redemptionItemIDs;
            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:RedemptionItemRewardPointRepository:GetRedemptionItemlistIds", "id: " + companyID);
                return null;
            }
        }

        public List<RedemptionItemRewardPointDetail> GetRedemptionItemRewardPoint(int id,int rewardType_Id, int redemptionItemId)
        {
            try
            {
                List<RedemptionItemRewardPointDetail> rewardPoints = new List<RedemptionItemRewardPointDetail>();
                // Only rewardType_Id is checked, and a value of 0 or below returns an empty list.
                // redemptionItemId is used as given, and id appears only in the error log.
                if (rewardType_Id > 0)
                {
                    // Returns the undeleted rows that pair this reward type with this item, so a
                    // non-empty result means the pair already has a value.
                    string queryString = @"SELECT c.* FROM redemption_item_reward_point c WHERE c.is_deleted = false and reward_type_id = " + rewardType_Id + " and redemption_item_master_id = " +redemptionItemId + "";
                    rewardPoints = QueryContext<RedemptionItemRewardPointDetail>(queryString).ToList();
                }
                return rewardPoints;
            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:RedemptionItemRewardPointRepsitory:GetRedemptionItemRewardPoint", "ID: " + id);
                return null;
            }
        }
    }
}
