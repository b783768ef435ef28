/*
 * Reads and writes mag_category_search_keyword, which links a magazine category to a search
 * keyword in mag_search_keyword. Property overrides hold the CRUD templates with named parameters.
 * UpsertCategorySearchKeyword writes one link with formatted SQL, and
 * GetExistingCategorySearchKeywords lists a category's raw links. GetExistingSearchKeywordTexts
 * joins those links to the keyword text and returns view-model rows. The upsert and both reads run
 * through QueryContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using BTInfra.Data;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class CategorySearchKeywordRepository : DapperRepository<CategorySearchKeyword>
    {
        public CategorySearchKeywordRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public CategorySearchKeywordRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// {where} and {orderby} are substitution tokens, not SQL, and must be replaced before this
        /// text runs.
        /// </summary>
        public override string selectSql { get { return @"SELECT	id,category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_category_search_keyword {where} {orderby};"; } }
        public override string countSql { get { return "SELECT count(id) FROM mag_category_search_keyword {where};"; } }

        public override string insertSql
        {
            get
            {
                // create_date and last_update are set by now(). RETURNING yields the new row with
                // its generated id.
                return @"INSERT INTO mag_category_search_keyword(category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:category_id,:search_keyword_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // company_id and the creation columns are not in the SET list, so they stay as
                // inserted.
                return @"UPDATE mag_category_search_keyword 
                            SET category_id=:category_id,
                                search_keyword_id=:search_keyword_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_category_search_keyword WHERE id=:id;";
            }
        }

        /// <summary>
        /// Inserts when data.id is 0 and otherwise updates the row with that id. personID is
        /// written as last_user and, on insert, also as create_user; companyID reaches only the
        /// insert. Returns the row from RETURNING *, or null if an update finds no matching id.
        /// </summary>
        public CategorySearchKeyword UpsertCategorySearchKeyword(CategorySearchKeyword data, int personID, int companyID)
        {
            String query = String.Empty;
            if (data.id == 0)
                query = string.Format(@"INSERT INTO mag_category_search_keyword(category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.category_id,data.search_keyword_id,personID, personID,companyID, data.is_deleted);

            else
                query = string.Format(@"UPDATE mag_category_search_keyword 
                            SET category_id='{0}',
                                search_keyword_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;", data.category_id, data.search_keyword_id, personID,data.is_deleted ,data.id);


            return this.QueryContext<CategorySearchKeyword>(query).FirstOrDefault();


        }

        public List<CategorySearchKeyword> GetExistingCategorySearchKeywords(int company_id, int category_id)
        {
            List<CategorySearchKeyword> categorySearchKeywordList = new List<CategorySearchKeyword>();
            String query = String.Empty;
            // If either id is 0, the empty list is returned without running a query.
            if (company_id != 0 && category_id != 0)
            {
                // Includes rows marked is_deleted and fills only id, category_id and
                // search_keyword_id.
                query = String.Format("SELECT id, category_id, search_keyword_id from mag_category_search_keyword WHERE company_id = {0} AND category_id = {1}", company_id, category_id);
                categorySearchKeywordList = this.QueryContext<CategorySearchKeyword>(query).ToList();
            }

            return categorySearchKeywordList;

        }

        /// <summary>
        /// Unlike GetExistingCategorySearchKeywords, this skips links whose is_deleted is true.
        /// </summary>
        public List<CategorySearchKeywordVM> GetExistingSearchKeywordTexts(int company_id, int category_id)
        {
            List<CategorySearchKeywordVM> categorySearchKeywordList = new List<CategorySearchKeywordVM>();
            String query = String.Empty;
            if (company_id != 0 && category_id != 0)
            {
                // Each row carries the keyword's id and description, the description again as
                // label, the category id as search_category_id and a constant true as visible.
                // Because this is a join rather than IN, a keyword linked twice to the category
                // appears twice.
                query = String.Format(@"SELECT cs.category_id AS search_category_id, sk.id, sk.description, sk.description AS label, true AS visible FROM mag_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.category_id={1} AND cs.is_deleted = false", company_id, category_id);
                categorySearchKeywordList = this.QueryContext<CategorySearchKeywordVM>(query).ToList();
            }

            return categorySearchKeywordList;

        }
    }
}
