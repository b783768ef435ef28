/*
 * Reads and writes product attachment rows in mag_product_attachment. The overridden SQL
 * properties give the generic Dapper repository its select, count, insert, update and delete
 * statements. The extra methods run their own queries through QueryContext and ExecuteQuery. Both
 * image readers use the same query, which keeps a company's non-deleted attachments for one
 * product and flag, and then turn each stored byte array into a base64 data URI for display.
 * Deleting by attachment also requires the company id to match.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine.Products;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Products
{
    public class ProductAttachmentRepository : DapperRepository<ProductAttachment>
    {

        public ProductAttachmentRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public ProductAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Carries {where} and {orderby} tokens instead of fixed clauses, so one statement
                // can serve both filtered and sorted reads. The column list matches the RETURNING
                // lists below.
                return @"SELECT id, product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM mag_product_attachment {where} {orderby}
                        ";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_product_attachment {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // product_id is written as the literal 0 rather than from a parameter, and both
                // timestamps come from the database clock. Only the update statement takes
                // product_id from the entity.
                return @"INSERT INTO mag_product_attachment (product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, :is_deleted, :flag)
						RETURNING id, product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every column, including create_date and create_user, is overwritten from the
                // entity, so the entity must carry its stored creation values or they are
                // replaced.
                return @"UPDATE mag_product_attachment 
                            SET product_id=:product_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id,
                                is_deleted=:is_deleted,
                                flag=:flag
                         WHERE id=:id
                            RETURNING id, product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_product_attachment WHERE id=:id;";
            }
        }

        /// <summary>
        /// Returns an empty list without querying when either id is 0. flag is matched exactly, so
        /// images stored under another flag are left out.
        /// </summary>
        public List<ProductImage> getProductImages(int company_id, int product_id, int flag)
        {
            List<ProductAttachment> attachments = new List<ProductAttachment>();
            List<ProductImage> images = new List<ProductImage>();
            string sql = string.Empty;

            if (company_id != 0 && product_id != 0)
            {

                sql = string.Format(@"SELECT * FROM mag_product_attachment WHERE company_id = {0} AND product_id = {1} AND is_deleted = false AND flag = {2}", company_id, product_id, flag);
                attachments = QueryContext<ProductAttachment>(sql).ToList();

                if (attachments != null && attachments.Count > 0)
                {
                    // Each attachment becomes one image, in query order. Bytes 0x01 0x02 0x03 give
                    // "data:image/png;base64,AQID". The prefix always says image/png whatever
                    // file_extension holds, and a null file_data gives an empty string.
                    images = attachments.Select(i => new ProductImage()
                    {
                        attachment_id = i.id,
                        file_name = i.file_name,
                        image = i.file_data != null
                                    ? ("data:image/png;base64," + Convert.ToBase64String(i.file_data))
                                    : ""
                    }).ToList();
                }
            }
            return images;
        }

        /// <summary>
        /// Uses the same guard, query and conversion as getProductImages and differs only in the
        /// element type it builds, so the two stay in step only if they are edited together.
        /// </summary>
        public List<ProductDetailImage> getProductDetailImages(int company_id, int product_id, int flag)
        {
            List<ProductAttachment> attachments = new List<ProductAttachment>();
            List<ProductDetailImage> images = new List<ProductDetailImage>();
            string sql = string.Empty;

            if (company_id != 0 && product_id != 0)
            {

                sql = string.Format(@"SELECT * FROM mag_product_attachment WHERE company_id = {0} AND product_id = {1} AND is_deleted = false AND flag = {2}", company_id, product_id, flag);
                attachments = QueryContext<ProductAttachment>(sql).ToList();

                if (attachments != null && attachments.Count > 0)
                {
                    images = attachments.Select(i => new ProductDetailImage()
                    {
                        attachment_id = i.id,
                        file_name = i.file_name,
                        image = i.file_data != null
                                    ? ("data:image/png;base64," + Convert.ToBase64String(i.file_data))
                                    : ""
                    }).ToList();
                }
            }
            return images;
        }

        /// <summary>
        /// Matches on both id and company, so an id owned by another company deletes nothing. The
        /// result is whatever ExecuteQuery returns for the statement.
        /// </summary>
        public int deleteProductAttachment(int attachment_id, int company_id)
        {
            return ExecuteQuery(string.Format(@"DELETE FROM mag_product_attachment WHERE id = {0} AND company_id = {1}", attachment_id, company_id));
        }

    }
}
