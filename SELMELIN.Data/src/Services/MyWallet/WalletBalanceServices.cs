/*
 * Handles wallet balances: plain upserts and paged, company-scoped searches go through the wallet
 * balance repository, and store purchases become credited reward lines. For a purchase, the credit
 * transaction type, the buyer's default point and the order's lines are read first. One header is
 * then saved for the order, and each line is saved and applied to the balance through the reward
 * detail repository. The upsert and purchase paths log failures and return null or false, while
 * the search lets exceptions through.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;
using SELMELIN.Data.Repositories.Classes.MyWallet;
using SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction;
using SELMELIN.Data.Services.CAT;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using Binarytree.Data.Extenders;
using WalletBalanceRepository = SELMELIN.Data.Repositories.Classes.MyWallet.WalletBalanceRepository;
using WalletBalanceDetail = SELMELIN.POCOs.MyWallet.WalletBalanceDetail;
using WalletBalance = SELMELIN.POCOs.MyWallet.WalletBalance;

namespace SELMELIN.Data.Services.MyWallet
{
    public class WalletBalanceServices
    {
        #region properties

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor creates this; the others leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private WalletBalanceRepository walletBalanceRepo { get; set; }
        /// <summary>
        /// Used only by UpsertcalculateBalanceByApi: the type repository for the credit lookup, and
        /// the order repository for the default point and the order lines.
        /// </summary>
        private TransactionTypeRepository transactionTypeRepo { get; set; }
        private MarketplaceOrderRepository marketplaceOrderRepo { get; set; }
        private RewardTransactionDetailRepository rewardTransactionDetailRepo { get; set; }
        #endregion properties
        #region Constructor

        public WalletBalanceServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            walletBalanceRepo = new WalletBalanceRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");
            transactionTypeRepo = new TransactionTypeRepository(dbconnstr, dbprovider, "id");
            marketplaceOrderRepo = new MarketplaceOrderRepository(dbconnstr, dbprovider, "id");
        }
        public WalletBalanceServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            walletBalanceRepo = new WalletBalanceRepository(dbconnstr, dbprovider, "id");
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");
            transactionTypeRepo = new TransactionTypeRepository(dbconnstr, dbprovider, "id");
            marketplaceOrderRepo = new MarketplaceOrderRepository(dbconnstr, dbprovider, "id");
        }
        #endregion Constructor
        #region Access Constructor
        /// <summary>
        /// Sets only the three repositories given; the marketplace order repository and the
        /// notification service stay null.
        /// </summary>
        public WalletBalanceServices(WalletBalanceRepository walletBalanceRepo, RewardTransactionDetailRepository rewardTransdetails, TransactionTypeRepository transctionTypeRepo)
        {
            this.walletBalanceRepo = walletBalanceRepo;
            rewardTransactionDetailRepo = rewardTransdetails;
            transactionTypeRepo = transctionTypeRepo;
        }
        #endregion Access Constructor

        #region methods

        /// <summary>
        /// Passes straight through; an exception is logged with the company id and gives null.
        /// </summary>
        public WalletBalanceDetail UpsertWalletBalance(WalletBalanceDetail data, int personID, int companyID)
        {
            try
            {
                return walletBalanceRepo.UpsertWalletBalance(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:WalletBalanceServices:UpsertWalletBalance", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns an anonymous object with totalPages, totalCount and data for the requested page.
        /// pageIndex and pageSize arrive as strings and go through int.Parse, so they must be
        /// numeric, and pageSize must be non-zero for the page count.
        /// </summary>
        public object SearchWalletBalance(PagingQuery Paging, int companyID)
        {
            string where = string.Empty;
            object result = 0;
            dynamic param = new ExpandoObject();
            int totalCount = 0;
            // The company filter is added to the caller's own filter list, so every query is
            // limited to companyID and the caller's list is changed as well.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            // The sort field is used only if it consists of letters, digits and underscores;
            // otherwise "id" is used. Sorting is descending when sortOrder is empty or exactly
            // DESC, so "desc" or "ASC" sort ascending.
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { string.IsNullOrEmpty(Paging.sortField) || !Regex.IsMatch(Paging.sortField, "^[A-Za-z0-9_]+$") ? "id" : Paging.sortField },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) || Paging.sortOrder == "DESC"
            };
            if (Paging.filter.Count > 0)
            {
                // Fills param and where by ref from Paging. The same pair then goes to both the
                // data and the count query, so both see the same filter.
                CATFilterAndWhere.FiltersAndWhere(ref param, ref where, Paging);
                result = walletBalanceRepo.GetData(param, where, pagingParams: pagingParams);
                totalCount = walletBalanceRepo.GetTotalCount(param, where, pagingParams: pagingParams);
            }
            else
            {
                totalCount = walletBalanceRepo.GetTotalCount(null, pagingParams);
                result = walletBalanceRepo.GetData(null, pagingParams).ToList();
            }
            // Ceiling division: 45 rows at pageSize 20 give (45 + 19) / 20 = 3 pages, and 0 rows
            // give 0.
            return new
            {
                totalPages = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalCount = totalCount,
                data = result
            };
        }

        /// <summary>
        /// Credits rewards for items bought in the store: one header per order, then one saved line
        /// per item with a reward type and a balance update for each. Returns false only when an
        /// exception was caught and logged.
        /// </summary>
        public bool UpsertcalculateBalanceByApi(List<itemcartDTO> data, int order_id, int personID, int companyID)
        {
            try
            {
                RewardTransactionHeaderDetail header = new RewardTransactionHeaderDetail();
                List<RewardTransactionDetailDetail> details = new List<RewardTransactionDetailDetail>();
                WalletBalance walletBalance = new WalletBalance();
                WalletBalanceDetail balanceDetail = new WalletBalanceDetail();
                // A missing credit type leaves this null, and the lines and the header then carry
                // type 0.
                TransactionTypeDetail transactionType = transactionTypeRepo.GetTransactionTypeByName("credit", companyID);
                int poiId = marketplaceOrderRepo.GetDefaultPOIId(personID);
                // The order's lines are read once and matched to cart items by item_id. The first
                // match gives entity_id, and an item with no order line gets 0.
                List<MarketplaceOrder_Detail> orderDetails = marketplaceOrderRepo.GetOrderDetails(order_id);
                RewardTransactionHeaderDetail savedHeader;

                foreach (itemcartDTO item in data)
                {
                    RewardTransactionDetailDetail detail = new RewardTransactionDetailDetail();
                    MarketplaceOrder_Detail orderDetail = orderDetails.Where(od => od.item_id == item.item_id).FirstOrDefault();
                    // Looks up the item's reward type and per-unit value for this buyer and
                    // company.
                    balanceDetail = walletBalanceRepo.CheckByItemidRewardidbyBalance(item.item_id, personID, companyID);
                    // Items without a reward type add no line; the early return below fires when
                    // no item has a reward type.
                    if (balanceDetail.reward_type_id > 0)
                    {
                        detail.rule_id = 0;
                        detail.reward_type_id = balanceDetail.reward_type_id;
                        // Per-unit value times quantity: a value of 5 and a quantity of 3 give 15.
                        detail.reward_value = balanceDetail.balance_value * item.quantity;
                        detail.transaction_status_id = Convert.ToInt16(TransactionStatus.Completed);
                        detail.approval_status_id = Convert.ToInt32(ApprovalStatus.Approved);
                        detail.module_transaction_id = Convert.ToInt32(TransactionTypeModules.MarketPlaceItem);
                        detail.entity_id = orderDetail != null ? orderDetail.id : 0;
                        detail.type = transactionType != null ? transactionType.id : 0;
                        // The buyer's person id is used as the wallet id, as GetUserList does for
                        // each person.
                        detail.wallet_id = personID;
                        detail.create_user = personID;
                        detail.create_date = DateTime.Now;
                        detail.last_user = personID;
                        detail.last_update = DateTime.Now;
                        detail.company_id = companyID;
                        detail.poi_id = poiId;
                        details.Add(detail);
                    }
                }
                if (details == null || details.Count == 0)
                {
                    return true;
                }

                // The header is saved only once at least one line exists; order 42 gives the title
                // "Store Purchase - 42".
                header.title = "Store Purchase - " + order_id;
                header.module_id = Convert.ToInt32(TransactionTypeModules.MarketPlaceItem);
                header.transaction_type = transactionType != null ? transactionType.id : 0;
                header.poi_id = poiId;
                savedHeader = walletBalanceRepo.UpsertWalletBalancHeadereByApi(header, personID, companyID);

                foreach (RewardTransactionDetailDetail detail in details)
                {
                    // Every line takes the id of the header just saved.
                    detail.mywallet_reward_trans_header_id = savedHeader.id;
                    walletBalance.mywallet_balance_current_id = balanceDetail.mywallet_balance_current_id;
                    walletBalance.year = 1;
                    walletBalance.month = 2;
                    walletBalance.balance_value = Convert.ToInt32(detail.reward_value);
                    walletBalance.reward_type_id = balanceDetail.reward_type_id;
                    walletBalance.gained_value = balanceDetail.gained_value;
                    // The saved line's id and point, not those of the unsaved object, go to
                    // UpdateBalance, along with the constant 2 where the detail service's upsert
                    // passes 1.
                    RewardTransactionDetailDetail savedDetail = walletBalanceRepo.UpsertWalletBalanceRewardDetailByApi(detail, personID, companyID);
                    rewardTransactionDetailRepo.UpdateBalance(savedDetail.id, detail.reward_value, personID, detail.reward_type_id, detail.transaction_status_id, detail.approval_status_id, detail.mywallet_reward_trans_header_id, 2, companyID, personID, savedDetail.poi_id);
                }
                return true;
            }
            catch (Exception e)
            {
                // The exception is logged with the company id, and the call returns false.
                ErrorHandler.ErrorLog(e.Message, "Data:WalletBalanceServices:UpsertBalanceByApi", "Company ID |" + companyID);
                return false;
            }
        }

        #endregion methods
    }
}
