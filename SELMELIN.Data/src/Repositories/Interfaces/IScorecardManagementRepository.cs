/*
 * Declares the scorecard data contract: paged listing, basic and full reads, deep save, update and
 * delete, period item queries, target entities, total points, ranking exclusions, preview data,
 * calculation and per-role list queries. Most reads take company_id first. The paged ones add
 * pageSize and offsetRecord, and some take a string whereFilter. Only some methods accept
 * keepDbConnectionOpen, which defaults to false.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardManagementRepository
    {
        List<ScorecardManagement> GetScorecardList(int company_id, int pageSize, int offsetRecord, string whereFilter, bool keepDbConnectionOpen = false);
        /// <summary>
        /// Pages the same way as GetScorecardList, with an added integer status filter.
        /// </summary>
        List<ScorecardManagement> GetScorecardListByStatus(int company_id, int pageSize, int offsetRecord, string whereFilter, int status, bool keepDbConnectionOpen = false);
        /// <summary>
        /// Takes the whole ScorecardManagement and no company or person id, unlike UpdateScorecard.
        /// </summary>
        bool DeleteScorecard(ScorecardManagement scorecard);
        bool UpdateScorecard(ScorecardManagement scorecard, int company_id, int person_id);
        /// <summary>
        /// These two take scorecard_id before company_id, the reverse of most methods here. The
        /// first returns a ScorecardManagement and the second a ScorecardDTO.
        /// </summary>
        ScorecardManagement GetScorecardBasicInfoById(int scorecard_id, int company_id);
        ScorecardDTO GetScorecardById(int scorecard_id, int company_id);
        /// <summary>
        /// Returns the saved ScorecardDTO, so callers read the result from the return value.
        /// </summary>
        ScorecardDTO SaveScorecardDeepTransaction(ScorecardDTO scorecardDTO, int person_id, int company_id, bool keepDbConnectionOpen = false);
        List<ScorecardPeriodItem> GetScorecardPeriodItemsByScorecardId(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
        /// <summary>
        /// Takes the same arguments as the method above, and its name keeps the Unclocked spelling.
        /// </summary>
        List<ScorecardPeriodItem> GetUnclockedScorecardPeriodItemsByScorecardId(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
        /// <summary>
        /// These target lookups by scorecard return persons, stores or store areas.
        /// </summary>
        List<Person> GetAllPersonsByScorecardTarget(int company_id, int scorecard_id);
        List<CompanyStore> GetAllStoresByScorecardTarget(int company_id, int scorecard_id);
        List<CompanyStoreArea> GetAllAreasByScorecardTarget(int company_id, int scorecard_id);
        /// <summary>
        /// Person and company totals are fetched per scorecard and period.
        /// </summary>
        List<ScorecardTotalPointsDTO> GetAllPersonsTotalPoints(int company_id, int scorecard_id, int period_id);
        List<ScorecardTotalPointsDTO> GetAllCompanyTotalPoints(int company_id, int scorecard_id, int period_id);
        List<ScorecardRankingExclusionDTO> GetRankingExclusionData(int company_id, int scorecard_id, int period_id, int pageSize, int offsetRecord);
        List<ScorecardManagement> GetScorecardListByKpi(int company_id, int kpi_id, int pageSize, int offsetRecord, bool keepDbConnectionOpen = false);


        /// <summary>
        /// The preview methods read the header by id, then the KPIs, rankings and totals for one
        /// period and entity. The rankings call also takes is_ranking_calculated.
        /// </summary>
        ScorecardPreviewDTO GetScorecardPreviewById(int scorecard_id, int company_id);
        List<ScorecardPreviewKpiDTO> GetScorecardPreviewKpis(int company_id, int scorecard_id, int period_id, int entity_id, bool keepDbConnectionOpen = false);
        List<ScorecardPreviewRankingDTO> GetScorecardPreviewRankings(int company_id, int scorecard_id, int period_id, int entity_id, bool is_ranking_calculated, bool keepDbConnectionOpen = false);
        ScorecardTotalPoints GetScorecardPreviewTotalPoints(int company_id, int scorecard_id, int period_id, int entity_id, bool keepDbConnectionOpen = false);
        /// <summary>
        /// Takes the scorecard, period and KPI ids plus the company and person, and returns a bool.
        /// </summary>
        bool CalculateScorecardDataFunc(int scorecard_id, int period_id, int kpi_id, int company_id, int person_id);

        List<ScorecardPeriodItem> SearchScorecardPeriodItems(int company_id, int scorecard_id, int pageSize, int offsetRecord);
        /// <summary>
        /// The owner/watcher and manager lists take target_watcher_type and target_type, while the
        /// watcher and role lists after them take only the company and person.
        /// </summary>
        List<ScorecardListDTO> GetScorecardListOwnerWatcher(int company_id, int person_id, int target_watcher_type, int target_type);
        List<ScorecardListDTO> GetScorecardListManager(int company_id, int store_id, int target_watcher_type, int target_type);
        List<ScorecardListDTO> GetScorecardListForPersonalWatchers(int company_id, int person_id);
        List<ScorecardListDTO> GetScorecardListForStoreWatchers(int company_id, int person_id);
        List<ScorecardListDTO> GetScorecardListForAreaWatchers(int company_id, int person_id);
        List<ScorecardListDTO> GetScorecardListForStoreRoles(int company_id, int person_id);
        List<ScorecardListDTO> GetScorecardListForAreaRoles(int company_id, int person_id);
        List<ScorecardListDTO> GetScorecardListForRoleRoles(int company_id, int person_id);
    }
}
