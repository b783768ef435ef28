/*
 * Maps ScorecardPeriodItem to the scn_scorecard_period_item table, pairing each property with a
 * column of the same name and finishing with AutoMap. RowsCount and State get no Map call.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardPeriodItemMap : EntityMap<ScorecardPeriodItem>
    {
        public ScorecardPeriodItemMap()
        {
            base.EntityName = "scn_scorecard_period_item";
            // id gets Key, ReadOnly and a descending OrderBy, the same chain as in the KPI,
            // quarter, ranking and target maps.
            base.Map(f => f.id).Column("id").Key().ReadOnly(dbCommandType.None, null).OrderBy(dbSortDirection.Descending);
            base.Map(f => f.scorecard_id).Column("scorecard_id");
            base.Map(f => f.code).Column("code");
            base.Map(f => f.title).Column("title");
            base.Map(f => f.description).Column("description");
            base.Map(f => f.date_from).Column("date_from");
            base.Map(f => f.date_to).Column("date_to");
            // periods_quartals_id is stored as a plain int column; this map declares no relation
            // on it.
            base.Map(f => f.periods_quartals_id).Column("periods_quartals_id");
            base.Map(f => f.locked).Column("locked");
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
