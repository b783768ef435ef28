/*
 * Binds the Score shape to the store preview view so that store preview rows fill the shared score
 * fields. The column list is the same as those of the group and person preview maps, so all the
 * preview types expose identical fields. Four Score properties are left unbound, and AutoMap comes
 * after every explicit entry.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Adds no members beyond Score; as a separate type it can carry its own view mapping.
    /// </summary>
    public class StoreScorePreview : Score
    {
        public StoreScorePreview() : base() { }
    }

    //View: score_scorecards_store_preview_view
    public class StoreScorePreviewMap : EntityMap<StoreScorePreview>
    {
        public StoreScorePreviewMap()
        {
            // The view name is the only setting that sets this map apart from the other preview
            // maps.
            this.EntityName = "score_scorecards_store_preview_view";
            this.Map(f => f.title).Column("title");
            this.Map(f => f.scorecard_id).Column("scorecard_id");
            this.Map(f => f.category_id).Column("category_id");
            this.Map(f => f.kpi_id).Column("kpi_id");
            this.Map(f => f.categorytitle).Column("categorytitle");
            this.Map(f => f.kpititle).Column("kpititle");
            this.Map(f => f.table_id).Column("table_id");
            this.Map(f => f.table_code).Column("table_code");
            this.Map(f => f.table_description).Column("table_description");
            this.Map(f => f.value).Column("value");
            this.Map(f => f.value_id).Column("value_id");
            this.Map(f => f.target).Column("target");
            this.Map(f => f.percentage).Column("percentage");
            this.Map(f => f.points).Column("points");
            this.Map(f => f.targetpoints).Column("targetpoints");
            this.Map(f => f.valuetype).Column("valuetype");
            this.Map(f => f.kpi_code).Column("kpi_code");
            this.Map(f => f.valuetypedescr).Column("valuetypedescr");
            this.Map(f => f.company_id).Column("company_id");
            this.Map(f => f.last_update).Column("last_update");
            this.Map(f => f.period_code).Column("period_code");
            this.Map(f => f.period_id).Column("period_id");
            // month, year, color and has_whatif_changes get no column binding, so a load leaves
            // them at their Score values.
            this.Map(f => f.month).Ignore();
            this.Map(f => f.year).Ignore();
            this.Map(f => f.color).Ignore();
            this.Map(f => f.has_whatif_changes).Ignore();            
            // AutoMap is called last, after all explicit mappings and ignores.
            this.AutoMap();
        }
    }
}
