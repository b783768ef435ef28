/*
 * Stores, checks and removes a person's favourite products in mag_product_person_favorite. Unlike
 * the other writes, UpsertProductPersonFavorite sets the audit fields in C# and passes the entity
 * to the base Insert or Update. Those calls run on the parameterised SQL properties below.
 * Deleting and existence checks match on company, product and person, not on row id.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.Products;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Products
{
    public class ProductPersonFavoriteRepository : DapperRepository<ProductPersonFavorite>
    {
        public ProductPersonFavoriteRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) {}

        public ProductPersonFavoriteRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mag_product_person_favorite {where} {orderby};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Both timestamps come from the entity, so the caller must fill create_date and
                // last_update before inserting.
                return @"INSERT INTO mag_product_person_favorite(
                            person_id,
                            mag_product_id,
                            create_date,
                            create_user,
                            last_update,
                            last_user,
                            company_id,
                            is_deleted)
						VALUES (:person_id,
                            :mag_product_id,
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
                // The SET list includes active, so the mapped entity must carry a value for it.
                return @"UPDATE mag_product_person_favorite
                            SET person_id=:person_id,
                            mag_product_id=:mag_product_id,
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
                return @"DELETE FROM mag_product_person_favorite WHERE id=:id;";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_product_person_favorite {where};";
            }
        }


        /// <summary>
        /// Mutates the given data object, then copies it into a ProductPersonFavorite for the base
        /// write and copies the result back into a detail object.
        /// </summary>
        public ProductPersonFavoriteDetail UpsertProductPersonFavorite(ProductPersonFavoriteDetail data, int personID, int companyID)
        {
            var query = new ProductPersonFavorite();

            // An id of 0 inserts. The insert path stamps company, creator and both dates from
            // DateTime.Now, which is the application clock.
            if (data.id == 0) //insert
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                query = new ProductPersonFavorite(data);
                query = this.Insert(query);
            }
            else //update
            {
                // On update only last_update and last_user are refreshed. company_id is not in
                // updateSql, so it cannot change.
                data.last_update = DateTime.Now;
                data.last_user = personID;

                query = new ProductPersonFavorite(data);
                query = this.Update(query);
            }

            return new ProductPersonFavoriteDetail(query);
        }

        /// <summary>
        /// Hard-deletes every row matching the company, product and person triple, not a single id.
        /// </summary>
        public bool DeleteProductPersonFavorite(int personID, int productID, int companyID)
        {
            var query = string.Format(@"DELETE FROM mag_product_person_favorite WHERE company_id = {0} AND mag_product_id = {1} AND person_id = {2};",
                companyID,
                productID,
                personID
           );

            // Returns true when at least one row was removed, so deleting a favourite that does
            // not exist yields false.
            return this.ExecuteQuery(query) > 0;
        }

        public bool FavoriteExists(int personID, int productID, int companyID)
        {
            var query = string.Format(@"SELECT * FROM mag_product_person_favorite WHERE company_id = {0} AND mag_product_id = {1} AND person_id = {2};",
                companyID,
                productID,
                personID
           );

            // Reads whole rows but uses only whether the first exists. The is_deleted flag is not
            // checked, so a flagged row still counts.
            return this.QueryContext<ProductPersonFavoriteDetail>(query).FirstOrDefault() != null;
        }

    }
}
