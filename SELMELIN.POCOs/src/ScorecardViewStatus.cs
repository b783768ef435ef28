/*
 * Stores a per-person view status for a scorecard in score_scorecard_view_status. Rows are keyed
 * on the pair scorecard_id and person_id.
 */
using System.Web;

using Binarytree.Data.Mapping;




using SELMELIN.POCOs.Helpers;
using Binarytree.Data;

using Binarytree.Data.Enums;



namespace SELMELIN.POCOs
{
    public class ScorecardViewStatus
    {
        public int scorecard_id { get; set; }
        public int person_id { get; set; }
        /// <summary>
        /// view_status is a raw int, and its values are not defined here.
        /// </summary>
        public int view_status { get; set; }
    }

    public class ScorecardViewStatusMap : EntityMap<ScorecardViewStatus>
    {
        public ScorecardViewStatusMap()
        {
            EntityName = "score_scorecard_view_status";

            Map(f => f.scorecard_id).Column("scorecard_id").Key();
            Map(f => f.person_id).Column("person_id").Key();
            Map(f => f.view_status).Column("view_status");

            AutoMap();
        }
    }

}
