/*
 * Reads and writes product file attachments, mostly images, for product versions. Insert and
 * Update write to mywallet_version_history_product_attachment, while selectSql reads
 * mywallet_product_attachment. The two image readers and the delete work on the version-history
 * table directly. Both readers select rows not flagged as deleted for a company, product and flag
 * value, and turn each file's bytes into a base64 data URI string.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
    public class MyWalletProductAttachmentRepository : DapperRepository<MyWalletProductAttachment>
    {
        public MyWalletProductAttachmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyWalletProductAttachmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} tokens are placeholders in the text and must be
                // replaced before the query runs.
                return @"SELECT id, product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM mywallet_product_attachment {where} {orderby}
                        ";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update are set by now() on the database, so the entity's
                // values for them are not used on insert.
                return @"INSERT INTO mywallet_version_history_product_attachment (product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag)
						VALUES (:product_id, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, :is_deleted, :flag)
						RETURNING id, product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag;
                    ";
            }
        }

        /// <summary>
        /// Rewrites every column from the entity, including create_date, create_user and
        /// company_id, and matches on id alone.
        /// </summary>
        public override string updateSql
        {
            get { return @"UPDATE mywallet_version_history_product_attachment 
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
                            RETURNING id, product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag;"; }
        }

        public List<MyWalletProductImage> getProductImages(int company_id, int product_id, int flag)
        {
            List<MyWalletProductAttachment> images = new List<MyWalletProductAttachment>();
            List<MyWalletProductImage> productImages = new List<MyWalletProductImage>();

            string sql = string.Empty;
            // If either id is 0, the empty list is returned without querying. flag is used as
            // given, including 0.
            if(company_id != 0 && product_id != 0)
            {
                sql = string.Format(@"SELECT * FROM mywallet_version_history_product_attachment WHERE company_id = {0} AND product_id = {1} AND is_deleted = false AND flag = {2}", company_id, product_id, flag);
                images = QueryContext<MyWalletProductAttachment>(sql).ToList();
                if(images != null && images.Count > 0)
                {
                    // Every image is labeled image/png whatever its file_extension. For example,
                    // bytes {1,2,3} become "data:image/png;base64,AQID". A null file_data gives an
                    // empty string rather than a URI with only the prefix.
                    productImages = images.Select(i => new MyWalletProductImage()
                    {
                        attachment_id = i.id,
                        file_name = i.file_name,
                        image = (i.file_data != null) ? "data:image/png;base64," + Convert.ToBase64String(i.file_data) : ""
                    }).ToList();
                }
            }
            return productImages;
        }

        /// <summary>
        /// Runs the same query and conversion as getProductImages and differs only in the element
        /// type it returns.
        /// </summary>
        public List<MyWalletProductDetailImage> getProductDetailImages(int company_id, int product_id, int flag)
        {
            List<MyWalletProductAttachment> images = new List<MyWalletProductAttachment>();
            List<MyWalletProductDetailImage> productDetailImages = new List<MyWalletProductDetailImage>();

            string sql = string.Empty;
            if (company_id != 0 && product_id != 0)
            {
                sql = string.Format(@"SELECT * FROM mywallet_version_history_product_attachment WHERE company_id = {0} AND product_id = {1} AND is_deleted = false AND flag = {2}", company_id, product_id, flag);
                images = QueryContext<MyWalletProductAttachment>(sql).ToList();
                if (images != null && images.Count > 0)
                {
                    productDetailImages = images.Select(i => new MyWalletProductDetailImage()
                    {
                        attachment_id = i.id,
                        file_name = i.file_name,
                        image = (i.file_data != null) ? "data:image/png;base64," + Convert.ToBase64String(i.file_data) : ""
                    }).ToList();
                }
            }
            return productDetailImages;
        }

        public int deleteProductAttachment(int attachment_id, int company_id)
        {
            // Deletes the row outright rather than setting is_deleted, and the company condition
            // means an id that belongs to another company matches nothing. The ExecuteQuery result
            // is passed back unchanged.
            return ExecuteQuery(string.Format("DELETE FROM mywallet_version_history_product_attachment WHERE id = {0} AND company_id = {1}", attachment_id, company_id));
        }
    }
}
