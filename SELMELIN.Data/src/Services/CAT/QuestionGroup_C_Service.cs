/*
 * Provides CRUD-style access to question groups held by a QuestionGroup_C_Repository, plus a paged
 * search. Upsert, delete, list and title lookup each forward to the repository inside a try/catch
 * that logs the exception message with a label and returns null, or 0 for delete. Search forces
 * two extra conditions onto the caller's filters, one for the company and one excluding deleted
 * rows, then queries a page and a total count through the same where clause. State is only what
 * the constructors store; each method reads the repository field alone.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using SELMELIN.Utilities;
using SelmeLin.Utilities.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class QuestionGroup_C_Service
    {

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Created only when the file-store connection string and provider are given to the
        /// four-argument constructor.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private QuestionGroup_C_Repository questionGroupCRepo { get; set; }

        public QuestionGroup_C_Service(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            questionGroupCRepo = new QuestionGroup_C_Repository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public QuestionGroup_C_Service(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            questionGroupCRepo = new QuestionGroup_C_Repository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Accepts a ready repository; dbconnstr, dbprovider and notificationsSrv remain null with
        /// this constructor.
        /// </summary>
        public QuestionGroup_C_Service(QuestionGroup_C_Repository questionGroupCRepo)
        {
            this.questionGroupCRepo = questionGroupCRepo;
        }

        /// <summary>
        /// The repository receives personID and companyID as given; null back means it threw and
        /// the error was logged against the company.
        /// </summary>
        public CATQuestionGroup_CDetail UpsertquestionGroup(CATQuestionGroup_CDetail data, int personID,int companyID)
        {
            try
            {
                return questionGroupCRepo.UpsertquestionGroup(data, personID,companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionGroupCService:UpsertquestionGroup", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// A caught exception yields 0, the same as a repository result of 0.
        /// </summary>
        public int DeletequestionGroup(int questionGroupId)
        {
            try
            {
                return questionGroupCRepo.DeletequestionGroup(questionGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionGroupCService:DeletequestionGroup", "question Group ID : " + questionGroupId);
                return 0;
            }
        }
        public List<Generic_DropdownList> GetquestionGroupList(int company_id)
        {
            try
            {
                return questionGroupCRepo.GetquestionGroupList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionGroupCService:GetquestionGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        public List<QuestionGroup_C> IsExist_List(string title)
        {
            try
            {
                // Exact title match among rows not marked deleted, with no company restriction.
                // Null title becomes empty; each single quote is doubled to stay inside the
                // literal, e.g. x'y'z is sent as 'x''y''z'.
                return questionGroupCRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionGroupCService:IsExist_List", "");
                return null;
            }
        }
        public dynamic SearchquestionGroup(PagingQuery Paging, int companyID)
        {
            string Filters = string.Empty;
            dynamic Results = 0;
            dynamic whereParams = new System.Dynamic.ExpandoObject();
            int ResultsCount = 0;
            // Both nodes land in the caller's own filter list, so a reused PagingQuery carries
            // duplicates on the next call.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // Ordering is descending for an empty sortOrder or exactly "DESC" and ascending
            // otherwise, because the test is case-sensitive. Parsing errors in pageIndex or
            // pageSize propagate, as this method catches nothing.
            PagingParams<string> pagingParams = new PagingParams<string> { pageIndex = int.Parse(Paging.pageIndex), pageSize = int.Parse(Paging.pageSize), orderByColumns = new List<string> { Paging.SortFieldOr("id") }, orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 1 ? true : false };
                // Count is at least 2 after the two additions, so the where-clause branch runs.
                if (Paging.filter.Count > 0)
                {
                    // whereParams and Filters are filled by ref and then reused unchanged by both
                    // the row query and the count query.
                    CATFilterAndWhere.FiltersAndWhere(ref whereParams, ref Filters, Paging);
                    Results = questionGroupCRepo.GetData(whereParams, Filters, pagingParams: pagingParams);
                    ResultsCount = questionGroupCRepo.GetTotalCount(whereParams, Filters, pagingParams: pagingParams);
                }
                else
                {
                    ResultsCount = questionGroupCRepo.GetTotalCount(null, pagingParams);
                    Results = questionGroupCRepo.GetData(null, pagingParams).ToList();
                }

            // Ceiling division of the total count by page size: 7 rows at pageSize 5 gives (7 + 4)
            // / 5 = 2 pages. Page count, total count and rows are passed in that order.
            return new k<int, int, dynamic>((ResultsCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), ResultsCount, Results);
        }

    }
}
