/*
 * Reads a scorecard's targets, deletes all its items and returns an int, and fetches one target by
 * entity id, string entity type and watcher type.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardTargetsRepository
    {
        List<ScorecardTargets> GetAllScorecardTargets(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
        int DeleteAllScorecardItems(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
        ScorecardTargets getScorecardTarget(int company_id, int scorecard_id, int entity_id, string entity_type, int target_watcher_type);
    }
}
