/*
 * Service over the targets repository for upserting, deleting, searching, listing and reordering
 * targets of wallet entries. Upsert, delete and reorder catch exceptions, log them through
 * ErrorHandler.ErrorLog and return null, 0 or false, while search and GetTargets let exceptions
 * reach the caller. Search scopes the caller's PagingQuery to the company and non-deleted rows
 * before CATFilterAndWhere builds the where clause, then returns a page with counts. UpdateOrder
 * swaps a target with its neighbour by rewriting both order numbers from their positions in the
 * entry's list sorted by order_no.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.MyWallet;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet
{
    public class MyWalletEntriesTargetsService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private MyWalletTargetsRepository targetRepo { get; set; }
        #region Ctor

        /// <summary>
        /// The repository uses the main connection with "id" as key, while notifications get their
        /// own connection string and provider.
        /// </summary>
        public MyWalletEntriesTargetsService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            targetRepo = new MyWalletTargetsRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Without file connection details notificationsSrv stays null.
        /// </summary>
        public MyWalletEntriesTargetsService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            targetRepo = new MyWalletTargetsRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Takes the repository as given under the parameter name questionGroupRepo; the connection
        /// fields stay null.
        /// </summary>
        public MyWalletEntriesTargetsService(MyWalletTargetsRepository questionGroupRepo)
        {
            this.targetRepo = questionGroupRepo;
        }

        #endregion
        /// <summary>
        /// Upsert MyWallet Entries Targets
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public MyWalletEntriesTargetsDetail UpsertMyWalletEntriesTargets(MyWalletEntriesTargetsDetail data, int personID, int companyID)
        {
            try
            {
                // Any exception is logged with the company id and turned into a null result.
                return targetRepo.UpsertMyWalletEntriesTargets(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data: MyWalletEntriesTargetsService:UpsertMyWalletEntriesTargets", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Delete MyWallet Entries Targets
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteMyWalletEntriesTargets(int id)
        {
            try
            {
                // 0 is returned both for a repository result of 0 and after a logged exception.
                return targetRepo.DeleteMyWalletEntriesTargets(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: MyWalletEntriesTargetsService:DeleteMyWalletEntriesTargets", "ID : " + id);
                return 0;
            }
        }

        /// <summary>
        /// Search
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public dynamic SearchMyWalletEntriesTargets(PagingQuery Paging, int companyID)
        {
            var whereCond = string.Empty;
            dynamic searchList = 0;
            dynamic paramExpando = new ExpandoObject();
            var totalCounts = 0;
            // These two nodes are added to the caller's list, so the passed PagingQuery is changed
            // and results stay within the company and exclude deleted rows.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals"));
            // Non-numeric page values make int.Parse throw out of this method. Sort is descending
            // for a null, empty or exact "DESC" sortOrder and ascending for anything else.
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderByColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // whereCond and paramExpando are built once and shared by the page query and the
                // count.
                CATFilterAndWhere.FiltersAndWhere(ref paramExpando, ref whereCond, Paging);
                searchList = targetRepo.GetData(paramExpando, whereCond, pagingParams: pagingParams);
                totalCounts = targetRepo.GetTotalCount(paramExpando, whereCond, pagingParams: pagingParams);
            }
            else
            {
                totalCounts = targetRepo.GetTotalCount(pagingParams: pagingParams);
                searchList = targetRepo.GetData(pagingParams: pagingParams).ToList();
            }


            // Ceiling division gives the page count: 21 rows at pageSize 10 give (21 + 9) / 10 =
            // 3.
            return new
            {
                totalrecords = ((totalCounts) + (int.Parse(Paging.pageSize)) - 1) / (int.Parse(Paging.pageSize)),
                totalCounts = totalCounts,
                getList = searchList
            };
        }

        /// <summary>
        /// Names that are not a plain identifier, or are empty, fall back to sorting by "id".
        /// </summary>
        private static string OrderByColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField) || !Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                return "id";
            }
            return sortField;
        }

        /// <summary>
        /// Get All Targets
        /// </summary>
        /// <returns></returns>
        public List<MyWalletEntriesTargetsDetail> GetTargets(string username, int type)
        {
            // No catch here, so repository exceptions go straight to the caller.
            return targetRepo.GetTargets(username, type);
        }

        public bool UpdateOrder(int id, string movement, int mywallet_entries_id)
        {
            try
            {
                // An unknown id leaves record null, and the next line then throws into the catch,
                // which returns false.
                var record = targetRepo.GetData("id = " + id).FirstOrDefault();
                MyWalletEntriesTargetsDetail activeRecord = new MyWalletEntriesTargetsDetail();
                MyWalletEntriesTargetsDetail sourceRecord = new MyWalletEntriesTargetsDetail();

                // All targets of the same entry in ascending order_no; positions in this list, not
                // stored order numbers, decide the new values.
                var records = targetRepo.GetAll(record.mywallet_entries_id, "order_no", "ASC");
                activeRecord = records.Where(x => x.id == id).FirstOrDefault();

                var sourceIndex = records.IndexOf(activeRecord);
                var targetIndex = 0;

                // "UP" takes the previous item and "DOWN" the next; moving the first item up or
                // the last down indexes outside the list, which throws and ends in a false result.
                if (movement == "UP")
                {
                    sourceRecord = records[sourceIndex - 1];
                    targetIndex = sourceIndex - 1;
                }
                else if (movement == "DOWN")
                {
                    sourceRecord = records[sourceIndex + 1];
                    targetIndex = sourceIndex + 1;
                }
                // Order numbers are 1-based positions: in [A, B, C], moving C up gives C order 2
                // and B order 3.
                targetRepo.UpdateOrder(activeRecord.id, (targetIndex + 1));
                targetRepo.UpdateOrder(sourceRecord.id, (sourceIndex + 1));

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletEntriesTargetsService:UpdateOrder", "ID |" + id);
                return false;
            }
        }



    }
}
