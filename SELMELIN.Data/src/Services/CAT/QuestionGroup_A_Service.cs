/*
 * Provides upsert, delete, company dropdown, title lookup and paged search for the A-variant
 * question groups through one repository. Single-call methods catch any exception, log it with a
 * QuestionGroupAService label and return null or 0. The title lookup builds a quoted filter that
 * also excludes rows marked deleted. The search restricts the caller's paging query to the given
 * company and to rows not marked deleted, builds the where clause and paging settings, and returns
 * items with record and page totals.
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
	public class QuestionGroup_A_Service
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        
        private QuestionGroup_A_Repository questionGroupRepo { get; set; }
        /// <summary>
        /// Sets up the A-variant repository with "id" as key and a notification service from the
        /// file-store connection.
        /// </summary>
        public QuestionGroup_A_Service(string dbConnString, String DbProvider, String dbConnStringFiles, String dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            questionGroupRepo = new QuestionGroup_A_Repository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Sets up only the repository.
        /// </summary>
        public QuestionGroup_A_Service(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            questionGroupRepo = new QuestionGroup_A_Repository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Stores a supplied repository; connection fields stay null.
        /// </summary>
        public QuestionGroup_A_Service(QuestionGroup_A_Repository questionGroupRepo)
        {
            this.questionGroupRepo = questionGroupRepo;
        }

        /// <summary>
        /// Returns the repository's upserted detail, or null after logging with the company id.
        /// </summary>
        public CATQuestionGroup_ADetail UpsertquestionGroup(CATQuestionGroup_ADetail data, int personID, int companyID)
        {
            try
            {
                return questionGroupRepo.UpsertquestionGroup(data, personID, companyID);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "Data:QuestionGroupAService:UpsertquestionGroup", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Forwards the id to the repository delete and returns its count-like result, or 0 on
        /// exception.
        /// </summary>
        public int DeletequestionGroup(int Id)
        {
            try
            {
                return questionGroupRepo.DeletequestionGroup(Id);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:QuestionGroupAService:DeletequestionGroup", "ID : " + Id);
                return 0;
            }
        }
        /// <summary>
        /// Yields the company's dropdown entries or null after a logged failure.
        /// </summary>
        public List<Generic_DropdownList> GetquestionGroupList(int company_id)
        {
            try
            {
                return questionGroupRepo.GetquestionGroupList(company_id);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:QuestionGroupAService:GetquestionGroupList", "Company ID : " + company_id);
                return null;
            }
        }
        public List<QuestionGroup_A> IsExist_List(string title)
        {
            try
            {
                // Escapes single quotes by doubling them, so it's becomes 'it''s', and maps a null
                // title to an empty string. Adding is_deleted = false limits the match to rows not
                // marked deleted.
                return questionGroupRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false", null).ToList();
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:QuestionGroupAService:IsExist_List", "");
                return null;
            }

        }
        /// <summary>
        /// Uses the sort field only when it matches one identifier or a dotted pair; "name" is
        /// kept, while "name asc" or "" falls back to "id".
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
            // These two filters are appended to the caller's PagingQuery, changing that object for
            // any later use.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // A non-numeric pageIndex or pageSize makes int.Parse throw. A null or empty
            // sortOrder, or exactly "DESC", means descending; any other value means ascending.
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<String> { OrderByColumn(Paging.sortField) },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 1 ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere writes the SQL text and the parameter object through ref, and
                // both queries reuse them so the count matches the filtered items.
                CATFilterAndWhere.FiltersAndWhere(ref whereClauseObject, ref sqlWhere, Paging);
                data = questionGroupRepo.GetData(whereClauseObject, sqlWhere, pagingParams: pagingParams);
                totalPage = questionGroupRepo.GetTotalCount(whereClauseObject, sqlWhere, pagingParams: pagingParams);
            }
            else
            {
                totalPage = questionGroupRepo.GetTotalCount(null, pagingParams);
                data = questionGroupRepo.GetData(null, pagingParams).ToList();
            }
            // Ceiling division: 30 records with pageSize 10 gives (30 + 9) / 10 = 3, and 31
            // records gives 4. A pageSize of 0 throws DivideByZeroException.
            return new { total_pages = (totalPage + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), total_records = totalPage, items = data };
        }
    }
}
