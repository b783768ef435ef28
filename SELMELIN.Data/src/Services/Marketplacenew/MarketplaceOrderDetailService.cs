/*
 * Provides a single entry point for saving a marketplace order detail line, passing it to the
 * order detail repository and turning any exception into a logged null result. The repository is
 * either built from the connection string and provider given to the constructor or passed in
 * ready-made.
 */
using System;
using System.Linq.Dynamic;
using System.Net.Mail;
using SELMELIN.Data.Repositories;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using SELMELIN.Data.Repositories.Classes.MyWallet;
using SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.Data.Services;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs.MyWallet.RewardTransaction;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class MarketplaceOrderDetailService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor, which uses the separate file connection; the
        /// other constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        
        private MarketplaceOrderDetailRepository marketplaceOrderDetailRepo { get; set; }


        public MarketplaceOrderDetailService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            marketplaceOrderDetailRepo = new MarketplaceOrderDetailRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);

        }

        public MarketplaceOrderDetailService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            marketplaceOrderDetailRepo = new MarketplaceOrderDetailRepository(dbconnstr, dbprovider, "id");
        }

        //constructor with all params including repositories
        public MarketplaceOrderDetailService(MarketplaceOrderDetailRepository marketplaceOrderRepo)
        {
            // When the repository is injected, the connection string and provider fields stay
            // null.
            marketplaceOrderDetailRepo = marketplaceOrderRepo;

        }

        /// <summary>
        /// Returns whatever the repository returns, typed as object. A null result means the
        /// repository threw and the error was logged with the company id.
        /// </summary>
        public object UpsertMarketplaceOrderDetail(MarketplaceOrderDetail_Detail data, int personID, int companyID)
        {
            try
            {
                return marketplaceOrderDetailRepo.UpsertMarketplaceOrderDetail(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketplaceOrderDetailService:UpsertMarketplaceOrderDetail", "Company ID |" + companyID);
                return null;
            }
        }
    }
}
