/*
 * Manages reward types: reads go through mywallet_reward_type_view, writes go to
 * mywallet_reward_type, and soft deletes and lookups also touch the header, detail, attachment and
 * product redemption price tables. UpsertRewardType stamps audit fields and picks Insert or Update
 * by id. Each Delete method flags rows with is_deleted, does nothing for an id of 0, and returns
 * the id it was given, while deleteSql removes a row outright. The lookups turn query rows into
 * RewardTypeDetail or Generic_DropdownList items; two of them read mywallet_reward_type_header and
 * the product lookup reads mywallet_reward_type.
 */
using SynoTo.Data.Dapper;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet
{
    public class RewardTypeRepository: DapperRepository<RewardType>
    {
        #region Constructor

        public RewardTypeRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public RewardTypeRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        #endregion  Constructor

        #region SQL

        public override string selectSql
        {
            get
            {
                // Reads use the view while writes use mywallet_reward_type; the brace tokens must
                // be replaced before the text runs.
                return @"SELECT	* FROM mywallet_reward_type_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_reward_type_view {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), so the DateTime.Now values set in
                // UpsertRewardType are not stored on insert.
                return @"INSERT INTO mywallet_reward_type(title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_group_id, comment, from_date, to_date)
						VALUES (:title,:description,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:reward_type_group_id, :comment, :from_date, :to_date)
                        RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_group_id, comment, from_date, to_date;";
            }
        }

        /// <summary>
        /// company_id, is_deleted and the create_* columns are not in SET, so an update keeps their
        /// stored values.
        /// </summary>
        public override string updateSql
        {
            get
            {
                // The last_update and last_user values put on data in UpsertRewardType are in
                // this SET list, so they are stored on update.
                return @"UPDATE mywallet_reward_type 
                            SET title=:title, description=:description, reward_type_group_id=:reward_type_group_id, comment=:comment, from_date=:from_date, to_date=:to_date, last_update=:last_update, last_user=:last_user
                         WHERE id=:id
                            RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_group_id, comment, from_date, to_date;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // A hard delete by id; the Delete methods below only set is_deleted.
                return "DELETE FROM mywallet_reward_type WHERE id=:id;";
            }
        }

        #endregion SQL

        #region --Methods--

        /// <summary>
        /// Upserts the reward type.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="personID">The person identifier.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public RewardTypeDetail UpsertRewardType(RewardTypeDetail data, int personID, int companyID)
        {
            RewardType reward = new RewardType();

            // An id of 0 inserts; any other id, negative included, updates, and the assignments
            // change the caller's object too.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;


                reward = new RewardType(data);
                reward = Insert(reward);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                reward = new RewardType(data);
                reward = Update(reward);
            }

            // Built from the entity that Insert or Update returned.
            return new RewardTypeDetail(reward);
        }

        /// <summary>
        /// Deletes the reward type.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int DeleteRewardType(int id)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // Flags one mywallet_reward_type row by its own id.
                query = string.Format(@"UPDATE mywallet_reward_type SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }
            return id;
        }

        /// <summary>
        /// Deletes the reward type header.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int DeleteRewardTypeHeader(int id)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // Flags one row of mywallet_reward_type_header, a different table from the one the
                // SQL properties use; the header's detail rows are flagged separately by
                // DeleteRewardTypeDetail.
                query = string.Format(@"UPDATE mywallet_reward_type_header SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }
            return id;
        }

        /// <summary>
        /// Deletes the reward type detail.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int DeleteRewardTypeDetail(int id)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // Matches mywallet_reward_type_header_id, so the id is a header id and every
                // detail row of that header is flagged in one call.
                query = string.Format(@"UPDATE mywallet_reward_type_detail SET is_deleted = true WHERE mywallet_reward_type_header_id = {0};", id);
                ExecuteQuery(query);
            }
            return id;
        }

        /// <summary>
        /// Deletes a single reward type detail.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int DeleteRewardTypeSingleDetail(int id)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // Matches the detail row's own id, so only one row is flagged, unlike
                // DeleteRewardTypeDetail.
                query = string.Format(@"UPDATE mywallet_reward_type_detail SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }
            return id;
        }

        /// <summary>
        /// Deletes the reward type attachment.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int DeleteRewardTypeAttachment(int id)
        {
            string query = string.Empty;

            if (id != 0)
            {
                // Flags one attachment row by its id.
                query = string.Format(@"UPDATE mywallet_reward_type_attachment SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }
            return id;
        }

        ///<summary>
        ///Gets the reward type by pricelistmodule.
        ///</summary>
        ///<param name="username">The username.</param>
        ///<returns></returns>
        public List<RewardTypeDetail> GetRewardtypeByPricelistmodule(string username)
        {
            string Query = string.Empty;
            // Single quotes are doubled to keep the text inside the literal, and null becomes
            // empty, which makes the pattern '%%' and matches every non-deleted header.
            username = (username ?? string.Empty).Replace("'", "''");

            // lower() on both sides makes the match case-insensitive, e.g. "gold" finds "Gold
            // Points"; header rows are read, with id returned as Reward_type_id and title as
            // titlename.
            Query = Query = string.Format(@"select id as Reward_type_id,title as titlename from mywallet_reward_type_header where is_deleted = false and lower(title)like lower('%{0}%') order by id asc;", username);

            return QueryContext<RewardTypeDetail>(Query).ToList();
        }

        /// <summary>
        /// Gets the reward type list.
        /// </summary>
        /// <param name="company_id">The company identifier.</param>
        /// <returns></returns>
        public List<Generic_DropdownList> GetRewardTypeList(int company_id)
        {
            List<Generic_DropdownList> reward_type_list = new List<Generic_DropdownList>();
            // Reads mywallet_reward_type_header, so the dropdown values are header ids; only this
            // company's non-deleted headers are listed, in no set order.
            string Query = string.Format(@"SELECT id,title FROM mywallet_reward_type_header WHERE company_id = {0} and is_deleted = false;", company_id);

            foreach (var item in QueryContext<RewardTypeDetail>(Query).ToList())
            {
                reward_type_list.Add(new Generic_DropdownList
                {
                    value = item.id,
                    text = item.title
                });
            }
            return reward_type_list;
        }


        /// <summary>
        /// Gets the reward type list for a product.
        /// </summary>
        /// <param name="company_id">The company identifier.</param>
        /// <param name="productid">The product identifier.</param>
        /// <returns></returns>
        public List<Generic_DropdownList> GetRewardTypeListByProductID(int company_id, int productid)
        {
            List<Generic_DropdownList> reward_type_list = new List<Generic_DropdownList>();
            // Both the reward type and its price row must be non-deleted, and a reward type with
            // no price row for the product is left out; with no DISTINCT, a type appears once per
            // matching price row.
            string Query = string.Format(@"SELECT mywallet_reward_type.id,mywallet_reward_type.title FROM mywallet_reward_type 
                                            inner join mywallet_product_redemption_price on mywallet_product_redemption_price.rewardtype_id = mywallet_reward_type.id 
                                            WHERE mywallet_reward_type.company_id = {0} and mywallet_reward_type.is_deleted = false and product_id = {1} 
                                            and mywallet_product_redemption_price.is_deleted = false;", company_id,productid);

            foreach (var item in QueryContext<RewardTypeDetail>(Query).ToList())
            {
                reward_type_list.Add(new Generic_DropdownList
                {
                    value = item.id,
                    text = item.title
                });
            }
            // An empty result gives an empty list.
            return reward_type_list;
        }
        #endregion
    }
}
