/*
 * Stores attachment files linked to product categories in mywallet_product_category_attachment.
 * The SQL properties serve the inherited Insert and Update calls. deleteProductCategoryAttachments
 * removes a batch of rows named in a comma-separated id string.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
    public class MyWalletProductCategoryAttachmentRepository : DapperRepository<MyWalletProductCategoryAttachment>
    {
        public MyWalletProductCategoryAttachmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyWalletProductCategoryAttachmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} tokens are placeholders in the text and must be
                // replaced before the query runs.
                return @"SELECT id, product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM mywallet_product_category_attachment {where} {orderby}
                        ";
            }
        }

        public override string insertSql
        {
            get
            {
                // product_category_id is written as the literal 0 whatever the entity holds.
                // is_deleted is neither inserted nor returned, so it takes the column default.
                return @"INSERT INTO mywallet_product_category_attachment (product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id)
						RETURNING id, product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;
                    ";
            }
        }

        public override string updateSql
        {
            // Rewrites every listed column from the entity, including the create and company
            // fields, matches on id alone, and does not touch is_deleted.
            get { return @"UPDATE mywallet_product_category_attachment 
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
                            RETURNING id, product_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;"; }
        }

        public void deleteProductCategoryAttachments(string attachmentIDs)
        {
            int parsedID;
            // Null becomes an empty string, which splits into one empty piece that fails to parse.
            // Pieces that do not parse as int after trimming are dropped, and the rest are
            // re-emitted as plain integers, so " 4, x,007" becomes "4,7".
            string safeIDs = string.Join(",", (attachmentIDs ?? string.Empty)
                .Split(',')
                .Where(id => int.TryParse(id.Trim(), out parsedID))
                .Select(id => int.Parse(id.Trim())));
            // An empty result, such as from null or "" input, returns without running any DELETE.
            if (safeIDs.Length == 0)
                return;

            // Removes the listed rows outright, matching on id only, and discards the affected
            // count.
            ExecuteQuery(string.Format(@"DELETE 
                                FROM 
                                mywallet_product_category_attachment 
                                WHERE id IN ({0})", safeIDs));
        }

    }
}
