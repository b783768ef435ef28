/*
 * Serves CAT answer detail data: paged searches, scores and reports. Both searches append company
 * and "not deleted" filters to the caller's PagingQuery, the history search also adds a person
 * filter, and the filters become a where clause and a parameter object through CATFilterAndWhere.
 * That same clause drives the page query and the count, so the page total matches the results.
 * Separately, raw SQL scales a stored answer's points onto a 200 to 800 range, and answer detail
 * rows are turned into an Excel workbook.
 */
namespace SELMELIN.Data.Services.CAT
{
    #region using

    using SELMELIN.POCOs;
    using SELMELIN.POCOs.CAT;
    using System.Net.Mail;
    using SELMELIN.Data;
    using SELMELIN.Data.Repositories.Classes.CAT;
    using System.Linq;
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using static System.Net.WebRequestMethods;
    using SELMELIN.Data.Repositories.Classes.Magazine;
    using SELMELIN.POCOs.Magazine;
    using Binarytree.Data;
    using Dapper;
    using SELMELIN.Data.Data_Helpers;
    using Binarytree.Data.Configuration;
    using System.DirectoryServices.AccountManagement;
    using Newtonsoft.Json;
    using SELMELIN.Utilities.Reporting;
    using Binarytree.Data.Extenders;



    #endregion using

    /// <summary>
    /// The CATAnswerDetailsService
    /// </summary>
    public class CATAnswerDetailsService
    {
        #region [services]

        /// <summary>
        /// To get DB connection string,
        /// </summary>
        private string dbconnstr { get; set; }
        /// <summary>
        /// To get DB provider,
        /// </summary>
        private string dbprovider { get; set; }

        /// <summary>
        /// notifications.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// repository.
        /// </summary>
        private CATAnswerDetailsRepository catAnswerdetailsRepo { get; set; }
        /// <summary>
        /// Only the two string-based constructors set this repository. exportXls reads it.
        /// </summary>
        private CATAnswersRepository catAnswersRepo { get; set; }
        #endregion [services]

        #region [constructor]
        /// <summary>
        /// Constructor with essential parameters
        /// </summary>
        /// <param name="dbConnString"></param>
        /// <param name="DbProvider"></param>
        /// <param name="dbConnStringFiles"></param>
        /// <param name="dbProviderFiles"></param>
        public CATAnswerDetailsService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.catAnswerdetailsRepo = new CATAnswerDetailsRepository(dbconnstr, dbprovider, "id");
            this.catAnswersRepo = new CATAnswersRepository(dbconnstr, dbprovider, "id");
            // Only this constructor creates the notification service, using the file-store
            // connection and provider.
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATAnswerDetailsService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;

            this.catAnswerdetailsRepo = new CATAnswerDetailsRepository(dbconnstr, dbprovider, "id");
            this.catAnswersRepo = new CATAnswersRepository(dbconnstr, dbprovider, "id");
        }

        public CATAnswerDetailsService(CATAnswerDetailsRepository catAnswerRepo)
        {
            // Only the details repository is set here, so catAnswersRepo and the connection fields
            // stay unset.
            this.catAnswerdetailsRepo = catAnswerRepo;
        }
        #endregion [constructor]

        /// <summary>
        /// To search AnswerDetails
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public object SearchAnswerDetails(PagingQuery Paging, int companyID)
        {
            string filter = string.Empty;
            object searchResult = 0;
            dynamic dynamicObject3 = new ExpandoObject();
            int totalCount = 0;

            // A caller-supplied end_datetime is moved forward 24 hours, so an end given as
            // midnight of a day also covers records from that whole day. DateTime.Parse throws on
            // text it cannot read, and nothing here catches that.
            if (Paging.filter.Any(x => x.key == "end_datetime"))
            {
                // The node is changed in place, so the caller's PagingQuery keeps the shifted
                // value. Together with the filters appended below, this means reusing the same
                // PagingQuery shifts the date again and adds duplicate filters.
                FilterNode filternode = Paging.filter.Where(y => y.key == "end_datetime").FirstOrDefault();
                DateTime dateTimeTemp = DateTime.Parse(filternode.value);
                dateTimeTemp = dateTimeTemp.AddHours(24);

                filternode.value = dateTimeTemp.ToString();
            }

            // Company and soft-delete filters are always appended after the caller's own filters,
            // so every result is limited to the company's rows that are not deleted.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Int32.Parse throws if pageIndex or pageSize is not numeric. The sort column is taken
            // from Paging.SortFieldOr("id"). Order is descending when sortOrder is null, empty or
            // exactly "DESC"; any other value, including "ASC" or lowercase "desc", gives
            // ascending.
            BTInfra.Data.PagingParams<string> filterForResultsCount = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) || Paging.sortOrder == "DESC") ? true : false
            };

            if (Paging.filter.Count > 0)

            {
                // FiltersAndWhere fills filter with the where-clause text and dynamicObject3 with
                // its parameter values, both passed by ref. The data and count calls then share
                // them.
                CATFilterAndWhere.FiltersAndWhere(ref dynamicObject3, ref filter, Paging);
                searchResult = catAnswerdetailsRepo.GetData(dynamicObject3, filter, pagingParams: filterForResultsCount);
                totalCount = (catAnswerdetailsRepo.GetTotalCount(dynamicObject3, filter, pagingParams: filterForResultsCount));
            }
            else
            {
                totalCount = catAnswerdetailsRepo.GetTotalCount(null, filterForResultsCount);

                searchResult = catAnswerdetailsRepo.GetData(null, filterForResultsCount).ToList();
            }
            // totalPages is a ceiling division. For example, 45 rows at page size 20 gives (45 +
            // 19) / 20 = 3, 40 rows gives 59 / 20 = 2, and 0 rows gives 0. A page size of 0 throws
            // DivideByZeroException.
            return new { totalPages = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), totalCount, searchresults = searchResult };
        }

        /// <summary>
        /// To search AnswerDetails History
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <param name="personID"></param>
        /// <returns></returns>
        public object SearchAnswerDetailsHistory(PagingQuery Paging, int companyID, int personID)
        {
            string filter = string.Empty;
            object searchResult = 0;
            dynamic dynamicObject3 = new ExpandoObject();
            int totalCount = 0;

            // Unlike SearchAnswerDetails, this search does not shift end_datetime, and it adds a
            // person_id filter so only that person's rows come back.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode(personID.ToString(), "person_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // The paging and sort rules here are the same as in SearchAnswerDetails: descending
            // unless sortOrder is given and differs from "DESC".
            BTInfra.Data.PagingParams<string> filterForResultsCount = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) || Paging.sortOrder == "DESC") ? true : false
            };

            if (Paging.filter.Count > 0)

            {
                CATFilterAndWhere.FiltersAndWhere(ref dynamicObject3, ref filter, Paging);
                searchResult = catAnswerdetailsRepo.GetData(dynamicObject3, filter, pagingParams: filterForResultsCount);
                totalCount = (catAnswerdetailsRepo.GetTotalCount(dynamicObject3, filter, pagingParams: filterForResultsCount));
            }
            else
            {
                totalCount = catAnswerdetailsRepo.GetTotalCount(null, filterForResultsCount);

                searchResult = catAnswerdetailsRepo.GetData(null, filterForResultsCount).ToList();
            }
            // This is the same ceiling division as in SearchAnswerDetails; for example, 21 rows at
            // page size 10 gives 3 pages.
            return new { totalPages = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), totalCount, searchresults = searchResult };
        }


        /// <summary>
        ///  get recalculated score
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetRecalculatedScore(int id)
        {
            try
            {
                List<int> scorelist = new List<int>();
                // The score is 200 + 600 × (sum of score on details with point > 0) / (sum of
                // max_point × weight) for the answer. For example, 30 of a possible 60 gives 200 +
                // 600 × 30 / 60 = 500. The id is an int formatted into both {0} placeholders.
                string query = @"select COALESCE(((800 - 200) * (COALESCE((SELECT SUM(cad.score) AS correct_answer_score FROM cat_answer_details cad WHERE cad.cat_answer_id = {0} AND cad.point > 0), 0) - 0)) / NULLIF((select sum(max_point * weight) from cat_answer_details WHERE cat_answer_id = {0}) -0, 0), 0) +200";
                query = String.Format(query, id.ToString());

                // The connection comes from ConnectionHelpers.GetConnectionInfo(), not from
                // dbconnstr and dbprovider.
                using (var _sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // If no answer has a positive point, the SUM is taken as 0, giving 200;
                    // a zero or missing maximum gives 200 too.
                    scorelist = _sql.Query<int>(query);
                }

                // The query yields a single row, and its value is the score.
                return scorelist[0];

            }
            catch (Exception exc)
            {
                // On any failure the error is logged against the logged-in user's company from
                // CurrentProfile, and 0 is returned.
                ErrorHandler.ErrorLog(exc.Message, "CatAnswerDetailsService::GetRecalculatedScore", "company_id:" + CurrentProfile.LoginUser.company);
                return 0;
            }
        }

        /// <summary>
        /// Get basic information for the answer report
        /// </summary>
        /// <returns></returns>
        public List<CATAnswerDetails> GetAnswerReportBasicInformation(int id)
        {
            // This is a direct pass-through to the details repository, with no error handling.
            return this.catAnswerdetailsRepo.GetAnswerReportBasicInformation(id);
        }

        public Byte[] exportXls(LoginInfo LoginUser, int id)
        {
            try
            {
                // The rows come from catAnswersRepo, not from the details repository, and are
                // exported as a sheet titled "Answer Report".
                List<CATAnswerDetailDTO> searchResult = catAnswersRepo.GetAnswerDetails_Report(id);

                return new ExcelReport<CATAnswerDetailDTO>().ExportExcel(searchResult, "Answer Report");
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:AdministrationManager:exportXLs", "");

                // On failure the error is logged and the caller still receives a workbook, an
                // empty one titled "Error", instead of an exception.
                return new ExcelReport<int>().ExportExcel(new List<int>(), "Error", false);
            }
        }

    }
}
