/*
 * Links search categories to search keywords through `mag_search_category_search_keyword`, with a
 * soft-delete flag. Besides the SQL templates for the inherited operations,
 * `UpsertSearchCategorySearchKeyword` builds its own insert or update statement and returns the
 * stored row. Two readers return the links for one company and category: one as raw link rows, the
 * other joined to `mag_search_keyword` for display text.
 */
using BTInfra.Data;
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.Magazine;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class SearchCategorySearchKeywordRepository : DapperRepository<SearchCategorySearchKeyword>
    {
        public SearchCategorySearchKeywordRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public SearchCategorySearchKeywordRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,search_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_search_category_search_keyword {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mag_search_category_search_keyword {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Timestamps come from `now()`; `create_date` and `last_update` supplied on the
                // object are ignored.
                return @"INSERT INTO mag_search_category_search_keyword(search_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:search_category_id,:search_keyword_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,search_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                return @"UPDATE mag_search_category_search_keyword 
                            SET search_category_id=:search_category_id,
                                search_keyword_id=:search_keyword_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,search_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_search_category_search_keyword WHERE id=:id;";
            }
        }

        /// <summary>
        /// An `id` of 0 inserts with the company and person stamps; any other `id` updates without
        /// changing `company_id` or `create_user`. It writes its own SQL instead of calling the
        /// inherited insert or update.
        /// </summary>
        public SearchCategorySearchKeyword UpsertSearchCategorySearchKeyword(SearchCategorySearchKeyword data, int personID, int companyID)
        {
            var sql = string.Empty;

            if (data.id == 0)
            {
                // All values are written as quoted text literals that PostgreSQL casts to the
                // column types. `is_deleted` formats as `True` or `False`, which PostgreSQL
                // accepts as boolean input.
                sql = string.Format(@"INSERT INTO mag_search_category_search_keyword(search_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.search_category_id, data.search_keyword_id, personID, personID, companyID, data.is_deleted);
            }
            else
            {
                sql = string.Format(@"UPDATE mag_search_category_search_keyword 
                            SET search_category_id='{0}',
                                search_keyword_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;", data.search_category_id, data.search_keyword_id, personID, data.is_deleted, data.id);
            }

            // Returns the row from `RETURNING *`. The result is null if an update matched no row.
            return QueryContext<SearchCategorySearchKeyword>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Returns an empty list unless both ids are non-zero. Only `id`, `search_category_id` and
        /// `search_keyword_id` are selected, so other properties keep their defaults. Soft-deleted
        /// links are included.
        /// </summary>
        public List<SearchCategorySearchKeyword> GetExistingSearchCategorySearchKeywords(int company_id, int search_category_id)
        {
            List<SearchCategorySearchKeyword> imports = new List<SearchCategorySearchKeyword>();

            string sql = string.Empty;

            if (company_id != 0 && search_category_id != 0)
            {
                sql = string.Format(@"SELECT id, search_category_id, search_keyword_id from mag_search_category_search_keyword WHERE company_id = {0} AND search_category_id = {1}", company_id, search_category_id);

                imports = QueryContext<SearchCategorySearchKeyword>(sql).ToList();
            }

            return imports;
        }

        public List<SearchCategorySearchKeywordVM> GetExistingSearchKeywordTexts(int company_id, int search_category_id)
        {
            List<SearchCategorySearchKeywordVM> imports = new List<SearchCategorySearchKeywordVM>();

            string sql = string.Empty;

            if (company_id != 0 && search_category_id != 0)
            {
                // Here `id` is the keyword's id, not the link row's id. `label` repeats
                // `description`, and `visible` is always true. Soft-deleted links are excluded.
                sql = string.Format(@"SELECT cs.search_category_id AS search_category_id, sk.id, sk.description, sk.description AS label, true AS visible FROM mag_search_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.search_category_id={1} AND cs.is_deleted = false", company_id, search_category_id);

                imports = QueryContext<SearchCategorySearchKeywordVM>(sql).ToList();
            }

            return imports;
        }
    }
}
