/*
 * Wraps the CATGroup_C repository with the same shape as the group A service: its constructors
 * create or receive the repository, and each method hands one call on to it. Upsert, delete, title
 * lookup and dropdown calls log any exception via ErrorHandler and return null or 0.
 * SearchCATGroup forces company and not-deleted filters onto the request, turns the paging strings
 * into numbers, and returns the total pages, total records and the current page's rows. It catches
 * nothing, so parse and query errors propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using System.Dynamic;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class CATGroup_C_Service
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private CATGroup_C_Repository catGroupRepo { get; set; }
       
        /// <summary>
        /// Besides the repository, this overload creates a NotificationService on the files
        /// connection; the other constructors leave it null.
        /// </summary>
        public CATGroup_C_Service(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            catGroupRepo = new CATGroup_C_Repository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new Services.NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATGroup_C_Service(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            catGroupRepo = new CATGroup_C_Repository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// With an injected repository, the stored connection string and provider are never set.
        /// </summary>
        public CATGroup_C_Service(CATGroup_C_Repository questionGroupRepo)
        {
            catGroupRepo = questionGroupRepo;
        }

        /// <summary>
        /// Returns null after logging when the repository throws, so a null result means the save
        /// did not complete.
        /// </summary>
        public POCOs.CAT.CATGroup_CDetail UpsertquestionGroup(POCOs.CAT.CATGroup_CDetail data, int personID, int companyID)
        {
            try
            {
                return catGroupRepo.UpsertquestionGroup(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATGroup_C_Service:UpsertquestionGroup", "Company ID |" + companyID);
                return null;
            }
        }


        /// <summary>
        /// A thrown exception is logged with the group ID and mapped to 0, the same value the
        /// repository itself might return.
        /// </summary>
        public int DeletequestionGroup(int questionGroupId)
        {
            try
            {
                return catGroupRepo.DeletequestionGroup(questionGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATGroup_C_Service:DeletequestionGroup", "question Group ID : " + questionGroupId);
                return 0;
            }
        }

        public List<POCOs.CAT.CATGroup_C> IsExist_List(string title)
        {
            try
            {
                // Null is treated as an empty title. Doubling every single quote keeps a title
                // like "Ann's Group" inside the literal: title = 'Ann''s Group' and is_deleted =
                // false.
                return catGroupRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ").ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATGroup_C_Service:IsExist_List", "");
                return null;
            }
        }

        public List<POCOs.Generic_DropdownList> GetCATGroupList(int company_id)
        {
            try
            {
                return catGroupRepo.GetCATGroupList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLibraryBService:GetLibraryGroupList", "Company ID : " + company_id);
                return null;
            }

        }

        public object SearchCATGroup(PagingQuery Paging, int companyID)
        {
            string objStr = string.Empty;
            Object objQuestions = 0;
            dynamic objparam = new ExpandoObject();
            int totalCount = 0;
            // Mutates the caller's filter list; a PagingQuery passed in twice ends up with these
            // filters twice.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // Both page numbers are parsed with int.Parse and throw on bad input. Sort direction
            // is descending unless sortOrder is non-empty and not exactly "DESC", so "ASC" or
            // "desc" sort ascending.
            var pagerparam = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { OrderByColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false

            };
            if (Paging.filter.Count > 0)
            {
                // The ref arguments come back filled with the query parameters and where text that
                // both GetData and GetTotalCount then receive.
                CATFilterAndWhere.FiltersAndWhere(ref objparam, ref objStr, Paging);
                objQuestions =  catGroupRepo.GetData(objparam,objStr, pagingParams: pagerparam);
                totalCount = catGroupRepo.GetTotalCount(objparam,objStr, pagingParams: pagerparam);
            }
            else
            {
                totalCount = catGroupRepo.GetTotalCount(pagingParams: pagerparam);
                objQuestions = catGroupRepo.GetData(pagingParams: pagerparam).ToList();
            }
            // Pages are rounded up: 21 records with pageSize 10 give (21 + 9) / 10 = 3. A pageSize
            // of zero throws at this division.
            var result = new
            {
                totalpages = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalrecords = totalCount,
                currentpagerecords = objQuestions
            };

            return result;
        }

        /// <summary>
        /// Rejects any sort field holding a character other than a letter, digit, underscore or
        /// dot, returning "id" instead; "created_on" is kept, while "name;x" or an empty value
        /// becomes "id".
        /// </summary>
        private static string OrderByColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField) || !sortField.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.'))
                return "id";
            return sortField;
        }
    }
}
