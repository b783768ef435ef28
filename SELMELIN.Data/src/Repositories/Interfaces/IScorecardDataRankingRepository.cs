/*
 * Reads the calculated rankings for a scorecard and target type, and inserts one ranking row. The
 * insert takes company_id and person_id before the entity.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardDataRankingRepository
    {
        List<ScorecardCalculatedDataRanking> GetAllScorecardDataRanking(int company_id, int scorecard_id, int scorecard_target_type_id, bool keepDbConnectionOpen = false);
        bool InsertScorecardDataRanking(int company_id, int person_id, ScorecardCalculatedDataRanking scorecard_data_ranking);
    }
}
