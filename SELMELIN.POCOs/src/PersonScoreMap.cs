/*
 * Maps PersonScore onto the person scorecard view column by column, using the same field list as
 * the group and store score maps. Four properties are left out of binding, and AutoMap is called
 * only after every explicit entry. The map for the person preview view repeats this list under a
 * different view name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    //View: score_scorecards_person_view
    public class PersonScoreMap : EntityMap<PersonScore>{
        /// <summary>
        /// The view name is the only per-map setting here; the column list matches the group,
        /// preview and store maps.
        /// </summary>
        public PersonScoreMap(){
            this.EntityName = "score_scorecards_person_view";
            // Each Column string repeats the property name exactly, so a rename must change both
            // sides of the line.
            this.Map (f => f.title).Column("title");
            this.Map (f => f.scorecard_id).Column("scorecard_id");
            this.Map (f => f.category_id).Column("category_id");
            this.Map (f => f.kpi_id).Column("kpi_id");
            this.Map (f => f.categorytitle).Column("categorytitle");
            this.Map (f => f.kpititle).Column("kpititle");
            this.Map (f => f.table_id).Column("table_id");
            this.Map (f => f.table_code).Column("table_code");
            this.Map (f => f.table_description).Column("table_description");
            this.Map (f => f.value).Column("value");
            this.Map (f => f.value_id).Column("value_id");
            this.Map (f => f.target).Column("target");
            this.Map (f => f.percentage).Column("percentage");
            this.Map (f => f.points).Column("points");
            this.Map (f => f.targetpoints).Column("targetpoints");
            this.Map (f => f.valuetype).Column("valuetype");
            this.Map (f => f.kpi_code).Column("kpi_code");
            this.Map (f => f.valuetypedescr).Column("valuetypedescr");
            this.Map (f => f.company_id).Column("company_id");
            this.Map (f => f.last_update).Column("last_update");
            this.Map (f => f.period_code).Column("period_code");
            this.Map (f => f.period_id).Column("period_id");
            // No view column is read for month, year, color or has_whatif_changes; these
            // properties are excluded from binding.
            this.Map (f => f.month).Ignore();
            this.Map (f => f.year).Ignore();
            this.Map (f => f.color).Ignore();
            this.Map (f => f.has_whatif_changes).Ignore();
            // AutoMap follows all explicit Column and Ignore entries, so those are registered
            // before it runs.
            this.AutoMap();
        }
    }
        
}
