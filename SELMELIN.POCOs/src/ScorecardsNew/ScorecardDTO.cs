/*
 * Bundles everything about one scorecard into one object: the header row, its period groups with
 * their nested items, its KPIs, rules and rewards, and the target and watcher selections as string
 * arrays and a target list. It carries no key or mapping attributes of its own, and none of its
 * lists or arrays is initialized, so each is null until assigned.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardDTO
    {

        public ScorecardManagement BasicInfo { get; set; }
        public List<ScorecardPeriodsQuartals> Periods { get; set; }
        public List<ScorecardKpi> Kpis { get; set; }
        public List<ScorecardRules> HyperAchRules { get; set; }
        public List<ScorecardRules> IncrementalRules { get; set; }
        public ScorecardRewards Rewards { get; set; }
        public int Rewards_id { get; set; }
        public string[] TargetUsersRolesSelected { get; set; }
        public string[] TargetStoreGroupAreaSelected { get; set; }
        public string[] TargetAreaSelected { get; set; }
        public string[] WatcherUsersRolesSelected { get; set; }
        public string[] WatcherStoreGroupAreaSelected { get; set; }
        public List<ScorecardTargetDTO> TargetList { get; set; }

        public List<ScorecardRulesRewards> RewardsRules { get; set; }

    }

}
