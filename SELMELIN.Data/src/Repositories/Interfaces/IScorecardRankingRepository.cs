/*
 * Returns the ranking entries set for one scorecard in a company.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardRankingRepository
    {
        List<ScorecardRanking> GetScorecardRanking(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
    }
}
