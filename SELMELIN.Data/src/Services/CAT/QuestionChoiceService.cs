/*
 * Wraps the question-choice repository for the CAT area, so callers get upsert, delete, add,
 * lookup and paged search without handling exceptions themselves. Each method except the search
 * forwards its arguments to one repository call. If that call throws, the method logs the message
 * through ErrorHandler and returns null, 0 or false. The search adds company and not-deleted
 * filters to the caller's paging query, then builds a where clause and paging parameters from it.
 * It returns one page of items together with record and page counts.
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
	public class QuestionChoiceService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        
        private CATQuestionChoiceRepository questionRepo { get; set; }
        /// <summary>
        /// Builds the repository with "id" as its key column and also creates a notification
        /// service from the separate file-store connection settings.
        /// </summary>
        public QuestionChoiceService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            questionRepo = new CATQuestionChoiceRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Works like the four-argument form but leaves the notification service unset.
        /// </summary>
        public QuestionChoiceService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            questionRepo = new CATQuestionChoiceRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses a ready-made repository; the connection string and provider fields stay null on
        /// this path.
        /// </summary>
        public QuestionChoiceService(CATQuestionChoiceRepository questionRepo)
        {
            this.questionRepo = questionRepo;
        }

        /// <summary>
        /// Returns whatever the repository upsert returns, or null after logging if it throws; the
        /// company id goes into the log context.
        /// </summary>
        public SELMELIN.POCOs.CAT.CATQuestionChoiceDetail Upsertquestion(SELMELIN.POCOs.CAT.CATQuestionChoiceDetail data, int personID, int companyID)
        {
            try
            {
                return questionRepo.UpsertCATQuestionChoice(data, personID, companyID);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "Data:questionGroupService:UpsertquestionGroup", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Passes the id straight to the repository's choice delete and returns its integer result,
        /// or 0 after logging an exception.
        /// </summary>
        public int Deletequestion(int questionGroupId)
        {
            try
            {
                return questionRepo.DeleteCATQuestionChoice(questionGroupId);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:questionGroupService:DeletequestionGroup", "question Group ID : " + questionGroupId);
                return 0;
            }
        }
        public int DeleteCATQuestionChoiceByID(int choice_id)
        {
            try
            {
                return questionRepo.DeleteCATQuestionChoiceByID(choice_id);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:questionGroupService:DeleteCATQuestionChoiceByID", "choice_id : " + choice_id);
                return 0;
            }
        }
        /// <summary>
        /// Reports failure as false instead of letting the repository exception reach the caller.
        /// </summary>
        public bool AddQuestionChoice(SELMELIN.POCOs.CAT.CATQuestionChoice catquestion)
        {
            try
            {
                return questionRepo.AddQuestionChoice(catquestion);
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:questionGroupService:DeletequestionGroup", "");
                return false;
            }
        }
        public object Searchquestion(PagingQuery Paging, int companyID)
        {
            string sqlWhere = string.Empty;
            dynamic data = 0;
            dynamic whereClauseObject = new ExpandoObject();
            var totalPage = 0;
            // Adds the company and is_deleted conditions to the caller's own filter list, so the
            // PagingQuery object passed in is changed in place.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", "")); 
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // pageIndex and pageSize go through int.Parse, so a missing or non-numeric value
            // throws here without being caught. A null or empty sortOrder, or exactly "DESC",
            // sorts descending; any other text, including lowercase "desc", sorts ascending.
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<String> { OrderByColumn(Paging.sortField) },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 1 ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills both the SQL where text and the parameter object through
                // ref. The same pair is then used for the page query and the count query, so the
                // two match.
                CATFilterAndWhere.FiltersAndWhere(ref whereClauseObject, ref sqlWhere, Paging);                
                data = questionRepo.GetData(whereClauseObject, sqlWhere, pagingParams: pagingParams);
                totalPage = questionRepo.GetTotalCount(whereClauseObject, sqlWhere, pagingParams: pagingParams);
            }
            else
            {
                totalPage = questionRepo.GetTotalCount(null, pagingParams);
                data = questionRepo.GetData(null, pagingParams).ToList();
            }
            // The page count is a ceiling division: 45 records with pageSize 10 gives (45 + 9) /
            // 10 = 5, and 0 records gives 0. A pageSize of 0 throws DivideByZeroException here.
            return new { total_pages = (totalPage + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), total_records = totalPage, items = data };
        }

        /// <summary>
        /// Keeps a sort field only if it is one identifier or two identifiers joined by a dot, such
        /// as "title" or "q.title". Anything else, such as "title desc", "a.b.c" or an empty value,
        /// becomes "id".
        /// </summary>
        private static string OrderByColumn(string sortField)
        {
            return !string.IsNullOrEmpty(sortField) && Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$") ? sortField : "id";
        }

        /// <summary>
        /// Turns the repository result for the given id into a list, or returns null after logging,
        /// so callers should check for null before iterating.
        /// </summary>
        public List<CATQuestionChoice> Get_CAT_QuestionChoice(int id)
        {
            try
            {
                return questionRepo.Get_CAT_QuestionChoice(id).ToList();
            }
            catch (Exception excp)
            {
                ErrorHandler.ErrorLog(excp.Message, "SELMELIN.Data.Services:GoogleReviewsService:Get_CAT_QuestionChoice", "");
                return null;
            }
        }
    }
}
