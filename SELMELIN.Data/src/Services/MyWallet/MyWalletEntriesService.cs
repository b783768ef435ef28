/*
 * Wraps the wallet entries and targets repositories in a service layer where each method forwards
 * to a repository call, and most catch any exception, log it through ErrorHandler.ErrorLog with a
 * context string and return null or 0 instead of throwing. SearchMyWalletEntries turns a caller's
 * PagingQuery into company-scoped filters, paging and sort settings and a where clause built by
 * CATFilterAndWhere, then returns one page of rows with counts. GetEntries uses both repositories,
 * loading an entry and then attaching the targets fetched with the same id and company.
 */
using BTInfra.Data;
using Newtonsoft.Json;
using SELMELIN.Data.Repositories.Classes.MyWallet;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet
{
    public class MyWalletEntriesService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MyWalletEntriesRepository mywalletEntriesRepo { get; set; }
        private MyWalletTargetsRepository targetRepo { get; set; }
        #region Ctor

        /// <summary>
        /// Both repositories share the main connection and use "id" as key column, while the
        /// notification service gets its own connection string and provider.
        /// </summary>
        public MyWalletEntriesService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            mywalletEntriesRepo = new MyWalletEntriesRepository(dbconnstr, dbprovider, "id");
            targetRepo = new MyWalletTargetsRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Same setup without a notification service, so notificationsSrv stays null on this path.
        /// </summary>
        public MyWalletEntriesService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            mywalletEntriesRepo = new MyWalletEntriesRepository(dbconnstr, dbprovider, "id");
            targetRepo = new MyWalletTargetsRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Uses the given repositories as they are; dbconnstr and dbprovider stay null here.
        /// </summary>
        public MyWalletEntriesService(MyWalletEntriesRepository mywalletEntriesRepo, MyWalletTargetsRepository targetRepo)
        {
            this.mywalletEntriesRepo = mywalletEntriesRepo;
            this.targetRepo = targetRepo;
        }

        #endregion
        /// <summary>
        /// Upsert MyWallet Entries
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public MyWalletEntriesDetail UpsertMywalletEntries(MyWalletEntriesDetail data, int personID, int companyID)
        {
            // Returns the repository's saved detail; on any exception it logs the company id and
            // returns null, so callers must read null as failure.
            try
            {
                return mywalletEntriesRepo.UpsertMywalletEntries(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data: MyWalletEntriesService:UpsertMywalletEntries", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Delete MyWallet Entries
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteMyWalletEntries(int id)
        {
            // A result of 0 comes both from the repository itself and from a caught exception, so
            // the two cannot be told apart here.
            try
            {
                return mywalletEntriesRepo.DeleteMyWalletEntries(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: MyWalletEntriesService:DeleteMyWalletEntries", "ID : " + id);
                return 0;
            }
        }


        /// <summary>
        /// Update MyWallet Entries Status
        /// </summary>
        /// <param name="id"></param>
        /// <param name="Status_id"></param>
        /// <returns></returns>
        public int UpdateMyWalletEntriesStatus(int id, int Status_id)
        {
            // Same pattern as delete: the repository's count is passed through and 0 is returned
            // after a logged exception.
            try
            {
                return mywalletEntriesRepo.UpdateMyWalletEntriesStatus(id, Status_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: MyWalletEntriesService:UpdateMyWalletEntriesStatus", "ID : " + id);
                return 0;
            }
        }



        /// <summary>
        /// IsExist - List Based
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public List<MyWalletEntries> IsExist_List(string title)
        {
            try
            {
                // The ExpandoObject carries the value bound to @title in the where clause below.
                dynamic titleParams = new ExpandoObject();
                titleParams.title = title;
                // Soft-deleted rows are excluded and no paging is applied; the cast gives the null
                // argument a type so overload binding can choose the PagingParams<string>
                // parameter.
                IEnumerable<MyWalletEntries> rows = mywalletEntriesRepo.GetData(titleParams, "title = @title and is_deleted = false ", pagingParams: (PagingParams<string>)null);
                // Returns an empty list when no title matches and null only after a logged
                // exception.
                return rows.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: MyWalletEntriesService:IsExist_List", "");
                return null;
            }

        }

        /// <summary>
        /// Search
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public dynamic SearchMyWalletEntries(PagingQuery Paging, int companyID)
        {
            var whereCond = string.Empty;
            dynamic searchList = 0;
            dynamic paramExpando = new ExpandoObject();
            var totalCounts = 0;
            string filtertype = string.Empty;
            string amount = string.Empty;
            string filterid = string.Empty;
            // First pass only records the amount value and the parameter_id value; the amount node
            // is rewritten further down once the comparison is known.
            if (Paging.filter.Count > 0)
            {
                for (int i = 0; i < Paging.filter.Count; i++)
                {
                    if (Paging.filter[i].key == "amount")
                    {
                        amount = Paging.filter[i].value;
                    }
                    // The parameter_id value selects the comparison operator applied to amount.
                    if (Paging.filter[i].key == "parameter_id")
                    {
                        filtertype = Paging.filter[i].key;
                        filterid = Paging.filter[i].value;
                    }
                }
                // These nodes are appended to the caller's own filter list, so the passed
                // PagingQuery is changed and every search is limited to the caller's company and
                // rows not marked deleted.
                Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));
                Paging.filter.Add(new FilterNode("false", "is_deleted", "equals"));

                // Rewriting happens only when both an amount and a parameter_id were supplied;
                // otherwise the amount node goes to the where builder unchanged.
                if (amount != string.Empty && filtertype == "parameter_id")
                {

                    // Drops the caller's amount node so the one added below, with its chosen
                    // operator, takes its place.
                    for (int i = 0; i < Paging.filter.Count; i++)
                    {
                        if (Paging.filter[i].key == "amount")
                        {
                            Paging.filter.RemoveAt(i);
                        }
                    }
                    // Ids 1 to 5 map to equals, >, >=, < and <=; for example amount "100" with
                    // parameter_id "3" becomes amount >= 100. Any other id leaves no amount
                    // condition at all.
                    if (filterid == "1")
                    {
                        Paging.filter.Add(new FilterNode(amount, "amount", "equals"));
                    }
                    else if (filterid == "2")
                    {
                        Paging.filter.Add(new FilterNode(amount, "amount", ">"));
                    }
                    else if (filterid == "3")
                    {
                        Paging.filter.Add(new FilterNode(amount, "amount", ">="));
                    }
                    else if (filterid == "4")
                    {
                        Paging.filter.Add(new FilterNode(amount, "amount", "<"));
                    }
                    else if (filterid == "5")
                    {
                        Paging.filter.Add(new FilterNode(amount, "amount", "<="));
                    }
                }
            }
            else
            {
                // With no caller filters the same two scoping nodes are still added.
                Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));
                Paging.filter.Add(new FilterNode("false", "is_deleted", "equals"));
            }

            // int.Parse throws on a non-numeric pageIndex or pageSize and this method has no
            // catch, so the exception reaches the caller. Sort order is descending when sortOrder
            // is null, empty or exactly "DESC", and ascending for any other value such as "ASC" or
            // "desc".
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderByColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills paramExpando and whereCond by ref from the filter nodes,
                // and the same pair drives both the page query and the count so they agree.
                CATFilterAndWhere.FiltersAndWhere(ref paramExpando, ref whereCond, Paging);
                searchList = mywalletEntriesRepo.GetData(paramExpando, whereCond, pagingParams: pagingParams);
                totalCounts = mywalletEntriesRepo.GetTotalCount(paramExpando, whereCond, pagingParams: pagingParams);
            }
            else
            {
                totalCounts = mywalletEntriesRepo.GetTotalCount(pagingParams: pagingParams);
                searchList = mywalletEntriesRepo.GetData(pagingParams: pagingParams).ToList();
            }


            // totalrecords is the page count by ceiling division: 45 rows with pageSize 10 gives
            // (45 + 9) / 10 = 5, and 0 rows gives 0. A pageSize of 0 throws DivideByZeroException
            // here.
            return new
            {
                totalrecords = ((totalCounts) + (int.Parse(Paging.pageSize)) - 1) / (int.Parse(Paging.pageSize)),
                totalCounts = totalCounts,
                getList = searchList
            };
        }

        /// <summary>
        /// Any sort field that is empty or not a plain identifier of letters, digits and
        /// underscores not starting with a digit falls back to "id"; "amount" passes, "amount desc"
        /// does not.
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
        /// Get Entries
        /// </summary>
        /// <param name="id"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public MyWalletEntriesDetail GetEntries(int id, int companyID)
        {
            try
            {
                // Ids of 0 or below return null without a query.
                if (id > 0)
                {
                    var entryData = mywalletEntriesRepo.GetEntries(id, companyID);
                    // Targets are fetched with the entry id; if no entry was found, this
                    // assignment throws, and the catch below logs it and returns null.
                    entryData.target = targetRepo.GetTargets(id, companyID);
                    return entryData;
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.MyWalletEntriesService:QuestionService:GetEntries", "id: " + id);
                return null;
            }
        }

        public List<MyWalletEntriesDetail> GetMyWalletBalance(int Personid, int companyID)
        {
            try
            {
                // A person id of 0 or below returns null without a query, which matches the
                // exception result.
                if (Personid > 0)
                {
                    return mywalletEntriesRepo.GetMyWalletBalance(Personid, companyID);
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.MyWalletEntriesService:GetMyWalletBalance", "Personid: " + Personid);
                return null;
            }
        }


    }
}
