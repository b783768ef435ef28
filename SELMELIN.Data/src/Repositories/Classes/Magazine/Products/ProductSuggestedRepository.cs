/*
 * Manages suggestion links in mag_product_suggested, each pairing a product with another product
 * offered alongside it. The overridden statements serve the base repository with bound parameters,
 * while UpsertProductSuggested writes its own literal SQL and returns the stored row. The two read
 * helpers list a product's non-deleted suggestions, either as id/label objects or as names only,
 * and skip the query when either id is 0.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.Products;
using System.Linq;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Products
{
    /// <summary>
    /// Auto generated with Chinchilla that regenerates against database at will. Feel free to add to the file
    /// but do not over-write with a generated file or it will wipe out your changes
    /// Class: ProductSuggestedRepository
    /// </summary>
    public class ProductSuggestedRepository : DapperRepository<ProductSuggested>
    {

        public ProductSuggestedRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public ProductSuggestedRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get { return @"SELECT	id,product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_product_suggested {where} {orderby};"; }

        }

        public override string countSql
        {
            get { return @"SELECT count(id) FROM mag_product_suggested {where};"; }
        }

        public override string insertSql
        {
            // Both timestamps come from now() rather than from the entity. RETURNING hands back
            // the new row with its id.
            get { return @"INSERT INTO mag_product_suggested(product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:product_id,:suggested_product_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted;"; }
        }

        public override string updateSql
        {
            // create_date, create_user and company_id are left untouched. last_update is always
            // reset to now().
            get { return @"UPDATE mag_product_suggested 
                            SET product_id=:product_id,
                                suggested_product_id=:suggested_product_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted;"; }
        }

        public override string deleteSql
        {
            get { return @"DELETE FROM mag_product_suggested WHERE id=:id;"; }
        }

        public ProductSuggested UpsertProductSuggested(ProductSuggested data, int personID, int companyID)
        {
            string sql = string.Empty;

            // An id of 0 means a new link: personID becomes both create_user and last_user, and
            // the row gets the caller's company.
            if (data.id == 0)
            {
                sql = string.Format(@"INSERT INTO mag_product_suggested(product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.product_id, data.suggested_product_id, personID, personID, companyID, data.is_deleted);

            }
            else
            {
                // The update matches on both id and company_id. When the link belongs to another
                // company, no row is returned and the method yields null.
                sql = string.Format(@"UPDATE mag_product_suggested 
                            SET product_id='{0}',
                                suggested_product_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}' AND company_id='{5}'
                            RETURNING *;", data.product_id, data.suggested_product_id, personID, data.is_deleted, data.id, companyID);
            }

            return QueryContext<ProductSuggested>(sql).FirstOrDefault();
        }

        public List<ProductSuggested> GetExistingProductSuggested(int company_id, int product_id)
        {

            List<ProductSuggested> dto = new List<ProductSuggested>();
            string sql = string.Empty;
            // When either id is 0, the empty list is returned without querying.
            if (company_id != 0 && product_id != 0)
            {
                // The suggested product's id is aliased as product_id and its name as label. In
                // the returned objects, product_id therefore holds the suggested product, not the
                // product being viewed. The id column is the link row's own id.
                sql = string.Format(@"SELECT es.id, es.suggested_product_id AS product_id, e.name AS label FROM mag_product_suggested es INNER JOIN mag_product e ON e.id = es.suggested_product_id WHERE es.company_id = {0} AND es.product_id = {1} AND es.is_deleted = false", company_id, product_id);
                dto = QueryContext<ProductSuggested>(sql).ToList();
            }
            return dto;
        }

        public List<string> GetExistingProductSuggestedTitle(int company_id, int product_id)
        {

            List<string> dto = new List<string>();
            string sql = string.Empty;
            if (company_id != 0 && product_id != 0)
            {
                // Returns the names of the product's non-deleted suggestions in no fixed order, or
                // an empty list when either id is 0.
                sql = string.Format(@"SELECT name FROM mag_product WHERE id in (SELECT suggested_product_id FROM mag_product_suggested WHERE company_id = {0} AND product_id = {1} AND is_deleted = false)", company_id, product_id);
                dto = QueryContext<string>(sql).ToList();
            }
            return dto;
        }
    }
}
