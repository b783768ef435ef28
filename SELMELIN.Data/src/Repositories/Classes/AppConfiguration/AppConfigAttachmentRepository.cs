/*
 * Maps rows of app_configuration_attachment to AppConfigAttachment entities by giving the
 * DapperRepository base the SQL text for select, insert and update. It adds one bulk hard delete
 * that takes a comma-separated id string. Count and single-row delete throw NotSupportedException,
 * so deleteArticleAttachments is the only removal path. Insert and update end in PostgreSQL's
 * RETURNING clause, so the stored row, with its database-assigned id and timestamps, comes back
 * from the statement.
 */
using System;
using System.Linq;
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.AppConfiguration;

namespace SELMELIN.Data.Repositories.Classes.AppConfiguration
{
    public class AppConfigAttachmentRepository: DapperRepository<AppConfigAttachment>
    {
        public AppConfigAttachmentRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public AppConfigAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        /// <summary>
        /// The braced {where} and {orderby} tokens are placeholders, not SQL, and must be replaced
        /// before the text runs. is_deleted is read here, but the insert and update below never
        /// write it.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT id, appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM app_configuration_attachment {where} {orderby}
                        ";
            }
        }

        /// <summary>
        /// Reading this property throws, so any count request for this entity fails.
        /// </summary>
        public override string countSql
        {
            get { throw new NotSupportedException(); }
        }

        public override string insertSql
        {
            get
            {
                // appconfig_id is always inserted as 0 whatever the entity holds. create_date and
                // last_update come from the database clock through now(), and is_deleted is left
                // out, so the table sets its starting value.
                return @"INSERT INTO app_configuration_attachment (appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, :flag)
						RETURNING id, appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every listed column is overwritten from the entity, create_date and create_user
                // included. The entity must therefore carry the stored creation values, or they
                // are replaced.
                return @"UPDATE app_configuration_attachment 
                            SET appconfig_id=:appconfig_id, 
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
                            RETURNING id, appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;";
            }
        }

        /// <summary>
        /// Single-row delete is refused; rows leave this table only through
        /// deleteArticleAttachments.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Hard-deletes rows by id. The ids are placed in the SQL text with string.Format instead
        /// of being bound, so each token is trimmed and kept only if long.TryParse accepts it. For
        /// example, " 5, x ,7" becomes "5,7" and runs WHERE id IN (5,7). A signed token such as
        /// "-4" passes, a number beyond the long range is dropped, and duplicates stay.
        /// </summary>
        public void deleteArticleAttachments(string attachmentIDs)
        {
            // A null, empty or all-invalid input deletes nothing.
            string safeIDs = string.Join(",", (attachmentIDs ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => { long n; return long.TryParse(s, out n); }));
            // Without this return, an empty list would produce WHERE id IN (), which is not valid
            // SQL.
            if (safeIDs.Length == 0)
                return;
            ExecuteQuery(string.Format(@"DELETE 
                                FROM 
                                app_configuration_attachment 
                                WHERE id IN ({0})", safeIDs));
        }
    }
}
