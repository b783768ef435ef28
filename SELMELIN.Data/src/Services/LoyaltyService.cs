using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Loyalty;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories;
using System.Reflection;
using Newtonsoft.Json;
using System.Linq.Dynamic;
using Binarytree.Data.Extenders;
using SELMELIN.Utilities.Reporting;
using BTInfra.Data;
using static SELMELIN.POCOs.Enums;
using LoyaltyPersonRegistrationStatus = SELMELIN.POCOs.Loyalty.LoyaltyPersonRegistrationStatus;

namespace SELMELIN.Data.Services
{
    public class LoyaltyService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private ApplicationDbContext db { get; set; }
		
        /// <summary>
        /// Repositories
        /// If yoy create new repos don't forget to add them to the properties below
        /// </summary>
        private LoyaltyDocumentRepository documentRepo { get; set; }
        private LoyaltyTransactionRepository transactionRepo { get; set; }
        private LoyaltyAttributionHistoryRepository historyRepo { get; set; }
        private LoyaltyUserAccountRepository userAccRepo { get; set; }
        private LoyaltyRewardItemViewRepository rewardItemsViewRepo { get; set; }
        private LoyaltyRewardItemRepository rewardItemsRepo { get; set; }
        private LoyaltyRewardItemImageRepository rewardItemImageRepo { get; set; }
        private LoyaltyUserRegistrationRepository registrationRepo { get; set; }
        private LoyaltyUserEntryFormRepository entryFormRepo { get; set; }
        private LoyaltyRewardRequestRepository rewardRequestRepo { get; set; }
        private LoyaltyRewardRequestViewRepository rewardRequestsViewRepo { get; set; }


        /// <summary>
        /// Public Properties
        /// </summary>

        public decimal requestRewardPointsCost { get; set; }
        public bool showSuccessFeedbackPanel { get; set; }
                
        public LoyaltyService(string dbConnString,string DbProvider,ApplicationDbContext dbCtx, string dbFilesConnString = null, string dbFilesProvider = null)
        {
            db = dbCtx;
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            documentRepo = new LoyaltyDocumentRepository(dbConnString, dbprovider, "table_id");
            transactionRepo = new LoyaltyTransactionRepository(dbConnString, dbprovider, "transaction_id");
            historyRepo = new LoyaltyAttributionHistoryRepository(dbConnString, dbprovider, "attribution_id");
            userAccRepo = new LoyaltyUserAccountRepository(dbConnString, dbprovider, "person_id");

            /// This requires a different DB from the main
            if (!string.IsNullOrEmpty(dbFilesConnString) && !string.IsNullOrEmpty(dbFilesProvider))
            {
                rewardItemImageRepo = new SELMELIN.Data.Repositories.Classes.LoyaltyRewardItemImageRepository(dbFilesConnString, dbFilesProvider, "reward_item_id");
            }


            rewardItemsViewRepo = new LoyaltyRewardItemViewRepository(dbConnString, dbprovider, "reward_item_id");
            rewardItemsRepo = new LoyaltyRewardItemRepository(dbConnString, dbprovider, "reward_item_id");
            registrationRepo = new LoyaltyUserRegistrationRepository(dbConnString, dbprovider, "reward_item_id");
            entryFormRepo = new LoyaltyUserEntryFormRepository(dbConnString, dbprovider, "form_id");
            rewardRequestRepo = new LoyaltyRewardRequestRepository(dbConnString, dbprovider, "reward_request_id");
            rewardRequestsViewRepo = new LoyaltyRewardRequestViewRepository(dbConnString, dbprovider, "reward_request_id");
        }

        /// <summary>
        /// Writes a record to DB and return written record on success
        /// </summary>
        /// <param name="data">POCO with UploadedDocument data</param>
        public UploadedDocument InserUploadedDocument(UploadedDocument data)
        {
            return documentRepo.Insert(data);
        }

        /// <summary>
        /// Writes a record to DB and return written record on success
        /// </summary>
        /// <param name="data">POCO LoyaltyTransaction data</param>
        public LoyaltyTransaction InsertLoyaltyTransaction(LoyaltyTransaction data)
        {
            return transactionRepo.Insert(data);
        }

        /// <summary>
        /// Returns the Internal Person ID given a Loyalty Id
        /// </summary>
        /// <param name="loyaltyID">Loyalty Unique Id</param>
        public int GetPersonIDByLoyaltyID(string loyaltyID, int companyID)
        {
            return userAccRepo.GetPersonIDByLoyaltyID(loyaltyID, companyID);
        }

        /// <summary>
        /// Returns the Loyalty ID given a Person ID
        /// </summary>
        /// <param name="personID">Internal Person Id</param>
        public string GetLoyaltyIDByPersonID(int personID, int companyID)
        {
            return userAccRepo.GetLoyaltyIDByPersonID(personID, companyID);
        }

        /// <summary>
        /// GetLoyaltyProfile
        /// </summary>
        /// <param name="personID">Internal Person Id</param>
        public LoyaltyUserProfile GetLoyaltyProfile(int personID, int companyID, bool paged = false)
        {
            LoyaltyUserProfile rsltObj = new LoyaltyUserProfile();
            rsltObj.person_id = personID;
            rsltObj.UserInfo = GetUserAccountInfo(personID, companyID);
            if (!paged)
            {
                rsltObj.UserTransactionHistory = userAccRepo.GetUserTransactionHistory(personID, companyID, 0);
            }else
            {
                rsltObj.UserTransactionHistory = userAccRepo.GetUserTransactionHistory(personID, companyID, 25);
            }
            return rsltObj;
        }

        /// <summary>
        /// Returns User Loyalty Account info
        /// </summary>
        /// <param name="personID">Internal Person Id</param>
        /// <param name="companyID">Internal Company Id</param>
        public LoyaltyUserAccountInfo GetUserAccountInfo(int personID, int companyID)
        {
            return userAccRepo.GetUserAccountInfo(personID, companyID);
        }

        /// <summary>
        /// Returns a user's transaction history
        /// </summary>
        /// <param name="personID">Internal Person Id</param>
        /// <param name="companyID">Internal Company Id</param>
        /// <param name="offset">Starting Index</param>
        /// <param name="limit">Result Set Size</param>
        public List<LoyaltyTransaction> LoadUserTransactionsHistory(int personID, int companyID, int offset, int limit = 10)
        {
            return userAccRepo.GetUserTransactionHistory(personID, companyID, offset, limit);
        }

        /// <summary>
        /// Returns a list with PendingRequestsInfo POCOS
        /// </summary>
        /// <param name="companyID"></param>
        public List<PendingRequestsInfo> GetPendingDocumentRequestsInfo(int companyID)
        {
           return documentRepo.GetPendingDocumentRequestsInfo(companyID);
        }

        /// <summary>
        /// Returns a list with Data for the Read View GridControl
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        public object SearchLoyaltyUsers(PagingQuery Paging, int companyID)
        {
            SearchEngine searchService = new SearchEngine(db);
            // The company filter is appended to the caller's PagingQuery, so the caller's list is
            // changed. Passing the same PagingQuery object in twice adds a second company_id node.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));

            /// Get Result
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("loyalty_id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            string whereClause = string.Empty;
            int totalRecCount;
            dynamic rsltData;
            dynamic expObj = new ExpandoObject();
            if (Paging.filter.Count > 0)
            {
                searchService.FiltersAndWhere(ref expObj, ref whereClause, Paging);
                rsltData = userAccRepo.GetData(expObj, whereClause, pagingParams);
                totalRecCount = (int)userAccRepo.GetTotalCount(expObj, whereClause, pagingParams);
            }
            else
            {
                totalRecCount = userAccRepo.GetTotalCount(null, pagingParams);
                rsltData = userAccRepo.GetData(null, pagingParams);
            }

            // This is ceiling division. For example, 45 records with pageSize 20 gives (45 + 19) /
            // 20 = 3 pages, and 0 records gives 0 pages. A pageSize of "0" throws
            // DivideByZeroException, and a non-numeric pageSize throws FormatException.
            int totalPages = (totalRecCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new
            {
                totalPages = totalPages,
                totalRecCount = totalRecCount,
                results = rsltData
            };
        }

        /// <summary>
        /// Returns a list with Data for the Read View GridControl
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        public object SearchLoyaltyAttributionHistory(PagingQuery Paging, int companyID)
        {
            SearchEngine searchService = new SearchEngine(db);
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));

            // The grid sends its folder choice as a "folder" filter. If that filter is missing,
            // Find returns null and the next line throws NullReferenceException.
            FilterNode statusFilter = Paging.filter.Find(f => f.key == "folder");
            // The node is renamed to "status" so it can be found and removed below. After this it
            // is only a temporary selector and is never sent to the repository as a column filter.
            statusFilter.key = "status";

            /// Get Result
            int statusFilterValue = int.Parse(Paging.filter.Find(f => f.key == "status").value);
            // A folder value maps to attribution_resolved, plus attribution_status for the
            // resolved cases. Any value not listed here adds no extra filter, so the folder shows
            // every status.
            switch(statusFilterValue)
            {
                /// Attention: IF additional filters are added this logic should also change
                case ((int)HistoryAttributionStatus.NotResolved) :
                    {
                        Paging.filter.Add(new FilterNode("false", "attribution_resolved", "equals"));
                        break;
                    }
                case ((int)HistoryAttributionStatus.ResolvedApproved):
                    {
                        Paging.filter.Add(new FilterNode("true", "attribution_resolved", "equals"));
                        Paging.filter.Add(new FilterNode(((int)LoyaltyPointsAttributionStatus.Accepted).ToString(), "attribution_status", "equals"));
                        break;
                    }
                case ((int)HistoryAttributionStatus.ResolvedDiscarded):
                    {
                        Paging.filter.Add(new FilterNode("true", "attribution_resolved", "equals"));
                        Paging.filter.Add(new FilterNode(((int)LoyaltyPointsAttributionStatus.Rejected).ToString(), "attribution_status", "equals"));
                        break;
                    }
                default:
                    {
                        /// ALL (-1) is default so do nothing
                        break;
                    }
            }
            /// Clear Artificial Status Range we added above for HistoryAttributionStatus ranges
            Paging.filter.RemoveAt(Paging.filter.FindIndex(f => f.key == "status"));

            /// Get Result
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("attribution_id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            string whereClause = string.Empty;
            int totalRecCount;
            dynamic rsltData;
            dynamic expObj = new ExpandoObject();
            if (Paging.filter.Count > 0)
            {
                searchService.FiltersAndWhere(ref expObj, ref whereClause, Paging);
                rsltData = historyRepo.GetData(expObj, whereClause, pagingParams);
                totalRecCount = (int)historyRepo.GetTotalCount(expObj, whereClause, pagingParams);
            }
            else
            {
                totalRecCount = historyRepo.GetTotalCount(null, pagingParams);
                rsltData= historyRepo.GetData(null, pagingParams);
            }

            int totalPages = (totalRecCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new
            {
                totalPages = totalPages,
                totalRecCount = totalRecCount,
                results = rsltData
            };
        }

        /// <summary>
        /// Returns a list with Reward Items for a company
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        public object SearchLoyaltyRewardItems(PagingQuery Paging, int companyID)
        {
            SearchEngine searchService = new SearchEngine(db);
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));
            // Soft-deleted reward items are always excluded from this grid.
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals"));

            /// Get Result
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("reward_item_id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            string whereClause = string.Empty;
            int totalRecCount;
            dynamic rsltData;
            dynamic expObj = new ExpandoObject();
            if (Paging.filter.Count > 0)
            {
                searchService.FiltersAndWhere(ref expObj, ref whereClause, Paging);
                rsltData = rewardItemsViewRepo.GetData(expObj, whereClause, pagingParams);
                totalRecCount = (int)rewardItemsViewRepo.GetTotalCount(expObj, whereClause, pagingParams);
            }
            else
            {
                totalRecCount = rewardItemsViewRepo.GetTotalCount(null, pagingParams);
                rsltData = rewardItemsViewRepo.GetData(null, pagingParams);
            }

            int totalPages = (totalRecCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new
            {
                totalPages = totalPages,
                totalRecCount = totalRecCount,
                results = rsltData
            };
        }

        /// <summary>
        /// Returns a list Transacctions for a company
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        public object SearchLoyaltyTransactions(PagingQuery Paging, int companyID)
        {
            SearchEngine searchService = new SearchEngine(db);
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));

            /// Get Result
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("transaction_id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            string whereClause = string.Empty;
            int totalRecCount;
            dynamic rsltData;
            dynamic expObj = new ExpandoObject();
            if (Paging.filter.Count > 0)
            {
                searchService.FiltersAndWhere(ref expObj, ref whereClause, Paging);
                rsltData = transactionRepo.GetData(expObj, whereClause, pagingParams);
                totalRecCount = (int)transactionRepo.GetTotalCount(expObj, whereClause, pagingParams);
            }
            else
            {
                totalRecCount = transactionRepo.GetTotalCount(null, pagingParams);
                rsltData = transactionRepo.GetData(null, pagingParams);
            }

            int totalPages = (totalRecCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new
            {
                totalPages = totalPages,
                totalRecCount = totalRecCount,
                results = rsltData
            };
        }

        /// <summary>
        /// Returns a list with Data for the Read View GridControl
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        public object SearchLoyaltyPendingRewardRequests(PagingQuery Paging, int companyID)
        {
            SearchEngine searchService = new SearchEngine(db);
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));

            // The folder value picks the resolved and resolution_status filters. If the "folder"
            // filter is absent, statusFilter is null and int.Parse throws.
            FilterNode statusFilter = Paging.filter.Find(f => f.key == "folder");
            int statusFilterValue = int.Parse(statusFilter.value);

            // This switch has no default case. An unknown folder value adds nothing, which gives
            // the same result as All.
            switch (statusFilterValue)
            {
                case ((int)RewardRequestPossibleStatus.ByUserPending):
                    {
                        Paging.filter.Add(new FilterNode("false", "resolved", "equals"));
                        break;
                    }
                case ((int)RewardRequestPossibleStatus.ByUserApproved):
                    {
                        Paging.filter.Add(new FilterNode("true", "resolved", "equals"));
                        Paging.filter.Add(new FilterNode(((int)LoyaltyRewardRequestResolutionType.Approved).ToString(), "resolution_status", "equals"));
                        break;
                    }
                case ((int)RewardRequestPossibleStatus.ByUserDiscarded):
                    {
                        Paging.filter.Add(new FilterNode("true", "resolved", "equals"));
                        Paging.filter.Add(new FilterNode(((int)LoyaltyRewardRequestResolutionType.Rejected).ToString(), "resolution_status", "equals"));
                        break;
                    }
                case ((int)RewardRequestPossibleStatus.All):
                    {
                        break;
                    }
            }

            // The folder node is removed so it does not reach the SQL where clause as a column.
            // This must run after the switch has read the folder value.
            Paging.filter.RemoveAt(Paging.filter.FindIndex(f => f.key == "folder"));
            
            /// Get Result
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("reward_request_id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            string whereClause = string.Empty;
            int totalRecCount;
            dynamic rsltData;
            dynamic expObj = new ExpandoObject();
            if (Paging.filter.Count > 0)
            {
                searchService.FiltersAndWhere(ref expObj, ref whereClause, Paging);
                rsltData = rewardRequestsViewRepo.GetData(expObj, whereClause, pagingParams);
                totalRecCount = (int)rewardRequestsViewRepo.GetTotalCount(expObj, whereClause, pagingParams);
            }
            else
            {
                totalRecCount = rewardRequestsViewRepo.GetTotalCount(null, pagingParams);
                rsltData = rewardRequestsViewRepo.GetData(null, pagingParams);
            }

            int totalPages = (totalRecCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new
            {
                totalPages = totalPages,
                totalRecCount = totalRecCount,
                results = rsltData
            };
        }

        /// <summary>
        /// Returns Document IDs for Documents uploaded by the user in the status where awaiting to be proccesed by SELMELIN Users
        /// </summary>
        /// <param name="loyaltyID"></param>
        public List<int> GetPendingDocumentIDsByLoyaltyID(string loyaltyID, int companyID)
        {
            return documentRepo.GetPendingDocumentIDsByLoyaltyID(loyaltyID, companyID);
        }

        /// <summary>
        /// Returns the Document information for rendering in the View for a pending loyalty document.
        /// </summary>
        /// <param name="documentID"></param>
        public byte[] GetPendingDocumentImage(int documentID, int companyID)
        {
            return documentRepo.GetPendingDocumentImage(documentID, companyID);

        }

        /// <summary>
        /// Inserts a file to resolve a loyalty transaction insertion for the user.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public bool InsertLoyaltyResolutionForm(LoyaltyPointsAttribution data, int personID, int companyID)
        {
            return transactionRepo.InsertLoyaltyResolutionForm(data,personID, companyID);
        }

        /// <summary>
        /// Set the status of the loyalty document to discarded and reverts the pending status assigned to it.
        /// </summary>
        /// <param name="loyaltyID"></param>
        /// <param name="documentID"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public bool DiscardLoyaltyDocument(string loyaltyID, int documentID, int personID, int companyID)
        {
            if (documentID == 0)
            {
                throw new ArgumentException("Parameter documentID can not be default integer!");
            }

            // One batch ID is shared by everything discarded in this call.
            // GetInvoiceAttributionUserFeedback later looks documents up by that batch ID.
            var attributionBatchID = Guid.NewGuid();

            documentRepo.DiscardLoyaltyDocument(documentID, loyaltyID, personID, companyID, attributionBatchID);
            return true;
        }

        /// <summary>
        /// Set the status of the loyalty document to discarded and reverts the pending status assigned to it.
        /// </summary>
        /// <param name="documentIDs"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public bool DiscardLoyaltyDocuments(string loyaltyID, List<int> documentIDs, int personID, int companyID)
        {
            if (documentIDs == null)
            {
                throw new ArgumentNullException("Parameter documentIDs can not be null!");
            }

            // An empty list is rejected rather than treated as a no-op, so no batch is ever
            // created without documents in it.
            if (documentIDs.Count == 0)
            {
                throw new ArgumentException("Parameter documentIDs can not be an empty List<int>!");
            }

            // All documents in the list share one batch ID, so they are grouped as a single batch.
            // Each document is discarded in its own repository call, so if one call throws, the
            // documents before it stay discarded.
            var attributionBatchID = Guid.NewGuid();

            foreach (int documentID in documentIDs)
            {
                documentRepo.DiscardLoyaltyDocument(documentID, loyaltyID, personID, companyID, attributionBatchID);
            }

            return true;
        }

        /// <summary>
        /// Export user loyalty accounts report
        /// </summary>
        /// <param name="Paging"></param>
        public byte[] ExportUsersXLS(PagingQuery Paging)
        {

            try
            {
                var sort = new List<SortNode>();

                /// Add the defauilt ID sort
                sort.Add(new SortNode("") { key = "attribution_id", order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.Desc : Binarytree.Data.Enums.dbSortDirection.Asc });

                /// Add the optional sorting parameter
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort.Add(new SortNode("") { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.Desc : Binarytree.Data.Enums.dbSortDirection.Asc });
                }

                int totalRecCount;
                // The record count becomes the page size so that the whole set comes back as one
                // page.
                totalRecCount = userAccRepo.GetTotalCount(null, null);

                /// Get total result
                var pagingParams = new PagingParams<string>
                {
                    pageIndex = 1,
                    pageSize = totalRecCount,
                    orderByColumns = { "balance" }
                };

                var rslt = userAccRepo.GetData(null, pagingParams);


                var rsltData = rslt.Select(u => new LoyaltyUserAccountInfoExport(u)).ToList();


                /// Generate an excel report
                return new ExcelReport<LoyaltyUserAccountInfoExport>().ExportExcel(rsltData, "Attributions History", true);
            }
            catch (Exception ex)
            {
                /// Generate an excel report
                var errorObjs = new List<int>();

                /// Log the error
                ErrorHandler.ErrorLog(ex.Message, "Data:MyTasksActionService:exportXLs", "");
                // On failure, callers still get a valid workbook, with an empty "Error" sheet,
                // instead of an exception. The error itself is only written to the log.
                return new ExcelReport<int>().ExportExcel(errorObjs, "Error", false);
            }
        }

        /// <summary>
        /// Export loyalty report
        /// </summary>
        /// <param name="Paging"></param>
        public byte[] ExportXLS(PagingQuery Paging)
        {
            try
            {
                var sort = new List<SortNode>();

                /// Add the defauilt ID sort
                sort.Add(new SortNode("") { key = "attribution_id", order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.Desc : Binarytree.Data.Enums.dbSortDirection.Asc });

                /// Add the optional sorting parameter
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort.Add(new SortNode("") { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.Desc : Binarytree.Data.Enums.dbSortDirection.Asc });
                }

                /// Prepare Status Filter
                FilterNode statusFilter = Paging.filter.Find(f => f.key == "folder");
                statusFilter.key = "status";
                int statusFilterValue = int.Parse(Paging.filter.Find(f => f.key == "status").value);

                switch (statusFilterValue)
                {
                    case ((int)HistoryAttributionStatus.NotResolved):
                        {
                            Paging.filter.Add(new FilterNode("false", "attribution_resolved", "equals"));
                            break;
                        }
                    case ((int)HistoryAttributionStatus.ResolvedApproved):
                        {
                            Paging.filter.Add(new FilterNode("true", "attribution_resolved", "equals"));
                            Paging.filter.Add(new FilterNode(((int)LoyaltyPointsAttributionStatus.Accepted).ToString(), "attribution_status", "equals"));
                            break;
                        }
                    case ((int)HistoryAttributionStatus.ResolvedDiscarded):
                        {
                            Paging.filter.Add(new FilterNode("true", "attribution_resolved", "equals"));
                            Paging.filter.Add(new FilterNode(((int)LoyaltyPointsAttributionStatus.Rejected).ToString(), "attribution_status", "equals"));
                            break;
                        }
                    default:
                        {
                            /// ALL (-1) is default so do nothing
                            break;
                        }
                }
                /// Clear Artificial Status Range we added above for HistoryAttributionStatus ranges
                Paging.filter.RemoveAt(Paging.filter.FindIndex(f => f.key == "status"));

                int totalRecCount;
                // The total row count is used as the page size so the export fits on one page.
                // With 0 rows, the page size is 0.
                string whereClause = string.Empty;
                dynamic expObj = new ExpandoObject();
                if (Paging.filter.Count > 0)
                {
                    new SearchEngine(db).FiltersAndWhere(ref expObj, ref whereClause, Paging);
                    totalRecCount = (int)historyRepo.GetTotalCount(expObj, whereClause, null);
                }
                else
                {
                    totalRecCount = historyRepo.GetTotalCount(null, null);
                }

                /// Get total result
                var pagingParams = new PagingParams<string>
                {
                    pageIndex = 1,
                    pageSize = totalRecCount,
                    orderByColumns = { "attribution_id" }
                };

                IEnumerable<dynamic> rslt = Paging.filter.Count > 0 ? historyRepo.GetData(expObj, whereClause, pagingParams) : historyRepo.GetData(null, pagingParams);
                var rsltData = rslt.Select(h => new LoyaltyAttributionHistoryExport(h)).ToList();

                /// Generate an excel report
                return new ExcelReport<LoyaltyAttributionHistoryExport>().ExportExcel(rsltData, "Attributions History", true);
            }
            catch (Exception ex)
            {
                /// Generate an excel report
                var errorObjs = new List<int>();

                /// Log the error
                ErrorHandler.ErrorLog(ex.Message, "Data:MyTasksActionService:exportXLs", "");
                // A failure is returned as an empty "Error" workbook, not as an exception.
                return new ExcelReport<int>().ExportExcel(errorObjs, "Error", false);
            }
        }

        /// <summary>
        /// Export loyalty report
        /// </summary>
        /// <param name="Paging"></param>
        public byte[] ExportRewardItemsXLs(PagingQuery Paging)
        {
            try
            {

                var sort = new List<SortNode>();

                /// Add the defauilt ID sort
                sort.Add(new SortNode("") { key = "reward_item_id", order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.Desc : Binarytree.Data.Enums.dbSortDirection.Asc });

                /// Add the optional sorting parameter
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort.Add(new SortNode("") { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.Desc : Binarytree.Data.Enums.dbSortDirection.Asc });
                }

                int totalRecCount;
                // The total row count is used as the page size so the whole catalogue is exported
                // in one page.
                totalRecCount = rewardItemsViewRepo.GetTotalCount(null, null);

                /// Get total result
                var pagingParams = new PagingParams<string>
                {
                    pageIndex = 1,
                    pageSize = totalRecCount,
                    orderByColumns = { "reward_item_id" }
                };

                var rsltData = rewardItemsViewRepo.GetData(null, pagingParams).ToList();

                /// Generate an excel report
                return new ExcelReport<LoyaltyRewardItemView>().ExportExcel(rsltData, "Reward Items", true);
            }
            catch (Exception ex)
            {
                /// Generate an excel report
                var errorObjs = new List<int>();

                /// Log the error
                ErrorHandler.ErrorLog(ex.Message, "Data:MyTasksActionService:ExportRewardItemsXLs", "");
                // A failure is returned as an empty "Error" workbook, not as an exception.
                return new ExcelReport<int>().ExportExcel(errorObjs, "Error", false);
            }
        }

        /// <summary>
        /// Returns true if the users has accepted the current Terms and Conditions
        /// </summary>
        /// <param name="personID">Internal Person ID</param>
        public bool UserHasAgreedToTerms(int personID)
        {
            return userAccRepo.UserHasAgreedToTerms(personID);
        }

        /// <summary>
        /// Returns the manage account data for a user
        /// </summary>
        /// <param name="loyaltyID">Loyalty ID</param>
        /// <param name="companyID">Internal  Company ID</param>
        public LoyaltyManageAccountDTO GetManageAccountDTO(string loyaltyID, int companyID)
        {
            LoyaltyManageAccountDTO rsltObj = new LoyaltyManageAccountDTO();
            int personID = GetPersonIDByLoyaltyID(loyaltyID, companyID);
            rsltObj.UserProfile = GetLoyaltyProfile(personID, companyID, true);
            return rsltObj;
        }

        /// <summary>
        /// Returns the manage account data for a user
        /// </summary>
        /// <param name="personID">Internal Person ID</param>
        /// <param name="companyID">Internal  Company ID</param>
        public LoyaltyManageAccountDTO GetManageAccountDTO(int personID, int companyID)
        {
            LoyaltyManageAccountDTO rsltObj = new LoyaltyManageAccountDTO();
            rsltObj.UserProfile = GetLoyaltyProfile(personID, companyID, true);
            return rsltObj;
        }

        /// <summary>
        /// Sets the terms of use to Accepted for a user
        /// </summary>
        /// <param name="loyaltyID">Loyalty ID</param>
        /// <param name="personID">Internal Person ID</param>
        public bool AcceptTermsForUser(string loyaltyID, int personID)
        {
            return userAccRepo.AcceptTerms(loyaltyID, personID);
        }

        /// <summary>
        /// Returns the necesary information for the view
        /// </summary>
        /// <param name="batchID">Batch ID as Guid</param>
        /// <param name="personID">Internal Person Id</param>
        /// <param name="companyID">Internal  Company ID</param>
        public InvoiceAttributionUserFeedback GetInvoiceAttributionUserFeedback(string batchID, int personID, int companyID)
        {
             InvoiceAttributionUserFeedback rsltObj = new InvoiceAttributionUserFeedback();
             rsltObj.attributedPoints = transactionRepo.GetAttributedPointsByAttributionBatchID(batchID, companyID);

             var docResults = documentRepo.GetDocumentIDsFromAttributionBatchID(batchID, companyID);

            // Both null and empty results become an empty list, so the view never receives a null
            // documentsInfo.
            if(docResults == null || docResults.Count == 0)
            {
                rsltObj.documentsInfo = new List<InvoiceAttributionUserFeedbackDocs>(); 
            }
            else
            {
                rsltObj.documentsInfo = docResults.Select(id => new InvoiceAttributionUserFeedbackDocs { table_id = id }).ToList();
            }

            return rsltObj;
        }

        /// <summary>
        /// It creates a user from a pending loyalty id which had been entered for a first time user.
        /// </summary>
        /// <param name="loyalty_id"></param>
        public Tuple<LoyaltyPersonRegistrationStatus, List<string>> CreateUserFromPendingLoyaltyId(string loyalty_id)
        {
            Tuple<LoyaltyPersonRegistrationStatus, List<string>> rslt;

            /// Get data for provided loyaltyid
            LoyaltyPersonRegistration data = registrationRepo.GetPendingRegistrationByLoyaltyId(loyalty_id);

            /// If errors return back else proceed
            if (data == null)
            {
                // A null result means no pending registration exists for this code.
                rslt = new Tuple<LoyaltyPersonRegistrationStatus, List<string>>(LoyaltyPersonRegistrationStatus.Error, new List<string> { "This is not a valid loyalty code" });
                return rslt;
            }

            /// Proccess data
            rslt = registrationRepo.ProccessLoyaltyUserRegistration(data);

            // The repository's own error messages are replaced here with a single generic message,
            // so the caller only ever sees "Login failed".
            if (rslt.Item1 == LoyaltyPersonRegistrationStatus.Error)
            {
                rslt = new Tuple<LoyaltyPersonRegistrationStatus, List<string>>(LoyaltyPersonRegistrationStatus.Error, new List<string> { "Login failed" });
            }

            return rslt;

        }

        /// <summary>
        /// Get User entry form
        /// </summary>
        /// <param name="personID">Personal ID</param>
        /// <param name="companyID">Company ID</param>
        public LoyaltyUserEntryForm GetEntryFormByPersonID(int personID, int companyID)
        {
            return entryFormRepo.GetData(String.Format("create_user={0} AND company_id={1}", personID, companyID), null).FirstOrDefault();
        }

        /// <summary>
        /// Get User entry form by Loyalty ID
        /// </summary>
        /// <param name="loyaltyID">Loyalty ID</param>
        /// <param name="companyID">Company ID </param>
        public LoyaltyUserEntryForm GetEntryFormByLoyaltyID(string loyaltyID, int companyID)
        {
            int loyaltyNumber;
            // A loyalty ID that is not a whole number returns null without querying. The person
            // id found for the loyalty ID is then matched against create_user.
            if (!int.TryParse(loyaltyID, out loyaltyNumber))
            {
                return null;
            }
            int personID = GetPersonIDByLoyaltyID(loyaltyID, companyID);
            return entryFormRepo.GetData(String.Format("create_user={0} AND company_id={1}", personID, companyID), null).FirstOrDefault();
        }

        /// <summary>
        /// Inserts or updates the entry form submitted by the user.
        /// </summary>
        /// <param name="data">LoyaltyUserEntryForm</param>
        public LoyaltyUserEntryForm SubmitEntryFormByUser(LoyaltyUserEntryForm data)
        {
            // A form_id of 0 marks a form that has not been saved yet, so it is inserted. Any
            // other value updates the existing form.
            if(data.form_id == 0)
            {
                return entryFormRepo.Insert(data);
            }
            return entryFormRepo.Update(data);
        }

        /// <summary>
        /// Returns an submission check result.
        /// </summary>
        /// <param name="data">LoyaltyUserEntryForm</param>
        public LoyaltyUserEntryForm RegisterEntryFormByUser(LoyaltyUserEntryForm data)
        {
            // Same rule as SubmitEntryFormByUser: form_id 0 registers a new form, and any other
            // value updates it.
            if (data.form_id == 0)
            {
                return entryFormRepo.RegisterUserEntryForm(data);
            }
            return entryFormRepo.UpdateUserEntryForm(data);
        }

        /// <summary>
        /// Returns a boolean wheter the user has submitted the entry form.
        /// </summary>
        /// <param name="personID">Person ID</param>
        /// <param name="companyID">Company ID</param>
        public bool HasUserSubmittedEntryForm(int personID, int companyID)
        {
            return entryFormRepo.EntryFormDataExistForPersonID(personID, companyID);
        }
        /// <summary>
        /// Returns a boolean wheter the user has submitted the entry form.
        /// </summary>
        /// <param name="loyaltyID">Loyalty ID</param>
        /// <param name="companyID">Company ID</param>
        public bool HasUserSubmittedEntryForm(string loyaltyID, int companyID)
        {
            // If the loyalty ID is unknown, personID comes back as 0 and the form check is run
            // against 0.
            int personID = userAccRepo.GetPersonIDByLoyaltyID(loyaltyID, companyID);
            return entryFormRepo.EntryFormDataExistForPersonID(personID, companyID);
        }

        /// <summary>
        /// Register an ADHOC transaction type. Currently used for losing the points when rejecting a an invoice upload before proccessing the bonus.
        /// </summary>
        /// <param name="data">LoyaltyAdhocTransactionRequest data</param>
        /// <param name="requestingPerson">Internal Person Id</param>
        /// <param name="companyID">Coimpany Id</param>
        /// <returns></returns>
        public bool RegisterAdhocTransaction(LoyaltyAdhocTransactionRequest data, int requestingPerson, int companyID)
        {
            int personID = userAccRepo.GetPersonIDByLoyaltyID(data.loyalty_id, companyID);
            // GetPersonIDByLoyaltyID returns 0 when no person matches the loyalty ID.
            if (personID == 0)
            {
                throw new ApplicationException("Can not find personID by loyaltyID: " + data.loyalty_id);
            }

            #region validate actionType
            // The raw value is checked before the cast because casting an undefined number to an
            // enum does not fail in C#.
            if (!Enum.IsDefined(typeof(LoyaltyTransactionType), data.actionType))
            {
                throw new ApplicationException("Invalid LoyaltyTransactionType enum, value: " + data.actionType);
            } 
            #endregion

            return transactionRepo.RegisterAdhocTransaction((LoyaltyTransactionType)data.actionType, data.loyalty_id, personID, data.points, data.actionReason, requestingPerson, companyID);
        }

        /// <summary>
        /// Update user personal information
        /// </summary>
        /// <param name="data"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public bool UpdateLoyaltyUserInfo(LoyaltyUserInfoUpdateDTO data, int personID, int companyID)
        {
            return userAccRepo.UpdateUserInfo(data, personID, companyID);
        }

        /// <summary>
        /// Rejects a reward request.
        /// </summary>
        /// <param name="rewardRequestID">Request ID</param>
        /// <param name="personID">Internal Person Id</param>
        /// <param name="companyID">Internal Company Id</param>
        public bool RejectRewardRequest(int rewardRequestID, int personID, int companyID)
        {
            return rewardRequestRepo.RejectRewardRequest(rewardRequestID, personID, companyID);
        }

        /// <summary>
        /// Approve a reward request. It commits a transaction. It performs a balance validation before commiting and returns 
        /// -1 if there is missing credit
        /// </summary>
        /// <param name="rewardRequestID"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public int ApproveRewardRequest(int rewardRequestID, int personID, int companyID)
        {
            LoyaltyRewardRequestView requestInfo = rewardRequestsViewRepo.GetByID(rewardRequestID);

            /// Validate request for balance
            if ((requestInfo.balance - (requestInfo.points_cost * requestInfo.quantity)) < 0)
            {
                return -1;
            }

            // The request is marked approved before the withdrawal is written. These are two
            // separate repository calls, so if the insert below fails, the request stays approved
            // with no withdrawal recorded.
            rewardRequestRepo.ApproveRewardRequest(rewardRequestID, personID, companyID);

            /// Commit withdrawal transaction
            InsertLoyaltyTransaction(new LoyaltyTransaction()
            {
                loyalty_id = requestInfo.loyalty_id,
                person_id = requestInfo.person_id,
                amount = -1 * (requestInfo.points_cost * requestInfo.quantity),
                issued_by = personID,
                issued_on = DateTime.Now,
                authorized_by = personID,
                authorized_on = DateTime.Now,
                company_id = requestInfo.company_id,
                transaction_type = (int)LoyaltyTransactionType.PointsRedemption
            });

            return 0;
        }

        /// <summary>
        /// Get user profile image
        /// </summary>
        /// <param name="personID">Internal Person Id</param>
        /// <param name="companyID">Iternal Company ID</param>
        public LoyaltyUserProfileImage GetUserProfileImage(int personID, int companyID)
        {
            return userAccRepo.GetUserProfileImage(personID);
        }

        /// <summary>
        /// Updates user profile image
        /// </summary>
        /// <param name="data">LoyaltyUserProfileImage POCO</param>
        public bool UpdateProfileImage(LoyaltyUserProfileImage data)
        {
            return userAccRepo.UpdateUserImage(data);
        }

        #region ATTRIBUTION

        /// <summary>
        /// This function commits and marks as commited all the uncommited bonus allocations.
        /// </summary>
        public bool CommitAttributions()
        {
            /// Get the attribution data uncomited so far
            var attributionList = GetAttributionToProccess();

            /// Loop to process the attributions
            foreach(var attrib in attributionList)
            {
                // Attributions are committed one at a time. If one throws, the loop stops: the
                // ones before it stay committed and the ones after it stay uncommitted until the
                // next run.
                CommitAttribution(attrib);
            }

            return true;
        }

        /// <summary>
        /// Returns List of attribution data thats are still not commited.
        /// </summary>
        /// <param name="companyID">Company ID</param>
        public List<LoyaltyPointsAttribution> GetAttributionToProccess(int companyID = 0)
        {
            // A companyID of 0 is the default and is passed straight through. CommitAttributions
            // relies on that default.
            return transactionRepo.GetUncommittedAttributions(companyID);
        }

        /// <summary>
        /// Commits a single attribution record
        /// </summary>
        /// <param name="data">Attribution record</param>
        public bool CommitAttribution(LoyaltyPointsAttribution data)
        {
            #region Validate data
            /// Get person ID
            int personID = userAccRepo.GetPersonIDByLoyaltyID(data.loyalty_id, data.company_id);

            // A personID below 1 means the loyalty ID did not resolve to a person. The attribution
            // is refused rather than credited to nobody.
            if(personID < 1)
            {
                throw new ApplicationException("Invalid loyalty transaction target person id." + "LoyaltyID: " + data.loyalty_id + ",CompanyID: " + data.company_id.ToString() + "" );
            }
            #endregion

            return transactionRepo.CommitAttribution(data, personID);
        }

        #endregion


        #region Loyalty User Registration

        /// <summary>
        /// It retrieves all the unprocced records for import to UsersTable.
        /// </summary>
        /// <param name="limit">Amount of records to retrieve.</param>
        public List<LoyaltyPersonRegistration> GetPendingRegistrations(int limit = 0)
        {
            return registrationRepo.GetPendingRegistrationRecords(limit);
        }

        /// <summary>
        /// This function retrieves all the pending registrations and register them for a new LoyaltyID or updating balance for an existing one.
        /// </summary>
        public void RegisterPendingUsers()
        {
            /// Tasks fetching limit
            int ltdFetch = 100;

            /// Get the List of Pending registrations
            List<LoyaltyPersonRegistration> data = this.GetPendingRegistrations(ltdFetch);

            int tmpPersonID = 0;
            if (data != null && data.Count > 0)
            {
                data.ForEach(r =>
                {
                    /// Check if user already exist
                    tmpPersonID = GetPersonIDByLoyaltyID(r.loyalty_id, r.company_id);
                    // A personID of 0 means no account uses this loyalty ID yet, so the
                    // registration can go ahead.
                    if (tmpPersonID == 0)
                    {
                        /// User does not exist and the registration can be proceeded.
                        registrationRepo.ProccessLoyaltyUserRegistration(r);
                    }
                    else
                    {
                        /// Another user already has this LoyaltyID so the registration can not be continued.
                        registrationRepo.UpdateLoyaltyRegistrationStatus(r.record_id, LoyaltyPersonRegistrationStatus.Error, "LoyaltyID already in use by an other user!");
                    }
                });
            }
        }

        /// <summary>
        /// Updates the registration process status for a record.
        /// </summary>
        /// <param name="recordID">Registration record ID</param>
        /// <param name="message">Related Message</param>
        public bool UpdateLoyaltyRegistrationStatus(int recordID, LoyaltyPersonRegistrationStatus newStatus, string message)
        {
            return registrationRepo.UpdateLoyaltyRegistrationStatus(recordID, newStatus, message);
        }

        #endregion

        #region LoyaltyRewardItems

        /// <summary>
        /// Add new or update a reward item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public LoyaltyRewardItem AddUpdateRewardItem(LoyaltyRewardItem item, int personID, int companyID)
        {
            if(item == null)
            {
                throw new ApplicationException("Parameter item can not be null!");
            }

            // A reward_item_id of 0 means a new item. create_user and company_id are set only on
            // insert. An update keeps the item's existing company_id and only records last_user.
            if(item.reward_item_id == 0)
            {
                item.create_user = personID;
                item.company_id = companyID;
                return rewardItemsRepo.Insert(item);
            }
            item.last_user = personID;
            return rewardItemsRepo.Update(item);
        }

        /// <summary>
        /// Add new or update reward items
        /// </summary>
        /// <param name="items"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public List<LoyaltyRewardItem> AddUpdateRewardItems(List<LoyaltyRewardItem> items, int personID, int companyID)
        {
            if (items == null)
            {
                throw new ApplicationException("Parameter items can not be null!");
            }

            List<LoyaltyRewardItem> rsltDataList = new List<LoyaltyRewardItem>();

            // The null check above means only the Count test matters here. An empty list returns
            // an empty result without any writes.
            if(items != null && items.Count > 0)
            {
                items.ForEach(i => {
                    rsltDataList.Add(AddUpdateRewardItem(i, personID, companyID));
                });
            }

            return rsltDataList;
        }

        /// <summary>
        /// Delete item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public bool DeleteRewardItem(LoyaltyRewardItem item, int personID, int companyID)
        {
            if (item == null)
            {
                throw new ApplicationException("Parameter item can not be null!");
            }
            
            item.last_user = personID;

            // An item that was never saved has nothing to delete, so the method reports success
            // without calling the repository.
            if (item.reward_item_id == 0)
            {
                return true;
            }
            
            rewardItemsRepo.Delete(item);
            return true;
        }

        /// <summary>
        /// Update image
        /// </summary>
        /// <param name="data"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        public LoyaltyRewardItemImage UpdateRewardItemImage(LoyaltyRewardItemImage data, int personID, int companyID)
        {
            // rewardItemImageRepo exists only when the constructor was given both file-database
            // arguments. Without them this call throws NullReferenceException.
            return rewardItemImageRepo.UpdateRewardItemImage(data, personID, companyID);
        }

        /// <summary>
        /// Returns the image for an item
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="companyID"></param>
        public LoyaltyRewardItemImage GetRewardItemImage(int itemID, int companyID)
        {
            var rsltObj = rewardItemImageRepo.GetRewardItemImageData(itemID, companyID);

            /// Return an empty
            if (rsltObj == null)
                return new LoyaltyRewardItemImage();
            else
                return rsltObj;
        }

        #endregion

        #region RewardRequests

        public List<LoyaltyRewardItemView> GetAvailableRewardItemsForRedemption(int companyID)
        {
            // companyID is an int, so the formatted SQL can only contain a number here.
            // Soft-deleted items are excluded, the same as in the reward item grid.
            string sqlStr = String.Format(@"SELECT *
											FROM loyalty_reward_item_view
											WHERE is_deleted=false AND company_id={0};", companyID);

            return rewardItemsViewRepo.QueryContext<LoyaltyRewardItemView>(sqlStr).ToList();
        }

        /// <summary>
        /// Sets amount alloed to quantity of items that can the user request.
        /// </summary>
        /// <param name="rewardItems">List of reward items</param>
        /// <param name="userTotalPoints">Decimal amount with the total points of the user.</param>
        public void UpdateAvailableRewardItems(List<LoyaltyRewardItemView> rewardItems, decimal userTotalPoints)
        {
            foreach (var item in rewardItems)
            {
                if (item.points_cost == 0)
                {
                    // A zero cost is treated as not requestable, and the item is skipped before
                    // any division by zero can happen.
                    item.allowed_quantity = 0;
                    continue;
                }
                // Math.Truncate rounds down here, giving whole items only. Example: 250 points
                // with a cost of 100 allows 2.
                item.allowed_quantity = (int)Math.Truncate(userTotalPoints / item.points_cost);

                if (item.allowed_quantity == 0)
                {
                    // The shortfall for one unit. Example: 60 points against a cost of 100 needs
                    // 40 more.
                    item.points_needed = item.points_cost - userTotalPoints;
                }
                else
                {
                    item.points_needed = 0;
                }
            }
        }

        /// <summary>
        /// Submit a reward request to the system for it's resolution.
        /// </summary>
        /// <param name="reward_item_id"></param>
        /// <param name="quantity"></param>
        /// <param name="loyalty_id"></param>
        /// <param name="company_id"></param>
        public int SubmitRewardRequest(int reward_item_id, int quantity, string loyalty_id, int company_id)
        {
            /// Get the internal personID
            int personID = userAccRepo.GetPersonIDByLoyaltyID(loyalty_id, company_id);

            /// Prepare data for insertion
            LoyaltyRewardRequest data = new LoyaltyRewardRequest();

            // personID is not checked here. An unknown loyalty ID is stored with whatever value
            // the lookup returns.
            data.company_id = company_id;
            data.loyalty_id = loyalty_id;
            data.person_id = personID;
            data.quantity = quantity;
            // New requests always start unresolved, so they appear in the pending folder.
            data.resolved = false;
            data.reward_item_id = reward_item_id;

            /// Insert
            this.rewardRequestRepo.Insert(data);

            return data.reward_request_id;
        }
        
        /// <summary>
        /// Returns the points needed for a reward request.
        /// </summary>
        /// <param name="reward_request_id"></param>
        public decimal GetRewardRequestPointsCost(int reward_request_id)
        {
            try
            {
                // Any failure, including a request or item that cannot be found, is caught and
                // returns 0. A caller cannot tell that apart from a request that really costs
                // nothing.
                LoyaltyRewardRequest request = this.rewardRequestRepo.Find(reward_request_id);
                LoyaltyRewardItem item = this.rewardItemsRepo.Find(request.reward_item_id);
                return item.points_cost * request.quantity;
            }
            catch
            {
                return 0;
            }
        }

        #endregion
    }
}
