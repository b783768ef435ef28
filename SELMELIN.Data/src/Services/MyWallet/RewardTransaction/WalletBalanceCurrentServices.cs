/*
 * Thin service over WalletBalanceCurrentRepository for the current wallet balance per reward type.
 * It provides an upsert, which logs and swallows exceptions, and a lookup by wallet and reward
 * type, which lets exceptions propagate. The optional NotificationService is created only by the
 * four-argument constructor, on its own connection string and provider.
 */
using System;
using SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction;
using SELMELIN.POCOs.MyWallet.RewardTransaction;

namespace SELMELIN.Data.Services.MyWallet.RewardTransaction
{
    public class WalletBalanceCurrentServices
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private WalletBalanceCurrentRepository walletBalanceCurrentRepo { get; set; }

        public WalletBalanceCurrentServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            walletBalanceCurrentRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction.WalletBalanceCurrentRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public WalletBalanceCurrentServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            walletBalanceCurrentRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction.WalletBalanceCurrentRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the caller's repository; the connection fields and notificationsSrv stay null.
        /// </summary>
        public WalletBalanceCurrentServices(WalletBalanceCurrentRepository walletBalanceCurrentRepo)
        {
            this.walletBalanceCurrentRepo = walletBalanceCurrentRepo;
        }

        public WalletBalanceCurrentDetail UpsertWalletBalanceCurrent(WalletBalanceCurrentDetail data, int personID, int companyID)
        {
            try
            {
                return walletBalanceCurrentRepo.UpsertWalletBalanceCurrent(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:WalletBalanceCurrentServices:UpsertWalletBalanceCurrent", "Company ID |" + companyID);
                // Null means the upsert threw; the message is logged with the company id for
                // context.
                return null;
            }
        }
        /// <summary>
        /// Unlike the upsert, this has no try/catch, so repository exceptions reach the caller.
        /// </summary>
        public WalletBalanceCurrent GetWalletDetail(int wallet_id, int reward_type_id)
        {
            return walletBalanceCurrentRepo.GetWalletDetail(wallet_id, reward_type_id);
        }
    }
}
