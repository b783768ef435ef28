/*
 * Records which person marked which article as a favourite, in mag_article_person_favorite.
 * UpsertArticlePersonFavorite stamps audit fields on the incoming detail and converts it to the
 * stored type. It then goes through the base Insert or Update, which run the SQL properties here,
 * and wraps the result back into a detail. Removal and existence checks build their own SQL from
 * company, article and person ids.
 */
#region Namespaces

using System;
using System.Linq;

using Dapper;

using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;

#endregion

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ArticlePersonFavoriteRepository : DapperRepository<SELMELIN.POCOs.Magazine.ArticlePersonFavorite>
    {

        #region Constructors
        public ArticlePersonFavoriteRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ArticlePersonFavoriteRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }
        #endregion

        #region Sql commands

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mag_article_person_favorite {where} {orderby};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Every date comes from the passed object, unlike the comment tables, so callers
                // must set create_date and last_update first, as UpsertArticlePersonFavorite does.
                return @"INSERT INTO mag_article_person_favorite(
                            person_id,
                            article_id,
                            create_date,
                            create_user,
                            last_update,
                            last_user,
                            company_id,
                            is_deleted)
						VALUES (:person_id,
                            :article_id,
                            :create_date,
                            :create_user,
                            :last_update,
                            :last_user,
                            :company_id,
                            :is_deleted)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Does not touch create_date, create_user or company_id. active is written from
                // the object.
                return @"UPDATE mag_article_person_favorite
                            SET person_id=:person_id,
                            article_id=:article_id,
                            last_update=:last_update,
                            last_user=:last_user,
                            is_deleted=:is_deleted,
                            active=:active
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get { return @"DELETE FROM mag_article_person_favorite WHERE id=:id;"; }
        }

        public override string countSql
        {
            get { return @"SELECT count(id) FROM mag_article_person_favorite {where};"; }
        }
        #endregion Sql Commands

        /// <summary>
        /// Changes the caller's data object. For id 0 it sets company, creator, last user and both
        /// dates from the application clock (DateTime.Now). For any other id only last_update and
        /// last_user are refreshed, and company_id is not written at all.
        /// </summary>
        public ArticlePersonFavoriteDetail UpsertArticlePersonFavorite(ArticlePersonFavoriteDetail data, int personID, int companyID)
        {
            var model = new POCOs.Magazine.ArticlePersonFavorite();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                
                model = new POCOs.Magazine.ArticlePersonFavorite(data);
                model = Insert(model);

            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                model = new POCOs.Magazine.ArticlePersonFavorite(data);
                model = Update(model);
            }
            return new POCOs.Magazine.ArticlePersonFavoriteDetail(model);
        }


        public bool DeleteArticlePersonFavorite(int personID, int articleID, int companyID)
        {
            // Deletes every row for the company, article and person combination, so duplicate
            // favourites all go at once. Returns true when ExecuteQuery reports more than zero.
            var sql = string.Format(@"DELETE FROM mag_article_person_favorite WHERE company_id = {0} AND article_id = {1} AND person_id = {2};", companyID, articleID, personID);
            return ExecuteQuery(sql) > 0;
        }

        public bool FavoriteExists(int personID, int articleID, int companyID)
        {
            // Checks presence only, with no is_deleted condition, so a row flagged as deleted
            // still counts as a favourite.
            var sql = string.Format(@"SELECT * FROM mag_article_person_favorite WHERE company_id = {0} AND article_id = {1} AND person_id = {2};", companyID, articleID, personID);
            return QueryContext<POCOs.Magazine.ArticlePersonFavoriteDetail>(sql).FirstOrDefault() != null;
        }

       
    }
}
