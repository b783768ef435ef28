/*
 * Stores and checks which products a person has marked as favorite, using the
 * mywallet_version_history_product_person_favorite table. The SQL properties supply the statements
 * for the Dapper base repository's generic operations. UpsertProductPersonFavorite inserts or
 * updates depending on the record's id, while removal and existence checks match rows by company,
 * product and person instead of id.
 */
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
    public class MyWalletProductPersonFavoriteRepository
        : SynoTo.Data.Dapper.DapperRepository<MyWalletProductPersonFavorite>
    {
        public MyWalletProductPersonFavoriteRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {

        }

        public MyWalletProductPersonFavoriteRepository(SynoTo.Data.Dapper.DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {

        }

        public override string selectSql
        {
            get
            {
                // {where} and {orderby} are left as tokens to be substituted, so one statement
                // serves every filter; unlike the redemption price query, it has no paging tokens.
                return "SELECT	* FROM mywallet_version_history_product_person_favorite {where} {orderby};";
            }
        }

        public override string insertSql
        {
            get
            {
                // id and active are not listed, so the database supplies them, and RETURNING *
                // hands back the stored row with its generated id.
                return @"INSERT INTO mywallet_version_history_product_person_favorite(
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

        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are not in the SET list, so they keep
                // the values the insert wrote.
                return @"UPDATE mywallet_version_history_product_person_favorite
                            SET person_id=:person_id,
                            mywallet_product_id=:mywallet_product_id,
                            last_update=:last_update,
                            last_user=:last_user,
                            is_deleted=:is_deleted,
                            active=:active
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mywallet_version_history_product_person_favorite WHERE id=:id;";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_version_history_product_person_favorite {where};";
            }
        }

        public MyWalletProductPersonFavoriteDetail UpsertProductPersonFavorite(
            MyWalletProductPersonFavoriteDetail data,
            int personID,
            int companyID
        )
        {
            var row = new MyWalletProductPersonFavorite();

            // An id of 0 marks an unsaved record, which gets the caller's company and creation
            // stamps as well as last-change stamps, so personID 7 lands in both create_user and
            // last_user; any other id only has last_update and last_user refreshed.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                row = new MyWalletProductPersonFavorite(data);
                row = Insert(row); //Perform Insert
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                row = new MyWalletProductPersonFavorite(data);
                row = Update(row);
            }

            // The result is built from the row the database returned, not from data.
            return new MyWalletProductPersonFavoriteDetail(row);
        }

        public bool DeleteProductPersonFavorite(int personID, int productID, int companyID)
        {
            // Because rows are matched on the company, product and person triple, any duplicate
            // favorites for that triple are removed together.
            var sql = $@"DELETE FROM mywallet_version_history_product_person_favorite WHERE company_id = {companyID} AND mywallet_product_id = {productID} AND person_id = {personID};";
            // Gives false when ExecuteQuery reports zero, for example when no matching favorite
            // exists.
            return ExecuteQuery(sql) > 0;
        }

        public bool FavoriteExists(int personID, int productID, int companyID)
        {
            var sql = $@"SELECT * FROM mywallet_version_history_product_person_favorite WHERE company_id = {companyID} AND mywallet_product_id = {productID} AND person_id = {personID};";
            // FirstOrDefault gives null when nothing matches, and one match or several both count
            // as existing.
            var result = this.QueryContext<MyWalletProductPersonFavoriteDetail>(sql).FirstOrDefault();
            return result != null;
        }
    }
}
