/*
 * Stores and reads the links between product categories and search keywords in the
 * mag_product_category_search_keyword table. Generic create, read, update and delete go through
 * the SQL properties handed to the Dapper base repository. Upserts go through a separate
 * hand-built path in UpsertProductCategorySearchKeyword. Two lookups filter by company and
 * category: one returns the raw link rows, the other joins mag_search_keyword to return keyword
 * texts as view models.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.Products;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Products
{
    public class ProductCategorySearchKeywordRepository : DapperRepository<ProductCategorySearchKeyword>
    {
        public ProductCategorySearchKeywordRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public ProductCategorySearchKeywordRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        /// <summary>
        /// The {where} and {orderby} tokens are not SQL, so they must be replaced before this text
        /// is run.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	id,product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_product_category_search_keyword {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_product_category_search_keyword {where};";
            }
        }

        /// <summary>
        /// create_date and last_update come from the database clock through now(), so those entity
        /// values are ignored, and RETURNING hands back the generated id.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_product_category_search_keyword(product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:product_category_id,:search_keyword_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// create_date, create_user and company_id are absent from SET, so an update never changes
        /// a link's origin or owning company.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE mag_product_category_search_keyword 
                            SET product_category_id=:product_category_id,
                                search_keyword_id=:search_keyword_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_product_category_search_keyword WHERE id=:id;";
            }
        }

        /// <summary>
        /// Writes a link and returns the stored row, with create_user and last_user both taken from
        /// personID rather than from the entity.
        /// </summary>
        public ProductCategorySearchKeyword UpsertProductCategorySearchKeyword(ProductCategorySearchKeyword data, int personID, int companyID)
        {
            var query = string.Empty;

            // An id of 0 means the row has never been saved. Any other value is treated as an
            // existing id to update.
            if (data.id == 0) //insert
            {
                // Each value is formatted into a quoted literal, for example '12', and the
                // database converts it to the column's type.
                query = string.Format(
                @"INSERT INTO mag_product_category_search_keyword(product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;"
                , data.product_category_id
                , data.search_keyword_id
                , personID
                , personID
                , companyID
                , data.is_deleted
                );
            }
            else //update
            {
                query = string.Format(
                @"UPDATE mag_product_category_search_keyword 
                            SET product_category_id='{0}',
                                search_keyword_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;"
                , data.product_category_id
                , data.search_keyword_id
                , personID
                , data.is_deleted
                , data.id
                );
            }
            // RETURNING * yields one row on success. If the id matches no row, the update returns
            // nothing and the result is null.
            return QueryContext<ProductCategorySearchKeyword>(query).FirstOrDefault();
        }

        /// <summary>
        /// Returns every link row for one category of one company, including rows flagged as
        /// deleted.
        /// </summary>
        public List<ProductCategorySearchKeyword> GetExistingProductCategorySearchKeywords(int company_id, int product_category_id)
        {
            List<ProductCategorySearchKeyword> data = new List<ProductCategorySearchKeyword>();

            string query = string.Empty;

            // A zero in either id skips the query and returns an empty list. For example, company
            // 3 with category 0 gives no rows.
            if ((!company_id.Equals(0)) && (!product_category_id.Equals(0)))
            {
                // Only id, product_category_id and search_keyword_id are selected, so the other
                // properties of each result keep their defaults.
                query = string.Format(@"SELECT id, product_category_id, search_keyword_id from mag_product_category_search_keyword WHERE company_id = {0} AND product_category_id = {1}", company_id, product_category_id);
                data = this.QueryContext<ProductCategorySearchKeyword>(query).ToList();

            }

            return data;
        }

        /// <summary>
        /// Returns the keyword texts attached to a category, leaving out links with is_deleted set.
        /// </summary>
        public List<ProductCategorySearchKeywordVM> GetExistingSearchKeywordTexts(int company_id, int product_category_id)
        {
            List<ProductCategorySearchKeywordVM> data = new List<ProductCategorySearchKeywordVM>();

            string query = string.Empty;

            if ((!company_id.Equals(0)) && (!product_category_id.Equals(0)))
            {
                // description is selected twice so it fills both description and label, and
                // visible is always true in every row.
                query = string.Format(@"SELECT cs.product_category_id AS product_category_id, sk.id, sk.description, sk.description AS label, true AS visible FROM mag_product_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.product_category_id={1} AND cs.is_deleted = false", company_id, product_category_id);
                data = this.QueryContext<ProductCategorySearchKeywordVM>(query).ToList();

            }

            return data;
        }
    }
}
