/*
 * Reads and writes marketplace item categories for a company, and counts a category's children.
 * Template properties give the generic repository base parameterised statements over
 * marketplace_item_category, while the upsert, delete and child-count methods build SQL text with
 * string.Format. The upsert chooses between INSERT and UPDATE from the id and, unlike the
 * templates, also writes the logo column. Delete only sets is_deleted, and quoted text goes
 * through EscapeSql first.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Linq;
namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MarketplaceCategoryRepository : DapperRepository<MarketPlaceCategory>
    {
        public MarketplaceCategoryRepository(string connstr, string providerName, string keyColumn)
        : base(connstr, providerName, keyColumn)
        {

        }

        public MarketplaceCategoryRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // Reads the table directly, so flagged rows are returned unless the where token
                // filters them out.
                return @"SELECT	* FROM marketplace_item_category {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM marketplace_item_category {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO marketplace_item_category(title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:description,:active,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return "DELETE FROM marketplace_item_category WHERE id=:id;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Sets only title, description and active; logo, audit columns and the deletion
                // flag are not touched.
                return @"UPDATE marketplace_item_category 
                            SET title=:title, description=:description, active=:active
                         WHERE id=:id
                            RETURNING id,title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public MarketPlaceCategoryDetail UpsertMarketplaceCategory(MarketPlaceCategoryDetail data, int personID, int companyID)
        {
            var query = string.Empty;
            // Id 0 inserts a row owned by companyID, with personID as both creator and editor. Any
            // other id updates that row and restamps last_update and last_user.
            if (data.id == 0)
            {
                query = string.Format(@"INSERT INTO marketplace_item_category(title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted,logo)
						VALUES ('{0}','{1}','{2}',now(),'{3}',now(),'{4}','{5}','{6}','{7}')
                        RETURNING *;", EscapeSql(data.title), EscapeSql(data.description), data.active, personID, personID, companyID, data.is_deleted, EscapeSql(data.logo));
            }
            else
            {
                // Argument order fixes the placeholders: logo is {5} and the row id is {6}. A null
                // logo formats as empty text, so the column becomes '' rather than NULL.
                query = string.Format(@"UPDATE marketplace_item_category 
                            SET title='{0}',
                                description='{1}',
                                active='{2}',
                                last_update=now(),
                                last_user='{3}',
                                is_deleted='{4}',
                                logo='{5}'
                         WHERE id='{6}'
                            RETURNING *;", EscapeSql(data.title), EscapeSql(data.description), data.active, personID, data.is_deleted,EscapeSql(data.logo), data.id);
            }

            // Null when the update found no row with that id.
            return QueryContext<MarketPlaceCategoryDetail>(query).FirstOrDefault();
        }
        public int DeleteMarketplaceCategory(int id)
        {
            var query = string.Empty;
            // Id 0 skips the statement; the id is returned whether or not a row was flagged.
            if (id != 0)
            {
                query = string.Format(@"UPDATE marketplace_item_category SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }

            return id;
        }

        public int GetTotalChildrenCountByParentId(int category_id)
        {
            // Counts rows in mag_Item_category_view whose parent_id is this category, skipping
            // flagged ones. COUNT always yields one row, so a category without children gives 0.
            var query = string.Format(@"select count(*) from mag_Item_category_view where parent_id = {0} and is_deleted = false;", category_id);
            return QueryContext<int>(query).FirstOrDefault();
        }

        /// <summary>
        /// Doubles single quotes for use inside quoted literals, e.g. it's becomes it''s; null
        /// stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
