/*
 * Maps product category attachments onto mag_product_category_attachment for the generic Dapper
 * repository through its overridden SQL properties. It also adds a bulk delete that takes a
 * comma-separated id list. Unlike the product attachment table, neither the insert nor the update
 * here writes is_deleted; the column is only read by selectSql.
 */
using System;
using System.Data;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine.Products;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Products
{
    public class ProductCategoryAttachmentRepository : DapperRepository<ProductCategoryAttachment>
    {

        public ProductCategoryAttachmentRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public ProductCategoryAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT id, product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM mag_product_category_attachment {where} {orderby}
                        ";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_product_category_attachment {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // product_category_id is inserted as the literal 0 and both timestamps use now().
                // The update statement is where the category id is taken from the entity.
                return @"INSERT INTO mag_product_category_attachment (product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id)
						RETURNING id, product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Also rewrites create_date and create_user from the entity, so an entity that
                // lacks those values will overwrite the stored ones.
                return @"UPDATE mag_product_category_attachment 
                            SET product_category_id=:product_category_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id
                         WHERE id=:id
                            RETURNING id, product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_product_category_attachment WHERE id=:id;";
            }
        }

        /// <summary>
        /// Each comma-separated piece is trimmed and kept only if it parses as an int, and the kept
        /// pieces are then joined again. For example, " 5, x,7" becomes "5,7" and deletes rows 5
        /// and 7. No company filter is applied, and nothing is returned.
        /// </summary>
        public void deleteProductCategoryAttachments(string attachmentIDs)
        {
            int parsedId;
            // With a null, empty or fully invalid list this gives an empty string, and nothing
            // is deleted.
            string safeIDs = string.Join(",", (attachmentIDs ?? string.Empty).Split(',')
                                .Select(s => s.Trim())
                                .Where(s => int.TryParse(s, out parsedId)));
            if (safeIDs.Length == 0)
                return;
            ExecuteQuery(string.Format(@"DELETE 
                                FROM 
                                mag_product_category_attachment 
                                WHERE id IN ({0})",safeIDs));
        }
    }
}
