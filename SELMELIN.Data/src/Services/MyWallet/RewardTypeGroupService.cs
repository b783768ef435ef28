/*
 * Wraps a reward type group repository so that upsert, delete, title lookup and dropdown queries
 * return null or 0 instead of throwing, after logging the error. Each constructor leaves the
 * repository in place, and only the four-argument one also builds a notification service from the
 * second connection pair. The paged search adds company and not-deleted filters to the caller's
 * query and turns its string paging fields into paging parameters. It then fetches one page and
 * the total count, and returns both with a page count.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet
{
    public class RewardTypeGroupService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Set only by the four-argument constructor; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.CAT.RewardTypeGroupRepository rewardtypeRepo
        {
            get;
            set;
        }
        #region [CONSTRUCTORS]
        /// <summary>
        /// Constructor
        /// </summary>
        public RewardTypeGroupService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.rewardtypeRepo = new RewardTypeGroupRepository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public RewardTypeGroupService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.rewardtypeRepo = new RewardTypeGroupRepository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public RewardTypeGroupService(SELMELIN.Data.Repositories.Classes.CAT.RewardTypeGroupRepository questionGroupRepo)
        {
            // Takes a ready repository, so the connection string and provider fields stay null
            // when the service is built this way.
            this.rewardtypeRepo = questionGroupRepo;
        }
        #endregion

        #region [CRUD FUNCTIONS]
        /// <summary>
        /// Hands the record, acting person and company to the repository. Any exception is logged
        /// with the company ID and becomes a null result, so callers must check for null rather
        /// than catch.
        /// </summary>
        public RewardType_Group_Detail UpsertRewardTypeGroup(RewardType_Group_Detail data, int personID, int companyID)
        {
            try
            {
                return this.rewardtypeRepo.UpsertRewardTypeGroup(data, personID , companyID);
            }
            catch (System.Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RewardTypeGroupService:UpsertRewardTypeGroup", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Returns the repository's integer, or 0 after logging if it throws, so a 0 here may mean
        /// the call failed.
        /// </summary>
        public int DeleteRewardTypeGroup(int id)
        {
            try
            {
                return this.rewardtypeRepo.DeleteRewardTypeGroup(id);
            }
            catch (System.Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTypeGroupService:DeleteRewardTypeGroup", "question Group ID : " + id);
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Finds rows whose title matches exactly and that are not marked deleted. The title is
        /// placed in the where text as a quoted literal: null becomes an empty string and each
        /// single quote is doubled, so it's is sent as 'it''s'.
        /// </summary>
        public List <RewardType_Group> IsExist_List( string title)
        {
            try
            {

                return this.rewardtypeRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();

            }
            catch (System.Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTypeGroupService:IsExist_List", ""  );
                // A failure returns null, not an empty list, so a caller counting matches must
                // handle null.
                return null;
            }
        }



        /// <summary>
        /// Dropdown entries for the given company come straight from the repository; the result is
        /// null on failure, after logging.
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeGroupList(int company_id)
        {
            try
            {
                return this.rewardtypeRepo.GetRewardTypeGroupList(company_id);
            }
            catch (System.Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTypeGroupService:GetRewardTypeGroupList", "Company ID : " + company_id);
                return null;
            }
        }
        public List<Generic_DropdownList> GetRewardTypeGroupList_ByID(int company_id)
        {
            try
            {
                return this.rewardtypeRepo.GetRewardTypeGroupList_ByID(company_id);
            }
            catch (System.Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RewardTypeGroupService:GetRewardTypeGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch: a pageIndex or pageSize that is not an integer makes Int32.Parse throw
        /// to the caller, and a pageSize of 0 makes the page-count division throw.
        /// </summary>
        public dynamic SearchRewardTypeGroup(PagingQuery Paging, int companyID)
        {
            string filters = string.Empty;
            dynamic list = 0;

            dynamic expando = new ExpandoObject();
            int count = 0;

            // Both filters are appended to the caller's own PagingQuery, so passing the same
            // object to a second search adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Sorting uses the requested field or id. A null or empty sortOrder, or the exact text
            // DESC, sorts descending; any other value, such as asc or lowercase desc, sorts
            // ascending.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC" ? true : false))
            };
            if (Paging.filter.Count > 0)
            {

                // Fills the expando and the filter string from the filter nodes, both passed by
                // ref. The page query and the count reuse the same pair, so they apply the same
                // conditions.
                CATFilterAndWhere.FiltersAndWhere(ref expando, ref filters, Paging);

                list = this.rewardtypeRepo.GetData(expando, filters, pagingParams: pagingParams);
                count = this.rewardtypeRepo.GetTotalCount(expando, filters, pagingParams: pagingParams);
            }
            else
            {
                count = this.rewardtypeRepo.GetTotalCount(null, pagingParams);
                list = this.rewardtypeRepo.GetData(null, pagingParams).ToList();
            }

            // totalPages is a ceiling division: 45 rows at pageSize 10 give (45 + 10 - 1) / 10 =
            // 5, and 0 rows give 0.
            return new
            {
                totalPages = ((count + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize)),
                totalElements = count,
                data = list
            };
        }

    }
}
