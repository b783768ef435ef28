/*
 * Maps ArticleAttachment objects onto the mag_article_attachment table by supplying the SQL text
 * that the DapperRepository base class runs for select, count, insert, update and delete. The SQL
 * binds parameters with the colon prefix, named after the object's properties. selectSql and
 * countSql leave {where} and {orderby} tokens in place of fixed clauses. Two extra methods build
 * their own statements and run them through ExecuteQuery, one to remove a list of rows and one to
 * detach rows from an article.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine;
using System;
using System.Linq;
using Npgsql;
using System.Data;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ArticleAttachmentRepository : DapperRepository<ArticleAttachment>
    {
        public ArticleAttachmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ArticleAttachmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }
        public override string selectSql
        {
            get
            {
                return @"SELECT id, article_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM mag_article_attachment {where} {orderby}
                        ";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mag_article_attachment {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the server's now(), so any values set on
                // the object for those columns are not stored. RETURNING hands back the stored
                // row, including the generated id.
                return @"INSERT INTO mag_article_attachment (article_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag)
						VALUES ( :article_id, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, :flag)
						RETURNING id, article_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every column, create_date and create_user included, is written from the object,
                // so a caller must pass an object loaded from the row or those values are
                // overwritten.
                return @"UPDATE mag_article_attachment 
                            SET article_id=:article_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id,
                                flag=:flag
                         WHERE id=:id
                            RETURNING id, article_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mag_article_attachment WHERE id=:id;";
            }
        }

        /// <summary>
        /// Example: "3, x,7," splits into "3", " x", "7" and ""; only 3 and 7 parse, so idList is
        /// "3,7" and rows 3 and 7 are removed. The Trim lets " 7" parse. A null or empty argument
        /// leaves idList empty, and the early return keeps "IN ()" from ever being sent.
        /// </summary>
        public void deleteArticleAttachments(string attachmentIDs)
        {
            int parsedId;
            string idList = string.Join(",", (attachmentIDs ?? string.Empty)
                .Split(',')
                .Where(x => int.TryParse(x.Trim(), out parsedId))
                .Select(x => int.Parse(x.Trim())));
            if (idList.Length == 0)
                return;

            // Rows are physically deleted here; is_deleted is not used.
            ExecuteQuery(string.Format(@"DELETE 
                                FROM 
                                mag_article_attachment 
                                WHERE id IN ({0})", idList));


        }

        /// <summary>
        /// Matching rows are kept in the table but get article_id 0, so they no longer belong to
        /// that article; only rows whose flag equals the given flag are moved.
        /// </summary>
        public void UpdateArticleAttachmentsId(int article_id, int flag)
        {
            string q = string.Format("UPDATE mag_article_attachment set article_id = 0 WHERE article_id = {0} AND flag = {1}", article_id, flag);
            ExecuteQuery(q);
        }





    }
}
