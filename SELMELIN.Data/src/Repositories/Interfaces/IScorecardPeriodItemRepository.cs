/*
 * Lists a scorecard's period items within one periods_quartals_id, and separately lists all
 * preview period items for the scorecard without that filter.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardPeriodItemRepository
    {
        List<ScorecardPeriodItem> GetAllScorecardPeriodItem(int company_id, int scorecard_id, int periods_quartals_id, bool keepDbConnectionOpen = false);
        List<ScorecardPreviewPeriodItemDTO> GetAllScorecardPreviewPeriodItem(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
    }
}
