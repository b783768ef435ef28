/*
 * Reads and writes rows of mywallet_version_history_product_multiple_category. Each row links a
 * product to one of its categories within a company and carries an is_deleted flag. The overridden
 * SQL properties drive the base DapperRepository's generic operations, while the custom methods
 * build SQL text and run it through QueryContext. A MyWalletProductCategoryRepository on the same
 * connection or context turns category ids into breadcrumb labels. Both lookup methods return an
 * empty list unless the company and product ids are non-zero, and both skip soft-deleted links.
 */
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
	public class MyWalletProductMultipleCategoryRepository : DapperRepository<MyWalletProductMultipleCategory>
	{
        /// <summary>
        /// Keyed on id; only GetExistingProductCategory uses it, to build labels.
        /// </summary>
        private MyWalletProductCategoryRepository productCategoryRepo { get; set; }

        public MyWalletProductMultipleCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            productCategoryRepo = new MyWalletProductCategoryRepository(connstr, providerName, "id");
        }

        public MyWalletProductMultipleCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            productCategoryRepo = new MyWalletProductCategoryRepository(ctx, "id");
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mywallet_version_history_product_multiple_category {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_version_history_product_multiple_category {where};";
            }
        }

        /// <summary>
        /// id is generated by the database; RETURNING gives back the stored row with its id and the
        /// now() timestamps.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mywallet_version_history_product_multiple_category(product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:product_id,:product_category_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// Updates leave create_date, create_user and company_id untouched.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE mywallet_version_history_product_multiple_category 
                            SET product_id=:product_id,
                                product_category_id=:product_category_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// Removes the row outright, unlike setting is_deleted, which the lookup queries below
        /// filter on.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mywallet_version_history_product_multiple_category WHERE id=:id;";
            }
        }

        /// <summary>
        /// Works like the search keyword upsert. An id of 0 inserts, with personID as creator and
        /// last user and companyID as company; any other id updates that row and writes personID
        /// only to last_user. Values go in as quoted literals, so product_id 15 becomes '15'. The
        /// result is null when the update finds no matching id.
        /// </summary>
        public MyWalletProductMultipleCategory UpsertProductMultipleCategory(MyWalletProductMultipleCategory data, int personID, int companyID)
        {
            string sqlQuery = string.Empty;
            if (data.id == 0)
            {
                sqlQuery = string.Format(@"INSERT INTO mywallet_version_history_product_multiple_category(product_id,product_category_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.product_id, data.product_category_id, personID, personID, companyID, data.is_deleted);
            }
            else
            {
                sqlQuery = string.Format(@"UPDATE mywallet_version_history_product_multiple_category 
                            SET product_id='{0}',
                                product_category_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;", data.product_id, data.product_category_id, personID, data.is_deleted, data.id);
            }

            return QueryContext<MyWalletProductMultipleCategory>(sqlQuery).FirstOrDefault();
        }

        public List<MyWalletProductMultipleCategory> GetExistingProductCategory(int company_id, int product_id)
        {
            var returnList = new List<MyWalletProductMultipleCategory>();

            string queryString = string.Empty;

            if (company_id != 0 && product_id != 0)
            {
                // The SQL label is the plain category description; the loop below replaces it.
                queryString = string.Format(@"SELECT es.id, es.product_category_id AS product_category_id, e.description AS label FROM mywallet_version_history_product_multiple_category es INNER JOIN mywallet_product_category e ON e.id = es.product_category_id WHERE es.company_id = {0} AND es.product_id = {1} AND es.is_deleted = false;", company_id, product_id);
                returnList = QueryContext<MyWalletProductMultipleCategory>(queryString).ToList();

                // One breadcrumb lookup runs for each returned link, so each label ends up holding
                // its category's breadcrumb rather than its description.
                foreach (var item in returnList)
                {
                    item.label = productCategoryRepo.GetProductCategoryBreadcrumb(item.product_category_id);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns an empty list when either id is 0. Otherwise it returns the titles of the
        /// product's categories; soft-deleted links are left out.
        /// </summary>
        public List<string> GetExistingProductCategoryTitle(int company_id, int product_id)
        {
            var returnList = new List<string>();

            var queryString = string.Empty;

            if (company_id != 0 && product_id != 0)
            {
                // The IN subquery yields each category once even if it is linked to the product
                // more than once, and no order is set.
                queryString = string.Format(@"SELECT description FROM mywallet_product_category WHERE id in (SELECT product_category_id FROM mywallet_version_history_product_multiple_category WHERE company_id = {0} AND product_id = {1} AND is_deleted = false)", company_id, product_id);
                returnList = QueryContext<string>(queryString).ToList();
            }

            return returnList;
        }
    }
}
