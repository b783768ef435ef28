/*
 * Defines a scorecard KPI along with its table mapping and its client-side observable object. Only
 * scalar columns are stored in score_scorecard_kpi. The description fields, the DetailIdsToDelete
 * list, Constraint and Scales are carried on the object but left out of the table mapping.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Belongs to a scorecard through scorecard_id and to a category through category_id.
    /// </summary>
    public class ScorecardKPI : SelmelinBaseEntity
    {
        [PrimaryKey()]
        public int kpi_id { get; set; }
        public int scorecard_id { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Always validated as a required lookup, whether or not the KPI is being published.
        /// </summary>
        [CustomLookupRequired(ValidationType = ValidationType.Always)]
        [TranslationKey("ScorecardKPI.Category", "Category")]
        public int category_id { get; set; }
        [CustomRequired(ValidationType = ValidationType.Always)]
        [TranslationKey("ScorecardKPI.Title", "Title")]
        public string title { get; set; }
        public string comments { get; set; }
        public int valuetype { get; set; }
        public int order_number { get; set; }

        public string valuetype_descr { get; set; }
        public string kpi_category_descr { get; set; }

        /// <summary>
        /// Carries ids of child records to remove when saving; it is ignored by the map, so it
        /// never reaches a column.
        /// </summary>
        public List<int> DetailIdsToDelete { get; set; }

        /// <summary>
        /// Constraint and Scales are held in memory on the KPI and are not part of the
        /// score_scorecard_kpi mapping.
        /// </summary>
        public ScorecardKPIConstraint Constraint { get; set; }
        
        public List<ScorecardKPIScale> Scales { get; set; }
    }
    
    public class ScorecardKPIMap : EntityMap<ScorecardKPI>
    {
        public ScorecardKPIMap(){

            this.EntityName = "score_scorecard_kpi";

            // The read-only key means kpi_id is not written on insert, and rows are ordered by it.
            this.Map(f => f.kpi_id).Column("kpi_id").Key().ReadOnly().OrderBy();
            this.Map(f => f.scorecard_id).Column("scorecard_id");
            this.Map(f => f.code).Column("code");
            this.Map(f => f.category_id).Column("category_id");
            this.Map(f => f.title).Column("title");
            this.Map(f => f.comments).Column("comments");
            this.Map(f => f.valuetype).Column("valuetype");
            this.Map(f => f.order_number).Column("order_number");
            this.Map(f => f.company_id).Column("company_id");
            this.Map(f => f.create_date).Column("create_date");
            this.Map(f => f.create_user).Column("create_user");
            this.Map(f => f.last_update).Column("last_update");
            this.Map(f => f.last_user).Column("last_user");
            // These entries unbind the base-entity time fields, the description fields and the
            // nested objects, leaving only scalar table columns mapped.
            this.Map(f => f.create_time).Ignore();
            this.Map(f => f.last_time).Ignore();
            this.Map(f => f.DetailIdsToDelete).Ignore();
            this.Map(f => f.valuetype_descr).Ignore();
            this.Map(f => f.kpi_category_descr).Ignore();
            this.Map(f => f.Constraint).Ignore();
            this.Map(f => f.Scales).Ignore();
            this.AutoMap();
        }
    }

    /// <summary>
    /// The client object marks code, title and category_id as required and adds two UI flags.
    /// </summary>
    public class ScorecardKPIKo : KoObject<ScorecardKPI>
    {
        public ScorecardKPIKo(){
            this.ObjectName = "ScorecardKPI";

            this.Map (f => f.code).Required ();
            this.Map (f => f.title).Required ();
            this.Map (f => f.category_id).Required ();

            // Both flags start false on every new client-side KPI.
            this.Extends = @"
                        self.accordionNodeExpanded = ko.observable(false);
                        self.completeKPIAttempt = ko.observable(false);
                       ";
            this.AutoMap();
        }
    }
}
