/*
 * Keeps the redemption prices for each product version in
 * mywallet_version_history_product_redemption_price, each price linking a product to a reward type
 * and a value, through the Dapper base repository. The SQL properties feed that base class's
 * generic operations. The named methods add an insert-only save, a soft delete of every price of a
 * product, and a read joined to mywallet_reward_type. The soft delete only flags rows, and
 * GetPricingDetails hides them with its is_deleted = false filter.
 */
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
    public class MyWalletProductRedemptionPriceRepository : SynoTo.Data.Dapper.DapperRepository<MyWalletProductRedemptionPricing>
    {

        public MyWalletProductRedemptionPriceRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public MyWalletProductRedemptionPriceRepository(SynoTo.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // The {page_offset} and {page_limit} tokens allow paged reads, and countSql leaves
                // them out so the count covers every matching row.
                return "SELECT	* FROM mywallet_version_history_product_redemption_price {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_version_history_product_redemption_price {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // id comes from the database and is returned with the other columns, so the row
                // from Insert carries the new key.
                return @"INSERT INTO mywallet_version_history_product_redemption_price(product_id, rewardtype_id, value, create_date, create_user, last_update, last_user, company_id, is_deleted, is_applicable)
						VALUES (:product_id, :rewardtype_id,  :value, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :is_applicable)
                        RETURNING id,product_id, rewardtype_id, value, create_date, create_user, last_update, last_user, company_id, is_deleted, is_applicable;";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are not updated, so an update never
                // changes a row's creator or company.
                return @"UPDATE mywallet_version_history_product_redemption_price 
                            SET 
                                product_id=:product_id, 
                                rewardtype_id=:rewardtype_id, 
                                value=:value,
                                is_applicable=:is_applicable,
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_id, rewardtype_id, value, create_date, create_user, last_update, last_user, company_id, is_deleted, is_applicable;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mywallet_version_history_product_redemption_price WHERE id=:id;";
            }
        }

        public MyWalletProductRedemptionPricingDetail UpsertSmartControlRuleConditions(MyWalletProductRedemptionPricingDetail data, int personID, int companyID)
        {
            // The braced block runs unconditionally, so every call inserts a new row whatever
            // data.id holds, with is_deleted forced to false.
            var row = new MyWalletProductRedemptionPricing();
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                row = new MyWalletProductRedemptionPricing(data);
                row = Insert(row); //Perform Insert
            }
            return new MyWalletProductRedemptionPricingDetail(row);
        }

        public int DeleteSmartControlRuleConditions(int id)
        {
            string sql = string.Empty;
            if (id != 0)
            {
                // id is compared with product_id, so every price row of that product is flagged,
                // across all companies.
                sql = $@"UPDATE mywallet_version_history_product_redemption_price SET is_deleted = true WHERE product_id = {id};";
                ExecuteQuery(sql);
            }
            // Returns the argument rather than a row count: 42 returns 42 even if nothing matched,
            // and 0 skips the update.
            return id;
        }

        public List<MyWalletProductRedemptionPricingDetail> GetPricingDetails(int id, int companyID)
        {
            try
            {
                List<MyWalletProductRedemptionPricingDetail> redemptionDetails = new List<MyWalletProductRedemptionPricingDetail>();
                // A non-positive id gives an empty list, while a failed query gives null from the
                // catch block.
                if (id > 0)
                {
                    // The inner join adds the reward type title as rewardtype_name and leaves out
                    // prices whose rewardtype_id has no matching reward type.
                    var query = "SELECT c.*, mywallet_reward_type.title as rewardtype_name FROM mywallet_version_history_product_redemption_price c inner join mywallet_reward_type on mywallet_reward_type.id = c.rewardtype_id WHERE product_id = " + id + " and c.company_id = " + companyID + " and c.is_deleted = false";
                    redemptionDetails = this.QueryContext<MyWalletProductRedemptionPricingDetail>(query).ToList();
                }

                return redemptionDetails;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MyWalletProductRedemptionPriceRepository:GetPricingDetails", "id: " + id);
                return null;
            }
        }
    }
}
