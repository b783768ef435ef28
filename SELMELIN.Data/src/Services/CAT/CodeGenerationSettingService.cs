/*
 * Exposes code generation settings through a single repository: saving, deleting, listing every
 * row and a paged, company-scoped search. Each method except the search wraps its repository call
 * in a try/catch that logs through ErrorHandler and returns null or 0 instead of throwing. The
 * search adds company and not-deleted filters, turns the caller's string paging values into
 * repository paging parameters, and returns the page count, total row count and page of rows
 * together. The first two constructors build the repository from a connection string and provider,
 * and the first also builds a notification service. The third takes a ready repository and leaves
 * both connection fields unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using Binarytree.Data.Extenders;
using SelmeLin.Utilities.Services;

namespace SELMELIN.Data.Services.CAT
{
    public class CodeGenerationSettingService
    {
        string dbconnstr { get; set; }
        string dbprovider { get; set; }
        NotificationService notificationsSrv { get; set; }
        CodeGenerationSettingRepository catcodeGenerationSettingRepo { get; set; }
        public CodeGenerationSettingService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            catcodeGenerationSettingRepo = new CodeGenerationSettingRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public CodeGenerationSettingService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            catcodeGenerationSettingRepo = new CodeGenerationSettingRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// The parameter name does not match the field; the given repository is stored as
        /// catcodeGenerationSettingRepo and used by every method.
        /// </summary>
        public CodeGenerationSettingService(CodeGenerationSettingRepository questionGroupRepo)
        {
            this.catcodeGenerationSettingRepo = questionGroupRepo;
        }


        /// <summary>
        /// Returns null after logging any failure, so callers must treat null as a failed save.
        /// </summary>
        public CodeGenerationSettingDetail UpsertcodeGenerationSetting(CodeGenerationSettingDetail data, int personID, int companyID)
        {
            try
            {
                return catcodeGenerationSettingRepo.UpsertCodeGenerationSetting(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:questionGroupService:UpsertquestionGroup", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns 0 on failure, which is indistinguishable from a result of 0 from the repository.
        /// </summary>
        public int DeletecodeGenerationSetting(int questionGroupId)
        {
            try
            {
                return catcodeGenerationSettingRepo.DeleteCodeGenerationSetting(questionGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:questionGroupService:DeletequestionGroup", "question Group ID : " + questionGroupId);
                return 0;
            }
        }

        /// <summary>
        /// Returns every row with no filter, or null after logging a failure.
        /// </summary>
        public List<CodeGenerationSetting> IsExist_List()
        {
            try
            {
                return catcodeGenerationSettingRepo.GetData().ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GoogleReviewsService:GetReviewData", "");
                return null;
            }
        }

        /// <summary>
        /// Paging.pageIndex and Paging.pageSize are strings, so a non-numeric value throws
        /// FormatException here, and nothing in this method catches it.
        /// </summary>
        public dynamic SearchCodeGenerationSetting(PagingQuery Paging, int companyID)
        {
            string where = string.Empty;
            // Starts as 0 and is replaced by the query result in either branch before it is
            // returned.
            dynamic data = 0;

            dynamic param = new System.Dynamic.ExpandoObject();
            var count = 0;

            // Both filters are appended to the caller's list, so the filtered branch always runs,
            // and reusing the same PagingQuery adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // orderByDesc is true when sortOrder is null, empty or exactly "DESC"; any other value
            // sorts ascending. Example: "ASC" and "desc" both sort ascending.
            BTInfra.Data.PagingParams<string> pageParam = new BTInfra.Data.PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills param and where by reference from Paging's filters,
                // including the two added above. The same pair is then passed to both the data and
                // count queries, so the total matches the filtered rows.
                CATFilterAndWhere.FiltersAndWhere(ref param, ref where, Paging);
                data = catcodeGenerationSettingRepo.GetData(param, where, pagingParams: pageParam);
                count = catcodeGenerationSettingRepo.GetTotalCount(param, where, pagingParams: pageParam);
            }
            else
            {
                count = catcodeGenerationSettingRepo.GetTotalCount(null, pageParam);
                data = catcodeGenerationSettingRepo.GetData(null, pageParam).ToList();
            }
            // Page count is a ceiling division. Example: 45 rows at page size 20 gives (45+19)/20
            // = 3. A page size of zero or non-numeric throws, since nothing here catches it.
            return new k<int, int, dynamic>((count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), count, data);
        }

        public List<CodeGenerationSetting> GetCodeGenerationSettingData()
        {
            try
            {
                // Unlike IsExist_List, this reads through the repository's
                // get_codegenerationsettingData method rather than the unfiltered GetData, and it
                // also returns null after logging a failure.
                return catcodeGenerationSettingRepo.get_codegenerationsettingData().ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GoogleReviewsService:IsExist_Code", "");
                return null;
            }
        }

    }
}
