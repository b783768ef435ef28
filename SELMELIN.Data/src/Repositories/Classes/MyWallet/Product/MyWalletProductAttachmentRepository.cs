/*
 * Stores product file attachments in mywallet_product_attachment and returns them as image lists.
 * The SQL properties give the DapperRepository base its select, insert and update templates, while
 * the count and delete templates throw. Rows are removed by deleteProductAttachment's own DELETE
 * instead. The two read methods run the same query, filtered by company, product and flag, and
 * differ only in the result type they build. Each one turns stored bytes into a base64 data URI
 * that a page can show directly.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MyWalletProductAttachmentRepository : DapperRepository<MyWalletProductAttachment>
    {
        public MyWalletProductAttachmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyWalletProductAttachmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Lists every column, including the binary file_data, so each row read through
                // this template carries the whole file. The {where} and {orderby} tokens stay in
                // the text as written.
                return @"SELECT id, product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM mywallet_product_attachment {where} {orderby}
                        ";
            }
        }
        /// <summary>
        /// Any caller that reads this template gets NotSupportedException.
        /// </summary>
        public override string countSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        public override string insertSql
        {
            get
            {
                // product_id is always written as 0 here, and :product_id is not bound. The read
                // methods below skip product 0, so a new row does not show up in them until an
                // update sets a non-zero product_id. RETURNING hands back the stored row,
                // including the generated id.
                return @"INSERT INTO mywallet_product_attachment (product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, :is_deleted, :flag)
						RETURNING id, product_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Overwrites every column, create_date and create_user included, so the caller
                // must pass the original creation values or they are replaced.
                return @"UPDATE mywallet_product_attachment 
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

        /// <summary>
        /// Reading this template throws NotSupportedException; deleteProductAttachment removes rows
        /// with its own SQL.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }


        /// <summary>
        /// Returns an empty list, without querying, when company_id or product_id is 0.
        /// Soft-deleted rows (is_deleted true) are excluded, and flag must match exactly.
        /// </summary>
        public List<MyWalletProductImage> getProductImages(int company_id, int product_id, int flag)
        {
            List<MyWalletProductAttachment> list = new List<MyWalletProductAttachment>();
            var images = new List<MyWalletProductImage>();

            string sql = String.Empty;

            if (company_id != 0 && product_id != 0)
            {
                sql = String.Format(@"SELECT * FROM mywallet_product_attachment WHERE company_id = {0} AND product_id = {1} AND is_deleted = false AND flag = {2}", 
                                                                                           company_id, product_id, flag);

                list = QueryContext<MyWalletProductAttachment>(sql).ToList();

                if (list != null && list.Count > 0)
                {
                    // The prefix is always image/png, whatever file_extension holds. A null
                    // file_data gives an empty string rather than a data URI. For example, 3
                    // stored bytes become the prefix plus 4 base64 characters.
                    images = list.Select(i => new MyWalletProductImage()
                                               {
                                                   attachment_id = i.id,
                                                   file_name = i.file_name,
                                                   image = i.file_data != null ? "data:image/png;base64,"+Convert.ToBase64String(i.file_data) :"",
                                               }).ToList();

                    
                }
            }
            return images;
        }


        /// <summary>
        /// Same query and conversion as getProductImages, but it fills MyWalletProductDetailImage
        /// objects, so the two must be changed together.
        /// </summary>
        public List<MyWalletProductDetailImage> getProductDetailImages(int company_id, int product_id, int flag)
        {
            List<MyWalletProductAttachment> list = new List<MyWalletProductAttachment>();
            var images = new List<MyWalletProductDetailImage>();

            string sql = String.Empty;

            if (company_id != 0 && product_id != 0)
            {
                sql = String.Format(@"SELECT * FROM mywallet_product_attachment WHERE company_id = {0} AND product_id = {1} AND is_deleted = false AND flag = {2}", 
                                                                                           company_id, product_id, flag);

                list = QueryContext<MyWalletProductAttachment>(sql).ToList();

                if (list != null && list.Count > 0)
                {
                    images = list.Select(i => new MyWalletProductDetailImage()
                    {
                        attachment_id = i.id,
                        file_name = i.file_name,
                        image = i.file_data != null ? "data:image/png;base64,"+Convert.ToBase64String(i.file_data) :"",
                    }).ToList();
                }
            }
            return images;
        }

        /// <summary>
        /// Hard-deletes the row, ignoring is_deleted. Including company_id means an id belonging to
        /// another company matches nothing. It returns whatever ExecuteQuery reports.
        /// </summary>
        public int deleteProductAttachment(int attachment_id, int company_id)
        {
            return ExecuteQuery(String.Format(@"DELETE FROM mywallet_product_attachment WHERE id = {0} AND company_id = {1}", attachment_id, company_id));
        }


    }
}
