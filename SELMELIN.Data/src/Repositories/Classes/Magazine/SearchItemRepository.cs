/*
 * Stores search items, each linking a search category to an entity by entity type, entity category
 * and entity id within a company. The generic repository reads through mag_search_item_view but
 * counts and writes mag_search_item directly. UpsertSearchItem creates a row only when no row with
 * the same company and link keys exists; otherwise it hands back the existing row, and when an id
 * is given it updates by that id. Deletion runs one statement per id.
 */
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine  
{
    public class SearchItemRepository : DapperRepository<SearchItem>
    {

        public SearchItemRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public SearchItemRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Selects from the view while countSql counts the base table, so a count and a
                // page of results can disagree if the view filters or joins rows.
                return @"SELECT	* FROM mag_search_item_view {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_search_item {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_search_item(search_category_id,entity_type_id,entity_category_id,entity_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:search_category_id,:entity_type_id,:entity_category_id,:entity_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,search_category_id,entity_type_id,entity_category_id,entity_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Leaves create_date, create_user and company_id untouched and takes last_update
                // from the database clock.
                return @"UPDATE mag_search_item 
                            SET search_category_id=:search_category_id,
                                entity_type_id=:entity_type_id,
                                entity_category_id=:entity_category_id,
                                entity_id=:entity_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,search_category_id,entity_type_id,entity_category_id,entity_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_search_item WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 means a new item. Any other id is updated in place with no company check, and
        /// the returned row is null if no row has that id.
        /// </summary>
        public SearchItemDetail UpsertSearchItem(SearchItemDetail data, int personID, int companyID)
        {
            string sql = string.Empty;
            if (data.id == 0)
            {
                // Duplicate guard: a match on company plus all four link columns is returned as it
                // is. The is_deleted value from data is therefore not applied to an existing row,
                // whether that row is deleted or not.
                string finder = string.Format("SELECT * FROM mag_search_item WHERE company_id = {0} AND search_category_id = {1} AND entity_type_id = {2} AND entity_category_id = {3} AND entity_id = {4};", companyID, data.search_category_id, data.entity_type_id, data.entity_category_id, data.entity_id);
                var result = QueryContext<SearchItemDetail>(finder).FirstOrDefault();
                if (result == null)
                {
                    // personID fills both create_user and last_user for a new row.
                    sql = string.Format(@"INSERT INTO mag_search_item(search_category_id, entity_type_id,entity_category_id,entity_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}','{2}','{3}',now(),'{4}',now(),'{5}','{6}','{7}')
                        RETURNING *;"
                        , data.search_category_id, data.entity_type_id, data.entity_category_id, data.entity_id, personID, personID, companyID, data.is_deleted);
                    return QueryContext<SearchItemDetail>(sql).FirstOrDefault();
                }
                else
                {
                    return result;
                }
            }
            else
            {
                sql = string.Format(@"UPDATE mag_search_item 
                            SET search_category_id={0},
                                entity_type_id={1},
                                entity_category_id={2},
                                entity_id={3},
                                last_update=now(),
                                last_user={4},
                                is_deleted={5}
                         WHERE id='{6}'
                            RETURNING *;"
                     , data.search_category_id, data.entity_type_id, data.entity_category_id, data.entity_id, personID,  data.is_deleted, data.id);
                return QueryContext<SearchItemDetail>(sql).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the input array unchanged, whatever was deleted. An empty array runs no
        /// statement, and a null array throws on Length.
        /// </summary>
        public int[] DeleteSearchItem(int[] itemIds)
        {
            string sql = string.Empty;
            if (itemIds.Length > 0)
            {
                for (int i = 0; i < itemIds.Length; i++)
                {
                    sql = string.Format("DELETE FROM mag_search_item WHERE id = {0};", itemIds[i]);
                    ExecuteQuery(sql);
                }
            }
            return itemIds;
        }

        /// <summary>
        /// Filters only on search category, so rows of any company and any deleted state in the
        /// view are returned.
        /// </summary>
        public List<SearchItemDTO> GetSearchItems(int search_category_id){
            string finder = string.Format("SELECT *FROM mag_search_item_view WHERE search_category_id= {0}", search_category_id);
			return QueryContext<SearchItemDTO>(finder).ToList();
        }
    }
    
}
