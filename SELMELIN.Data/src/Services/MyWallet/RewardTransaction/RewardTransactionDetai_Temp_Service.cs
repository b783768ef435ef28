/*
 * Wraps RewardTransactionDetail_Temp_Repository. The upsert and the by-id delete pass straight
 * through, with exceptions logged and turned into null or 0, and the no-argument delete reports
 * failure as false. Unlike RewardTransactionDetaiService, no balance is changed before any write
 * or delete.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction;
using SELMELIN.POCOs.MyWallet.RewardTransaction;

namespace SELMELIN.Data.Services.MyWallet.RewardTransaction
{
    public class RewardTransactionDetai_Temp_Service
    {
        #region properties



        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// Same field name as in the other detail service, but it holds the _Temp_ repository; all
        /// three methods go through it.
        /// </summary>
        private RewardTransactionDetail_Temp_Repository rewardTransactionDetailRepo { get; set; }
        #endregion properties
        #region Constructor

        public RewardTransactionDetai_Temp_Service(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            rewardTransactionDetailRepo = new RewardTransactionDetail_Temp_Repository(dbconnstr, dbprovider, "id");

            // Only this constructor creates the notification service; the others leave it null.
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public RewardTransactionDetai_Temp_Service(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            rewardTransactionDetailRepo = new RewardTransactionDetail_Temp_Repository(dbconnstr, dbprovider, "id");
        }
        #endregion Constructor
        #region Access Constructor
        /// <summary>
        /// Uses the given repository as is; the connection fields stay null.
        /// </summary>
        public RewardTransactionDetai_Temp_Service(RewardTransactionDetail_Temp_Repository rewardTransactionDetailRepo)
        {
            this.rewardTransactionDetailRepo = rewardTransactionDetailRepo;
        }
        #endregion Access Constructor

        #region methods


        /// <summary>
        /// Returns the repository's result, or null after logging the company id when it throws.
        /// </summary>
        public RewardTransactionDetail_TempDetail UpsertRewardTransactionDetail_Temp(RewardTransactionDetail_TempDetail data, int personID, int companyID)
        {
            try
            {
                RewardTransactionDetail_TempDetail retdata = new RewardTransactionDetail_TempDetail();

                return rewardTransactionDetailRepo.UpsertRewardTransactionDetail_Temp(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTransactionDetai_Temp_Service:UpsertRewardTransactionDetail_Temp", "Company ID |" + companyID);
                return null;
            }

        }
        /// <summary>
        /// Calls the repository's _Temp_ by-id delete; an exception is logged with the id and gives
        /// 0.
        /// </summary>
        public int DeleteRewardTransactionDetailByID(int id)
        {
            try
            {
                return rewardTransactionDetailRepo.DeleteRewardTransactionDetail_TempByID(id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTransactionDetai_Temp_Service:DeleteRewardTransactionDetailByID", "id | " + id);
                return 0;
            }

        }
        /// <summary>
        /// Takes no key, so which rows go is decided by the repository call alone.
        /// </summary>
        public bool DeleteRewardTransactionDetail()
        {
            try
            {
                return rewardTransactionDetailRepo.DeleteRewardTransactionDetail();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTransactionDetai_Temp_Service:DeleteRewardTransactionDetail", "");
                // A failure is logged and reported as false.
                return false;
            }

        }

        #endregion methods
    }
}
