/*
 * Maps ScorecardPeriodsQuartals to the scn_scorecard_periods_quartals table, pairing each property
 * with a column of the same name before calling AutoMap. PeriodItems and State get no Map call.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardPeriodsQuartalsMap : EntityMap<ScorecardPeriodsQuartals>
    {
        public ScorecardPeriodsQuartalsMap()
        {
            base.EntityName = "scn_scorecard_periods_quartals";
            // As in the other child maps, id is the Key, with ReadOnly and a descending OrderBy.
            base.Map(f => f.id).Column("id").Key().ReadOnly(dbCommandType.None, null).OrderBy(dbSortDirection.Descending);
            base.Map(f => f.scorecard_id).Column("scorecard_id");
            base.Map(f => f.title).Column("title");
            base.Map(f => f.description).Column("description");
            base.Map(f => f.code).Column("code");
            base.Map(f => f.item_type).Column("item_type");
            // order_no is a plain column; the map's OrderBy is on id, not on order_no.
            base.Map(f => f.order_no).Column("order_no");
            base.Map(f => f.comment).Column("comment");
            base.Map(f => f.create_user).Column("create_user");
            base.Map(f => f.last_user).Column("last_user");
            base.Map(f => f.create_date).Column("create_date");
            base.Map(f => f.last_update).Column("last_update");
            base.Map(f => f.company_id).Column("company_id");
            base.Map(f => f.is_deleted).Column("is_deleted");
            
            base.AutoMap();
        }
    }
}
