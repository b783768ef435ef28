/*
 * Serves CAT groups. Upsert and delete pass straight to CATGroupRepository, logging any exception
 * and returning null or 0. SearchCATGroup limits a paged query to one company's non-deleted
 * groups, applies the caller's filters and a checked sort column, and returns an anonymous object
 * with the page count, row count and page data.
 */
using BTInfra.Data;
using Npgsql;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class CATGroupService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private CATGroupRepository catGroupRepo { get; set; }

        public CATGroupService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            catGroupRepo = new CATGroupRepository(dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATGroupService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            catGroupRepo = new CATGroupRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Connection fields and the notification service stay null with this constructor.
        /// </summary>
        public CATGroupService(CATGroupRepository questionGroupRepo)
        {
            this.catGroupRepo = questionGroupRepo;
        }

        public CATGroupDetail UpsertquestionGroup(CATGroupDetail data, int personID, int companyID)
        {
            try
            {
                // Errors are logged with the company id and null is returned, so callers must
                // check for null.
                return catGroupRepo.UpsertquestionGroup(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:questionGroupService:UpsertquestionGroup", "Company ID |" + companyID);
                return null;
            }
        }

        public int DeletequestionGroup(int questionGroupId)
        {
            try
            {
                // Returns the repository's result, or 0 when deletion throws.
                return catGroupRepo.DeletequestionGroup(questionGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:questionGroupService:DeletequestionGroup", "question Group ID : " + questionGroupId);
                return 0;
            }
        }

        /// <summary>
        /// Gets a PagedList
        /// </summary>
        /// <param name="Paging">the fetch query</param>
        /// <remarks>Returns a PagedList with data based on paging parameters and filters specified</remarks>         
        public dynamic SearchCATGroup(PagingQuery Paging, int companyID)
        {
            string where = string.Empty;
            object data = 0;
            dynamic expando = new ExpandoObject();
            int rowCount = 0;

            //Filter based on Comapny ID
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // pageIndex and pageSize are parsed with Int32.Parse, so non-numeric text throws out
            // of the method. orderByDesc is true when sortOrder is empty or exactly "DESC"
            // (case-sensitive), so an empty sortOrder sorts descending and "desc" sorts ascending.
            var pagingParams = new PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { ResolveSortColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC" ? true : false)
            };
            if (Paging.filter.Count > 0)
            {
                // CATFilterAndWhere builds the where clause and its parameter object from the
                // filters. Data and count use the same clause, so rowCount matches the filtered
                // data.
                CATFilterAndWhere.FiltersAndWhere(ref expando, ref where, Paging);
                data = catGroupRepo.GetData(expando, where, pagingParams: pagingParams);
                rowCount = catGroupRepo.GetTotalCount(expando, where, pagingParams: pagingParams);

            }
            else
            {
                rowCount = catGroupRepo.GetTotalCount(pagingParams: pagingParams);
                data = catGroupRepo.GetData(pagingParams: pagingParams).ToList();
            }
            return new
            {
                pageCount = (rowCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                rowCount = rowCount,
                resultData = data
            };

        }

        /// <summary>
        /// Maps sortField to a CATGroupDetail property name, ignoring case, so only real property
        /// names are used to order the query. An empty or unknown field falls back to "id".
        /// </summary>
        private static string ResolveSortColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField))
            {
                return "id";
            }
            var property = typeof(CATGroupDetail).GetProperties()
                .FirstOrDefault(p => string.Equals(p.Name, sortField, StringComparison.OrdinalIgnoreCase));
            return property != null ? property.Name : "id";
        }
    }
}
