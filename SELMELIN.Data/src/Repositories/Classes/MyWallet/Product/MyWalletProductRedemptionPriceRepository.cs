/*
 * Stores reward-type redemption prices for products in mywallet_product_redemption_price. The
 * upsert method stamps audit fields on a detail object, converts it to the base pricing type, and
 * runs the inherited Insert or Update with the statements defined here. The row that comes back is
 * wrapped in a new detail object. Deletion soft-deletes every price of a product, and the lookup
 * joins mywallet_reward_type to add each reward's title.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MyWalletProductRedemptionPriceRepository : DapperRepository<MyWalletProductRedemptionPricing>
    {
        public MyWalletProductRedemptionPriceRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyWalletProductRedemptionPriceRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Selects all columns and carries {page_offset} and {page_limit} tokens as well as
                // {where} and {orderby}, so paging can be applied.
                return @"SELECT	* FROM mywallet_product_redemption_price {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql { get { return "SELECT count(id) FROM mywallet_product_redemption_price {where};"; } }

        public override string insertSql
        {
            get
            {
                // Unlike the keyword repository, create_date and last_update are bound from
                // parameters, so the caller must set them first. UpsertSmartControlRuleConditions
                // does this before calling Insert.
                return @"INSERT INTO mywallet_product_redemption_price(product_id, rewardtype_id, value, create_date, create_user, last_update, last_user, company_id, is_deleted, is_applicable)
						VALUES (:product_id, :rewardtype_id,  :value, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :is_applicable)
                        RETURNING id,product_id, rewardtype_id, value, create_date, create_user, last_update, last_user, company_id, is_deleted, is_applicable;";

            }
        }

        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are left out of SET, so updates keep the
                // original creation data and company.
                return @"UPDATE mywallet_product_redemption_price 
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
                return @"DELETE FROM mywallet_product_redemption_price WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 inserts a new price for companyID, with both timestamps set to now and both
        /// users set to personID. Any other id updates only the audit fields; companyID is not used
        /// on that path.
        /// </summary>
        public MyWalletProductRedemptionPricingDetail UpsertSmartControlRuleConditions(MyWalletProductRedemptionPricingDetail data, int personID, int companyID)
        {
            MyWalletProductRedemptionPricing finalData = new MyWalletProductRedemptionPricing();

            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                // New rows always start as not deleted, whatever the incoming object says.
                data.is_deleted = false;

                finalData = new MyWalletProductRedemptionPricing(data);
                finalData = Insert(finalData);
            }
            else
            {


                data.last_update = DateTime.Now;
                data.last_user = personID;
                finalData = new MyWalletProductRedemptionPricing(data);
                finalData = Update(finalData);
            }

            return new MyWalletProductRedemptionPricingDetail(finalData);
        }

        /// <summary>
        /// The id here is a product id, not a price row id, so every price of that product is
        /// flagged deleted. The same id is returned whatever the number of rows changed. An id of 0
        /// runs nothing.
        /// </summary>
        public int DeleteSmartControlRuleConditions(int id)
        {
            string psql = string.Empty;

            if (id != 0)
            {
                psql = string.Format("UPDATE mywallet_product_redemption_price SET is_deleted = true WHERE product_id = {0};", id);
                ExecuteQuery(psql);
            }

            return id;
        }

        /// <summary>
        /// The id is a product id. The join adds the reward title as rewardtype_name and excludes
        /// deleted prices. An id of zero or below returns an empty list, but any exception is
        /// logged and returns null, so callers must handle both an empty list and null.
        /// </summary>
        public List<MyWalletProductRedemptionPricingDetail> GetPricingDetails(int id, int companyID)
        {
            try
            {
                List<MyWalletProductRedemptionPricingDetail> list = new List<MyWalletProductRedemptionPricingDetail>();
                if (id > 0)
                {
                    string psql = "SELECT c.*, mywallet_reward_type.title as rewardtype_name FROM mywallet_product_redemption_price c inner join mywallet_reward_type on mywallet_reward_type.id = c.rewardtype_id WHERE product_id = " + id + " and c.company_id = " + companyID + " and c.is_deleted = false";

                    list = QueryContext<MyWalletProductRedemptionPricingDetail>(psql).ToList();
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:MyWalletProductRedemptionPriceRepository:GetPricingDetails", "id: " + id);
                return null;
            }
        }

    }
}
