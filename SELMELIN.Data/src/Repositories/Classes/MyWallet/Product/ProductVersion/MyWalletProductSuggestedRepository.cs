/*
 * Stores and reads suggested-product links, each pairing a product with another product it
 * suggests, with soft deletion through is_deleted. The base repository runs the SQL properties,
 * while the upsert and the two lookups build literal SQL themselves and pass it to QueryContext.
 * The lookups skip deleted links and return an empty list when either the company id or the
 * product id is 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using SynoTo.Data.Dapper;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
    public class MyWalletProductSuggestedRepository : DapperRepository<MyWalletProductSuggested>
    {
        public MyWalletProductSuggestedRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyWalletProductSuggestedRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }


        /// <summary>
        /// This select has no page placeholders, so paged reads through the base repository return
        /// every matching row.
        /// </summary>
        public override string selectSql { get { return
                    @"SELECT	id,product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mywallet_version_history_product_suggested {where} {orderby};"; } }
        public override string countSql { get { return
            @"SELECT count(id) FROM mywallet_version_history_product_suggested {where};"; } }


        /// <summary>
        /// create_date and last_update are stamped by the database's now(), so any dates on the
        /// object are ignored.
        /// </summary>
        public override string insertSql { get { return
                    @"INSERT INTO mywallet_version_history_product_suggested(product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:product_id,:suggested_product_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted;"; } }

        public override string updateSql { get { return
                    @"UPDATE mywallet_version_history_product_suggested 
                            SET product_id=:product_id,
                                suggested_product_id=:suggested_product_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted;"; } }

        public override string deleteSql { get { return
            "DELETE FROM mywallet_version_history_product_suggested WHERE id=:id;"; } }

        public MyWalletProductSuggested UpsertProductSuggested(MyWalletProductSuggested data, int personID, int companyID)
        {
            String sqlstr = String.Empty;
            // An id of 0 inserts a new link with personID as both creator and last user. Any other
            // id updates the existing row.
            if (data.id == 0)
            {
                // Values are quoted and left for PostgreSQL to coerce. is_deleted is written as
                // the text of the C# bool, True or False.
                sqlstr = string.Format(@"INSERT INTO mywallet_version_history_product_suggested(product_id,suggested_product_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.product_id, data.suggested_product_id, personID, personID, companyID, data.is_deleted);
            }
            else
            {
                // The update only matches when the row also belongs to companyID. For example, an
                // id from another company changes nothing and the method returns null.
                sqlstr = string.Format(@"UPDATE mywallet_version_history_product_suggested 
                            SET product_id='{0}',
                                suggested_product_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}' AND company_id='{5}'
                            RETURNING *;", data.product_id, data.suggested_product_id, personID, data.is_deleted, data.id, companyID);
            }

            // RETURNING * gives back the stored row, or null when no row was written.
            return QueryContext<MyWalletProductSuggested>(sqlstr).FirstOrDefault();
        }

        public List<MyWalletProductSuggested> GetExistingProductSuggested(int company_id, int product_id)
        {
            var entities = new List<MyWalletProductSuggested>();
            String sqlstr = String.Empty;

            if (company_id != 0 && product_id != 0)
            {
                // product_id is aliased to the suggested product's id and label to its name, so
                // the result's other fields keep their defaults. The inner join drops links whose
                // suggested product has no mywallet_product row.
                sqlstr = string.Format(@"SELECT es.id, es.suggested_product_id AS product_id, e.name AS label FROM mywallet_version_history_product_suggested es INNER JOIN mywallet_product e ON e.id = es.suggested_product_id WHERE es.company_id = {0} AND es.product_id = {1} AND es.is_deleted = false", company_id, product_id);
                entities = QueryContext<MyWalletProductSuggested>(sqlstr).ToList();
            }
            return entities;
        }

        public List<string> GetExistingProductSuggestedTitle(int company_id, int product_id)
        {
            var entities = new List<string>();
            String sqlstr = String.Empty;

            if (company_id != 0 && product_id != 0)
            {
                // Names come from mag_product. The IN subquery returns each matching product once,
                // even if it is linked twice, and the order of names is not fixed.
                sqlstr = string.Format(@"SELECT name FROM mag_product WHERE id in (SELECT suggested_product_id FROM mywallet_version_history_product_suggested WHERE company_id = {0} AND product_id = {1} AND is_deleted = false)", company_id, product_id);
                entities = QueryContext<string>(sqlstr).ToList();
            }
            return entities;
        }
    }
}
