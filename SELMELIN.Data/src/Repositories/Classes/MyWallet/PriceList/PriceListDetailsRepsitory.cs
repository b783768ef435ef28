/*
 * Reads and writes price list detail rows in mywallet_pricelists_detail, each tying an item, a
 * reward type and a date range to a price list header. The SQL properties supply the statement
 * text for the base repository's Insert and Update. UpsertpricelistDetail picks one of those two
 * calls by id and wraps the returned entity back into a PriceListDetail_Detail. The lookup methods
 * paste ids and dates into SQL text and run it through QueryContext. All of them except GetAll
 * catch exceptions, log them through ErrorHandler and return null.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.PriceList;
using SELMELIN.Utilities;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.PriceList
{
    public class PriceListDetailsRepsitory : DapperRepository<PriceListDetail>
    {
        public PriceListDetailsRepsitory(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public PriceListDetailsRepsitory(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                // The brace tokens are not SQL; they stay in the text for the code that uses
                // selectSql to replace with a filter, an ordering and paging.
                return "SELECT	* FROM mywallet_pricelists_detail {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_pricelists_detail {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database's now(), so the times
                // UpsertpricelistDetail sets on data are not the ones stored. RETURNING hands back
                // the stored row, including its new id.
                return @"INSERT INTO mywallet_pricelists_detail(pricelist_header_id,comment,create_date,create_user,last_update,last_user,company_id,is_deleted,Item_ID,date_from,date_to,Reward_type_id,price_list_value,initial_price,reward_value,isactive)
				VALUES (:pricelist_header_id,:comment,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:Item_ID,:date_from,:date_to,:Reward_type_id,:price_list_value,:initial_price,:reward_value,:isactive)
                        RETURNING id,pricelist_header_id,comment,create_date,create_user,last_update,last_user,company_id,is_deleted,Item_ID,date_from,date_to,Reward_type_id,price_list_value,initial_price,reward_value,isactive;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Header, item, company, creator and is_deleted are not in the SET list, so an
                // update keeps their stored values. Unlike the insert, last_update here takes the
                // caller's value rather than now().
                return @"UPDATE mywallet_pricelists_detail 
                            SET date_from=:date_from, comment=:comment ,last_update =:last_update,last_user =:last_user,date_to=:date_to,Reward_type_id=:Reward_type_id,price_list_value=:price_list_value,reward_value=:reward_value,initial_price=:initial_price,isactive=:isactive
                         WHERE id=:id
                            RETURNING id,pricelist_header_id,comment,create_date,create_user,last_update,last_user,company_id,is_deleted,Item_ID,date_from,date_to,Reward_type_id,price_list_value,initial_price,reward_value,isactive;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mywallet_pricelists_detail WHERE id=:id;";
            }
        }
        /// <summary>
        /// An id of 0 means a new row: company, creator, both timestamps, is_deleted = false and
        /// isactive = true are stamped onto data before Insert. Any other id goes to Update with
        /// only last_update and last_user stamped. data is changed in place, and the result is
        /// rebuilt from the entity that Insert or Update returns.
        /// </summary>
        public PriceListDetail_Detail UpsertpricelistDetail(PriceListDetail_Detail data, int personID, int companyID)
        {
            PriceListDetail query = new PriceListDetail();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                data.isactive = true;
                query = new PriceListDetail(data);
                query = Insert(query);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                query = new PriceListDetail(data);
                query = Update(query);
            }
            return new PriceListDetail_Detail(query);
        }
        /// <summary>
        /// This is a soft delete, unlike deleteSql: it only sets is_deleted, which the list queries
        /// below filter on. An id of 0 is skipped, and the id comes back whether or not a row
        /// matched.
        /// </summary>
        public int DeletePriceListDetails(int id)
        {
            var deleteQuery = string.Empty;
            if (id != 0)
            {
                deleteQuery = string.Format("UPDATE mywallet_pricelists_detail SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(deleteQuery);
            }
            return id;
        }

        /// <summary>
        /// The header repository is built on this repository's own DapperContext, with "id" as its
        /// key column.
        /// </summary>
        public List<Generic_DropdownList> GetPriceListDetailsList(int company_id)
        {
            // The company's price lists, as the header repository lists them.
            return new PriceListHeaderRepository(context, "id").GetPriceListHeaderList(company_id);
        }
        /// <summary>
        /// A non-positive id gives an empty object, an id with no row gives null, and an exception
        /// is logged and gives null, so callers must handle all three.
        /// </summary>
        public PriceListDetail_Detail GetEntries(int id, int companyID)
        {
            try
            {
                var query = new PriceListDetail_Detail();
                if (id > 0)
                {
                    var qry = "SELECT c.* FROM mywallet_pricelists_detail c WHERE id = " + id;
                    query = QueryContext<PriceListDetail_Detail>(qry).FirstOrDefault();
                }
                return query;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListDetailsRepsitory:GetEntries", "id: " + id);
                return null;
            }
        }
        /// <summary>
        /// Lists the header's non-deleted details together with the reward type title and the item
        /// title (as itemname). The LEFT JOINs keep a row whose reward type or item is missing,
        /// with those names null. A non-positive id gives an empty list.
        /// </summary>
        public List<PriceListDetail_Detail> GetPricelistDetails(int id, int companyID)
        {
            try
            {

                var query = new List<PriceListDetail_Detail>();
                if (id > 0)
                {
                    var qry = "SELECT c.pricelist_header_id,c.comment,c.create_date,c.create_user,c.last_update,c.last_user,c.company_id,c.is_deleted,c.Item_ID,c.date_from,c.date_to,c.Reward_type_id,c.price_list_value,c.reward_value,c.initial_price,c.isactive,mrth.title,c.id , marketplace_item.title AS itemname FROM mywallet_pricelists_detail c LEFT JOIN mywallet_reward_type_header mrth ON mrth.id = c.Reward_type_id LEFT JOIN marketplace_item_master marketplace_item ON marketplace_item.id = c.item_id WHERE  c.is_deleted = false and pricelist_header_id = " + id;
                    query = QueryContext<PriceListDetail_Detail>(qry).ToList();
                }
                return query;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListDetailsRepsitory:GetRule", "id: " + id);
                return null;
            }
        }
        /// <summary>
        /// Runs the same query as GetPricelistDetails, with cat_setting_id as the header id. There
        /// is no positive-id guard and no catch, so a failing query throws to the caller.
        /// </summary>
        public List<PriceListDetail_Detail> GetAll(int cat_setting_id, string sortby, string order)
        {
            var query = new List<PriceListDetail_Detail>();
            var qry = "SELECT c.pricelist_header_id,c.comment,c.create_date,c.create_user,c.last_update,c.last_user,c.company_id,c.is_deleted,c.Item_ID,c.date_from,c.date_to,c.Reward_type_id,c.price_list_value,c.reward_value,c.initial_price,c.isactive,mrth.title,c.id , marketplace_item.title AS itemname FROM mywallet_pricelists_detail c LEFT JOIN mywallet_reward_type_header mrth ON mrth.id = c.Reward_type_id LEFT JOIN marketplace_item_master marketplace_item ON marketplace_item.id = c.item_id WHERE  c.is_deleted = false and pricelist_header_id = " + cat_setting_id;
            return QueryContext<PriceListDetail_Detail>(qry).ToList();
        }
        /// <summary>
        /// With no ORDER BY, when several reward type detail rows share the header, which one
        /// FirstOrDefault takes is up to the database.
        /// </summary>
        public RewardTypeDetDetail GetrewardtypedetailsBytodatefromdate(int id)
        {
            try
            {
                var query = new RewardTypeDetDetail();
                if (id > 0)
                {
                    var qry = "SELECT c.from_date,c.to_date FROM mywallet_reward_type_detail c WHERE mywallet_reward_type_header_id = " + id;
                    query = QueryContext<RewardTypeDetDetail>(qry).FirstOrDefault();
                }
                return query;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListDetailsRepsitory:GetrewardtypedetailsBytodatefromdate", "id: " + id);
                return null;
            }
        }
        /// <summary>
        /// Takes todate before fromdate. It looks for a non-deleted row whose range covers the
        /// requested one: from_date on or before fromdate and to_date on or after todate.
        /// </summary>
        public RewardTypeDetDetail GetrewardBytodatefromdate(int id, DateTime todate, DateTime fromdate)
        {
            try
            {
                // The format pads the month but not the day, so day 9 of month 3 gives yyyy/03/9.
                // In .NET the '/' becomes the current culture's date separator. The fallback below
                // compares strings built with this same format.
                string from_date = fromdate.ToString("yyyy/MM/d");
                string to_date = todate.ToString("yyyy/MM/d");
                var query = new RewardTypeDetDetail();
                if (id > 0)
                {
                    var qry = "SELECT c.from_date,c.to_date FROM mywallet_reward_type_detail c WHERE is_deleted = false and from_date <= '" + from_date + "' and to_date >= '" + to_date + "' and mywallet_reward_type_header_id = " + id;
                    query = QueryContext<RewardTypeDetDetail>(qry).FirstOrDefault();
                    // If no row covers the range, the first non-deleted row of the header is
                    // accepted only when both of its formatted bounds equal the requested ones
                    // exactly; otherwise the result stays null. If the header has no non-deleted
                    // rows, query1 is null and the catch logs and returns null.
                    if (query == null)
                    {
                        var qry2 = "SELECT c.from_date,c.to_date FROM mywallet_reward_type_detail c WHERE is_deleted = false  and mywallet_reward_type_header_id = " + id;
                        var query1 = QueryContext<RewardTypeDetDetail>(qry2).FirstOrDefault();
                        string fd = query1.from_date.ToString("yyyy/MM/d");
                        string td = query1.to_date.ToString("yyyy/MM/d");
                        if (fd == from_date && td == to_date)
                        {
                            query = query1;
                        }
                    }
                }
                return query;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListDetailsRepsitory:GetrewardtypedetailsBytodatefromdate", "id: " + id);
                return null;
            }
        }
        /// <summary>
        /// Finds non-deleted rows under the same header with the same item and exactly the same
        /// date_from and date_to, so a caller can see whether an identical entry already exists. A
        /// non-positive item id gives an empty list.
        /// </summary>
        public List<PriceListDetail_Detail> GetpricelistBysamedata(int itemid, DateTime datefrom, DateTime dateto, int headerid)
        {
            try
            {
                var query = new List<PriceListDetail_Detail>();
                string fromdate = datefrom.ToString("yyyy/MM/d");
                string todate = dateto.ToString("yyyy/MM/d");
                if (itemid > 0)
                {
                    var qry = "SELECT c.* FROM mywallet_pricelists_detail c WHERE c.is_deleted = false and item_id = " + itemid + "  and    date_from = '" + fromdate + "' and date_to = '" + todate + "'   and pricelist_header_id =" + headerid;
                    query = QueryContext<PriceListDetail_Detail>(qry).ToList();
                }
                return query;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListDetailsRepsitory:GetpricelistBysamedata", "id: " + itemid);
                return null;
            }
        }
        /// <summary>
        /// Only the exact, case-sensitive string "Store" limits the read to store_price_value. Any
        /// other type, null included, also reads marketplace_price_value. A missing or deleted item
        /// gives null.
        /// </summary>
        public PriceListDetail_Detail Getprice(int id, string type)
        {
            try
            {
                var query = new PriceListDetail_Detail();
                if (id > 0)
                {
                    if (type == "Store")
                    {
                        var qry = "SELECT store_price_value FROM marketplace_item_master c WHERE c.is_deleted = false and id = " + id;
                        query = QueryContext<PriceListDetail_Detail>(qry).FirstOrDefault();
                    }
                    else
                    {
                        var qry = "SELECT store_price_value,marketplace_price_value FROM marketplace_item_master c WHERE c.is_deleted = false and id = " + id;
                        query = QueryContext<PriceListDetail_Detail>(qry).FirstOrDefault();
                    }
                }
                return query;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListDetailsRepsitory:Getprice", "id: " + id);
                return null;
            }
        }
        /// <summary>
        /// With no WHERE clause, this clears default_price on every header row for every company.
        /// It returns true whenever ExecuteQuery does not throw.
        /// </summary>
        public bool StatusUpdate()
        {
            var updateQuery = string.Empty;
            updateQuery = string.Format("UPDATE mywallet_pricelists_header SET default_price = false ;");
            ExecuteQuery(updateQuery);
            return true;
        }
    }
}
