/*
 * Stores marketplace item groups. Template SQL properties serve the generic repository base, and
 * the upsert and soft delete are formatted by hand. UpsertMarketplaceGroup chooses INSERT for id 0
 * and UPDATE otherwise, and returns the stored row. DeleteMarketplaceGroup sets is_deleted instead
 * of removing the row. Text values are run through EscapeSql before they are placed in quoted
 * literals.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MarketplaceGroupRepository:DapperRepository<MarketPlaceGroup>
    {
        public MarketplaceGroupRepository(string connstr, string providerName, string keyColumn)
        : base(connstr, providerName, keyColumn)
        {

        }

        public MarketplaceGroupRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // The brace tokens must be replaced before the statement is valid SQL.
                return @"SELECT	* FROM marketplace_item_group {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM marketplace_item_group {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // RETURNING lists the columns, so the new id and the database-set dates come back
                // in one round trip.
                return @"INSERT INTO marketplace_item_group(title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:description,:active,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Removes the row, whereas DeleteMarketplaceGroup keeps it and sets a flag.
                return "DELETE FROM marketplace_item_group WHERE id=:id;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Leaves company, creator, deletion flag and timestamps as stored.
                return @"UPDATE marketplace_item_group 
                            SET title=:title, description=:description, active=:active
                         WHERE id=:id
                            RETURNING id,title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public MarketPlaceGroupDetail UpsertMarketplaceGroup(MarketPlaceGroupDetail data, int personID, int companyID)
        {
            var query = string.Empty;
            // New rows get companyID, with personID as both creator and editor. Updates restamp
            // last_update and last_user and copy is_deleted from data; for example, id 7 with
            // personID 3 runs UPDATE ... last_user='3' ... WHERE id='7'.
            if (data.id == 0)
            {
                query = string.Format(@"INSERT INTO marketplace_item_group(title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}','{2}',now(),'{3}',now(),'{4}','{5}','{6}')
                        RETURNING *;", EscapeSql(data.title), EscapeSql(data.description), data.active, personID, personID, companyID, data.is_deleted);
            }
            else
            {
                query = string.Format(@"UPDATE marketplace_item_group 
                            SET title='{0}',
                                description='{1}',
                                active='{2}',
                                last_update=now(),
                                last_user='{3}',
                                is_deleted='{4}'
                         WHERE id='{5}'
                            RETURNING *;", EscapeSql(data.title), EscapeSql(data.description), data.active,  personID, data.is_deleted, data.id);
            }

            // Null when no row matched the id.
            return QueryContext<MarketPlaceGroupDetail>(query).FirstOrDefault();
        }
        public int DeleteMarketplaceGroup(int id)
        {
            var query = string.Empty;
            // Id 0 runs nothing; the id is returned whether or not a row was flagged.
            if (id != 0)
            {
                query = string.Format(@"UPDATE marketplace_item_group SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }

            return id;
        }

        /// <summary>
        /// Doubles single quotes, e.g. it's becomes it''s; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
