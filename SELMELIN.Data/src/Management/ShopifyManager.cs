/*
 * Stores Shopify product data and API call records through the Entity Framework context passed to
 * the constructor. The constructor connects the search, company and administration helpers to that
 * same context. It takes the user manager from the current OWIN request, so an instance can only
 * be built during a web request. Both public methods catch exceptions, record them through
 * ErrorHandler and return null, so callers test for null rather than catching.
 */
using Microsoft.AspNet.Identity.Owin;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using System;
using System.Configuration;
using System.Dynamic;
using System.Web;

namespace SELMELIN.Data.Management
{
    public class ShopifyManager
    {
        CompanyManager cmpManager { get; set; }
        private SearchEngine search { get; set; }
        AdministrationService adminService { get; set; }
        private ApplicationUserManager UserManager { get; set; }
        private ApplicationDbContext db { get; set; }

        public log4net.ILog loggerUtil = log4net.LogManager.GetLogger(typeof(PersonManager));
        Logger logger = new Logger();

        /// <summary>
        /// Needs HttpContext.Current and a "PgSqlServices" connection string in configuration;
        /// without either, construction throws before any method can be called.
        /// </summary>
        public ShopifyManager(ApplicationDbContext dbCtx)
        {
            this.db = dbCtx;
            this.search = new SearchEngine(this.db);
            this.cmpManager = new CompanyManager(this.db);
            this.UserManager = HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>();
            this.adminService = new AdministrationService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", this.db);
        }

        #region Hawbmaster
        //This method is used for add products to shopify_product table
        public SELMELIN.POCOs.MarketplaceNew.shopify_product AddShopifyProducts(SELMELIN.POCOs.MarketplaceNew.Products persondata)
        {
            try
            {
                // The table is emptied first over a separate raw SQL connection, so after a
                // successful run it holds only this batch; the truncate commits on its own and is
                // not undone if the inserts below fail.
                using (Binarytree.Data.SQLExecute NC = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sql = string.Format("TRUNCATE TABLE shopify_product");
                    NC.NonQuery(sql);
                }

                // Starts as a blank product, so an empty products list returns this unsaved object
                // rather than null.
                SELMELIN.POCOs.MarketplaceNew.shopify_product newOrg = new SELMELIN.POCOs.MarketplaceNew.shopify_product();
                foreach (var item in persondata.products)
                {
                    newOrg = new SELMELIN.POCOs.MarketplaceNew.shopify_product();
                    newOrg.id = item.id;
                    newOrg.title = Convert.ToString(item.title);
                    newOrg.body_html = Convert.ToString(item.body_html);
                    newOrg.vendor = item.vendor;
                    newOrg.product_type = Convert.ToString(item.product_type);
                    newOrg.handle = Convert.ToString(item.handle);
                    newOrg.created_at = item.created_at;
                    newOrg.updated_at = item.updated_at;
                    newOrg.template_suffix = Convert.ToString(item.template_suffix);
                    newOrg.status = item.status;
                    newOrg.published_scope = item.published_scope;
                    newOrg.tags = Convert.ToString(item.tags);
                    newOrg.admin_graphql_api_id = item.admin_graphql_api_id;
                    db.shopify_product.Add(newOrg);
                    // Saving inside the loop commits each row as it goes, so an exception part way
                    // through leaves the earlier products stored and the method returns null.
                    db.SaveChanges();
                }

                // Only the last product added is returned; with three products the caller gets the
                // third.
                return newOrg;
            }
            catch (Exception xcp)
            {
                ErrorHandler.ErrorLog(xcp.Message, "Data:PersonManager:updateUserProfile", "");
                return null;
            }
        }

        //This method is used for save api log
        public SELMELIN.POCOs.ShopifyApp.api_log ShopifyApiLog(string api_url, string action, string payload, string invoking_app, string user, string status)
        {
            try
            {
                // Writes one api_log row from the given values and returns the tracked entity
                // after the save.
                SELMELIN.POCOs.ShopifyApp.api_log newApiLog = new SELMELIN.POCOs.ShopifyApp.api_log();
                newApiLog.api_url = api_url;
                newApiLog.action = action;
                newApiLog.payload = payload;
                newApiLog.invoking_app = invoking_app;
                newApiLog.users = user;
                newApiLog.status = status;
                db.apiLog.Add(newApiLog);
                db.SaveChanges();

                return newApiLog;
            }
            catch (Exception xcp)
            {
                ErrorHandler.ErrorLog(xcp.Message, "Data:PersonManager:updateUserProfile", "");
                return null;
            }
        }

        #endregion
    }
}
