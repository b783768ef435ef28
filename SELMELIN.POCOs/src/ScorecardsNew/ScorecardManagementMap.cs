/*
 * Maps ScorecardManagement to the scn_scorecard table, with one Map call per property to a column
 * of the same name, and ends with AutoMap. Unlike the period item, quarter, KPI, ranking and
 * target maps, it also maps RowsCount. It marks id only as Key, without the ReadOnly call or the
 * descending OrderBy those maps add.
 */
using Binarytree.Data.Mapping;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;



namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardManagementMap : EntityMap<ScorecardManagement>
    {
        public ScorecardManagementMap()
        {
            this.EntityName = "scn_scorecard";
            // RowsCount holds the paging count and is not part of the key, so lookups, updates and
            // deletes by key need only id.
            this.Map(f => f.RowsCount).Column("RowsCount");
            // id is the sole Key; scorecard_template_id and the type ids below are plain columns
            // with no Key flag.
            this.Map(f => f.id).Column("id").Key();
            this.Map(f => f.title).Column("title");
            this.Map(f => f.code).Column("code");
            this.Map(f => f.description).Column("description");
            this.Map(f => f.total_score).Column("total_score");
            this.Map(f => f.target_type_id).Column("target_type_id");
            this.Map(f => f.title_type_id).Column("title_type_id");
            this.Map(f => f.watcher_type_id).Column("watcher_type_id");
            this.Map(f => f.status).Column("status");
            this.Map(f => f.ranking_calculation).Column("ranking_calculation");
            this.Map(f => f.incremental_factor_type_id).Column("incremental_factor_type_id");
            this.Map(f => f.incremental_factor_value).Column("incremental_factor_value");
            this.Map(f => f.decimal_places).Column("decimal_places");
            this.Map(f => f.incremental_factor_tooltip).Column("incremental_factor_tooltip");
            this.Map(f => f.hyper_achievement_tooltip).Column("hyper_achievement_tooltip");
            this.Map(f => f.scorecard_template_id).Column("scorecard_template_id");
            this.Map(f => f.comment).Column("comment");
            this.Map(f => f.create_user).Column("create_user");
            this.Map(f => f.last_user).Column("last_user");
            this.Map(f => f.create_date).Column("create_date");
            this.Map(f => f.last_update).Column("last_update");
            this.Map(f => f.company_id).Column("company_id");
            this.Map(f => f.is_deleted).Column("is_deleted");
 
            // AutoMap is called last, after every explicit Map call.
            this.AutoMap();
        }

    }
}
