using System;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.PoiMember;

namespace SELMELIN.Data.Repositories.Classes.PoiMember
{
    /// <summary>
    /// The prices of the items a point of interest offers, each valid from date_from to date_to.
    /// Deletes are soft, setting is_deleted.
    /// </summary>
    public class PoiPricelistRepository : DapperRepository<PoiPricelist>
    {
        public PoiPricelistRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public PoiPricelistRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return "SELECT	* FROM poi_pricelist {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM poi_pricelist {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO poi_pricelist(pricelist_header_id,pricelist_detail_id,Item_ID,title,price_value,price_list_value,date_from,date_to,item_full_title,create_date,create_user,last_update,last_user,company_id,is_deleted,is_active)
				VALUES (:pricelist_header_id,:pricelist_detail_id,:Item_ID,:title,:price_value,:price_list_value,:date_from,:date_to,:item_full_title,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:is_active)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                return @"UPDATE poi_pricelist
                            SET title=:title,price_value=:price_value,price_list_value=:price_list_value,date_from=:date_from,date_to=:date_to,item_full_title=:item_full_title,
                                last_update=now(),last_user=:last_user,is_active=:is_active
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "UPDATE poi_pricelist SET is_deleted = true WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 means a new entry, stamped with the company and creator and active; any other
        /// id updates that row. The entry returned is built from the stored row. The copy
        /// constructors leave out title and price_list_value, so both are carried across here.
        /// </summary>
        public PoiPricelist_Detail UpsertpoipricelistDetail(PoiPricelist_Detail data, int personID, int companyID)
        {
            data.last_user = personID;
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_user = personID;
                data.is_deleted = false;
                data.is_active = true;
            }
            PoiPricelist row = new PoiPricelist(data) { title = data.title, price_list_value = data.price_list_value };
            PoiPricelist stored = data.id == 0 ? Insert(row) : Update(row);
            return new PoiPricelist_Detail(stored) { title = stored.title, price_list_value = stored.price_list_value };
        }

        /// <summary>
        /// Soft delete; returns the id given.
        /// </summary>
        public int DeletePoiPriceList(int id)
        {
            Delete(new PoiPricelist { id = id });
            return id;
        }
    }
}
