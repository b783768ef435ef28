/*
 * Reads and writes rows of the mywallet_product_category_search_keyword table. Each row links a
 * product category to a search keyword within a company and carries an is_deleted flag. The
 * overridden SQL properties give the base DapperRepository its select, count, insert, update and
 * delete statements with named :parameters. The custom methods build their own SQL text and run it
 * through QueryContext. UpsertProductCategorySearchKeyword picks insert or update by whether id is
 * 0, and both Get methods return an empty list unless the company and category ids are non-zero.
 */
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
	public class MyWalletProductCategorySearchKeywordRepository : DapperRepository<MyWalletProductCategorySearchKeyword>
	{

        public MyWalletProductCategorySearchKeywordRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public MyWalletProductCategorySearchKeywordRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The {where} and {orderby} markers stay in the text as placeholders, so the statement is
        /// not valid SQL until they are replaced.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	id,product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mywallet_product_category_search_keyword {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_product_category_search_keyword {where};";
            }
        }

        /// <summary>
        /// id is left out of the column list so the database assigns it, and RETURNING hands back
        /// the stored row, with the generated id and the now() timestamps.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mywallet_product_category_search_keyword(product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:product_category_id,:search_keyword_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// Only category, keyword, last_user and is_deleted change; create_date, create_user and
        /// company_id keep their inserted values.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE mywallet_product_category_search_keyword 
                            SET product_category_id=:product_category_id,
                                search_keyword_id=:search_keyword_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// Removes the row outright, unlike setting is_deleted, which GetExistingSearchKeywordTexts
        /// filters on.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mywallet_product_category_search_keyword WHERE id=:id;";
            }
        }

        /// <summary>
        /// personID fills both create_user and last_user on insert and only last_user on update.
        /// companyID is written only on insert, so data.company_id is never read here. Each value
        /// is formatted into a quoted literal: product_category_id 7 and personID 3 become '7' and
        /// '3', and is_deleted becomes 'True' or 'False', which PostgreSQL reads as a boolean.
        /// </summary>
        public MyWalletProductCategorySearchKeyword UpsertProductCategorySearchKeyword(MyWalletProductCategorySearchKeyword data, int personID, int companyID)
        {
            string sqlQuery = string.Empty;
            // An id of 0 marks a row that has not been stored yet.
            if (data.id == 0)
            {
                sqlQuery = string.Format(@"INSERT INTO mywallet_product_category_search_keyword(product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.product_category_id, data.search_keyword_id, personID, personID, companyID, data.is_deleted);
            }
            else
            {
                sqlQuery = string.Format(@"UPDATE mywallet_product_category_search_keyword 
                            SET product_category_id='{0}',
                                search_keyword_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;", data.product_category_id, data.search_keyword_id, personID, data.is_deleted, data.id);
            }

            // RETURNING * yields the written row; FirstOrDefault gives null when an update matched
            // no row with that id.
            return QueryContext<MyWalletProductCategorySearchKeyword>(sqlQuery).FirstOrDefault();
        }

        /// <summary>
        /// Only id, product_category_id and search_keyword_id are selected, so the other properties
        /// of the returned objects keep their defaults, and soft-deleted links are included.
        /// </summary>
        public List<MyWalletProductCategorySearchKeyword> GetExistingProductCategorySearchKeywords(int company_id, int product_category_id)
        {
            var returnList = new List<MyWalletProductCategorySearchKeyword>();

            var queryString = string.Empty;

            // A zero for either id skips the query and returns the empty list created above.
            if (company_id != 0 && product_category_id != 0)
            {
                queryString = string.Format(@"SELECT id, product_category_id, search_keyword_id from mywallet_product_category_search_keyword WHERE company_id = {0} AND product_category_id = {1}", company_id, product_category_id);
                returnList = QueryContext<MyWalletProductCategorySearchKeyword>(queryString).ToList();
            }

            return returnList;
        }

        public List<MyWalletProductCategorySearchKeywordVM> GetExistingSearchKeywordTexts(int company_id, int product_category_id)
        {
            List<MyWalletProductCategorySearchKeywordVM> returnList = new List<MyWalletProductCategorySearchKeywordVM>();

            string queryString = string.Empty;

            if (company_id != 0 && product_category_id != 0)
            {
                // The keyword description comes back twice, as description and as label, and
                // visible is a constant true on every row; links with is_deleted set are left out.
                queryString = string.Format(@"SELECT cs.product_category_id AS product_category_id, sk.id, sk.description, sk.description AS label, true AS visible FROM mywallet_product_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.product_category_id={1} AND cs.is_deleted = false", company_id, product_category_id);
                returnList = QueryContext<MyWalletProductCategorySearchKeywordVM>(queryString).ToList();
            }

            return returnList;
        }
    }
}
