/*
 * Service layer over DifficultyLevelRepository for difficulty levels: create or update, delete,
 * paged search and lookup by title. Upsert, delete and lookup catch repository exceptions, log
 * them through ErrorHandler and return null or 0. SearchDifficultyLevel lets parsing and
 * repository errors reach the caller. Searching adds the company and not-deleted filters to the
 * caller's PagingQuery and turns the filters into a where clause and parameter object through
 * CATFilterAndWhere. It returns one page of rows with the record total and page count, and any
 * sort column from the caller first passes through OrderByColumn.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using C1.C1Excel;
using Newtonsoft.Json;
using System.Data;
using SELMELIN.Utilities;
using Object = System.Object;
using System.Dynamic;
using System.Text.RegularExpressions;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class DifficultyLevelService
    {
        #region Private Properites
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.CAT.DifficultyLevelRepository difficultyLevelRepo { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// The four-argument form also builds a NotificationService over the second connection; the
        /// two-argument form leaves it unset.
        /// </summary>
        public DifficultyLevelService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            difficultyLevelRepo = new SELMELIN.Data.Repositories.Classes.CAT.DifficultyLevelRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public DifficultyLevelService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            difficultyLevelRepo = new SELMELIN.Data.Repositories.Classes.CAT.DifficultyLevelRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repository as is; both connection strings stay unset.
        /// </summary>
        public DifficultyLevelService(SELMELIN.Data.Repositories.Classes.CAT.DifficultyLevelRepository questionGroupRepo)
        {
            difficultyLevelRepo = questionGroupRepo;
        }
        #endregion

        #region Public Methods
        /// <summary> Upsert CAT difficulty level detail
        /// </summary>
        
        public POCOs.CAT.DifficultyLevelDetail UpsertDifficultLevel(POCOs.CAT.DifficultyLevelDetail data, int personID, int companyID)
        {
            try
            {
                return difficultyLevelRepo.UpsertDifficultyLevel(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DifficultyLevelService:UpsertDifficultLevel", "Company ID |" + companyID );
                return null;
            }
        }



        /// <summary>
        /// Returns the repository's result for the given key, or 0 after logging if it throws.
        /// </summary>
        public int DeleteDifficultylevel(int questionGroupId)
        {
            try
            {
                return difficultyLevelRepo.DeleteDifficultyLevel(questionGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:DifficultyLevelService:DeleteDifficultylevel", "question Group ID : " + questionGroupId);
                return 0;
            }
        }
        public Object SearchDifficultyLevel(PagingQuery Paging, int companyID)
        {
            string whereClause = string.Empty;
            Object JsonData = 0;
            
                dynamic expando = new ExpandoObject();
                int recordTotal = 0;
                // Both nodes are added to the caller's own filter list, so passing the same
                // PagingQuery again adds them a second time.
                Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
                Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
                // pageIndex and pageSize are parsed here, so non-numeric text throws
                // FormatException out of this method. An empty sortOrder or "DESC" sorts
                // descending; any other value, including "ASC", sorts ascending.
                var pagingparm = new PagingParams<string>()
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string> { OrderByColumn(Paging.sortField) },
                    orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : Paging.sortOrder == "DESC" ? 1 : 0) == 1
                };
                if (Paging.filter.Count > 0)
                {
                    // FiltersAndWhere fills expando and whereClause from Paging.filter. The same
                    // pair goes to both queries, so the rows and the total come from the same
                    // condition.
                    CATFilterAndWhere.FiltersAndWhere(ref expando, ref whereClause,Paging);
                    JsonData = difficultyLevelRepo.GetData(expando, whereClause, pagingParams: pagingparm);
                    recordTotal = difficultyLevelRepo.GetTotalCount(expando, whereClause, pagingParams: pagingparm);
                }
                else
                {
                    recordTotal = difficultyLevelRepo.GetTotalCount(null, pagingparm);
                    JsonData = difficultyLevelRepo.GetData(null, pagingparm).ToList();
                }
          
            // The page count is a ceiling division: 45 records at size 10 give (45 + 9) / 10 = 5,
            // and a size of 0 throws DivideByZeroException.
            return new { pageTotal = (recordTotal + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), recordTotal = recordTotal, Rows = JsonData };
        }

        /// <summary>
        /// Accepts a plain identifier or one dotted pair, such as "name" or "t.name". Empty text,
        /// "name desc" or "a.b.c" fall back to "id", so only identifier-shaped text reaches the
        /// sort.
        /// </summary>
        private static string OrderByColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField) || !Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$"))
            {
                return "id";
            }
            return sortField;
        }


        public List<POCOs.CAT.DifficultyLevel> IsExist_List(string title)
        {
            try 
            {
                // Doubling single quotes keeps a title such as O'Neil inside the string literal,
                // and a null title searches for the empty string. Returns active rows with exactly
                // that title, or null after logging if the query throws.
                return difficultyLevelRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GoogleReviewsService:GetReviewData", "");
                return null;
            }
        }
        #endregion
    }
}
