/*
 * Reads and writes rows of mywallet_reward_type_attachment, which hold file bytes linked to a
 * reward type header. The select, insert and update properties supply SQL text to the base
 * repository, while count and delete throw NotSupportedException. UpdateAttachments and getImage
 * build their own statements and run them through the inherited ExecuteQuery and QueryContext.
 * getImage turns the stored bytes into a base64 data URI for display.
 */
using System;
using System.Linq;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.MyWallet;

namespace SELMELIN.Data.Repositories.Classes.MyWallet
{
    public class RewardTypeAttachmentRepository : DapperRepository<RewardTypeAttachment>
    {
        public RewardTypeAttachmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public RewardTypeAttachmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT id, mywallet_reward_type_header_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM mywallet_reward_type_attachment {where} {orderby}";
            }
        }

        public override string countSql
        {
            get { throw new NotSupportedException(); }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database clock; is_deleted is in
                // neither the column list nor the RETURNING list.
                return @"INSERT INTO mywallet_reward_type_attachment (mywallet_reward_type_header_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id)
						VALUES (:mywallet_reward_type_header_id, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id)
						RETURNING id, mywallet_reward_type_header_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every column is written from the parameters, create_date and create_user
                // included, so a caller must pass the stored values or they are overwritten.
                return @"UPDATE mywallet_reward_type_attachment 
                            SET mywallet_reward_type_header_id=:mywallet_reward_type_header_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id
                         WHERE id=:id
                            RETURNING id, mywallet_reward_type_header_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;";
            }
        }

        public override string deleteSql
        {
            get { throw new NotSupportedException(); }
        }

        public void UpdateAttachments(int ID, int rewardID)
        {
            // Moves one attachment to another header: UpdateAttachments(7, 3) sets
            // mywallet_reward_type_header_id to 3 on the row whose id is 7.
            string updateQry = string.Format(@"Update mywallet_reward_type_attachment set mywallet_reward_type_header_id = {0} WHERE id = {1}", rewardID, ID);
            base.ExecuteQuery(updateQry);
        }

        public RewardTypeAttachment getImage(int id)
        {            
            RewardTypeAttachment img = new RewardTypeAttachment();
            // The id is matched against the header column, not the attachment id. Only file_data
            // is selected, and with no ORDER BY the row taken when a header has several
            // attachments is not fixed.
            string query = string.Format(@"SELECT file_data FROM mywallet_reward_type_attachment WHERE mywallet_reward_type_header_id = {0};", id);
            img = QueryContext<RewardTypeAttachment>(query).FirstOrDefault();
            // When no row matches, img is null and is returned as is. The prefix always says
            // image/png whatever file_extension holds, and null bytes give an empty string.
            if (img != null)
                img.image = img.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(img.file_data) : "";
            return img;
        }
    }
}
