/*
 * Models a scorecard period with a code, title, active flag and date range, maps it onto
 * score_scorecard_period, and builds a Knockout view model. Date rules appear twice. Attributes on
 * the entity require the code and both dates and compare date_to against date_from. The Ko map and
 * its JavaScript extender apply matching requirements on the client.
 */
using System;
using System.Web;
using SELMELIN.POCOs.Knockout;


using Binarytree.Data.Mapping;




using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using System.Linq;

using Binarytree.Data.Enums;



namespace SELMELIN.POCOs
{
    public class ScorecardPeriod : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int period_id { get; set; }
        public int scorecard_id { get; set; }
        /// <summary>
        /// code is required always and, through ScorecardInfo, must also be unique among a
        /// scorecard's periods.
        /// </summary>
        [TranslationKey("ScorecardPeriod.Code", "Code")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string code { get; set; }
        public string title { get; set; }
        public string comments { get; set; }
        public Boolean active { get; set; }
        /// <summary>
        /// date_from is a non-nullable DateTime, so an unset value is DateTime.MinValue rather than
        /// null.
        /// </summary>
        [TranslationKey("ScorecardPeriod.DateFrom", "Date from")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public DateTime date_from { get; set; }
        /// <summary>
        /// date_to must compare GreaterThan date_from under every validation type. A range running
        /// from the first to the last day of a month passes.
        /// </summary>
        [TranslationKey("ScorecardPeriod.DateTo", "DateTo")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        [CustomCompareDatetime("date_from", ValidationCompareOperator.GreaterThan, ValidationType = ValidationType.Always)]
        public DateTime date_to { get; set; }

    }
    

    public class ScorecardPeriodMap : EntityMap<ScorecardPeriod>
    {
        public ScorecardPeriodMap()
        {
            EntityName = "score_scorecard_period";

            Map(f => f.period_id).Column("period_id").Key().ReadOnly().OrderBy(dbSortDirection.Ascending);
            Map(f => f.scorecard_id).Column("scorecard_id");
            Map(f => f.code).Column("code");
            Map(f => f.title).Column("title");
            Map(f => f.comments).Column("comments");
            Map(f => f.active).Column("active");
            Map(f => f.date_from).Column("date_from");
            Map(f => f.date_to).Column("date_to");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();



            AutoMap();
        }
    }

    public class ScorecardPeriodKo : KoObject<ScorecardPeriod>
    {
        public ScorecardPeriodKo()
        {
            ObjectName = "ScorecardPeriod";

            Map(f => f.code).Required();
            // Both dates are shown through moment in day/month/four-digit-year order, so display
            // and any parsing must agree on that order.
            Map(f => f.date_from).Required().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.date_to).Required().Format("moment(#Data#).format('DD/MM/YYYY')");



            Extends = @"
                        self.date_to.extend({ laterThan: { refDateObs: self.date_from, refDateDescr: 'Date From', minHours: 0 } });

                        self.accordionNodeExpanded = ko.observable(false);
                        self.completePeriodAttempt = ko.observable(false);
                       ";





            AutoMap();
        }

    }

}
