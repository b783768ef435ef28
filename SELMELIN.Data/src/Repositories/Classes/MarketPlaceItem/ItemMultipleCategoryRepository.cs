/*
 * Stores links between marketplace items and categories in marketplace_item_multiple_category, one
 * row per item and category pair, so an item can belong to several categories. The base class uses
 * the SQL strings below for its generic operations. UpsertItemMultipleCategory builds its own
 * insert or update, with values formatted into the text, and returns the row the database hands
 * back. GetExistingItemCategory joins marketplace_category to label an item's current, non-deleted
 * category links.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MarketPlaceItem;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MarketPlaceItem
{
    public class ItemMultipleCategoryRepository : DapperRepository<ItemMultipleCategory>
    {
        public ItemMultipleCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ItemMultipleCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }
        public override string selectSql
        {
            get { return "SELECT	id,item_id,item_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted " +
                        "FROM marketplace_item_multiple_category {where} {orderby};"; }
        }

        public override string countSql
        {
            get { return "SELECT count(id) FROM marketplace_item_multiple_category {where};"; }
        }

        public override string insertSql
        {
            // Timestamps come from now(); is_deleted is taken from the object rather than
            // defaulted.
            get { return "INSERT INTO marketplace_item_multiple_category(item_id,item_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted)" +
                                        "VALUES (:item_id,:item_category_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)" +
                        "RETURNING id,item_id,item_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted;"; }
        }

        public override string updateSql
        {
            // last_update is set by now() here, so the object's value is ignored. create_date,
            // create_user and company_id are not touched.
            get { return "UPDATE marketplace_item_multiple_category " +
                            "SET item_id=:item_id," +
                                "item_category_id=:item_category_id," +
                                "last_update=now()," +
                                "last_user=:last_user," +
                                "is_deleted=:is_deleted " +
                         "WHERE id=:id " +
                            "RETURNING id,item_id,item_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted;"; }
        }

        public override string deleteSql
        {
            get { return "DELETE FROM marketplace_item_multiple_category WHERE id=:id;"; }
        }
        /// <summary>
        /// An id of 0 means insert: personID is written as both create_user and last_user, and
        /// companyID as company_id. Any other id updates that row, and companyID is then not used.
        /// </summary>
        public ItemMultipleCategory UpsertItemMultipleCategory(ItemMultipleCategory data, int personID, int companyID)
        {
            string sql = string.Empty;
            if (data.id == 0)
            {
                // Each value is wrapped in quotes, for example '42', and PostgreSQL converts the
                // literal to the column's type.
                sql = string.Format("INSERT INTO marketplace_item_multiple_category(item_id,item_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted)" +
                                        "VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')" +
                        "RETURNING *;", data.item_id, data.item_category_id, personID, personID, companyID, data.is_deleted);

            }
            else
            {
                sql = string.Format("UPDATE marketplace_item_multiple_category " +
                            "SET item_id='{0}'," +
                                "item_category_id='{1}'," +
                                "last_update=now()," +
                                "last_user='{2}'," +
                                "is_deleted='{3}' " +
                         "WHERE id='{4}' " +
                            "RETURNING *;", data.item_id, data.item_category_id, personID, data.is_deleted, data.id);
            }
            // RETURNING * makes the statement yield the stored row, so the result carries the
            // generated id and server timestamps. An update whose id matches no row yields
            // nothing, and FirstOrDefault then returns null.
            return QueryContext<ItemMultipleCategory>(sql).FirstOrDefault();
        }

        public List<ItemMultipleCategory> GetExistingItemCategory(int company_id, int product_id)
        {
            List<ItemMultipleCategory> response = new List<ItemMultipleCategory>();
            string sql = string.Empty;
            // If either id is 0, no query runs and an empty list is returned.
            if (company_id != 0 && product_id != 0)
            {
                // Only id, item_category_id and label (the category's description) are selected,
                // so other properties of the returned objects keep their default values.
                sql = string.Format("SELECT es.id, es.item_category_id AS item_category_id, e.description AS label FROM marketplace_item_multiple_category es INNER JOIN marketplace_category e ON e.id = es.item_category_id WHERE es.company_id = {0} AND es.item_id = {1} AND es.is_deleted = false;", company_id, product_id);
                 response = QueryContext<ItemMultipleCategory>(sql).ToList();
            }

            return response;

        }

    }
}
