/*
 * Gives question-group create, update, delete, dropdown listing, title lookup and paged search on
 * top of a single group repository. Most methods make one repository call and turn any exception
 * into a log entry plus null or 0. The title lookup builds its own filter text with quotes
 * escaped. The search scopes the caller's paging query to one company and to rows not marked
 * deleted, then converts it into a where clause and paging parameters. It returns the page with
 * total records and a page count rounded up.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
	public class QuestionGroupService
    {

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        
        private QuestionGroupRepository questionGroupRepo { get; set; }
        private LibraryGroupRepository libraryGroupRepo { get; set; }
        /// <summary>
        /// Creates the group repository keyed on "id" and a notification service built from the
        /// file-store connection settings.
        /// </summary>
        public QuestionGroupService(string dbConnString, String DbProvider, String dbConnStringFiles, String dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            questionGroupRepo = new QuestionGroupRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Creates only the group repository, with no notification service.
        /// </summary>
        public QuestionGroupService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            questionGroupRepo = new QuestionGroupRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Accepts an existing repository; connection fields remain null.
        /// </summary>
        public QuestionGroupService(QuestionGroupRepository questionGroupRepo)
        {
            this.questionGroupRepo = questionGroupRepo; 
        }

        public QuestionGroupDetail UpsertquestionGroup(QuestionGroupDetail data, int personID, int companyID)
        {
            try
            {
                return questionGroupRepo.UpsertquestionGroup(data, personID, companyID);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "Data:questionGroupService:UpsertquestionGroup", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Both the group id and the integer title argument go to the repository unchanged; 0 comes
        /// back after logging any exception.
        /// </summary>
        public int DeletequestionGroup(int questionGroupId, int title)
        {
            try
            {
                return questionGroupRepo.DeletequestionGroup(questionGroupId, title);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:questionGroupService:DeletequestionGroup", "question Group ID : " + questionGroupId);
                return 0;
            }
        }
        /// <summary>
        /// Returns the repository's dropdown items for one company, or null on failure.
        /// </summary>
        public List<Generic_DropdownList> GetquestionGroupList(int company_id)
        {
            try
            {
                return questionGroupRepo.GetquestionGroupList(company_id);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:questionGroupService:GetquestionGroupList", "Company ID : " + company_id);
                return null;
            }
        }
        public List<QuestionGroup> IsExist_List(string title)
        {
            try
            {
                // Doubles single quotes in the title, so O'Neil becomes title = 'O''Neil', and
                // treats a null title as empty. No is_deleted condition is added here, so rows
                // marked deleted with that title are returned as well.
                return questionGroupRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' ", null).ToList();
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:GoogleReviewsService:GetReviewData", "");
                return null;
            }

        }
        /// <summary>
        /// Passes through a plain or dotted identifier as the sort column; "title" stays "title",
        /// while "title; x" or null becomes "id".
        /// </summary>
        private static string OrderByColumn(string sortField)
        {
            return !string.IsNullOrEmpty(sortField) && Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$") ? sortField : "id";
        }
        public object SearchquestionGroup(PagingQuery Paging, int companyID)
        {
            string sqlWhere = string.Empty;
            dynamic data = 0;
            dynamic whereClauseObject = new ExpandoObject();
            var totalPage = 0;
            // Adds to the caller's filter list in place, so the passed PagingQuery carries these
            // two extra conditions afterward.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // int.Parse throws on a non-numeric page index or size. Descending order is used when
            // sortOrder is empty or exactly "DESC"; "ASC" or "desc" give ascending.
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<String> { OrderByColumn(Paging.sortField) },
                orderByDesc =(string.IsNullOrEmpty(Paging.sortOrder)?1 : (Paging.sortOrder  == "DESC" ? 1 : 0) ) ==1? true:false
            };
   
            if (Paging.filter.Count > 0)
            {
                // The where text and its parameter object come back through ref and are shared by
                // the data and count queries, keeping the totals consistent with the items.
                CATFilterAndWhere.FiltersAndWhere(ref whereClauseObject, ref sqlWhere, Paging);
                data = questionGroupRepo.GetData(whereClauseObject, sqlWhere, pagingParams: pagingParams);
                totalPage = questionGroupRepo.GetTotalCount(whereClauseObject, sqlWhere, pagingParams: pagingParams);
            }
            else
            {
                totalPage = questionGroupRepo.GetTotalCount(null, pagingParams);
                data = questionGroupRepo.GetData(null, pagingParams).ToList();
            }
            // Rounds up: 21 records at pageSize 10 gives (21 + 9) / 10 = 3 pages. A pageSize of 0
            // raises DivideByZeroException.
            return new { total_pages = (totalPage + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), total_records = totalPage, items = data };
        }
    }
}
