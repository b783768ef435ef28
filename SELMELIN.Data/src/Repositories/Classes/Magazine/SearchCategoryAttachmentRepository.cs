/*
 * Persists file attachments of search categories in `mag_search_category_attachment`, with the
 * file bytes, name and extension kept in the row. The SQL templates drive the inherited CRUD
 * operations. `deleteSearchCategoryAttachments` removes many rows at once from a comma-separated
 * id list.
 */
using BTInfra.Data;
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class SearchCategoryAttachmentRepository : DapperRepository<SearchCategoryAttachment>
    {
        public SearchCategoryAttachmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public SearchCategoryAttachmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT id, search_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM mag_search_category_attachment {where} {orderby}
                        ";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mag_search_category_attachment {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // `search_category_id` is written as the literal 0 whatever the object holds, so a
                // new attachment is linked to no category until an update sets it. `is_deleted` is
                // neither inserted nor returned.
                return @"INSERT INTO mag_search_category_attachment (search_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id)
						RETURNING id, search_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every column except `id` and `is_deleted` is overwritten, including
                // `create_date`, `create_user` and `company_id`. The object passed in must carry
                // their existing values or they are replaced.
                return @"UPDATE mag_search_category_attachment 
                            SET search_category_id=:search_category_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id
                         WHERE id=:id
                            RETURNING id, search_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_search_category_attachment WHERE id=:id;";
            }
        }

        /// <summary>
        /// Null counts as empty, and pieces that don't parse as `long` are skipped. For example,
        /// `"12, x,15,"` gives ids 12 and 15 and runs `DELETE ... WHERE id IN (12,15)`.
        /// </summary>
        public void deleteSearchCategoryAttachments(string attachmentIDs)
        {
            var ids = new List<long>();
            foreach (var part in (attachmentIDs ?? string.Empty).Split(','))
            {
                long parsed;
                if (long.TryParse(part.Trim(), out parsed))
                {
                    ids.Add(parsed);
                }
            }

            // With no valid ids it returns before building `IN ()`, which would not be valid SQL.
            if (ids.Count == 0)
            {
                return;
            }

            ExecuteQuery(string.Format(@"DELETE 
                                FROM 
                                mag_search_category_attachment 
                                WHERE id IN ({0})", string.Join(",", ids)));
        }
    }
}
