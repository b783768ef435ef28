/*
 * Runs paged, filtered searches over answers and over answer history, and passes several report
 * lookups straight through to the answers repository. Each search first appends fixed filters to
 * the caller's PagingQuery: company, not deleted, and for history also the person. It then hands
 * the filter list to CATFilterAndWhere.FiltersAndWhere, which fills a dynamic parameter object and
 * builds the WHERE text. That pair is sent to the repository twice, once for the page of rows and
 * once for the total count. The result is a tuple of page count, total count and rows, returned as
 * object.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class CATAnswersService
    {
        private String dbconnstr { get; set; }
        private String dbprovider { get; set; }

        NotificationService notificationsSrv { get; set; }

        #region Repositories
        CATAnswersRepository catAnswersRepo { get; set; }
        /// <summary>
        /// History repository read by SearchAnswersHistory; only the connection-string constructors
        /// create it.
        /// </summary>
        CATAnswersRepositoryHistory catAnswersRepohstory { get; set; }


        #endregion Repositories

        #region Constructors
        public CATAnswersService(string dbConnString, string DbProvider, String dbConnStringFiles, string dbProviderFiles)
        {

            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.catAnswersRepohstory = new CATAnswersRepositoryHistory(dbconnstr, dbprovider, "id");
            this.catAnswersRepo = new CATAnswersRepository(dbconnstr, dbprovider, "id");
            // Only this overload creates the notification service, and it uses the separate files
            // connection settings.
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATAnswersService(String dbConnString, String dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.catAnswersRepohstory = new CATAnswersRepositoryHistory(dbconnstr, dbprovider, "id");
            this.catAnswersRepo = new CATAnswersRepository(dbconnstr, dbprovider, "id");

        }

        public CATAnswersService(CATAnswersRepository catAnswerRepo)
        {
            this.catAnswersRepo = catAnswerRepo;
        }
        #endregion Constructors

        public object SearchAnswers(PagingQuery Paging, int companyID)
        {
            String whereClause = String.Empty;
            object catAnswers = 0;
            dynamic filtersObject = new ExpandoObject();
            int objCount = 0;
            // These filters are appended to the caller's own list, so reusing the same PagingQuery
            // adds them again. FiltersAndWhere then binds each repeat under a new suffix, such as
            // company_id1.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // pageIndex and pageSize are parsed from strings. Sorting is descending when sortOrder
            // is empty or exactly "DESC", and ascending for anything else, including "ASC" or
            // "desc".
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { OrderByColumn(Paging.sortField) },
                orderByDesc = String.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                // filtersObject and whereClause are filled in place through ref. The same pair
                // then drives both the row query and the count, so the two always agree.
                CATFilterAndWhere.FiltersAndWhere(ref filtersObject, ref whereClause, Paging);
                catAnswers = catAnswersRepo.GetData(filtersObject, whereClause, pagingParams: pagingParams);
                objCount = (int)catAnswersRepo.GetTotalCount(filtersObject, whereClause, pagingParams: pagingParams);

            }
            else
            {
                objCount = catAnswersRepo.GetTotalCount(null, pagingParams);
                catAnswers = catAnswersRepo.GetData(null, pagingParams).ToList();
            }
            // Page count is total divided by page size, rounded up in integer math: 45 rows at
            // size 10 gives (45+9)/10 = 5, and 0 rows gives 0.
            return Tuple.Create((objCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), objCount, catAnswers);
        }


        public object SearchAnswersHistory(PagingQuery Paging, int companyID,int personID)
        {
            String whereClause = String.Empty;
            object catAnswers = 0;
            dynamic filtersObject = new ExpandoObject();
            int objCount = 0;
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            // History is narrowed to the given person as well as the company.
            Paging.filter.Add(new FilterNode(personID.ToString(), "person_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { OrderByColumn(Paging.sortField) },
                orderByDesc = String.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                CATFilterAndWhere.FiltersAndWhere(ref filtersObject, ref whereClause, Paging);             
                catAnswers = catAnswersRepohstory.GetData(filtersObject, whereClause, pagingParams: pagingParams); 
                objCount = (int)catAnswersRepohstory.GetTotalCount(filtersObject, whereClause, pagingParams: pagingParams);             

            }
            else
            {               
                objCount = catAnswersRepo.GetTotalCount(null, pagingParams);
                catAnswers = catAnswersRepo.GetData(null, pagingParams).ToList();
            }
            return Tuple.Create((objCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), objCount, catAnswers);
        }

      

        /// <summary>
        /// This lookup and the ones after it return the repository result directly with no
        /// try/catch, so repository exceptions reach the caller.
        /// </summary>
        public List<CATAnswers> GetAnswerDetails(int id)
        {
            return catAnswersRepo.GetAnswerDetails(id);
        }

        public List<CATAnswerDetailDTO> GetAnswerDetails_Report(int id)
        {
            return catAnswersRepo.GetAnswerDetails_Report(id);
        }

        public List<CATAnswerDetailDTOEE> GetAnswerDetails_ReportEE(int id)
        {
            return catAnswersRepo.GetAnswerDetails_ReportEE(id);
        }

        public List<GetCATAnswers_ReportEE> GetCATAnswers_ReportEE(int id)
        {
            return catAnswersRepo.GetCATAnswers_ReportEE(id);
        }

        public List<CATAnswers> GetAnswer_Report(int queid, int catanswerid)
        {
            return catAnswersRepo.GetAnswer_Report(queid, catanswerid);
        }

        /// <summary>
        /// sortField is used only when it is a plain identifier: a letter or underscore first, then
        /// letters, digits or underscores. Anything else, such as "name desc" or an empty value,
        /// sorts by id.
        /// </summary>
        private static string OrderByColumn(string sortField)
        {
            return !String.IsNullOrEmpty(sortField) && Regex.IsMatch(sortField, "^[A-Za-z_][A-Za-z0-9_]*$")
                ? sortField
                : "id";
        }



    }
}
