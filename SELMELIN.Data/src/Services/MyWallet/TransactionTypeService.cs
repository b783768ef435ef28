/*
 * Wraps a TransactionTypeRepository. Upsert, delete and single-record lookups by id or name pass
 * through to it, catching any exception, logging ex.Message with ErrorHandler.ErrorLog and
 * returning null or 0. SearchTransactionType runs the same paged search as the smart control rule
 * service, without the date rewriting: it appends company and not-deleted filters, builds
 * PagingParams from the query strings, then fetches one page and the total count. It returns an
 * anonymous object holding the page count, the total and the rows. The lookups skip the repository
 * when the id is not positive or the name is empty.
 */
using System;
using SELMELIN.Data.Repositories.Classes.MyWallet;
using SELMELIN.POCOs.MyWallet;

using System.Collections.Generic;
using SELMELIN.POCOs;
using System.Linq;
using System.Dynamic;
using System.Text.RegularExpressions;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet
{
    public class TransactionTypeService
    {
        #region Connection Variables

        /// <summary>
        /// Set only by the connection-string constructors to build the repository; left null when a
        /// repository is passed in.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        #endregion

        #region Notifications DataService Object
        /// <summary>
        /// Created only by the four-argument constructor from the second connection pair.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        #endregion

        #region RepositoryObject
        private TransactionTypeRepository transactionTypeRepo { get; set; }
        #endregion

        #region Constructor
        public TransactionTypeService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            transactionTypeRepo = new TransactionTypeRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public TransactionTypeService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            transactionTypeRepo = new TransactionTypeRepository(dbconnstr, dbprovider, "id");
        }


        /// <summary>
        /// Takes the given repository as is, leaving the connection fields and the notification
        /// service null.
        /// </summary>
        public TransactionTypeService(Repositories.Classes.MyWallet.TransactionTypeRepository transactionTypeRepo)
        {
            this.transactionTypeRepo = transactionTypeRepo;
        }
        #endregion

        #region Services

        /// <summary>
        /// Null means the repository threw and the error was logged.
        /// </summary>
        public TransactionTypeDetail UpsertTransactionType(TransactionTypeDetail data, int personID, int companyID)
        {
            try
            {
                return transactionTypeRepo.UpsertTransactionType(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data: TransactionTypeService:UpsertTransactionType", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Returns 0 after a logged failure, otherwise the repository's value.
        /// </summary>
        public int DeleteTransactionType(int id)
        {
            try
            {
                return transactionTypeRepo.DeleteTransactionType(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: TransactionTypeService:DeleteTransactionType", "ID : " + id);
                return 0;
            }
        }
        /// <summary>
        /// There is no try/catch here, so bad paging numbers reach the caller; each call appends
        /// the two filters to the caller's list.
        /// </summary>
        public object SearchTransactionType(PagingQuery Paging, int companyID)
        {
            String filterStr = string.Empty;
            object Resultdata = 0;
            dynamic Filterdata = new ExpandoObject();
            int TotalCount = 0;
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // orderByDesc is true for a null, empty or exactly "DESC" sortOrder and false for
            // anything else, including "ASC" and "desc".
            var pagingParams = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderByColumn(Paging.sortField) },
                orderByDesc = ((string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC") ? 1 : 0) == 0) ? false : true,
            };
            if (Paging.filter.Count > 0)
            {
                Services.CAT.CATFilterAndWhere.FiltersAndWhere(ref Filterdata, ref filterStr, Paging);
                Resultdata = transactionTypeRepo.GetData(Filterdata, filterStr, pagingParams: pagingParams);
                TotalCount = transactionTypeRepo.GetTotalCount(Filterdata, filterStr, pagingParams: pagingParams);
            }
            else
            {
                TotalCount = transactionTypeRepo.GetTotalCount(null, pagingParams);
                Resultdata = transactionTypeRepo.GetData(null, pagingParams).ToList();
            }
            // Rounds up: 0 rows give 0 pages, and 11 rows at pageSize 5 give (11 + 4) / 5 = 3
            // pages; a pageSize of 0 throws.
            int Count = (TotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new { noofpages = Count, totalcount = TotalCount, data = Resultdata };
        }

        /// <summary>
        /// Falls back to "id" unless sortField is a single identifier or one dotted pair such as
        /// "t.name", so text with spaces or operators never reaches orderByColumns.
        /// </summary>
        private static string OrderByColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField) || !Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$"))
            {
                return "id";
            }
            return sortField;
        }

        #endregion

        public TransactionTypeDetail GetTransactionType(int id, int companyID)
        {
            try
            {
                TransactionTypeDetail category = new TransactionTypeDetail();
                // Ids of 0 or below return null without touching the repository, the same value a
                // logged exception returns, so callers cannot tell the two apart.
                if (id > 0)
                {
                    return transactionTypeRepo.GetTransactionType(id, companyID);                    
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.TransactionTypeService:GetTransactionType", "id: " + id);

                return null;
            }
        }
        public TransactionTypeDetail GetTransactionTypeByName(string name, int companyID)
        {
            try
            {
                TransactionTypeDetail category = new TransactionTypeDetail();
                // Null or empty names return null without a query; any other name, including one
                // made only of whitespace, goes to the repository as given.
                if (!string.IsNullOrEmpty(name))
                {
                    return transactionTypeRepo.GetTransactionTypeByName(name, companyID);                    
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.TransactionTypeService:GetTransactionTypeByName", "companyID: " + companyID);

                return null;
            }
        }        
    }
}
