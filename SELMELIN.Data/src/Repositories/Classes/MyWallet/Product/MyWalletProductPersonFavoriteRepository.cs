/*
 * Stores and queries a person's favorite marks on wallet products in
 * mywallet_product_person_favorite. The SQL properties feed the inherited Insert and Update calls.
 * UpsertProductPersonFavorite picks between them by the incoming id, and the delete and existence
 * checks build their own SQL filtered by company, product and person. The upsert fills audit
 * fields from the application clock and the caller's ids, converts the detail object to the stored
 * entity, and converts the result back.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MyWalletProductPersonFavoriteRepository : DapperRepository<MyWalletProductPersonFavorite>
    {
        public MyWalletProductPersonFavoriteRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyWalletProductPersonFavoriteRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        /// <summary>
        /// The {where} and {orderby} tokens are text placeholders, not SQL, so the query is
        /// incomplete until they are replaced.
        /// </summary>
        public override string selectSql
        {
            get { return "SELECT\t* FROM mywallet_product_person_favorite {where} {orderby};"; }
        }

        /// <summary>
        /// Every column, including the audit dates, comes from colon-prefixed named parameters.
        /// RETURNING * sends back the whole inserted row, so values the database assigns, such as
        /// id, come back too.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mywallet_product_person_favorite(
                            person_id,
                            mywallet_product_id,
                            create_date,
                            create_user,
                            last_update,
                            last_user,
                            company_id,
                            is_deleted)
						VALUES (:person_id,
                            :mywallet_product_id,
                            :create_date,
                            :create_user,
                            :last_update,
                            :last_user,
                            :company_id,
                            :is_deleted)
                        RETURNING *;";
            }
        }

        /// <summary>
        /// Leaves create_date, create_user and company_id untouched and matches on id alone. It
        /// also writes active, which insertSql never sets.
        /// </summary>
        public override string updateSql
        {
            get {
                return @"UPDATE mywallet_product_person_favorite
                            SET person_id=:person_id,
                            mywallet_product_id=:mywallet_product_id,
                            last_update=:last_update,
                            last_user=:last_user,
                            is_deleted=:is_deleted,
                            active=:active
                         WHERE id=:id
                            RETURNING *;"; }
        }

        public override string deleteSql
        {
            get { return "DELETE FROM mywallet_product_person_favorite WHERE id=:id;"; }
        }

        public override string countSql
        {
            get { return "SELECT count(id) FROM mywallet_product_person_favorite {where};"; }
        }

        public MyWalletProductPersonFavoriteDetail UpsertProductPersonFavorite(MyWalletProductPersonFavoriteDetail data, int personID, int companyID)
        {
            MyWalletProductPersonFavorite productFavorite = new MyWalletProductPersonFavorite();
            // An id of 0 marks a new favorite, so the company and all audit fields are stamped
            // here on the caller's own object before Insert. Any other id goes to Update, where
            // only last_update and last_user are refreshed and companyID is not used.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                productFavorite = new MyWalletProductPersonFavorite(data);
                productFavorite = Insert(productFavorite);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                productFavorite = new MyWalletProductPersonFavorite(data);
                productFavorite = Update(productFavorite);
            }
            // Wraps whatever Insert or Update returned back into the detail type.
            return new MyWalletProductPersonFavoriteDetail(productFavorite);
        }
        public bool DeleteProductPersonFavorite(int personID, int productID, int companyID)
        {
            // Removes every matching row outright rather than setting is_deleted, so rows already
            // flagged as deleted are removed too.
            string sql = string.Format("DELETE FROM mywallet_product_person_favorite WHERE company_id = {0} AND mywallet_product_id = {1} AND person_id = {2};", companyID, productID, personID);
            // True when ExecuteQuery reports more than zero rows, and false when no favorite
            // matched.
            return ExecuteQuery(sql) > 0;
        }
        public bool FavoriteExists(int personID, int productID, int companyID)
        {
            string sql = string.Format("SELECT * FROM mywallet_product_person_favorite WHERE company_id = {0} AND mywallet_product_id = {1} AND person_id = {2};", companyID, productID, personID);
            // Any matching row counts, including one with is_deleted set, because the query does
            // not filter on that column.
            return QueryContext<MyWalletProductPersonFavoriteDetail>(sql).FirstOrDefault() != null;
        }

    }
}
