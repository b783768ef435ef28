/*
 * Stores the links between articles and search keywords in mag_article_search_keyword. The base
 * class templates cover the generic CRUD operations, while UpsertArticleSearchKeyword writes its
 * own insert or update text with the values built into it and returns the stored row. The two
 * readers give either the raw link rows for an article or the keyword descriptions linked to it,
 * and both return an empty list when either id is zero.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ArticleSearchKeywordRepository : DapperRepository<ArticleSearchKeyword>
    {
        public ArticleSearchKeywordRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ArticleSearchKeywordRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,article_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_article_search_keyword {where} {orderby};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mag_article_search_keyword {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // Both timestamps come from now(), so any dates on the object are ignored on
                // insert.
                return @"INSERT INTO mag_article_search_keyword(article_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:article_id,:search_keyword_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,article_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_user and company_id are not changed, so a link keeps the company it was
                // created under.
                return @"UPDATE mag_article_search_keyword 
                            SET article_id=:article_id,
                                search_keyword_id=:search_keyword_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,article_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mag_article_search_keyword WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 inserts and any other id updates. Every value is written as a quoted literal
        /// and left for the database to cast, and on insert personID fills both create_user and
        /// last_user.
        /// </summary>
        public ArticleSearchKeyword UpsertArticleSearchKeyword(ArticleSearchKeyword data, int personID, int companyID)
        {
            string query = string.Empty;
            if (data.id == 0)
            {
                query = string.Format(@"INSERT INTO mag_article_search_keyword(article_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.article_id, data.search_keyword_id, personID, personID, companyID, data.is_deleted);
            }
            else
            {
                query = string.Format(@"UPDATE mag_article_search_keyword 
                            SET article_id='{0}',
                                search_keyword_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;", data.article_id, data.search_keyword_id, personID, data.is_deleted, data.id);
            }

            return QueryContext<ArticleSearchKeyword>(query).FirstOrDefault();
        }

        /// <summary>
        /// Includes soft-deleted links, unlike GetExistingSearchKeywordTexts, and returns an empty
        /// list without querying when either id is zero.
        /// </summary>
        public List<ArticleSearchKeyword> GetExistingArticleSearchKeywords(int company_id, int article_id)
        {
            List<ArticleSearchKeyword> result = new List<ArticleSearchKeyword>();

            string query = string.Empty;
            if (company_id != 0 && article_id != 0)
            {
                query = $"SELECT id, article_id, search_keyword_id from mag_article_search_keyword WHERE company_id = {company_id} AND article_id = {article_id}";
                result = QueryContext<ArticleSearchKeyword>(query).ToList();
            }

            return result;
        }

        public List<ArticleSearchKeywordVM> GetExistingSearchKeywordTexts(int company_id, int article_id)
        {
            List<ArticleSearchKeywordVM> result = new List<ArticleSearchKeywordVM>();

            string query = string.Empty;
            if (company_id != 0 && article_id != 0)
            {
                // IS NOT TRUE also counts a NULL is_deleted as a live link. label and description
                // both carry the keyword's description text.
                query = $"SELECT id, description AS label, description FROM mag_search_keyword WHERE id in (SELECT search_keyword_id FROM mag_article_search_keyword WHERE company_id = {company_id} AND article_id = {article_id} AND is_deleted IS NOT TRUE)";
                result = QueryContext<ArticleSearchKeywordVM>(query).ToList();
            }

            return result;
        }
    }
}
