/*
 * Stores file attachments for magazine categories in mag_category_attachment, with the file
 * content in file_data. Select, insert and update go through the SQL templates here. Count and
 * single-row delete throw NotSupportedException, so rows are removed through
 * deleteCategoryAttachments, which deletes a batch by id.
 */
using System;
using System.Linq;
using BTInfra.Data.Dapper;
using BTInfra.Data;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class CategoryAttachmentRepository:DapperRepository<CategoryAttachment>
    {
        public CategoryAttachmentRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public CategoryAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        public override string selectSql { get { return @"SELECT id, category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM mag_category_attachment {where} {orderby}
                        "; } }
        /// <summary>
        /// Any caller that needs a row count gets NotSupportedException instead of SQL.
        /// </summary>
        public override string countSql { get { throw new NotSupportedException(); } }

        public override string insertSql
        {
            get
            {
                // category_id is always inserted as 0, whatever the entity holds, and is_deleted
                // is neither set nor returned.
                return @"INSERT INTO mag_category_attachment (category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id)
						RETURNING id, category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;
                    ";
            }
        }
        public override string updateSql
        {
            get
            {
                // Unlike the insert, this takes every column from the entity, including
                // create_date, create_user and last_update. Those values must therefore be filled
                // in before updating, or they overwrite the stored ones.
                return @"UPDATE mag_category_attachment 
                            SET category_id=:category_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id
                         WHERE id=:id
                            RETURNING id, category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;";
            }
        }

        public override string deleteSql { get { throw new NotSupportedException(); } }

        /// <summary>
        /// Takes ids as one comma-separated string and removes the rows outright rather than
        /// marking them deleted. Each entry is trimmed and kept only if it parses as an int, so "4,
        /// x,7" becomes "4,7" and the statement ends WHERE id IN (4,7). A null argument is treated
        /// as an empty string.
        /// </summary>
        public void deleteCategoryAttachments(string attachmentIDs)
        {
            int parsedID;
            string safeIDs = string.Join(",", (attachmentIDs ?? string.Empty).Split(',')
                .Select(s => s.Trim())
                .Where(s => int.TryParse(s, out parsedID)));

            // If no entry parses, the list is empty and there is nothing to delete.
            if (safeIDs.Length == 0)
                return;
            ExecuteQuery(string.Format(@"DELETE 
                                FROM 
                                mag_category_attachment 
                                WHERE id IN ({0})", safeIDs));
        }
    }
}
