/*
 * Lists the rule items of one rule, scoped by company and scorecard.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardRuleItemRepository
    {
        List<ScorecardRuleItem> GetAllScorecardRuleItem(int company_id, int scorecard_id, int rule_id, bool keepDbConnectionOpen = false);
    }
}
