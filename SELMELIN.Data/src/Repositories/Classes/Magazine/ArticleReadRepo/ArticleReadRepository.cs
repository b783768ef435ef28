/*
 * Stores and reads per-person read marks on magazine articles through a Dapper-backed generic
 * repository. The SQL text properties supply the statements the base class uses for its generic
 * select, count, insert, update and delete, with {where} and {orderby} left as placeholders.
 * UpsertArticleRead stamps the audit fields on a detail model and copies it into an ArticleRead
 * for the base Insert or Update. It then wraps the returned row back into a detail. GetTotalRead
 * builds and runs its own count query through QueryContext.
 */
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.ArticleReadmodel;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine.ArticleReadRepo
{
    /// <summary>
    /// Repository for per-person read marks on articles. The table name mag_artilce_read is used
    /// exactly as spelled.
    /// </summary>
    public class ArticleReadRepository : DapperRepository<ArticleRead>
    {
        public ArticleReadRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ArticleReadRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql { get { return "SELECT	id,person_id,article_id,is_read,create_date,create_user,last_update,last_user,company_id,is_deleted " +
                        "FROM mag_artilce_read {where} {orderby};"; } }
        public override string countSql { get { return "SELECT count(id) FROM mag_artilce_read {where};"; } }
        public override string insertSql
        {
            get
            {
                // id is not in the column list, so the database assigns it, and RETURNING * hands
                // back the stored row including that new id.
                return "INSERT INTO mag_artilce_read(is_read,article_id,person_id,create_date,create_user,last_update,last_user,company_id,is_deleted)" +
						"VALUES (:is_read,:article_id,:person_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)"+
                        "RETURNING *;";
            }
        }
        public override string updateSql
        {
            get
            {
                // The SET list leaves out person_id, company_id, create_date and create_user, so
                // an update keeps the owner, company and creation audit the row already has.
                return "UPDATE mag_artilce_read " +
                            "SET "+
                                "article_id=:article_id," +
                                "is_read=:is_read," +
                                "last_update=:last_update," +
                                "last_user=:last_user," +
                                "is_deleted=:is_deleted " +
                         "WHERE id=:id" +
                            " RETURNING *;";
            }
        }
        public override string deleteSql { get { return "DELETE FROM mag_artilce_read WHERE id=:id;"; } }


        /// <summary>
        /// An id of 0 inserts the row with company, creator and both timestamps set from local
        /// DateTime.Now. Otherwise only last_update and last_user are refreshed before the update.
        /// </summary>
        public ArticleReadDetail UpsertArticleRead(ArticleReadDetail data, int personID, int companyID)
        {
            // This placeholder is replaced in both branches by the row the base call returns.
            ArticleRead returnResult = new ArticleRead();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                // The detail is copied into the entity type the base repository works with before
                // inserting.
                returnResult = new ArticleRead(data);
                returnResult = base.Insert(returnResult);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                returnResult = new ArticleRead(data);
                returnResult = base.Update(returnResult);
            }
            return new ArticleReadDetail(returnResult);
        }
        /// <summary>
        /// Counts only rows with is_read true for the article. An id of 0 returns 0 without
        /// querying.
        /// </summary>
        public int GetTotalRead(int id)
        {
            int returnResult = 0;
            // id is an int, so the format call inserts a plain number, for example article_id =
            // 42; rows marked is_deleted are still counted when is_read is true.
            string sql = string.Format("SELECT COUNT(id) FROM mag_artilce_read WHERE is_read = true AND article_id = {0};", id);
            if (id != 0)
            {
                // COUNT yields one row, so FirstOrDefault gives that count.
                returnResult = QueryContext<int>(sql).FirstOrDefault();
            }
            return returnResult;
        }

    }


}
