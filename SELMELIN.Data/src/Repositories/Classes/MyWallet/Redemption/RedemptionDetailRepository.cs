/*
 * Manages the detail lines of a redemption setup: each line ties an item and a reward type to a
 * redemption header over a date range, with a required reward value. UpsertRedemptiontDetail
 * stamps audit fields on the incoming object and passes an entity copy to the base Insert or
 * Update, so the parameterised templates below do the writing. The read methods either join reward
 * type and item titles for display, or look for lines with the same item, dates and header.
 * Deletion only sets is_deleted, and each hand-written read skips flagged lines.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Redemption;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
namespace SELMELIN.Data.Repositories.Classes.MyWallet.Redemption
{
    public class RedemptionDetailRepository : DapperRepository<RedemptionDetail>
    {
        public RedemptionDetailRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }
        public RedemptionDetailRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                // Reads the raw table, flagged lines included, unless the where token filters them
                // out.
                return
                    @"SELECT	* FROM mywallet_redemption_detail {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_redemption_detail {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // create_date and last_update are set by now(), so the values stamped for those
                // two in UpsertRedemptiontDetail are not used by this statement.
                return @"INSERT INTO mywallet_redemption_detail(redemption_header_id,item_id,date_from,date_to,reward_type_id,comment,is_active,reward_value_required,create_date,create_user,last_update,last_user,company_id,is_deleted)
				VALUES (:redemption_header_id,:item_id,:date_from,:date_to,:reward_type_id,:comment,:is_active,:reward_value_required,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,redemption_header_id,item_id,date_from,date_to,reward_type_id,comment,is_active,reward_value_required,create_date,create_user,last_update,last_user,company_id,is_deleted";
            }
        }
        public override string updateSql
        {
            get
            {
                // Header, item, reward type and company stay as inserted. Only the date range,
                // comment, active flag, required value and last-change columns change, and
                // last_update comes from the bound value rather than from now().
                return @"UPDATE mywallet_redemption_detail 
                            SET date_from=:date_from, date_to=:date_to, comment=:comment, is_active=:is_active, reward_value_required=:reward_value_required, last_update =:last_update, last_user =:last_user
                         WHERE id=:id
                            RETURNING id,redemption_header_id,item_id,date_from,date_to,reward_type_id,comment,is_active,reward_value_required,create_date,create_user,last_update,last_user,company_id,is_deleted";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Hard delete; DeleteRedemptionDetails only flags the line.
                return "DELETE FROM mywallet_redemption_detail WHERE id=:id;";
            }
        }
        public RedemptionDetail_Detail UpsertRedemptiontDetail(RedemptionDetail_Detail data, int personID, int companyID)
        {
            var detail = new RedemptionDetail();
            // For id 0, the audit fields and companyID are written onto data before the copy is
            // made, so the caller's object is changed as well. is_deleted is forced to false.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                detail = new RedemptionDetail(data);
                detail = this.Insert(detail);
            }
            else
            {
                // Existing lines keep their stored creator; only last_update and last_user are
                // refreshed before the update.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detail = new RedemptionDetail(data);
                detail = this.Update(detail);
            }

            // The result is rebuilt from the entity that Insert or Update returned.
            return new RedemptionDetail_Detail(detail);
        }
        public int DeleteRedemptionDetails(int id)
        {
            var query = string.Empty;
            // Id 0 skips the statement; the id is returned whether or not a line was flagged.
            if (id != 0)
            {
                query = string.Format(@"UPDATE mywallet_redemption_detail SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }

            return id;
        }
        public List<RedemptionDetail_Detail> GetRedemptionDetails(int id, int companyID)
        {
            try
            {
                var query = string.Empty;
                var result = new List<RedemptionDetail_Detail>();
                // A header id of 0 or less returns an empty list without querying. The LEFT JOINs
                // keep a line whose reward type or item row is missing; in that case title or
                // itemname is null.
                if (id > 0)
                {
                    query = "SELECT c.redemption_header_id,c.comment,c.create_date,"
                         + "c.create_user,c.last_update,c.last_user,c.company_id,"
                         + "c.is_deleted,c.item_id,c.date_from,c.date_to,c.reward_type_id,c.reward_value_required,"
                         + "c.is_active,mrth.title,c.id , marketplace_item.title AS itemname";
                    query += " FROM mywallet_redemption_detail c LEFT JOIN mywallet_reward_type_header mrth ON mrth.id = c.reward_type_id LEFT JOIN marketplace_item_master marketplace_item ON marketplace_item.id = c.item_id WHERE  c.is_deleted = false and redemption_header_id = " + id;
                    result = QueryContext<RedemptionDetail_Detail>(query).ToList();
                }

                return result;
            }
            catch (Exception e)
            {
                // Any error is logged and null is returned, so callers must tell null apart from
                // an empty list.
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:RedemptionDetailRepository:GetRedemptionDetails", "id: " + id);
                return null;
            }
        }
        public List<RedemptionDetail_Detail> GetRedemptionBySameData(int itemid, DateTime datefrom, DateTime dateto, int headerid)
        {
            try
            {
                var query = string.Empty;
                var result = new List<RedemptionDetail_Detail>();
                // Only the date part is kept, and the d format writes the day without a leading
                // zero, so the fifth of a month appears as 5. Time of day is dropped before the
                // equality test.
                var date_from = datefrom.ToString("yyyy/MM/d");
                var date_to = dateto.ToString("yyyy/MM/d");
                // An itemid of 0 or less returns an empty list. A match needs the same item,
                // exactly the same start and end dates, and the same header, so a non-empty result
                // means such a line already exists under that header.
                if (itemid > 0)
                {
                    query = "SELECT c.* FROM mywallet_redemption_detail c WHERE c.is_deleted = false and item_id = " + itemid + "  and date_from = '"+ date_from + "' and date_to = '"+ date_to + "'   and redemption_header_id ="+headerid;
                    result = QueryContext<RedemptionDetail_Detail>(query).ToList();
                }

                return result;
            }
            catch (Exception e)
            {
                // The log records only the item id; null is returned on any error.
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:RedemptionDetailRepository:GetRedemptionBySameData", "id: " + itemid);
                return null;
            }
        }
        public List<RedemptionDetail_Detail> GetAll( int cat_setting_id, string sortby, string order)
        {
                // Same columns and joins as GetRedemptionDetails, with cat_setting_id used as the
                // header id. There is no id check and no error handling, so failures reach the
                // caller.
                var query = "SELECT c.redemption_header_id,c.comment,c.create_date,"
                     + "c.create_user,c.last_update,c.last_user,c.company_id,"
                     + "c.is_deleted,c.item_id,c.date_from,c.date_to,c.reward_type_id,c.reward_value_required,"
                     + "c.is_active,mrth.title,c.id , marketplace_item.title AS itemname";
                query += " FROM mywallet_redemption_detail c LEFT JOIN mywallet_reward_type_header mrth ON mrth.id = c.reward_type_id LEFT JOIN marketplace_item_master marketplace_item ON marketplace_item.id = c.item_id WHERE  c.is_deleted = false and redemption_header_id = " +cat_setting_id ;
            return QueryContext<RedemptionDetail_Detail>(query).ToList();
        }

    }
}
