/*
 * Stores gift attachment rows in marketplace_gift_attachment and turns one of them into an inline
 * image string for display. The overridden SQL properties give the base repository its count,
 * select, insert, update and delete statements. These use colon-prefixed named parameters, now()
 * and RETURNING, as PostgreSQL accepts. getGiftImages runs its own query outside those templates
 * and copies the first live match into a fresh GiftImage.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using System;
using System.Linq;
using System.Runtime;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew.Giftrepo
{
    public class GiftAttachmentRepository : DapperRepository<GiftAttachment>
    {
       public GiftAttachmentRepository(string connstr, string providerName, string keyColumn) :
           base(connstr, providerName, keyColumn)
       { }

       public GiftAttachmentRepository(DapperContext ctx, string keyColumn) :
               base(ctx, keyColumn)
       { }

       public override string countSql
       {
           // The {where} token and the other brace tokens in these templates are not SQL and must
           // be replaced before the text is run.
           get { return "SELECT count(id) FROM marketplace_gift_attachment {where};"; }
       }

       public override string deleteSql
        {
           get { return "DELETE FROM marketplace_gift_attachment WHERE id=:id;"; }
       }

       public override string insertSql
       {
           get
           {
               // create_date and last_update come from the database clock and is_deleted is always
               // written as false, so those values on the object passed in are not read by this
               // statement.
               return @"INSERT INTO marketplace_gift_attachment (gift_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted)
						VALUES (:gift_id, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, false)
						RETURNING id, gift_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted;";
           }
       }

       public override string selectSql
       {
           get
           {
               return @"SELECT id, gift_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM marketplace_gift_attachment {where} {orderby}
                        ";
           }
       }

       public override string updateSql
       {
           get
           {
               // Only the four content columns change; the audit columns, company_id and
               // is_deleted keep their stored values.
               return @"UPDATE marketplace_gift_attachment 
                            SET gift_id=:gift_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name
                         WHERE id=:id
                            RETURNING id, gift_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;";
           }
       }

       /// <summary>
       /// Returns an empty GiftImage, not null, when either id is zero or no live attachment
       /// matches, so callers check success rather than null.
       /// </summary>
       public GiftImage getGiftImages(int company_id, int gift_id)
       {
           GiftImage attachment = new GiftImage();
           GiftImage data = new GiftImage();

           string sqlstring = string.Empty;
           if (company_id != 0 && gift_id != 0)
           {
               // The id column is also selected as attachment_id so it lands on that GiftImage
               // property; when one gift has several live attachments, no ORDER BY decides which
               // comes first.
               sqlstring = string.Format(@"SELECT *,id as attachment_id FROM marketplace_gift_attachment WHERE company_id = {0} AND gift_id = {1} AND is_deleted = false ", company_id, gift_id);

               attachment = QueryContext<GiftImage>(sqlstring).FirstOrDefault();

               if (attachment != null)
               {
                   data.attachment_id = attachment.attachment_id;
                   data.gift_id = attachment.gift_id;
                   data.file_name = attachment.file_name;
                   // The prefix always says PNG, whatever file_extension holds. For bytes 1, 2, 3
                   // the result is "data:image/png;base64,AQID", and missing bytes give an empty
                   // string.
                   data.image = attachment.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(attachment.file_data) : "";
                   data.success = true;
               }
           }

           return data;
       }
    }
}
