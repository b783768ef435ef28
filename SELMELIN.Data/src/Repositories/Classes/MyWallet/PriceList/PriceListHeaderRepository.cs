/*
 * Stores and reads price list headers, the rows that detail and role rows point to through
 * pricelist_header_id. Upsertpricelistheader inserts when the id is 0 and updates otherwise, and
 * DeletePriceListHeader only sets is_deleted. The read methods build dropdown entries, load one
 * header, and search item titles to find which headers price a matching item.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.PriceList;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.PriceList
{
    public class PriceListHeaderRepository : DapperRepository<PriceListHeader>
    {
        public PriceListHeaderRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public PriceListHeaderRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                // Reads go through mywallet_pricelists_header_view, while countSql counts the base
                // table, so both must agree on the filter columns used in {where}.
                return "SELECT	* FROM mywallet_pricelists_header_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_pricelists_header {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // The timestamps come from now(), and IsActive and default_price are taken as
                // given by the caller.
                return @"INSERT INTO mywallet_pricelists_header(pricelist_description,comment,create_date,create_user,last_update,last_user,company_id,is_deleted,store,marketplace,IsActive,Item_ID,title,default_price)
						VALUES (:pricelist_description,:comment,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:store,:marketplace,:IsActive,:Item_ID,:title,:default_price)
                        RETURNING id,pricelist_description,comment,create_date,create_user,Item_ID,last_update,last_user,company_id,is_deleted,store,marketplace,IsActive,title,default_price;";
            }
        }
        public override string updateSql
        {
            get
            {
                // company_id, the creator fields and is_deleted are not in the SET list, so they
                // cannot change through an update.
                return @"UPDATE mywallet_pricelists_header 
                            SET pricelist_description=:pricelist_description, comment=:comment ,last_update =:last_update,last_user =:last_user,marketplace=:marketplace,store=:store,IsActive=:IsActive,Item_ID=:Item_ID,title=:title,default_price=:default_price
                         WHERE id=:id
                            RETURNING id,pricelist_description,Item_ID,comment,create_date,create_user,last_update,last_user,company_id,is_deleted,store,marketplace,IsActive,title,default_price;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mywallet_pricelists_header WHERE id=:id;";
            }
        }
        /// <summary>
        /// An id of 0 stamps company, creator, timestamps and is_deleted = false before Insert. Any
        /// other id stamps only last_update and last_user before Update. IsActive is not defaulted
        /// and comes from data as is.
        /// </summary>
        public PriceListHeader_Detail Upsertpricelistheader(PriceListHeader_Detail data, int personID, int companyID)
        {
            PriceListHeader result = new PriceListHeader();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                result = new PriceListHeader(data);
                result = Insert(result);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new PriceListHeader(data);
                result = Update(result);
            }
            return new PriceListHeader_Detail(result);
        }
        /// <summary>
        /// Sets is_deleted on the header row only; its detail and role rows are not flagged here.
        /// An id of 0 is skipped.
        /// </summary>
        public int DeletePriceListHeader(int id)
        {
            var deleteQuery = string.Empty;
            if (id != 0)
            {
                deleteQuery = string.Format("UPDATE mywallet_pricelists_header SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(deleteQuery);
            }
            return id;
        }

        /// <summary>
        /// Each non-deleted header of the company becomes one entry, with the id as value and
        /// pricelist_description as text. target_type is selected but not used in the mapping.
        /// </summary>
        public List<Generic_DropdownList> GetPriceListHeaderList(int company_id)
        {
            var itemlist = new List<Generic_DropdownList>();
            var qry = string.Format("SELECT id,target_type,pricelist_description FROM mywallet_pricelists_header WHERE company_id = {0} and is_deleted = false;", company_id);
            var pricelistList = QueryContext<PriceListHeader_Detail>(qry).ToList();
            foreach (var item in pricelistList)
            {
                itemlist.Add(new Generic_DropdownList() { value = item.id, text = item.pricelist_description });
            }
            return itemlist;
        }
        /// <summary>
        /// A non-positive id gives an empty object, no row gives null, and an exception is logged
        /// and gives null.
        /// </summary>
        public PriceListHeader_Detail GetPricelistdata(int id, int companyID)
        {
            try
            {
                var result = new PriceListHeader_Detail();
                if (id > 0)
                {
                    var qry = "SELECT c.* FROM mywallet_pricelists_header c WHERE id = " + id;
                    result = QueryContext<PriceListHeader_Detail>(qry).FirstOrDefault();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListHeaderRepository:GetPricelistdata", "id: " + id);
                return null;
            }
        }

        /// <summary>
        /// Single quotes are doubled before the text goes into the pattern, so o'b becomes %o''b%,
        /// and any % or _ typed still works as a LIKE wildcard. Both sides are lowercased for a
        /// case-insensitive substring match on title or item_full_title. The item and the detail
        /// row must both belong to companyID. DISTINCT gives each header id once, and a null item
        /// gives an empty list.
        /// </summary>
        public List<itemid> GetPricelistid(string item, int companyID)
        {
            try
            {
                var result = new List<itemid>();
                if (item != null)
                {
                    var qry = string.Format("Select distinct r.pricelist_header_id as id from marketplace_item_master mim JOIN mywallet_pricelists_detail r ON mim.id = r.item_id where mim.company_id={1} and  r.company_id ={1} and (lower(mim.title)like lower('%{0}%') or lower(mim.item_full_title)like lower('%{0}%')) ;", item.Replace("'", "''"), companyID);
                    result = QueryContext<itemid>(qry).ToList();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListHeaderRepository:GetPricelistid", "id: " + companyID);
                return null;
            }
        }
    }
}
