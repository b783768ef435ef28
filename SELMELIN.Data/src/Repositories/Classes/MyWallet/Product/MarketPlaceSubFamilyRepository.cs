/*
 * Reads and writes marketplace item subfamilies, each tied to a family id and a company id. The
 * SQL template properties give the generic Dapper repository base its statements, with colon-named
 * parameters bound from the entity; reads go through marketplace_item_subfamily_view. The
 * hand-built methods instead format values straight into SQL text: the upsert picks INSERT or
 * UPDATE from the id, the delete method only flags the row, and the list method feeds dropdowns
 * for one company. Text values pass through EscapeSql before they are placed inside quotes.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MarketPlaceSubFamilyRepository : DapperRepository<MarketPlaceSubFamily>
    {
        public MarketPlaceSubFamilyRepository(string connstr, string providerName, string keyColumn)
        : base(connstr, providerName, keyColumn)
        {

        }

        public MarketPlaceSubFamilyRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The brace tokens are not SQL, so they must be replaced before the statement can run.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM marketplace_item_subfamily_view {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM marketplace_item_subfamily_view {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database clock through now(), not from
                // the entity; RETURNING hands back the stored row so the caller gets the generated
                // id in the same round trip.
                return @"INSERT INTO marketplace_item_subfamily(title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted,marketplace_item_family_id)
						VALUES (:title,:description,:active,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:marketplace_item_family_id)
                        RETURNING id,title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted,marketplace_item_family_id;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Only title, description, active flag and family link change here; audit columns,
                // company and the deletion flag keep their stored values.
                return @"UPDATE marketplace_item_subfamily 
                            SET title=:title, description=:description, active=:active, marketplace_item_family_id=:marketplace_item_family_id
                         WHERE id=:id
                            RETURNING id,title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted,marketplace_item_family_id;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Removes the row outright, unlike DeleteMarketplaceSubFamily, which only flags
                // it.
                return "DELETE FROM marketplace_item_subfamily WHERE id=:id;";
            }
        }
        public MarketPlaceSubFamilyDetail UpsertMarketplaceSubFamily(MarketPlaceSubFamilyDetail data, int personID, int companyID)
        {
            var query = string.Empty;
            // An id of 0 marks a new row and any other id updates that row. On insert personID
            // fills both creator and last editor, and companyID, not data.company_id, sets the
            // owner.
            if (data.id == 0)
            {
                // Booleans and ints are formatted inside quotes, e.g. an active value of true
                // becomes 'True', so the database has to convert that text to the column type. A
                // null title formats as empty text and is stored as ''.
                query = string.Format(@"INSERT INTO marketplace_item_subfamily(title,description,active,create_date,create_user,last_update,last_user,company_id,is_deleted,marketplace_item_family_id)
            VALUES ('{0}','{1}','{2}',now(),'{3}',now(),'{4}','{5}','{6}','{7}')
                              RETURNING *;", EscapeSql(data.title), EscapeSql(data.description), data.active, personID, personID, companyID, data.is_deleted, data.marketplace_item_family_id);
            }
            else
            {
                // Placeholders follow argument positions, not their order in the text: title 0,
                // description 1, active 2, personID 3, is_deleted 4, id 5, family id 6, which is
                // why {6} appears before {5}. Creation fields and company_id are left as stored.
                query = string.Format(@"UPDATE marketplace_item_subfamily 
                                  SET title='{0}',
                                      description='{1}',
                                      active='{2}',
                                      last_update=now(),
                                      last_user='{3}',
                                      is_deleted='{4}',
                                      marketplace_item_family_id='{6}'
                               WHERE id='{5}'
                                  RETURNING *;", EscapeSql(data.title), EscapeSql(data.description), data.active, personID, data.is_deleted, data.id, data.marketplace_item_family_id);
            }

            // RETURNING * yields the written row; FirstOrDefault gives null when the UPDATE
            // matched no row with that id.
            return QueryContext<MarketPlaceSubFamilyDetail>(query).FirstOrDefault();
        }
        public int DeleteMarketplaceSubFamily(int id)
        {
            var query = string.Empty;
            // An id of 0 runs no statement. The id is returned either way, whether or not a row
            // was flagged.
            if (id != 0)
            {
                query = string.Format(@"UPDATE marketplace_item_subfamily SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(query);
            }

            return id;
        }

        public List<Generic_DropdownList> GetMarketplaceSubFamilyList(int company_id)
        {
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();
            // Flagged rows are left out, so entries marked by DeleteMarketplaceSubFamily disappear
            // from the dropdown.
            var query = string.Format(@"SELECT id,title FROM marketplace_item_subfamily WHERE company_id = {0} and is_deleted = false;", company_id);
            List<MarketPlaceSubFamilyDetail> data = QueryContext<MarketPlaceSubFamilyDetail>(query).ToList();
            foreach (var items in data)
            {

                Generic_DropdownList object_item = new Generic_DropdownList();
                // Each row maps id to value and title to text; when nothing matches, the result is
                // an empty list.
                object_item.value = items.id;
                object_item.text = items.title;
                result.Add(object_item);
            }

            return result;

        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal, e.g. it's
        /// becomes it''s; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
