using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// Scorecard Scorecard Details POCO/DTO
    /// </summary>
    /// <remarks>
    /// Created on May 29 2017 11:42:00 AM
    /// </remarks>
    [Serializable]
    public class ScorecardConditionDetails
    {
        /// <summary>
        /// Gets or sets Sc Detail Id.
        /// </summary>
        public int sc_detail_id { get; set; }
        /// <summary>
        /// Gets or sets Spif Id.
        /// </summary>
        public int spif_id { get; set; }
        /// <summary>
        /// Gets or sets Spif Condition Id.
        /// </summary>
        public int spif_condition_id { get; set; }
        /// <summary>
        /// Gets or sets Selected Period Id.
        /// </summary>
        public int selected_period_id { get; set; }
        /// <summary>
        /// Gets or sets Create User.
        /// </summary>
        public int create_user { get; set; }
        /// <summary>
        /// Gets or sets Create Date.
        /// </summary>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Gets or sets Last User.
        /// </summary>
        public int last_user { get; set; }
        /// <summary>
        /// Gets or sets Last Update.
        /// </summary>
        public DateTime last_update { get; set; }
        /// <summary>
        /// Gets or sets Company Id.
        /// </summary>
        public int company_id { get; set; }
       
        /// <summary>
        /// Not listed among the documented fields above, but mapped to its own column below, so it
        /// is read and written like the rest of the row.
        /// </summary>
        public int min_eligible_rank { get; set; }

        /// <summary>
        /// Display text only; the mapper ignores it, so it is never saved and stays null after a
        /// load unless filled in by other code.
        /// </summary>
        public string selectedPeriodDescription { get; set; }
    }

    /// <summary>
    /// Scorecard Scorecard Details Mapper
    /// </summary>
    /// <remarks>
    /// Created on May 29 2017 11:42:00 AM
    /// </remarks>
    public class ScorecardConditionDetailsMap : EntityMap<ScorecardConditionDetails>
    {
        /// <summary>
        /// Every persisted property is mapped explicitly before AutoMap runs; any property not
        /// named here is left to AutoMap's own rules.
        /// </summary>
        public ScorecardConditionDetailsMap()
        {
            // Rows of this class live in this table, keyed by sc_detail_id.
            EntityName = "spif_condition_scorecard_detail";

            // The key is read-only, so an insert or update never writes sc_detail_id; a new object
            // keeps whatever value it had until it is reloaded.
            Map(f => f.sc_detail_id).Column("sc_detail_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.selected_period_id).Column("selected_period_id");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.min_eligible_rank).Column("min_eligible_rank");

            // Ignored so the description is not treated as a column; removing this line would let
            // AutoMap look for a matching column.
            Map(f => f.selectedPeriodDescription).Ignore();
            AutoMap();
        }
    }
}
