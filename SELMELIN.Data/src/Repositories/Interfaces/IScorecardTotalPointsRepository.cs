/*
 * Reads a scorecard's total points and inserts one ScorecardTotalPoints entry, taking the company
 * and person ids before the entity.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardTotalPointsRepository
    {
        List<ScorecardTotalPoints> GetAllScorecardTotalPoints(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
        bool InsertScorecardTotalPoints(int company_id, int person_id, ScorecardTotalPoints scorecard_total_points);
    }
}
