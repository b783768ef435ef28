/*
 * Maintains search keywords per company in mag_search_keyword through the generic repository's SQL
 * properties. It also offers a prefix lookup that returns keyword suggestions shaped as
 * description, text and id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class SearchKeywordRepository : DapperRepository<SearchKeyword>
    {

        public SearchKeywordRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public SearchKeywordRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,description,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_search_keyword {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_search_keyword {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_search_keyword(description,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:description,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,description,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only description, last_user and is_deleted change; last_update is set by the
                // database.
                return @"UPDATE mag_search_keyword 
                            SET description=:description,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,description,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_search_keyword WHERE id=:id;";
            }
        }

        public IEnumerable<dynamic> SearchedTerms(string terms, int companyID)
        { 
            // Case-insensitive prefix match on the company's non-deleted keywords, with single
            // quotes doubled, so "O'Br" becomes LIKE 'o''br%'. An empty string matches every such
            // keyword, % and _ typed by the user still act as wildcards, and null terms throws.
            string finder = string.Format("SELECT * FROM mag_search_keyword WHERE company_id = {0} AND is_deleted = false AND LOWER(description) LIKE '{1}%';", companyID,  terms.ToLower().Replace("'", "''"));
            // Rows are read as ArticleDetail and projected to anonymous objects in which text
            // repeats description, which is why the return type is dynamic.
            return QueryContext<ArticleDetail>(finder).ToList()
                                .Select(s => new { description = s.description, text = s.description, id = s.id }).ToList();
        }
    }
}
