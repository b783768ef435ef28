/*
 * Lists the period quartals defined for one scorecard in a company. keepDbConnectionOpen defaults
 * to false.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardPeriodsQuartalsRepository
    {
        List<ScorecardPeriodsQuartals> GetAllScorecardPeriodsQuartals(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
    }
}
