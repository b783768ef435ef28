/*
 * Stores reward type detail rows, each tied to a header through mywallet_reward_type_header_id and
 * holding a from/to date range with weight_vs_money and mandatory_equiv values.
 * UpsertRewardTypeDetail stamps audit fields and picks Insert or Update by id. Detail lists one
 * header's non-deleted rows. Its sort column and direction come from the caller and are checked
 * before they are placed into the SQL text.
 */
using SynoTo.Data.Dapper;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELMELIN.Data.Repositories.Classes.MyWallet
{
    public class RewardTypeDetailRepository: DapperRepository<RewardTypeDet>
    {
        #region Constructor

        public RewardTypeDetailRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public RewardTypeDetailRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }
        #endregion Constructor

        #region SQL

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mywallet_reward_type_detail {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_reward_type_detail {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), so the DateTime.Now values
                // UpsertRewardTypeDetail sets for them are not stored.
                return @"INSERT INTO mywallet_reward_type_detail(mywallet_reward_type_header_id,from_date,to_date,weight_vs_money,mandatory_equiv,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:mywallet_reward_type_header_id,:from_date,:to_date,:weight_vs_money,:mandatory_equiv,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,mywallet_reward_type_header_id,from_date,to_date,weight_vs_money,mandatory_equiv,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            // last_update is set by now() in SET, so the DateTime.Now put on data by
            // UpsertRewardTypeDetail is not stored; company_id, is_deleted and the create_*
            // columns keep their values.
            get
            {
                // RETURNING gives back every column, so the object from Update and the result of
                // UpsertRewardTypeDetail carry the saved data.
                return @"UPDATE mywallet_reward_type_detail 
                            SET mywallet_reward_type_header_id=:mywallet_reward_type_header_id,
                                from_date=:from_date,
                                to_date=:to_date,
                                weight_vs_money=:weight_vs_money,
                                mandatory_equiv=:mandatory_equiv,
                                last_user=:last_user,
                                last_update=now()
                         WHERE id=:id
                            RETURNING id,mywallet_reward_type_header_id,from_date,to_date,weight_vs_money,mandatory_equiv,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // A hard delete by id; the soft deletes for this table are DeleteRewardTypeDetail
                // and DeleteRewardTypeSingleDetail in RewardTypeRepository.
                return "DELETE FROM mywallet_reward_type_detail WHERE id=:id;";
            }
        }

        #endregion SQL

        #region --Methods--

        /// <summary>
        /// Upserts the reward type detail.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="personID">The person identifier.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <returns></returns>
        public RewardTypeDetDetail UpsertRewardTypeDetail(RewardTypeDetDetail data, int personID, int companyID)
        {
            RewardTypeDet rewarddet = new RewardTypeDet();

            // An id of 0 inserts and any other id updates; the audit assignments change the
            // caller's object as well.
            if (data.id == 0)
            {

                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;


                rewarddet = new RewardTypeDet(data);
                rewarddet = Insert(rewarddet);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                rewarddet = new RewardTypeDet(data);
                rewarddet = Update(rewarddet);
            }

            // Built from the entity that Insert or Update returned.
            return new RewardTypeDetDetail(rewarddet);
        }

        /// <summary>
        /// Details the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="orderby">The orderby.</param>
        /// <param name="orderbycolumn">The orderbycolumn.</param>
        /// <returns></returns>
        public List<RewardTypeDet> Detail(int id, string orderby, string orderbycolumn)
        {
            // The column name goes into the SQL unquoted, so only letters, digits, underscores and
            // dots are let through; anything else, null or empty falls back to "id", e.g.
            // "from_date" is kept while "from date" becomes "id".
            if (string.IsNullOrEmpty(orderbycolumn) || !Regex.IsMatch(orderbycolumn, @"^[A-Za-z0-9_\.]+$"))
            {
                orderbycolumn = "id";
            }
            // Only "desc", in any letter case, stays descending; null or any other text becomes
            // "asc".
            orderby = string.Equals(orderby, "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
            // {2} is the column and {1} the direction, the reverse of the argument order; e.g. id
            // 3, "DESC" and "to_date" give ... mywallet_reward_type_header_id = 3 order by to_date
            // desc.
            string Query = string.Format(@"SELECT id, from_date, to_date, mywallet_reward_type_header_id, mandatory_equiv, weight_vs_money from mywallet_reward_type_detail where is_deleted = false and mywallet_reward_type_header_id = {0} order by {2} {1};", id, orderby, orderbycolumn);
            return QueryContext<RewardTypeDet>(Query).ToList();
        }
        #endregion
    }
}
