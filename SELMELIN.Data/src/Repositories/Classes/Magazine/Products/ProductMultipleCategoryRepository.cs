/*
 * Stores and reads the links that place a product in one or more product categories, kept in
 * mag_product_multiple_category. Generic CRUD runs on the SQL properties given to the Dapper base
 * repository, and UpsertProductMultipleCategory builds its own insert or update by product id. The
 * read methods filter by company and product and skip deleted links. GetExistingProductCategory
 * calls a ProductCategoryRepository to turn each linked category into a breadcrumb label. That
 * helper repository is created in the constructor over the same connection data or context.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.Products;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Products
{
    public class ProductMultipleCategoryRepository : DapperRepository<ProductMultipleCategory>
    {

        /// <summary>
        /// Used only to build category breadcrumbs. It is always keyed on "id", whatever keyColumn
        /// this repository receives.
        /// </summary>
        private ProductCategoryRepository productCategoryRepo { get; set; }

        public ProductMultipleCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { productCategoryRepo = new ProductCategoryRepository(connstr, providerName, "id"); }

        /// <summary>
        /// Passing the same DapperContext lets the helper repository work on the context this
        /// repository uses.
        /// </summary>
        public ProductMultipleCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { productCategoryRepo = new ProductCategoryRepository(ctx, "id"); }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_product_multiple_category {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_product_multiple_category {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // now() stamps both dates on the database side. RETURNING gives back the generated
                // id.
                return @"INSERT INTO mag_product_multiple_category(product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:product_id,:product_category_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Leaves create_date, create_user and company_id untouched, so only the link
                // targets, the deleted flag and the audit fields change.
                return @"UPDATE mag_product_multiple_category 
                            SET product_id=:product_id,
                                product_category_id=:product_category_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_product_multiple_category WHERE id=:id;";
            }
        }

        /// <summary>
        /// Inserts when data.id is 0, otherwise updates that id. personID becomes the acting user
        /// and companyID is stored only on insert.
        /// </summary>
        public ProductMultipleCategory UpsertProductMultipleCategory(ProductMultipleCategory data, int personID, int companyID)
        {
            var query = string.Empty;

            if (data.id == 0) //insert
            {
                // The values are written as quoted literals and cast by the database, for example
                // product_id 5 becomes '5'.
                query = string.Format(
                @"INSERT INTO mag_product_multiple_category(product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;"
                , data.product_id
                , data.product_category_id
                , personID
                , personID
                , companyID
                , data.is_deleted
                );
            }
            else //update
            {
                query = string.Format(
                @"UPDATE mag_product_multiple_category 
                            SET product_id='{0}',
                                product_category_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;"
                , data.product_id
                , data.product_category_id
                , personID
                , data.is_deleted
                , data.id
                );
            }
            // Returns null when an update matches no row, because RETURNING then yields nothing.
            return QueryContext<ProductMultipleCategory>(query).FirstOrDefault();
        }

        /// <summary>
        /// Returns the live category links of a product, each labelled with its category
        /// breadcrumb.
        /// </summary>
        public List<ProductMultipleCategory> GetExistingProductCategory(int company_id, int product_id)
        {
            List<ProductMultipleCategory> data = new List<ProductMultipleCategory>();

            string query = string.Empty;

            // Either id being 0 returns an empty list without touching the database.
            if ((!company_id.Equals(0)) && (!product_id.Equals(0)))
            {
                // label is first filled with the plain category description from the join.
                query = string.Format(@"SELECT es.id, es.product_category_id AS product_category_id, e.description AS label FROM mag_product_multiple_category es INNER JOIN mag_product_category e ON e.id = es.product_category_id WHERE es.company_id = {0} AND es.product_id = {1} AND es.is_deleted = false;", company_id, product_id);
                data = this.QueryContext<ProductMultipleCategory>(query).ToList();

                // Each row triggers one more breadcrumb lookup, so a product with 4 categories
                // costs 1 + 4 queries. The breadcrumb replaces the description label.
                foreach (var item in data)
                {
                    item.label = this.productCategoryRepo.GetProductCategoryBreadcrumb(item.product_category_id);
                }
            }

            return data;
        }

        /// <summary>
        /// Returns only the descriptions of the categories a product is linked to, with no ids.
        /// </summary>
        public List<string> GetExistingProductCategoryTitle(int company_id, int product_id)
        {
            List<string> data = new List<string>();

            string query = string.Empty;

            if ((!company_id.Equals(0)) && (!product_id.Equals(0)))
            {
                // Because of the IN subquery, a category linked twice still appears once. No ORDER
                // BY is given, so the order is whatever the database returns.
                query = string.Format(@"SELECT description FROM mag_product_category WHERE id in (SELECT product_category_id FROM mag_product_multiple_category WHERE company_id = {0} AND product_id = {1} AND is_deleted = false)", company_id, product_id);
                data = this.QueryContext<string>(query).ToList();

            }

            return data;
        }
    }
}
