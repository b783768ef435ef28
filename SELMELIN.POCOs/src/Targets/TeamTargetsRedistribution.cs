using System.Collections.Generic;

namespace SELMELIN.POCOs.Targets
{
    /// <summary>
    /// A store team's targets of one category to spread again: the locked salesmen keep the value
    /// given them, and TargetDifference is shared among the others.
    /// </summary>
    public class TeamTargetsRedistribution
    {
        public int StoreID { get; set; }
        public string TargetsCategory { get; set; }
        public decimal TargetDifference { get; set; }
        public List<LockedTargets> LockedTargets { get; set; }
    }
}
