/*
 * Ties the Score shape to the person preview view for loading preview rows. Its column list is
 * identical to PersonScoreMap's, so preview and regular person scores fill the same fields. Only
 * EntityName tells the two apart, so the lists have to change together to stay in step.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Holds no members beyond Score; the separate type gives it a map of its own pointing at the
    /// preview view.
    /// </summary>
    public class PersonScorePreview : Score
    {
        public PersonScorePreview() : base() { }
    }

    //View: score_scorecards_person_preview_view
    public class PersonScorePreviewMap : EntityMap<PersonScorePreview>
    {
        public PersonScorePreviewMap()
        {
            // Differs from PersonScoreMap only in this view name; the mappings below are the same.
            this.EntityName = "score_scorecards_person_preview_view";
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
            // These four stay unbound, so after a load they hold whatever Score sets for them.
            this.Map(f => f.month).Ignore();
            this.Map(f => f.year).Ignore();
            this.Map(f => f.color).Ignore();
            this.Map(f => f.has_whatif_changes).Ignore();            
            // Invoked after the explicit entries, so their column names and ignores are in place
            // first.
            this.AutoMap();
        }
    }
}
