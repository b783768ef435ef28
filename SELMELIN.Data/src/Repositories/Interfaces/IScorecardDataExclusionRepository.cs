/*
 * Lists a scorecard's data exclusions and inserts a ranking exclusion from a DTO. The insert takes
 * no keepDbConnectionOpen flag.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardDataExclusionRepository
    {
        List<ScorecardDataExclusion> GetAllScorecardDataExclusion(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
        bool InsertRankingExclusion(ScorecardRankingExclusionDTO rankingExclusionDTO, int company_id, int person_id);
    }
}
