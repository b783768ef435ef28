/*
 * Reads and writes the mag_article_suggested table, which pairs an article with another article
 * suggested alongside it. Property overrides expose fixed SQL templates for select, count, insert,
 * update and delete. These templates use colon-prefixed named parameters, and their RETURNING
 * clauses hand back the stored row. UpsertArticleSuggested, GetExistingArticleSuggested and
 * GetExistingArticleSuggestedTitle build their own SQL with string.Format and run it through
 * QueryContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using BTInfra.Data;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ArticleSuggestedRepository:DapperRepository<ArticleSuggested>
    {
        public ArticleSuggestedRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public ArticleSuggestedRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The {where} and {orderby} tokens are not SQL, so they must be replaced (with a clause or
        /// with nothing) before this text can run. The column list matches the one in each
        /// RETURNING clause below.
        /// </summary>
        public override string selectSql { get { return @"SELECT	id,article_id,suggested_article_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_article_suggested {where} {orderby};"; } }
        public override string countSql { get { return "SELECT count(id) FROM mag_article_suggested {where};"; } }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database clock through now(), so any
                // dates set on the entity are ignored. RETURNING gives back the row together with
                // its generated id.
                return @"INSERT INTO mag_article_suggested(article_id,suggested_article_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:article_id,:suggested_article_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,article_id,suggested_article_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // company_id, create_user and create_date are not in the SET list, so an update
                // keeps the values written at insert.
                return @"UPDATE mag_article_suggested 
                            SET article_id=:article_id,
                                suggested_article_id=:suggested_article_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,article_id,suggested_article_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_article_suggested WHERE id=:id;";
            }
        }

        /// <summary>
        /// Chooses insert or update from data.id and returns the row as stored. It returns null
        /// when no row comes back, for example an update whose id matches nothing.
        /// </summary>
        public ArticleSuggested UpsertArticleSuggested(ArticleSuggested data, int personID, int companyID)
        {
            String query = String.Empty;
            // An id of 0 marks a new row. personID is written as both create_user and last_user,
            // and companyID is used only here, so the update branch leaves company_id unchanged.
            // Values are quoted as text, so the database converts them to the column types;
            // is_deleted formats as True or False.
            if (data.id == 0)
                query = string.Format(@"INSERT INTO mag_article_suggested(article_id,suggested_article_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.article_id,data.suggested_article_id,personID, personID,companyID, data.is_deleted);

            else
                query = string.Format(@"UPDATE mag_article_suggested 
                            SET article_id='{0}',
                                suggested_article_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;", data.article_id, data.suggested_article_id, personID,data.is_deleted ,data.id);


            // RETURNING * yields at most one row for a single insert or an update by id, so
            // FirstOrDefault gives that row or null.
            return this.QueryContext<ArticleSuggested>(query).FirstOrDefault();


        }

        public List<ArticleSuggested> GetExistingArticleSuggested(int company_id, int article_id)
        {
            List<ArticleSuggested> tagList = new List<ArticleSuggested>();
            String query = String.Empty;
            // A zero for either id skips the query and returns an empty list.
            if (company_id != 0 && article_id != 0)
            {
                // Only id, article_id and suggested_article_id are selected, so other properties
                // stay at their defaults. is_deleted is not filtered, so soft-deleted links are
                // returned too.
                query = String.Format("SELECT id, article_id, suggested_article_id from mag_article_suggested WHERE company_id = {0} AND article_id = {1}", company_id, article_id);
                tagList = this.QueryContext<ArticleSuggested>(query).ToList();
            }

            return tagList;

        }
        public List<string> GetExistingArticleSuggestedTitle(int company_id, int article_id)
        {
            List<string> suggestedTitle = new List<string>();
            String query = String.Empty;
            if (company_id != 0 && article_id != 0)
            {
                // Returns the titles of the suggested articles. Because the ids go through IN, an
                // article suggested twice yields one title, and the order is whatever the database
                // returns.
                query = string.Format("SELECT title FROM mag_article WHERE id in (SELECT suggested_article_id FROM mag_article_suggested WHERE company_id = {0} AND article_id = {1})", company_id, article_id);
                suggestedTitle = this.QueryContext<string>(query).ToList();
            }

            return suggestedTitle;

        }

    }
}
