/*
 * Keeps the list of products suggested alongside a given wallet product in
 * mywallet_product_suggested. The SQL properties serve the inherited repository calls, and the
 * database's now() sets the timestamps. UpsertProductSuggested writes its own INSERT or UPDATE
 * text and returns the row that RETURNING * sends back. The two readers return empty lists when
 * the company or product id is 0. Otherwise they list only rows not flagged as deleted, with
 * product names taken from a product table.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System.Collections.Generic;
using System.Linq;
using System;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MyWalletProductSuggestedRepository : DapperRepository<MyWalletProductSuggested>
    {
        public MyWalletProductSuggestedRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyWalletProductSuggestedRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            // The {where} and {orderby} tokens are placeholders in the text and must be replaced
            // before the query runs.
            get { return @"SELECT	id,product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mywallet_product_suggested {where} {orderby};"; }
        }
        public override string countSql
        {
            get { return "SELECT count(id) FROM mywallet_product_suggested {where};"; }
        }

        /// <summary>
        /// create_date and last_update come from now() on the database, so those entity fields are
        /// ignored on insert.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mywallet_product_suggested(product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:product_id,:suggested_product_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// Keeps create_date, create_user and company_id as they are, and resets last_update with
        /// now().
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE mywallet_product_suggested 
                            SET product_id=:product_id,
                                suggested_product_id=:suggested_product_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get { return "DELETE FROM mywallet_product_suggested WHERE id=:id;"; }
        }

        //inserts or updates product suggested product
        public MyWalletProductSuggested UpsertProductSuggested(MyWalletProductSuggested data, int personID, int companyID)
        {
            string sql = String.Empty;
            // A zero id inserts with personID as both create_user and last_user. Values are
            // written as quoted literals that the database converts to the column types. For
            // example, product 5, suggestion 9, person 3, company 2 and is_deleted false give
            // VALUES ('5','9',now(),'3',now(),'3','2','False').
            if (data.id == 0)
            {
                sql = string.Format(@"INSERT INTO mywallet_product_suggested(product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.product_id, data.suggested_product_id, personID, personID, companyID, data.is_deleted);
            }
            else
            {
                // The row id and the caller's company select the row; company_id is not rewritten here.
                sql = string.Format(@"UPDATE mywallet_product_suggested 
                            SET product_id='{0}',
                                suggested_product_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}' AND company_id='{5}'
                            RETURNING *;", data.product_id, data.suggested_product_id, personID, data.is_deleted, data.id, companyID);
            }
            // Returns the first row from RETURNING *, or null when the update matched no row with
            // that id and company.
            return QueryContext<MyWalletProductSuggested>(sql).FirstOrDefault();
        }

        public List<MyWalletProductSuggested> GetExistingProductSuggested(int company_id, int product_id)
        {
            List<MyWalletProductSuggested> productSuggestedList = new List<MyWalletProductSuggested>();
            string sql = String.Empty;
            // If either id is 0, the query is skipped and the empty list is returned.
            if (company_id != 0 && product_id != 0)
            {
                // The suggested product's id comes back under the product_id column and its name
                // under label, so callers read product_id as the suggestion, not the source
                // product. The inner join drops suggestions that have no matching mywallet_product
                // row.
                sql = string.Format(@"SELECT es.id, es.suggested_product_id AS product_id, e.name AS label FROM mywallet_product_suggested es INNER JOIN mywallet_product e ON e.id = es.suggested_product_id WHERE es.company_id = {0} AND es.product_id = {1} AND es.is_deleted = false", company_id, product_id);
                productSuggestedList = QueryContext<MyWalletProductSuggested>(sql).ToList();
            }
            return productSuggestedList;
        }
        public List<string> GetExistingProductSuggestedTitle(int company_id, int product_id)
        {
            List<string> productSuggestedList = new List<string>();
            string sql = String.Empty;
            // If either id is 0, an empty list is returned without querying.
            if (company_id != 0 && product_id != 0)
            {
                // Names come from mag_product, not mywallet_product; deleted suggestion rows are
                // left out.
                sql = string.Format(@"SELECT name FROM mag_product WHERE id in (SELECT suggested_product_id FROM mywallet_product_suggested WHERE company_id = {0} AND product_id = {1} AND is_deleted = false)", company_id, product_id);
                productSuggestedList = QueryContext<string>(sql).ToList();
            }
            return productSuggestedList;
        }
    }
}
