/*
 * Supplies the DapperRepository base with the SELECT, INSERT and UPDATE text for icon files stored
 * in app_configuration_icon as AppConfigIcon rows. Counting and single-row deletion throw
 * NotSupportedException. Removal works by id list through deleteArticleAttachments, which filters
 * the list to numbers before building a hard DELETE. RETURNING hands back each inserted or updated
 * row.
 */
using System;
using System.Linq;
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.AppConfiguration;

namespace SELMELIN.Data.Repositories.Classes.AppConfiguration
{
    public class AppConfigIconRepository: DapperRepository<AppConfigIcon>
    {
        public AppConfigIconRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public AppConfigIconRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        /// <summary>
        /// The {where} and {orderby} tokens must be substituted before the query runs; is_deleted
        /// is selected but never written by this class.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT id, appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM app_configuration_icon {where} {orderby}
                        ";
            }
        }

        /// <summary>
        /// Any attempt to read the count SQL ends in NotSupportedException.
        /// </summary>
        public override string countSql
        {
            get { throw new NotSupportedException(); }
        }

        public override string insertSql
        {
            get
            {
                // appconfig_id is fixed at 0 on insert. create_date and last_update use now(), so
                // dates on the entity are ignored here. is_deleted is omitted and left to the
                // table.
                return @"INSERT INTO app_configuration_icon (appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, :flag)
						RETURNING id, appconfig_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // All columns but id are copied from the entity, creation fields included. Load
                // the stored row first, or create_date and create_user are replaced by whatever
                // the entity holds.
                return @"UPDATE app_configuration_icon 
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
        /// Single-row delete is not offered; deleteArticleAttachments is the removal path.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Trims each token and drops the ones that do not parse as long. "12,,13" deletes 12 and
        /// 13. An empty result deletes nothing.
        /// </summary>
        public void deleteArticleAttachments(string attachmentIDs)
        {
            // Because the ids go into the SQL as text, each trimmed token must parse as long to be
            // kept. For example, " 8 ,+9" keeps "8" and "+9", and the database reads +9 as 9.
            string safeIDs = string.Join(",", (attachmentIDs ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => { long n; return long.TryParse(s, out n); }));
            // With nothing left, returning here avoids sending the invalid clause IN ().
            if (safeIDs.Length == 0)
                return;
            // The DELETE is physical; rows removed here cannot be restored through is_deleted.
            ExecuteQuery(string.Format(@"DELETE 
                                FROM 
                                app_configuration_icon 
                                WHERE id IN ({0})", safeIDs));
        }
    }
}
