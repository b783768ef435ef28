/*
 * Lists the scale items of one scorecard KPI, keyed by scorecard_kpi_id rather than kpi_id.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardKpiScaleItemRepository
    {
        List<ScorecardKpiScaleItem> GetAllScorecardKpiScaleItem(int company_id, int scorecard_kpi_id, bool keepDbConnectionOpen = false);
    }
}
