/*
 * Holds the SQL for attachment rows that belong to marketplace categories, on top of the generic
 * Dapper repository base. The overridden properties return insert, update and select text with
 * colon-prefixed named parameters. The two delete methods build their statements from the integers
 * they are given and run them directly through ExecuteQuery. Both delete methods remove rows
 * physically rather than setting is_deleted.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MarketplaceNew;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew
{
    public class CategoryAttachmentRepository : DapperRepository<CategoryAttachment>
    {
        #region constructor
        public CategoryAttachmentRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public CategoryAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }
        #endregion constructor

        #region Base overrides

        public override string selectSql
        {
            get
            {
                // The brace tokens {where} and {orderby} are left in the returned text as
                // placeholders, not SQL.
                return @"SELECT id, cat_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM marketplace_category_attachment {where} {orderby}
                        ";
            }
        }
        public override string countSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public override string insertSql
        {
            get
            {
                // create_date and last_update are set by now() in the database, so whatever the
                // object carries for them is ignored on insert. RETURNING hands back the stored
                // row, including its new id, but not is_deleted.
                return @"INSERT INTO marketplace_category_attachment (cat_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag)
						VALUES ( :cat_id, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, :flag)
						RETURNING id, cat_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;
                    ";
            }
        }
        public override string updateSql
        {
            get
            {
                // Every listed column is written from the object, including create_date and
                // create_user, so the object must carry their stored values or they are
                // overwritten. is_deleted is not touched here.
                return @"UPDATE marketplace_category_attachment 
                            SET cat_id=:cat_id, 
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
                            RETURNING id, cat_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;";
            }
        }
        public override string deleteSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        #endregion Base overrides


        /// <summary>
        /// Deleting category Attachments
        /// </summary>
        /// <param name="attachmentIDs"></param>
        /// <returns></returns>
        public void deletecategoryAttachments(string attachmentIDs)
        {
            // Only fragments that parse as integers are kept, so the id list written into the SQL
            // can hold nothing but digits, minus signs and commas.
            List<int> ids = new List<int>();
            // A null argument is treated as an empty string, so it yields no ids. For example, "3,
            // x,7" gives the ids 3 and 7, because Trim handles the space and "x" fails to parse.
            foreach (string part in (attachmentIDs ?? string.Empty).Split(','))
            {
                int parsed;
                if (int.TryParse(part.Trim(), out parsed))
                {
                    ids.Add(parsed);
                }
            }
            // With no valid ids the method returns without running any SQL, since an empty IN ()
            // list would not be valid.
            if (ids.Count == 0)
            {
                return;
            }

            // For ids [3,7] this builds "... WHERE id IN (3,7)". Duplicate ids appear twice in the
            // list and have no further effect.
            string sqlQuery = string.Format(@"DELETE 
                                FROM 
                                marketplace_category_attachment 
                                WHERE id IN ({0})", string.Join(",", ids));
            this.ExecuteQuery(sqlQuery);
           
        }


        
        /// <summary>
        /// Deleting the image attachment of the category.
        /// </summary>
        /// <param name="cat_id"></param>
        /// <returns></returns>
        public int DeleteCategoryImageAttachment(int cat_id)
        {
            string sqlvariable = string.Empty;
            // A cat_id of 0 runs nothing. Any other value removes every attachment of that
            // category, whatever its file type.
            if (cat_id != 0)
            {
                sqlvariable = string.Format(@"DELETE FROM marketplace_category_attachment WHERE cat_id = {0};", cat_id);
                this.ExecuteQuery(sqlvariable);
            }
            // The input id comes back whether or not any rows were deleted.
            return cat_id;
        }



    }
}
