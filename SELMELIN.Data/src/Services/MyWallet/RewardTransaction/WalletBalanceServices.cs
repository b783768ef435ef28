/*
 * Thin service over WalletBalanceRepository for wallet balances per reward type. It provides an
 * upsert that logs and swallows exceptions, a lookup by wallet and reward type, and a
 * recalculation call passed straight to the repository. The lookup and the recalculation have no
 * catch, so their exceptions propagate to the caller. Only the four-argument constructor creates
 * the NotificationService, using a second connection string and provider.
 */
using System;
using SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction;
using SELMELIN.POCOs.MyWallet.RewardTransaction;

namespace SELMELIN.Data.Services.MyWallet.RewardTransaction
{
    public class WalletBalanceServices
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private WalletBalanceRepository walletBalanceRepo { get; set; }

        public WalletBalanceServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            walletBalanceRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction.WalletBalanceRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public WalletBalanceServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            walletBalanceRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction.WalletBalanceRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes an existing repository; dbconnstr, dbprovider and notificationsSrv are left null.
        /// </summary>
        public WalletBalanceServices(WalletBalanceRepository walletBalanceRepo)
        {
            this.walletBalanceRepo = walletBalanceRepo;
        }

        public WalletBalanceDetail UpsertWalletBalance(WalletBalanceDetail data, int personID, int companyID)
        {
            try
            {
                return walletBalanceRepo.UpsertWalletBalance(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:WalletBalanceServices:UpsertWalletBalance", "Company ID |" + companyID);
                // Returns null after logging, so a null result is the only sign of a failed
                // upsert.
                return null;
            }
        }
        /// <summary>
        /// Exceptions from the repository are not caught here.
        /// </summary>
        public WalletBalance GetWalletDetail(int wallet_id, int reward_type_id)
        {
            return walletBalanceRepo.GetWalletDetail(wallet_id, reward_type_id);
        }

        /// <summary>
        /// Returns the repository's integer result unchanged; type and user_id are passed through
        /// without checks, and exceptions propagate.
        /// </summary>
        public int BalanceRecalculate(int type, int user_id) {
          return  walletBalanceRepo.BalanceRecalculate(type,user_id);
        }
    
    }
}
