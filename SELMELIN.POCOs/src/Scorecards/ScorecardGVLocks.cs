/*
 * Scorecard period-lock rows are defined here. They are bound to the locks view with explicit
 * column maps, and exposed through a KO object that formats lock_date for display.
 */
using Binarytree.Data.Mapping;
using System;
using BTInfra.Data;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.Scorecards
{
    /// <summary>
    /// These are period locks read from the same view as ScorecardGVExclusion. Here the key is
    /// ScoreCard_ID plus Fiscal_Period, one row per scorecard and period.
    /// </summary>
    public class ScorecardGVLocks: IObjectWithState
    {
        public String Scorecard { get; set; }
        public int ScoreCard_ID { get; set; }
        public String Fiscal_Period { get; set; }
        public byte LockedPeriod { get; set; }
        /// <summary>
        /// Nullable, so a row may carry no lock date at all.
        /// </summary>
        public DateTime? lock_date { get; set; }
       

        /// <summary>
        /// Required by IObjectWithState; the empty constructor leaves it at the enum's default
        /// value.
        /// </summary>
        public State State
        {
            get;
            set;
        }
        public ScorecardGVLocks()
        {
        }
    }

    public class ScorecardGVLocksMap : EntityMap<ScorecardGVLocks>
    {
        public ScorecardGVLocksMap()
        {
            EntityName = "Scorecards_Locks_BE_View";

            Map(f => f.Scorecard).Column("Scorecard");
            // Both key columns also carry ReadOnly; the other three mapped columns carry neither
            // marker.
            Map(f => f.ScoreCard_ID).Column("ScoreCard_ID").Key().ReadOnly();
            Map(f => f.Fiscal_Period).Column("Fiscal_Period").Key().ReadOnly();
            Map(f => f.LockedPeriod).Column("LockedPeriod");
            Map(f => f.lock_date).Column("lock_date");
            

            AutoMap();
        }
    }

    public class ScorecardGVLocksKO : KoObject<ScorecardGVLocks>
    {
        public ScorecardGVLocksKO()
        {
            ObjectName = "ScorecardGVLock";

            // Only lock_date gets an explicit display format: a moment.js expression giving
            // day/month/year with 24-hour hours, minutes and seconds.
            Map(f => f.lock_date).Format("moment(#Data#).format('DD/MM/YYYY HH:mm:ss')");
            AutoMap();
        }
    }
}
