/*
 * Reads and writes mag_article_tag, which links an article to a tag in mag_tag. Property overrides
 * hold the named-parameter CRUD templates, and three extra methods format their own SQL and run it
 * through QueryContext. UpsertArticleTag writes one link, GetExistingTags lists an article's
 * links, and GetExistingTagTexts resolves those links to tag descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using BTInfra.Data;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ArticleTagRepository:DapperRepository<ArticleTag>
    {
        public ArticleTagRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public ArticleTagRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The {where} and {orderby} tokens must be substituted before execution; replacing both
        /// with nothing reads the whole table.
        /// </summary>
        public override string selectSql { get { return @"SELECT	id,article_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_article_tag {where} {orderby};"; } }
        public override string countSql { get { return "SELECT count(id) FROM mag_article_tag {where};"; } }

        public override string insertSql
        {
            get
            {
                // Timestamps come from now(), not from the entity. RETURNING hands back the
                // inserted row, including its generated id.
                return @"INSERT INTO mag_article_tag(article_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:article_id,:tag_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,article_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // The SET list leaves out company_id, create_user and create_date, so these keep
                // their insert-time values.
                return @"UPDATE mag_article_tag 
                            SET article_id=:article_id,
                                tag_id=:tag_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,article_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_article_tag WHERE id=:id;";
            }
        }

        /// <summary>
        /// A data.id of 0 inserts; any other value updates the row with that id. personID becomes
        /// the audit user, and companyID is written only on insert. The result is the stored row,
        /// or null when the update's id matches no row.
        /// </summary>
        public ArticleTag UpsertArticleTag(ArticleTag data, int personID, int companyID)
        {
            String query = String.Empty;
            if (data.id == 0)
                query = string.Format(@"INSERT INTO mag_article_tag(article_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;", data.article_id,data.tag_id,personID, personID,companyID, data.is_deleted);

            else
                query = string.Format(@"UPDATE mag_article_tag 
                            SET article_id='{0}',
                                tag_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;", data.article_id, data.tag_id, personID,data.is_deleted ,data.id);


            return this.QueryContext<ArticleTag>(query).FirstOrDefault();


        }

        public List<ArticleTag> GetExistingTags(int company_id, int article_id)
        {
            List<ArticleTag> tagList = new List<ArticleTag>();
            String query = String.Empty;
            // When company_id or article_id is 0, no query runs and the empty list is returned.
            if(company_id != 0 && article_id != 0)
            {
                // Soft-deleted rows are not excluded, and only the three selected columns are
                // filled on each ArticleTag.
                query = String.Format("SELECT id, article_id, tag_id from mag_article_tag WHERE company_id = {0} AND article_id = {1}", company_id, article_id);
                tagList = this.QueryContext<ArticleTag>(query).ToList();
            }

            return tagList;

        }

        public List<string> GetExistingTagTexts(int company_id, int article_id)
        {
            List<String> tagTexts = new List<string>();
            String query = String.Empty;
            if (company_id != 0 && article_id != 0)
            {
                // Maps the article's tag ids to mag_tag descriptions. A tag linked more than once
                // still appears once because of IN, and no order is set.
                query = string.Format("SELECT description FROM mag_tag WHERE id in (SELECT tag_id FROM mag_article_tag WHERE company_id = {0} AND article_id = {1})", company_id, article_id);
                tagTexts = this.QueryContext<string>(query).ToList();
            }

            return tagTexts;
            
        }
    }
}
