/*
 * Reads imported values for a scorecard and period, optionally narrowed to one KPI, and writes a
 * list for a single scorecard, KPI and period.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardImportedValuesRepository
    {
        List<ScorecardImportedValues> GetAllScorecardImportedValues(int company_id, int scorecard_id, int period_id, bool keepDbConnectionOpen = false);
        /// <summary>
        /// Adds kpi_id to the scorecard and period filter of the method above.
        /// </summary>
        List<ScorecardImportedValues> GetAllScorecardImportedValuesByKpi(int company_id, int scorecard_id, int kpi_id, int period_id, bool keepDbConnectionOpen = false);
        bool InsertScorecardImportedValues(List<ScorecardImportedValues> list, int company_id, int scorecard_id, int kpi_id, int period_id, int person_id, bool keepDbConnectionOpen = false);
    }
}
