/*
 * Serves a paged list of scorecard ranking exclusions for a company and records new exclusions.
 * Both go through repositories built from the constructor's connection string and provider. The
 * search reads the page index, page size and optional scorecard and period filters from the paging
 * query, asks the repository for one page, and wraps it with page and row totals taken from the
 * rows themselves. Both public methods log failures and return null or false rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.Remoting.Messaging;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs.ScorecardsNew;
using Binarytree.Data.Extenders;


namespace SELMELIN.Data.Services
{
    public class RankingExclusionsManagementService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private ScorecardManagementRepository scorecardManagementRepo { get; set; }
        private ScorecardDataExclusionRepository scorecardDataExclusionRepository { get; set; }
        public RankingExclusionsManagementService(string dbConnString, string dbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            scorecardManagementRepo = new ScorecardManagementRepository(dbconnstr, dbprovider, "id");
            scorecardDataExclusionRepository = new ScorecardDataExclusionRepository(dbconnstr, dbprovider, "id");
        }

        public RankingExclusionsManagementService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            scorecardManagementRepo = new ScorecardManagementRepository(dbconnstr, dbprovider, "id");
            scorecardDataExclusionRepository = new ScorecardDataExclusionRepository(dbconnstr, dbprovider, "id");
        }

        public RankingExclusionsManagementService()
        {
        }


        public object SearchRankingExclusionManagement(int company_id, PagingQuery paging)
        {
            try
            {
                // Page numbers start at 1: page 3 with size 20 gives an offset of 40 rows.
                // Non-numeric page values throw and end in the null return.
                int page = int.Parse(paging.pageIndex);
                int pageSize = int.Parse(paging.pageSize);
                int offsetSize = (page - 1) * pageSize;
                int scorecard_id = 0;
                int period_id = 0;

                // Only scorecard_id and period_id are read and other keys are ignored. A missing
                // key leaves 0, and a repeated key keeps its last value.
                foreach (FilterNode f in paging.filter)
                {
                    if (f.key == "scorecard_id")
                    {
                        scorecard_id = int.Parse(f.value);
                    } else if (f.key == "period_id")
                    {
                        period_id = int.Parse(f.value);
                    }
                }

                List<ScorecardRankingExclusionDTO> data = scorecardManagementRepo.GetRankingExclusionData(company_id, scorecard_id, period_id, pageSize, offsetSize);
                return AddPaging(data, pageSize);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:RankingExclusionsManagementService:SearchRankingExclusionManagement", "CompanyID: " + company_id);
                return null;
            }
        }


        /// <summary>
        /// Returns whatever the repository reports, or false after logging if the insert throws.
        /// </summary>
        public bool SaveRankingExclusion(ScorecardRankingExclusionDTO rankingExclusionDTO, int company_id, int person_id)
        {
            try
            {
                return scorecardDataExclusionRepository.InsertRankingExclusion(rankingExclusionDTO, company_id, person_id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:RankingExclusionsManagementService:SaveRankingExclusion", "CompanyID: " + company_id);
                return false;
            }
        }

        /// <summary>
        /// Builds an anonymous object with pages, count and data. The total row count comes from
        /// RowsCount on the first row, so an empty page reports a count of 0 and 0 pages.
        /// </summary>
        private object AddPaging(List<ScorecardRankingExclusionDTO> list, int pageSize)
        {
            int pages = 0;
            int count = 0;
            if (list.Count > 0)
            {
                count = Convert.ToInt32(list[0].RowsCount);
            }
            if (count > 0)
            {
                // Rounds up: count 45 with pageSize 20 gives 2 whole pages plus a remainder of 5,
                // so pages becomes 3. A pageSize of 0 throws here, and the search's catch turns
                // that into null.
                pages = (count / pageSize);
                int residual;
                Math.DivRem(count, pageSize, out residual);
                if (residual > 0) pages++;
            }
            return new { pages = pages, count = count, data = list };
        }
    }
}
