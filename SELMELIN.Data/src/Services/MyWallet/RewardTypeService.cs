/*
 * Manages reward types and the points credited against them: it saves a reward type as a header
 * row plus dated detail rows and an attachment, searches and lists them, serves their images, and
 * credits reward points when an article is shared. Each public method hands its work to a
 * repository built in a constructor. The first two constructors build every repository from one
 * connection string and provider. The third takes the repositories ready-made and derives the
 * marketplace order repository from the wallet balance repository's context. Most methods catch
 * exceptions, log them through ErrorHandler and return null, 0 or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using SELMELIN.Data.Services.CAT;
using System.Linq.Dynamic;
using SELMELIN.Data.Repositories.Classes;
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.Data.Repositories.Classes.MyWallet;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;
using SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction;
using Binarytree.Data.Extenders;
using WalletBalanceRepository = SELMELIN.Data.Repositories.Classes.MyWallet.WalletBalanceRepository;
using WalletBalance = SELMELIN.POCOs.MyWallet.WalletBalance;

namespace SELMELIN.Data.Services.MyWallet
{
    /// <summary>
    ///  MyWallet Reward Type
    /// </summary>
    public class RewardTypeService
    {
        #region global variables
        /// <summary>
        /// The connection string and provider are stored only by the first two constructors, which
        /// build each repository below from them.
        /// </summary>
        string dbconnstr { get; set; }
        string dbprovider { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor, which builds it from the separate files
        /// connection; under the other constructors it stays null.
        /// </summary>
        NotificationService notificationsSrv { get; set; }
        RewardTypeRepository rewardtypeRepo { get; set; }
        RewardTypeHeaderRepository rewardTypeHeaderRepo { get; set; }
        RewardTypeDetailRepository rewardTypeDetailRepo { get; set; }
        RewardTypeAttachmentRepository attachmentRepo { get; set; }
        ArticleRepository articleRepo { get; set; }
        TransactionTypeRepository transactionTypeRepo { get; set; }
        WalletBalanceRepository walletBalanceRepo { get; set; }
        MarketplaceOrderRepository marketplaceOrderRepo { get; set; }
        RewardTransactionDetailRepository rewardTransactionDetailRepo { get; set; }

        /// <summary>
        /// The files connection and provider are used only for the notification service; every
        /// repository uses the main connection.
        /// </summary>
        public RewardTypeService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            rewardtypeRepo = new RewardTypeRepository(dbconnstr, dbprovider, "id");
            rewardTypeHeaderRepo = new RewardTypeHeaderRepository(dbconnstr, dbprovider, "id");
            rewardTypeDetailRepo = new RewardTypeDetailRepository(dbconnstr, dbprovider, "id");
            attachmentRepo = new RewardTypeAttachmentRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
            articleRepo = new ArticleRepository(dbconnstr, dbprovider, "id");
            transactionTypeRepo = new TransactionTypeRepository(dbconnstr, dbprovider, "id");
            walletBalanceRepo = new WalletBalanceRepository(dbconnstr, dbprovider, "id");
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");
            marketplaceOrderRepo = new MarketplaceOrderRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Builds the same repositories as the constructor above but leaves the notification
        /// service unset.
        /// </summary>
        public RewardTypeService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            rewardtypeRepo = new RewardTypeRepository(dbconnstr, dbprovider, "id");
            rewardTypeHeaderRepo = new RewardTypeHeaderRepository(dbconnstr, dbprovider, "id");
            rewardTypeDetailRepo = new RewardTypeDetailRepository(dbconnstr, dbprovider, "id");
            attachmentRepo = new RewardTypeAttachmentRepository(dbconnstr, dbprovider, "id");
            articleRepo = new ArticleRepository(dbconnstr, dbprovider, "id");
            transactionTypeRepo = new TransactionTypeRepository(dbconnstr, dbprovider, "id");
            walletBalanceRepo = new WalletBalanceRepository(dbconnstr, dbprovider, "id");
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");
            marketplaceOrderRepo = new MarketplaceOrderRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// The first parameter becomes rewardtypeRepo despite its name; no connection string or
        /// provider is stored, so dbconnstr and dbprovider stay null.
        /// </summary>
        public RewardTypeService(RewardTypeRepository questionGroupRepo, RewardTypeHeaderRepository rewardTypeHeaderRepo, RewardTypeDetailRepository rewardTypeDetailRepo, RewardTypeAttachmentRepository attachmentRepo, ArticleRepository articleRepo, TransactionTypeRepository transctionTypeRepo, WalletBalanceRepository walletBalanceRepo, RewardTransactionDetailRepository rewardTransdetails)
        {
            this.rewardtypeRepo = questionGroupRepo;
            this.rewardTypeHeaderRepo = rewardTypeHeaderRepo;
            this.rewardTypeDetailRepo = rewardTypeDetailRepo;
            this.attachmentRepo = attachmentRepo;
            this.articleRepo = articleRepo;
            this.transactionTypeRepo = transctionTypeRepo;
            this.walletBalanceRepo = walletBalanceRepo;
            this.rewardTransactionDetailRepo = rewardTransdetails;
            // marketplaceOrderRepo is not a parameter; it reads the same database as the wallet
            // balance repository, for UpdateRewardPoint's GetDefaultPOIId.
            this.marketplaceOrderRepo = new MarketplaceOrderRepository(walletBalanceRepo.context, "id");
        }

        #endregion

        #region Reward Type
        /// <summary>
        /// Upsert RewardType Group
        /// </summary>
        /// <returns></returns>
        public RewardTypeDetail UpsertRewardType(RewardTypeDetail data, int personID, int companyID)
        {
            // On any exception the error is logged with the company id and null is returned, so
            // callers must treat null as failure. Rows written before the failure are not undone.
            try
            {
                var header = new RewardTypeHeaderDetail();
                var detail = new RewardTypeDetDetail();

                // A null input skips all writes, and the returned object then carries the id of
                // the new empty header, normally 0.
                if (data != null)
                {
                    header.id = data.id;
                    header.title = data.title;
                    header.description = data.description;
                    header.comment = data.comment;
                    header.visible_in_rules = data.visible_in_rules;
                    // The header is saved first because its returned id is the foreign key written
                    // into each detail row and handed to the attachment update.
                    header = rewardTypeHeaderRepo.UpsertRewardTypeHeader(header, personID, companyID);

                    // Details are saved one after another. Each pass overwrites the fields on the
                    // object returned by the previous upsert, so any value not copied from the
                    // input carries over between rows.
                    if (data.Detail.Count > 0)
                    {
                        for (int i = 0; i < data.Detail.Count; i++)
                        {
                            detail.id = data.Detail[i].id;
                            detail.mywallet_reward_type_header_id = header.id;
                            detail.from_date = data.Detail[i].from_date;
                            detail.to_date = data.Detail[i].to_date;
                            detail.weight_vs_money = data.Detail[i].weight_vs_money;
                            detail.mandatory_equiv = data.Detail[i].mandatory_equiv;
                            detail = rewardTypeDetailRepo.UpsertRewardTypeDetail(detail, personID, companyID);
                        }
                    }

                    // A positive attachmentId links an attachment row saved earlier to this
                    // header. With 0 the attachments are left alone.
                    if (data.attachmentId > 0)
                    {
                        attachmentRepo.UpdateAttachments(data.attachmentId, header.id);
                    }
                }
                // Only the header id is returned. Callers re-read the reward type when they need
                // the saved details.
                return new RewardTypeDetail
                {
                    id = header.id
                };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletService:UpsertRewardType", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Get Reward Type Attachment
        /// </summary>
        /// <returns></returns>
        public POCOs.MyWallet.RewardTypeAttachment GetRewardTypeAttachmentByRewardTypeID(int mywallet_reward_type_header_id, int companyID)
        {
            // The filter text is built from the two integers. The result is the first non-deleted
            // attachment of that header within the company, or null when there is none.
            return attachmentRepo.GetData("is_deleted = false and mywallet_reward_type_header_id=" + mywallet_reward_type_header_id + " and company_id=" + companyID + "").FirstOrDefault();
        }

        /// <summary>
        /// Upsert Reward Type Attachment
        /// </summary>
        /// <returns></returns>
        public POCOs.MyWallet.RewardTypeAttachment UpsertRewardTypeAttachment(POCOs.MyWallet.RewardTypeAttachment attachment, int personID, int companyID)
        {
            // An id of 0 marks a new row. Any other id updates the existing row. The same object
            // is returned in both cases.
            if (attachment.id == 0)
            {
                attachmentRepo.Insert(attachment);
            }
            else
            {
                attachmentRepo.Update(attachment);
            }
            return attachment;
        }

        public POCOs.MyWallet.RewardTypeAttachment InsertPendingAttachment(POCOs.MyWallet.RewardTypeAttachment attachment, int personID, int companyID)
        {
            // Returns whatever the repository's Insert returns. If the insert throws, the error is
            // logged and null is returned.
            try
            {
                return attachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ArticleCommentService:InsertPendingArticleCommentAttachment", String.Format("Company ID: {0} | Person ID: {1}",companyID, personID));
                return null;
            }
        }

        public Stream GetImage(int mywallet_reward_type_header_id)
        {
            // The caller owns the returned stream and must dispose it. It is null only when an
            // exception was logged.
            try
            {
                // The first non-deleted attachment for the header is used, with no company
                // condition.
                var data = attachmentRepo.GetData("is_deleted = false and mywallet_reward_type_header_id=" + mywallet_reward_type_header_id + "").FirstOrDefault();
                // A missing attachment, or a header id of 0 or less, falls through to the
                // placeholder image.
                if (data != null && mywallet_reward_type_header_id > 0)
                {
                    // The stored bytes are copied into a fresh memory stream, which is rewound to
                    // position 0 so a reader starts at the first byte.
                    MemoryStream ms = new MemoryStream();
                    ms.Write(data.file_data, 0, data.file_data.Length);
                    ms.Position = 0;
                    return ms;
                }
                else
                {
                    // The placeholder is opened read-only from the application's base directory. A
                    // missing file throws, and the catch below then returns null.
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_article_image.jpg", FileMode.Open, FileAccess.Read);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletService:GetImage", "mywallet_reward_type_header_id : " + mywallet_reward_type_header_id);
                return null;
            }
        }

        public POCOs.MyWallet.RewardTypeAttachment getImage(int id)
        {
            return attachmentRepo.getImage(id);
        }

        /// <summary>
        /// Delete RewardType
        /// </summary>
        /// <returns></returns>
        public int DeleteRewardType(int id)
        {
            // Attachments and details go before the header, since both point at it through its
            // header id. The header delete's count is returned. An exception yields 0, and any
            // rows already removed stay removed.
            try
            {
                rewardtypeRepo.DeleteRewardTypeAttachment(id);
                rewardtypeRepo.DeleteRewardTypeDetail(id);
                return rewardtypeRepo.DeleteRewardTypeHeader(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:DeleteRewardType", "question Group ID : " + id);
                return 0;
            }
        }

        public int DeleteRewardTypeSingleDetail(int id)
        {
            try
            {
                // Returns the repository's result, or 0 after logging an error.
                return rewardtypeRepo.DeleteRewardTypeSingleDetail(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:DeleteRewardTypeSingleDetail", "question Group ID : " + id);
                return 0;
            }
        }

        /// <summary>
        /// Reward types with the given title
        /// </summary>
        public List<RewardType> IsExist_List(string title, DateTime fromdate, DateTime todate)
        {
            // The match ignores case because both sides are lowercased. Single quotes are doubled
            // so the title stays inside the literal, e.g. Gold's Tier becomes gold''s tier. A null
            // title throws inside the try, so the method returns null. Only rows that are not
            // deleted are returned.
            try
            {
                return rewardtypeRepo.GetData("lower(title) = '" + title.ToLower().Replace("'", "''") + "' and is_deleted = false").ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:IsExist_List", "");
                return null;
            }
        }

        public object SearchRewardType(PagingQuery Paging, int companyID)
        {
            string predicateNull = null;
            var predicate = string.Empty;
            object data = 0;

            dynamic RwTypeObj = new System.Dynamic.ExpandoObject();
            int totalCount = 0;

            // These two filters are appended to the caller's own filter list, so the caller's
            // PagingQuery object is changed.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals"));

            // int.Parse throws on non-numeric page values. Nothing here catches it, so the
            // exception reaches the caller.
            var pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder)) ? (Paging.sortOrder == "DESC") ? true : true : (Paging.sortOrder == "DESC") ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // Filters are turned into a predicate plus a dynamic parameter object. The same
                // pair drives both the page query and the count.
                CATFilterAndWhere.FiltersAndWhere(ref RwTypeObj, ref predicate, Paging);
                data = rewardtypeRepo.GetData(RwTypeObj, predicate, pagingParams: pagingParams);
                totalCount = rewardtypeRepo.GetTotalCount(RwTypeObj, predicate, pagingParams: pagingParams);
            }
            else
            {
                totalCount = rewardtypeRepo.GetTotalCount(predicateNull, pagingParams);
                data = rewardtypeRepo.GetData(predicateNull, pagingParams).ToList();
            }

            // TotalPages is a rounded-up division: 45 records at page size 10 give (45 + 9) / 10 =
            // 5. A page size of 0 throws DivideByZeroException.
            return new
            {
                TotalPages = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                TotalRecords = totalCount,
                Data = data
            };
        }

        /// <summary>
        /// GetRewardTypeList
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeList(int company_id)
        {
            try
            {
                // On error it logs and returns null instead of an empty list.
                return rewardtypeRepo.GetRewardTypeList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeService:GetRewardTypeGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// GetRewardTypeListByProductID
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeListByProductID(int company_id, int productid)
        {
            try
            {
                // Returns the repository's list, or null after logging if it throws.
                return rewardtypeRepo.GetRewardTypeListByProductID(company_id, productid);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeService:GetRewardTypeListByProductID", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Get rewardtype detail 
        /// </summary>
        public List<RewardTypeDet> Detail(int id, string orderby, string orderbycolumn)
        {
            try
            {
                // The sort direction and column are passed through unchanged to the repository.
                return rewardTypeDetailRepo.Detail(id, orderby, orderbycolumn);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeService:mywallet_reward_type_detail", "mywallet_reward_type_detail : " + id);
                return null;
            }
        }

        /// <summary>
        /// Get Reward Type List By Username - API
        /// </summary>
        public List<RewardTypeDetail> GetRewardtypeList(string username)
        {
            // There is no try/catch here, so repository exceptions reach the API caller.
            return rewardtypeRepo.GetRewardtypeByPricelistmodule(username);
        }

        /// <summary>
        /// UpdateRewardPoint
        /// </summary>
        public bool UpdateRewardPoint(int article_id, string source, int companyID, int personID)
        {
            // True is returned only when the article is found and both its reward type id and its
            // sharing reward are positive. A missing article, a zero value or any exception gives
            // false.
            try
            {
                var data = articleRepo.GetArticleDetailById(article_id, companyID, personID);

                if (data != null)
                {
                    // 1. insert/update transaction header
                    RewardTransactionHeaderDetail headerDetail = new RewardTransactionHeaderDetail();
                    if (data.Reward_type_id > 0 && data.reward_for_shearing > 0)
                    {
                        RewardTransactionDetailDetail rewardDetail = new RewardTransactionDetailDetail();
                        WalletBalance walbalance = new WalletBalance();
                        // If the company has no transaction type named credit, the header and
                        // detail rows record type 0.
                        TransactionTypeDetail transactionType = transactionTypeRepo.GetTransactionTypeByName("credit", companyID);

                        // The person's default POI id is written both to the transaction header
                        // and to the balance update.
                        int poiId = marketplaceOrderRepo.GetDefaultPOIId(personID);

                        rewardDetail.rule_id = 0;
                        rewardDetail.reward_type_id = data.Reward_type_id;
                        rewardDetail.reward_value = data.reward_for_shearing;
                        // The credit is stored as already completed and approved, so it skips any
                        // approval step.
                        rewardDetail.transaction_status_id = Convert.ToInt16(POCOs.Enums.TransactionStatus.Completed);
                        rewardDetail.approval_status_id = Convert.ToInt32(POCOs.Enums.ApprovalStatus.Approved);
                        rewardDetail.module_transaction_id = Convert.ToInt32(POCOs.Enums.TransactionTypeModules.MagazineModule);
                        rewardDetail.entity_id = personID;
                        rewardDetail.type = transactionType != null ? transactionType.id : 0;
                        // Both the wallet and the entity are the sharing person, so the points go
                        // to that person's own wallet.
                        rewardDetail.wallet_id = personID;
                        rewardDetail.create_user = personID;
                        rewardDetail.create_date = DateTime.Now;
                        rewardDetail.last_user = personID;
                        rewardDetail.last_update = DateTime.Now;
                        rewardDetail.company_id = companyID;

                        // For source facebook and article 42 the title is Article Share - facebook
                        // - 42.
                        headerDetail.title = "Article Share - " + source + " - " + data.id;
                        headerDetail.module_id = Convert.ToInt32(POCOs.Enums.TransactionTypeModules.MagazineModule);
                        headerDetail.transaction_type = transactionType != null ? transactionType.id : 0;
                        headerDetail.poi_id = poiId;
                        // The header must be saved before the detail because the detail stores the
                        // header id returned here.
                        RewardTransactionHeaderDetail transheaderid = walletBalanceRepo.UpsertWalletBalancHeadereByApi(headerDetail, personID, companyID);

                        rewardDetail.mywallet_reward_trans_header_id = transheaderid.id;

                        // 3. insert/update monthly balance
                        walbalance.mywallet_balance_current_id = 0;
                        walbalance.year = 1;
                        walbalance.month = 2;
                        // Of this object, only balance_value and reward_type_id are passed to the
                        // balance update below. Both come from the article's reward settings.
                        walbalance.balance_value = data.reward_for_shearing;
                        walbalance.reward_type_id = data.Reward_type_id;
                        walbalance.gained_value = data.reward_for_shearing;


                        // 2. insert/update transaction detail
                        var transDetail = walletBalanceRepo.UpsertWalletBalanceRewardDetailByApi(rewardDetail, personID, companyID);
                        // The new detail row's id, the credited amount and the same status values
                        // link the balance change to this transaction. The result isn't checked,
                        // so true follows whenever no call throws.
                        var result = rewardTransactionDetailRepo.UpdateBalance(transDetail.id, walbalance.balance_value, personID, walbalance.reward_type_id, rewardDetail.transaction_status_id, rewardDetail.approval_status_id,rewardDetail.mywallet_reward_trans_header_id, 0, companyID, personID, poiId);
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // The error is logged with the company id, and false is returned to the caller.
                ErrorHandler.ErrorLog(ex.Message, "Data:WalletBalanceServices:UpdateRewardPointApi", "Company ID |" + companyID);
                return false;
            }
        }
        #endregion

    }

}
