/*
 * Maps ScorecardRanking to the scn_scorecard_ranking table, each property to a column of the same
 * name, and calls AutoMap last.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardRankingMap : EntityMap<ScorecardRanking>
    {
        public ScorecardRankingMap()
        {
            base.EntityName = "scn_scorecard_ranking";
            // id is the Key, with ReadOnly and a descending OrderBy; scorecard_id and
            // ranking_parameter_id are plain columns, so this map declares no uniqueness on the
            // pair.
            base.Map(f => f.id).Column("id").Key().ReadOnly(dbCommandType.None, null).OrderBy(dbSortDirection.Descending);
            base.Map(f => f.scorecard_id).Column("scorecard_id");
            base.Map(f => f.ranking_parameter_id).Column("ranking_parameter_id");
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
