/*
 * Stores attachments for product categories in mywallet_product_category_attachment. The SQL
 * properties give the DapperRepository base its select, insert and update templates, while the
 * count and delete templates throw. Removal goes through deleteProductCategoryAttachments instead,
 * which deletes a batch of ids parsed from a comma-separated string.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MyWalletProductCategoryAttachmentRepository : DapperRepository<MyWalletProductCategoryAttachment>
    {
        public MyWalletProductCategoryAttachmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyWalletProductCategoryAttachmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Reads is_deleted, although the insert and update templates below never write
                // that column.
                return @"SELECT id, product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM mywallet_product_category_attachment {where} {orderby}
                        ";
            }
        }
        public override string countSql
        {
            get
            {
                // Any caller that reads this template gets NotSupportedException.
                throw new NotSupportedException();
            }
        }
        public override string insertSql
        {
            get
            {
                // product_category_id is always written as 0, and :product_category_id is not
                // bound. A category link appears only after an update sets it.
                return @"INSERT INTO mywallet_product_category_attachment (product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id)
						RETURNING id, product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Overwrites create_date and create_user too, so the caller must carry the
                // original values through.
                return @"UPDATE mywallet_product_category_attachment 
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
                // Reading this throws NotSupportedException; batch removal uses
                // deleteProductCategoryAttachments.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Null becomes an empty string. Each piece is trimmed, and anything that is not an int is
        /// dropped, so only parsed numbers reach the SQL text. For example, "5, x,7," yields "5,7".
        /// </summary>
        public void deleteProductCategoryAttachments(string attachmentIDs)
        {
            var ids = (attachmentIDs ?? string.Empty).Split(',')
                .Select(x => { int value; return int.TryParse(x.Trim(), out value) ? (int?)value : null; })
                .Where(x => x.HasValue)
                .Select(x => x.Value.ToString())
                .ToList();
            // With nothing valid left, no query runs. This also avoids sending an empty IN ()
            // list.
            if (ids.Count == 0)
                return;

            ExecuteQuery(string.Format(@"DELETE 
                                FROM 
                                mywallet_product_category_attachment 
                                WHERE id IN ({0})", string.Join(",", ids)));
        }
    }
}
