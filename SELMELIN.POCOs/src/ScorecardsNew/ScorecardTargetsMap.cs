/*
 * Maps ScorecardTargets to the scn_scorecard_targets table, one column per property with the same
 * name, and then calls AutoMap. Its entity_id, entity_type and target_watcher_type columns match
 * fields of ScorecardTargetDTO, which adds value and text and has no scorecard_id.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardTargetsMap : EntityMap<ScorecardTargets>
    {
        public ScorecardTargetsMap()
        {
            base.EntityName = "scn_scorecard_targets";
            // id is the Key, with ReadOnly and a descending OrderBy, as in the other child maps.
            base.Map(f => f.id).Column("id").Key().ReadOnly(dbCommandType.None, null).OrderBy(dbSortDirection.Descending);
            base.Map(f => f.scorecard_id).Column("scorecard_id");
            base.Map(f => f.entity_id).Column("entity_id");
            base.Map(f => f.entity_type).Column("entity_type");
            base.Map(f => f.target_watcher_type).Column("target_watcher_type");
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
