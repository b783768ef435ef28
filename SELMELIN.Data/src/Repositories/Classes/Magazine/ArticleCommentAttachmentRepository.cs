/*
 * Stores article comment attachments in mag_article_comment_attachment. The overridden SQL
 * properties give the base repository its select, insert and update statements.
 * deleteArticleCommentAttachments removes rows from a comma-separated id list and sends one DELETE
 * for all the ids that parse.
 */
#region Namespaces

using System;
using System.Linq;

using Dapper;

using BTInfra.Data.Dapper;

#endregion

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ArticleCommentAttachmentRepository : DapperRepository<SELMELIN.POCOs.Magazine.ArticleCommentAttachment>
    {
        #region Constructors

        public ArticleCommentAttachmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ArticleCommentAttachmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #endregion

        #region Sql commands

        /// <summary>
        /// Keeps {where} and {orderby} as tokens in the text instead of fixed clauses, and applies
        /// no is_deleted filter of its own.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT id, article_comment_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM mag_article_comment_attachment {where} {orderby}
                        ";
            }
        }

        public override string insertSql
        {
            get
            {

                // create_date and last_update come from the database clock via now(), so the
                // values on the passed object are ignored for them. RETURNING sends the stored row
                // back without is_deleted.
                return @"INSERT INTO mag_article_comment_attachment (article_comment_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id)
						RETURNING id, article_comment_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Writes every listed column from the object, including create_date and
                // create_user, so the caller must pass the original creation values to keep them.
                return @"UPDATE mag_article_comment_attachment 
                            SET article_comment_id=:article_comment_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id
                         WHERE id=:id
                            RETURNING id, article_comment_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;";
            }
        }

        #endregion Sql Commands


        /// <summary>
        /// Takes the ids as one comma-separated string. Each entry is trimmed and any that does not
        /// parse as long is dropped, e.g. " 5, x,7" becomes "5,7" and yields WHERE id IN (5,7).
        /// </summary>
        public void deleteArticleCommentAttachments(string attachmentIDs) {
            // Null is treated as empty. Splitting an empty string gives one empty entry, which
            // fails parsing, so nothing survives.
            var ids = string.Join(",", (attachmentIDs ?? string.Empty).Split(',')
                .Select(id => id.Trim())
                .Where(id => { long value; return long.TryParse(id, out value); }));
            // With no valid ids the method returns before building SQL, because IN () would not be
            // a valid statement.
            if (ids.Length == 0)
                return;

            var sql = string.Format(@"DELETE 
                                FROM 
                                mag_article_comment_attachment 
                                WHERE id IN ({0})", ids);

            ExecuteQuery(sql);
        }
    }


}
