/*
 * Manages redemption headers, the parent records whose lines live in mywallet_redemption_detail.
 * UpsertRedemptionHeader stamps audit fields and hands an entity copy to the base Insert or
 * Update, which use the parameterised templates. Before an update, it loads the header through
 * GetRedemptionlistdata to confirm it belongs to the calling company. GetRedemptionlistIds
 * searches item titles and returns the ids of headers whose detail lines use matching items.
 * Deletion flags is_deleted instead of removing the row.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Redemption;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Redemption
{
    public class RedemptionHeaderRepository : DapperRepository<RedemptionHeader>
    {
        public RedemptionHeaderRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }
        public RedemptionHeaderRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                // The brace tokens have to be replaced before this is runnable SQL.
                return
                    @"SELECT	* FROM mywallet_redemption_header {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_redemption_header {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // is_store, is_marketplace and default_redeem are bound from the entity; the two
                // timestamps come from now().
                return @"INSERT INTO mywallet_redemption_header(title,comment,description,is_store,is_marketplace,is_active,default_redeem,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:comment,:description,:is_store,:is_marketplace,:is_active,:default_redeem,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,comment,description,is_store,is_marketplace,is_active,default_redeem,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // company_id, create_user and is_deleted are not in the SET list, so an update
                // cannot move a header to another company or clear its deletion flag.
                return @"UPDATE mywallet_redemption_header 
                            SET title=:title, comment=:comment, description=:description,is_store=:is_store,is_marketplace=:is_marketplace,is_active=:is_active,default_redeem=:default_redeem,last_update =:last_update,last_user =:last_user
                         WHERE id=:id
                           RETURNING id,title,comment,description,is_store,is_marketplace,is_active,default_redeem,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mywallet_redemption_header WHERE id=:id;";
            }
        }
        public RedemptionHeader_Detail UpsertRedemptionHeader(RedemptionHeader_Detail data, int personID, int companyID)
        {
            var detail = new RedemptionHeader();
            // Id 0 inserts under companyID, with personID as creator and editor; data itself also
            // receives these values.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                detail = new RedemptionHeader(data);
                detail = this.Insert(detail);
            }
            else
            {
                // Ownership check: if there is no row with this id under companyID, or the lookup
                // fails, the method returns null and nothing is written.
                if (GetRedemptionlistdata(data.id, companyID) == null)
                    return null;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detail = new RedemptionHeader(data);
                detail = this.Update(detail);
            }

            // Wraps the entity that Insert or Update returned.
            return new RedemptionHeader_Detail(detail);
        }

        public int DeleteRedemptionHeader(int id)
        {
            var query = string.Empty;
            // Id 0 runs nothing; the id is returned whether or not a row was flagged.
            if (id != 0)
            {
                query = string.Format(@"UPDATE mywallet_redemption_header SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }

            return id;
        }
        public RedemptionHeader_Detail GetRedemptionlistdata(int id, int companyID)
        {
            try
            {
                var query = string.Empty;
                var result = new RedemptionHeader_Detail();
                // For an id of 0 or less, no query runs and a new empty RedemptionHeader_Detail is
                // returned rather than null. With a positive id, null means there is no header
                // with that id under this company.
                if (id > 0)
                {
                    query = "SELECT c.* FROM mywallet_redemption_header c WHERE id = " + id + " AND c.company_id = " + companyID;
                    result = QueryContext<RedemptionHeader_Detail>(query).FirstOrDefault();
                }
                return result;
            }
            catch (Exception e)
            {
                // Any error is logged and null is returned.
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:RedemptionHeaderRepository:GetRedemptionlistdata", "id: " + id);
                return null;
            }
        }
        public List<ItemId> GetRedemptionlistIds(string item, int companyID)
        {
            try
            {
                var query = string.Empty;
                var result = new List<ItemId>();
                // A null term returns an empty list. An empty string still runs, and '%%' matches
                // every non-null title of the company's items.
                if (item != null)
                {

                    // Both the item and the detail line must carry companyID. The term is compared
                    // case-insensitively as a substring of title or item_full_title, e.g. cup
                    // matches Coffee Cup. EscapeSql only doubles quotes, so % or _ in the term
                    // still act as LIKE wildcards. DISTINCT returns each header id once, even when
                    // several of its lines match.
                    query = string.Format(@"Select distinct r.redemption_header_id as id from marketplace_item_master mim JOIN mywallet_redemption_detail r ON mim.id = r.item_id where mim.company_id={1} and  r.company_id ={1} and (lower(mim.title)like lower('%{0}%') or lower(mim.item_full_title)like lower('%{0}%')) ;", EscapeSql(item),companyID);
                    result = QueryContext<ItemId>(query).ToList();
                }
                return result;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:RedemptionHeaderRepository:GetRedemptionlistIds", "id: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Doubles single quotes, e.g. it's becomes it''s, so the term fits inside the quoted LIKE
        /// pattern; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
