/*
 * Keeps images for loyalty reward items in loyalty_reward_item_image, keyed by reward_item_id and
 * stored with their file name, extension and data. Inserts and deletes go through the base SQL
 * properties. updateSql is not supported, so UpdateRewardItemImage replaces an image by deleting
 * the item's rows and inserting the new one inside one transaction. GetRewardItemImageData reads
 * an image back for one item and company.
 */
namespace SELMELIN.Data.Repositories.Classes
{
    using BTInfra.Data.Dapper;
    using POCOs;
    using POCOs.Loyalty;
    using System;
    using System.Linq;
    
    public class LoyaltyRewardItemImageRepository : DapperRepository<LoyaltyRewardItemImage>
    {
        public LoyaltyRewardItemImageRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }



        public override string selectSql
        {
            get
            {
                return @"SELECT reward_item_id,image_file_name, image_data, image_extension, create_user, create_date, company_id
						FROM loyalty_reward_item_image {where} {orderby}";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date is set by now() rather than taken from the object, and RETURNING
                // reads the stored row back.
                return @"INSERT INTO loyalty_reward_item_image( reward_item_id, image_file_name, image_data, image_extension, create_user, create_date, company_id)
							VALUES (:reward_item_id, :image_file_name, :image_data, :image_extension, :create_user, now(), :company_id)
							RETURNING reward_item_id, image_file_name, image_data, image_extension, create_user, create_date, company_id;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Throws, so an image is replaced through UpdateRewardItemImage instead of an
                // in-place update.
                throw new NotSupportedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM loyalty_reward_item_image WHERE reward_item_id=:reward_item_id;";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(reward_item_id) FROM loyalty_reward_item_image";
            }
        }

        public LoyaltyRewardItemImage GetRewardItemImageData(int itemID, int companyID)
        {
            // Only the name, data and extension columns are selected, so the other properties of
            // the result keep their default values. FirstOrDefault gives null when that item has
            // no image for the company.
            string query = string.Format(@"SELECT image_file_name,
													image_data,
													image_extension
											FROM loyalty_reward_item_image
											WHERE reward_item_id={0} AND company_id={1};",
                            itemID, companyID);
            return base.QueryContext<LoyaltyRewardItemImage>(query).FirstOrDefault();
        }

        public LoyaltyRewardItemImage UpdateRewardItemImage(LoyaltyRewardItemImage data, int personID, int companyID)
        {
            // BeginTransaction needs an open connection, so the connection is opened first.
            base.EnsureOpenConnection();
            using (var transaction = base.context.conn.BeginTransaction())
            {
                try
                {
                    // Removing the item's existing rows before Insert makes the new image replace
                    // them rather than sit beside them. Commit runs only after both steps succeed.
                    string query = string.Format("DELETE FROM loyalty_reward_item_image where reward_item_id={0};", data.reward_item_id);
                    base.ExecuteQuery(query);
                    base.Insert(data);
                    transaction.Commit();
                    return data;
                }
                catch (Exception E)
                {
                    // Any failure is logged and rolled back, and the method returns null instead
                    // of throwing, so callers must check the result for null.
                    ErrorHandler.ErrorLog(E.Message, "SELMELIN.Data.Repositories:LoyaltyRewardItemImageRepository:UpdateRewardItemImage", "");
                    transaction.Rollback();
                    return null;
                }
            }
        }
    }
}
