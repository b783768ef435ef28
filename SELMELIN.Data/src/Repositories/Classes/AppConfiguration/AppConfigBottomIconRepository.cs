/*
 * Gives the DapperRepository base the SQL for reading, inserting and updating bottom-icon files in
 * app_configuration_bottomicon, with AppConfigBottomIcon as the row type. Rows are removed only in
 * bulk through deleteArticleAttachments, which issues a real DELETE for a filtered id list. The
 * count and single-row delete properties throw NotSupportedException. Insert and update return the
 * stored row through RETURNING.
 */
using System;
using System.Linq;
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.AppConfiguration;

namespace SELMELIN.Data.Repositories.Classes.AppConfiguration
{
    public class AppConfigBottomIconRepository: DapperRepository<AppConfigBottomIcon>
    {
        public AppConfigBottomIconRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public AppConfigBottomIconRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        /// <summary>
        /// {where} and {orderby} are text placeholders that must be replaced before execution; the
        /// statement itself has no paging tokens.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT id, appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM app_configuration_bottomicon {where} {orderby}
                        ";
            }
        }

        /// <summary>
        /// Throws on read, so no count query exists for bottom icons.
        /// </summary>
        public override string countSql
        {
            get { throw new NotSupportedException(); }
        }

        public override string insertSql
        {
            get
            {
                // The first value is the literal 0, so a new row's appconfig_id is always 0
                // regardless of the entity. The two dates are taken from now() on the database
                // side, and is_deleted is not listed, so its value comes from the table.
                return @"INSERT INTO app_configuration_bottomicon (appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, :flag)
						RETURNING id, appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // The update rewrites create_date and create_user from the entity as well. Passing
                // an entity without the stored creation values overwrites them.
                return @"UPDATE app_configuration_bottomicon 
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
        /// Throws, so the base class cannot delete a single bottom icon by key.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Only tokens that parse as long survive. " 3,abc, 9" removes ids 3 and 9. Input with no
        /// valid id deletes nothing.
        /// </summary>
        public void deleteArticleAttachments(string attachmentIDs)
        {
            // The ids reach the SQL through string.Format, not as parameters, which is why only
            // tokens that long.TryParse accepts are joined back. A token too long for a long, such
            // as twenty nines, is silently dropped.
            string safeIDs = string.Join(",", (attachmentIDs ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => { long n; return long.TryParse(s, out n); }));
            // Stops WHERE id IN (), which PostgreSQL rejects, from being sent when no token
            // survived.
            if (safeIDs.Length == 0)
                return;
            // This removes the rows outright; is_deleted plays no part in removals from this
            // table.
            ExecuteQuery(string.Format(@"DELETE 
                                FROM 
                                app_configuration_bottomicon 
                                WHERE id IN ({0})", safeIDs));
        }
    }
}
