/*
 * Defines a scorecard KPI category in three forms. The entity carries validation attributes, the
 * map ties it to score_scorecard_kpi_categories, and the Knockout definition feeds the client view
 * model. The map stores only scalar columns, so the Messages and DetailIdsToDelete lists are not
 * persisted through it. company_id and the audit fields are inherited from SelmelinBaseEntity,
 * which is why they are mapped without being declared here.
 */
using System.Collections.Generic;
using System.Web;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using System.Linq;
using Binarytree.Data.Enums;


namespace SELMELIN.POCOs
{
    public class ScorecardKPICategory : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int category_id { get; set; }
        public int scorecard_id { get; set; }
        /// <summary>
        /// title is required under every validation type. The Knockout map also marks it Required,
        /// so the client checks it as well.
        /// </summary>
        [TranslationKey("ScorecardKPICategory.Title", "Title")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string title { get; set; }
        public string comments { get; set; }
        public string colour { get; set; }
        public int order_number { get; set; }
        public string score_sum_type { get; set; }
        
        /// <summary>
        /// Messages and DetailIdsToDelete are ignored by the map, so loading or applying them
        /// happens outside this mapping.
        /// </summary>
        public List<ScorecardKPICategoryMessage> Messages { get; set; }
        public List<int> DetailIdsToDelete { get; set; }
    }



    public class ScorecardKPICategoryMap : EntityMap<ScorecardKPICategory>
    {
        public ScorecardKPICategoryMap()
        {
            EntityName = "score_scorecard_kpi_categories";

            // category_id is the Key, is ReadOnly and requests ascending ordering.
            Map(f => f.category_id).Column("category_id").Key().ReadOnly().OrderBy(dbSortDirection.Ascending);
            Map(f => f.scorecard_id).Column("scorecard_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.title).Column("title");
            Map(f => f.comments).Column("comments");
            Map(f => f.colour).Column("colour");
            Map(f => f.order_number).Column("order_number");
            Map(f => f.score_sum_type).Column("score_sum_type");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            // The base entity's create_time and last_time are ignored; only the date and user
            // audit columns are stored.
            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();
            Map(f => f.Messages).Ignore();
            Map(f => f.DetailIdsToDelete).Ignore();



            AutoMap();
        }
    }

    public class ScorecardKPICategoryKo : KoObject<ScorecardKPICategory>
    {
        public ScorecardKPICategoryKo()
        {
            ObjectName = "ScorecardKPICategory";

            Map(f => f.title).Required();

            // Extends holds JavaScript that adds two Knockout observables to self,
            // accordionNodeExpanded and completeCategoryAttempt. Both start as false.
            Extends = @"
                        self.accordionNodeExpanded = ko.observable(false);
                        self.completeCategoryAttempt = ko.observable(false);
                       ";




            AutoMap();
        }
    }

}
