/*
 * Describes a scorecard lock or exclusion row read from the Scorecards_Locks_BE_View view. The row
 * carries a State through IObjectWithState. The map builds a three-part key from scorecard,
 * employee code and fiscal period, and marks all three as read-only. The client object is
 * published under the name ScorecardGVLock rather than the class name.
 */
using Binarytree.Data.Mapping;
using System;
using BTInfra.Data;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.Scorecards
{
    /// <summary>
    /// Implementing IObjectWithState requires the State property declared below.
    /// </summary>
    public class ScorecardGVExclusion : IObjectWithState
    {
        public String Scorecard { get; set; }
        public int ScoreCard_ID { get; set; }
        public String EmployeeCode { get; set; }
        public String Fiscal_Period { get; set; }
        public String StoreCode { get; set; }
        public int EmployeeStoreRanking { get; set; }
        public int TotalRanking { get; set; }
        public decimal EmployeeHours { get; set; }
        public bool IsDisabled { get; set; }
        public int TotalPoints { get; set; }
        /// <summary>
        /// IsNotHere has no explicit Map call, so it is left to AutoMap.
        /// </summary>
        public bool IsNotHere { get; set; }
        public State State
        {
            get;
            set;
        }
        public ScorecardGVExclusion()
        {
        }
    }

    public class ScorecardGVExclusionMap : EntityMap<ScorecardGVExclusion>
    {
        public ScorecardGVExclusionMap()
        {
            EntityName = "Scorecards_Locks_BE_View";

            // Scorecard, EmployeeCode and Fiscal_Period together form the key. A row is identified
            // only by all three values.
            Map(f => f.Scorecard).Column("Scorecard").Key().ReadOnly();
            Map(f => f.ScoreCard_ID).Column("ScoreCard_ID");
            Map(f => f.EmployeeCode).Column("EmployeeCode").Key().ReadOnly();
            Map(f => f.Fiscal_Period).Column("Fiscal_Period").Key().ReadOnly();
            Map(f => f.StoreCode).Column("StoreCode");
            Map(f => f.EmployeeStoreRanking).Column("EmployeeStoreRanking");
            Map(f => f.TotalRanking).Column("TotalRanking");
            Map(f => f.EmployeeHours).Column("EmployeeHours");
            Map(f => f.IsDisabled).Column("IsDisabled");
            Map(f => f.TotalPoints).Column("TotalPoints");

            AutoMap();
        }
    }

    public class ScorecardGVExclusionKO : KoObject<ScorecardGVExclusion>
    {
        public ScorecardGVExclusionKO()
        {
            // The client-side name ScorecardGVLock differs from the class name, and front-end code
            // must refer to it by that name.
            ObjectName = "ScorecardGVLock";

            AutoMap();
        }
    }
}
