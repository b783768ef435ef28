/*
 * Wraps review, rating and comment operations on marketplace items by passing each call to the
 * review repository, and credits the reviewer's wallet when a comment or rating is posted through
 * the API. Most methods catch exceptions, log them with a context string and return null or 0. The
 * search methods let exceptions reach the caller instead. UpsertItemCommentAndRating reads the
 * item's comment reward and the company's "credit" transaction type first. It then writes, inside
 * one transaction, a reward header, a reward detail, a balance update and finally the review. The
 * repositories share the connection string and provider given to the constructor, or are passed in
 * ready-made.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Dynamic;
using System.Net.Mail;
using System.Transactions;
using SELMELIN.Data.Repositories;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using SELMELIN.Data.Repositories.Classes.MyWallet;
using SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using SELMELIN.Data.Services;
using SELMELIN.Data.Services.CAT;
using Binarytree.Data.Extenders;
using WalletBalanceRepository = SELMELIN.Data.Repositories.Classes.MyWallet.WalletBalanceRepository;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class ItemReviewServices
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private ItemReviewRepository itemreviewRepo { get; set; }
        private MarketPlaceItemRepository marketplaceItemRepo { get; set; }
        private WalletBalanceRepository walletBalanceRepo;
        private RewardTransactionDetailRepository rewardTransactionDetailRepo;
        private TransactionTypeRepository transactionTypeRepo;

        /// <summary>
        /// Builds each repository on the main connection and points the notification service at a
        /// separate connection and provider.
        /// </summary>
        public ItemReviewServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            itemreviewRepo = new ItemReviewRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
            marketplaceItemRepo = new MarketPlaceItemRepository(dbconnstr, dbprovider, "id");
            walletBalanceRepo = new WalletBalanceRepository(dbconnstr, dbprovider, "id");
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");
            transactionTypeRepo = new TransactionTypeRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Same as the four-argument constructor, but no notification service is created.
        /// </summary>
        public ItemReviewServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            itemreviewRepo = new ItemReviewRepository(dbconnstr, dbprovider, "id");
            marketplaceItemRepo = new MarketPlaceItemRepository(dbconnstr, dbprovider, "id");
            walletBalanceRepo = new WalletBalanceRepository(dbconnstr, dbprovider, "id");
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");
            transactionTypeRepo = new TransactionTypeRepository(dbconnstr, dbprovider, "id");
        }

        //constructor with all params including repositories
        public ItemReviewServices(ItemReviewRepository questionGroupRepo, 
            MarketPlaceItemRepository marketPlaceItemRepo, WalletBalanceRepository walletBalanceRepo, RewardTransactionDetailRepository rewardTransdetails, TransactionTypeRepository transctionTypeRepo)
        {
            // The connection string and provider fields stay null here, so only the injected
            // repositories hold database settings.
            itemreviewRepo = questionGroupRepo;
            marketplaceItemRepo = marketPlaceItemRepo;
            this.walletBalanceRepo = walletBalanceRepo;
            rewardTransactionDetailRepo = rewardTransdetails;
            transactionTypeRepo = transctionTypeRepo;
        }

        public ItemReviews_Detail UpsertItemReview(ItemReviews_Detail data, int personID, int companyID)
        {
            try
            {
                // A null result means the repository threw and the error was logged with the
                // company id.
                return itemreviewRepo.UpsertItemReview(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemReviewServices:UpsertRewardType", "Company ID |" + companyID);
                return null;
            }
        }
       
        public int DeleteItemReview(int id)
        {
            try
            {
                // A 0 result covers both a caught exception and whatever the repository itself
                // reports as 0.
                return itemreviewRepo.Deletereview(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemReviewServices:DeleteRewardType", "question Group ID : " + id);
                return 0;
            }
        }
      
        public List<ItemReviews> IsExist_List(string code)
        {
            try
            {
                // The code is bound as a parameter and soft-deleted rows are skipped. No paging is
                // applied, so every match comes back. Null means the query failed, while an empty
                // list means nothing matched.
                return itemreviewRepo.GetData(new { code = code }, "code = @code and is_deleted = false ", pagingParams: null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemReviewServices:IsExist_List", "");
                return null;
            }
        }
       
        /// <summary>
        /// Restricts the search to the caller's company and non-deleted rows, then returns one page
        /// plus counts. Sorting defaults to id. An empty sortOrder or "DESC" sorts descending, and
        /// any other value sorts ascending. int.Parse on pageIndex or pageSize throws for
        /// non-numeric text, and that exception reaches the caller.
        /// </summary>
        public object SearchItemReview(PagingQuery Paging, int companyID)
        {
            string filterString = string.Empty;
            dynamic itemList = 0;
            dynamic propertyBag = new System.Dynamic.ExpandoObject();
            int total = 0;

            // Both filters are appended to the caller's PagingQuery, so the passed object is
            // changed, and a second call with the same object appends them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            //create paging parameters for marketplace item grid
            var marketplaceItemPagingParams = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) != 0
            };

            //get item count and total pages
            if (Paging.filter.Count > 0)
            {
                // Turns the filter nodes into a WHERE string and fills propertyBag with the
                // parameter values. Both are passed by ref, and the page query and the count query
                // below use them with the same paging.
                CATFilterAndWhere.FiltersAndWhere(ref propertyBag, ref filterString, Paging);

                itemList = itemreviewRepo.GetData(propertyBag, filterString, pagingParams: marketplaceItemPagingParams);
                total = itemreviewRepo.GetTotalCount(propertyBag, filterString, pagingParams: marketplaceItemPagingParams);
            }
            else
            {
                total = itemreviewRepo.GetTotalCount(null, pagingParams: marketplaceItemPagingParams);
                itemList = itemreviewRepo.GetData(null, pagingParams: marketplaceItemPagingParams).ToList();
                
            }

            // This is ceiling division: 45 rows with pageSize 10 gives (45 + 9) / 10 = 5 pages,
            // and 40 rows gives 4.
            var totalPages = (total + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize); ;

            // The result is an anonymous object, so callers read totalPages, total and itemList by
            // name.
            return new { totalPages, total, itemList };
        }

        public int UpdateItemReview(int id)
        {
            try
            {
                // The id goes straight to the repository, and 0 is returned if it throws.
                return itemreviewRepo.UpdateItemReview(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemReviewServices:DeleteRewardType", "question Group ID : " + id);
                return 0;
            }
        }


        /// <summary>
        /// This and the next two searches forward to the repository unchanged, with no logging or
        /// exception handling.
        /// </summary>
        public object SearchReviewList(PagingQuery paging, int id, int companyID)
        {
            return itemreviewRepo.GetAllItemReview(paging, id, companyID);
        }
        public object SearchRatingList(PagingQuery paging, int id, int companyID)
        {
            return itemreviewRepo.GetAllItemRating(paging, id, companyID);
        }
        public object SearchReviewListBypagi(PagingQuery paging, int notification_id, int company_id)
        {
        return itemreviewRepo.GetAllItemReviewbyPegi(paging, notification_id, company_id);
}

        public itemReviewDTO GetItemReviewDetails(int id, int companyID, int skip, int take)
        {
            try
            {
                // An id of zero or below returns null without any query.
                if (id > 0)
                {
                    // The count query builds the DTO, and the skip/take page of reviews is then
                    // attached to it. If the count query returns null, setting Listdata throws,
                    // and the catch logs it and returns null.
                    itemReviewDTO reviewData = itemreviewRepo.GetItemReviescount(id, companyID);
                    reviewData.Listdata = itemreviewRepo.GetItemReviewdata(id, companyID, skip, take);
                    return reviewData;
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.ItemReviewServices:GetItemReviewDetails", "id: " + id);
                return null;
            }
        }

        //api function to save item comments and ratings
        public itemReviewDTO UpsertItemCommentAndRating(ItemReviews_Detail data, int personID, int companyID)
        {
            try
            {
                // The reward is written before the review is saved, inside one transaction.
                // If the review save fails, the wallet credit is rolled back.
                RewardTransactionDetailDetail rewardTransactionData = new RewardTransactionDetailDetail();
                RewardTransactionHeaderDetail headerData = new RewardTransactionHeaderDetail();
                // Both lookups run before the transaction opens. If the item is not found, reading
                // comment_reward_point inside the scope throws after the header write, which the
                // scope then rolls back.
                var marketplaceItemData = marketplaceItemRepo.GetItemDetail(data.item_id, companyID);
                var transactionTypeData = transactionTypeRepo.GetTransactionTypeByName("credit", companyID);

                // A fresh record is built from selected fields of the input. Any other fields the
                // caller sets on data are not passed on. Status is always 10, and the user and
                // timestamps come from personID and the server clock.
                ItemReviews_Detail itemReviewsDetail = new ItemReviews_Detail();
                itemReviewsDetail.is_deleted = false;
                itemReviewsDetail.last_update = DateTime.Now;
                itemReviewsDetail.last_user = personID;
                itemReviewsDetail.parent_id = data.parent_id;
                itemReviewsDetail.status = 10;
                itemReviewsDetail.item_id = data.item_id;
                itemReviewsDetail.company_id = companyID;
                itemReviewsDetail.create_date = DateTime.Now;
                itemReviewsDetail.description = data.description;
                itemReviewsDetail.rating = data.rating;
                itemReviewsDetail.create_user = personID;
                itemReviewsDetail.create_date = DateTime.Now;

                //rewarding the user for the review
                headerData.title = "Review point - " + data.item_id;
                // The header title carries the item id, for example "Review point - 42" for item
                // 42.
                headerData.module_id = Convert.ToInt32(POCOs.Enums.TransactionTypeModules.Reward);
                // When the company has no "credit" transaction type, the header is written with
                // type 0 instead of failing.
                headerData.transaction_type = transactionTypeData != null ? transactionTypeData.id : 0;
                headerData.poi_id = 0;

                // The isolation level is set to ReadCommitted explicitly because a
                // TransactionScope defaults to Serializable.
                using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }))
                {
                var walletBalanceHeaderData = walletBalanceRepo.UpsertWalletBalancHeadereByApi(headerData, personID, companyID);

                // Links the detail row to the header just written, so the header must be saved
                // first.
                rewardTransactionData.mywallet_reward_trans_header_id = walletBalanceHeaderData.id;
                rewardTransactionData.rule_id = 0;
                rewardTransactionData.reward_type_id = 15;
                rewardTransactionData.reward_value = marketplaceItemData.comment_reward_point;
                rewardTransactionData.transaction_status_id = Convert.ToInt16(POCOs.Enums.TransactionStatus.completed);
                rewardTransactionData.approval_status_id = Convert.ToInt32(POCOs.Enums.ApprovalStatus.Approved);
                rewardTransactionData.module_transaction_id = Convert.ToInt32(POCOs.Enums.TransactionTypeModules.Reward);
                rewardTransactionData.entity_id = 0;
                rewardTransactionData.type = 0;
                // The wallet is identified by the person id, so the person posting the review is
                // the one credited.
                rewardTransactionData.wallet_id = personID;
                rewardTransactionData.poi_id = 0;

                // The balance update then receives the same reward value, status ids, header id
                // and poi as this detail row.
                var walletBalanceDetailData = walletBalanceRepo.UpsertWalletBalanceRewardDetailByApi(rewardTransactionData, personID, companyID);
                // updates the running balance
                rewardTransactionDetailRepo.UpdateBalance(walletBalanceDetailData.id, marketplaceItemData.comment_reward_point, personID, rewardTransactionData.reward_type_id, rewardTransactionData.transaction_status_id, rewardTransactionData.approval_status_id, rewardTransactionData.mywallet_reward_trans_header_id, 2, companyID, personID, rewardTransactionData.poi_id);

                // The review is saved last, so a failure in any reward write also stops the review
                // from being stored.
                var result = itemreviewRepo.UpsertItemCommentAndRating(itemReviewsDetail, personID, companyID);
                // If Complete is not reached, disposing the scope rolls back every write made
                // inside it.
                scope.Complete();
                return result;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one that rolled back the transaction, ends here, and
                // the caller receives null.
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemReviewServices:UpsertItemCommentAndRating", "Company ID |" + companyID);
                return null;
            }
        } 
    }


}
