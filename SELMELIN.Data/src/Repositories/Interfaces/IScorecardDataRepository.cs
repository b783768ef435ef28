/*
 * Reads calculated scorecard data per scorecard and period, and inserts one calculated-data entry,
 * returning a bool.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardDataRepository
    {
        List<ScorecardCalculatedData> GetAllScorecardData(int company_id, int scorecard_id, int period_id, bool keepDbConnectionOpen = false);
        bool InsertScorecardData(int company_id, int person_id, ScorecardCalculatedData scorecard_data);
    }
}
