/*
 * Lists every rule of one scorecard within a company.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardRulesRepository
    {
        List<ScorecardRules> GetAllScorecardRules(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
    }
}
