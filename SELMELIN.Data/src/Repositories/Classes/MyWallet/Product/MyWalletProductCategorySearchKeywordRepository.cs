/*
 * Reads and writes rows of mywallet_product_category_search_keyword, which link a product category
 * to a search keyword for a company. The SQL property overrides give the inherited
 * DapperRepository its statements, with {where} and {orderby} tokens and :name parameters left for
 * it to fill. The custom methods instead format their values straight into the SQL text and run it
 * through QueryContext. Both lookup methods skip the query and return an empty list when either id
 * is zero.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MyWalletProductCategorySearchKeywordRepository : DapperRepository<MyWalletProductCategorySearchKeyword>
    {
        public MyWalletProductCategorySearchKeywordRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public MyWalletProductCategorySearchKeywordRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        /// <summary>
        /// Lists the columns explicitly and, unlike the redemption price repository, has no paging
        /// tokens, so a select through this statement returns every matching row.
        /// </summary>
        public override string selectSql {
            get
            {
                return @"SELECT	id,product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mywallet_product_category_search_keyword {where} {orderby};";
            }
        }

        public override string countSql { get { return "SELECT count(id) FROM mywallet_product_category_search_keyword {where};"; } }

        public override string insertSql  {
            get
            {
                // create_date and last_update come from the database's now(), so values set on the
                // object for them are not used. RETURNING hands back the stored row, including its
                // generated id.
                return @"INSERT INTO mywallet_product_category_search_keyword(product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:product_category_id,:search_keyword_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";

            }
        }

        public override string updateSql {
            get
            {
                // create_date, create_user and company_id are not in the SET list, so an update
                // cannot move a row to another company or change who created it.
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

        public override string deleteSql  {
            get
            {
                // Removes the row outright, whereas the lookup methods below filter on or ignore
                // the is_deleted flag.
                return @"DELETE FROM mywallet_product_category_search_keyword WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 means a new row and goes to INSERT; any other id updates that row. personID
        /// fills both create_user and last_user on insert, and companyID is used only on insert.
        /// FirstOrDefault yields the saved row, or null when the UPDATE matched no id.
        /// </summary>
        public MyWalletProductCategorySearchKeyword UpsertProductCategorySearchKeyword(MyWalletProductCategorySearchKeyword data, int personID, int companyID)
        {
            string psql = String.Empty;
            if (data.id == 0)
            {
                // Every value is written as a quoted literal. A bool is formatted as 'True' or
                // 'False', which PostgreSQL accepts as boolean text, e.g. is_deleted false becomes
                // 'False'.
                psql = string.Format(@"INSERT INTO mywallet_product_category_search_keyword(product_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.product_category_id, data.search_keyword_id, personID, personID, companyID, data.is_deleted);
            }
            else
            {
                psql = string.Format(@"UPDATE mywallet_product_category_search_keyword 
                            SET product_category_id='{0}',
                                search_keyword_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;", data.product_category_id, data.search_keyword_id, personID, data.is_deleted, data.id);
            }

            return QueryContext<MyWalletProductCategorySearchKeyword>(psql).FirstOrDefault();
        }

        /// <summary>
        /// Returns the company's links for one category, including soft-deleted ones, since there
        /// is no is_deleted filter. Only id, product_category_id and search_keyword_id are filled,
        /// and every other property keeps its default.
        /// </summary>
        public List<MyWalletProductCategorySearchKeyword> GetExistingProductCategorySearchKeywords(int company_id, int product_category_id)
        {
            List<MyWalletProductCategorySearchKeyword> existingKeywords = new List<MyWalletProductCategorySearchKeyword>();
            //If not empty where clause
            string psql = string.Empty;
            // A zero for either id returns the empty list without touching the database.
            if (company_id != 0 && product_category_id != 0)
            {
                psql = string.Format("SELECT id, product_category_id, search_keyword_id from mywallet_product_category_search_keyword WHERE company_id = {0} AND product_category_id = {1}", company_id, product_category_id);
                existingKeywords = QueryContext<MyWalletProductCategorySearchKeyword>(psql).ToList();
            }
           
            return existingKeywords;

        }

        /// <summary>
        /// Joins mag_search_keyword to return the keyword texts for one category, leaving out links
        /// marked deleted. description is returned twice, once as label, and visible is always true
        /// in the result.
        /// </summary>
        public List<MyWalletProductCategorySearchKeywordVM> GetExistingSearchKeywordTexts(int company_id, int product_category_id)
        {
            List<MyWalletProductCategorySearchKeywordVM> existingKeywordTexts = new List<MyWalletProductCategorySearchKeywordVM>();

            //If not empty where clause
            string psql = string.Empty;
            if (company_id != 0 && product_category_id != 0)
            {
                psql = string.Format(@"SELECT cs.product_category_id AS product_category_id, sk.id, sk.description, sk.description AS label, true AS visible FROM mywallet_product_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.product_category_id={1} AND cs.is_deleted = false", company_id, product_category_id);
                existingKeywordTexts = QueryContext<MyWalletProductCategorySearchKeywordVM>(psql).ToList();
            }
            return existingKeywordTexts;
        }

    }
}
