/*
 * Defines the scorecard record, its table mapping and its client-side observable object. The
 * mapping writes the scalar fields to score_scorecard and leaves out the list, description and
 * view-only properties. The client object adds a zero-padded display code, a yes/no adapter over
 * show_ranking, and an empty deferred categories array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Mapping;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// The scalar target and target_stores fields are the stored forms; targetList and
    /// target_storesList are the list forms that the validation attributes check.
    /// </summary>
    [Serializable()]
    public class Scorecard : SelmelinBaseEntity, IObjectWithState
    {
        [PrimaryKey()]
        public int scorecard_id { get; set; }
        [CustomRequired(ValidationType = ValidationType.Always)]
        [TranslationKey("Scorecard.Title", "Title")]
        public string title { get; set; }
        public string comments { get; set; }
        public decimal totalscore { get; set; }
        public int status { get; set; }
        public string status_descr { get; set; }
        public int view_status { get; set; }
        public DateTime release_date { get; set; }
        public DateTime stopped_date { get; set; }

        public string target { get; set; }
        /// <summary>
        /// Checked only for Publish validation, with a prerequisite on target_stores and
        /// target_storesList named as the second required field.
        /// </summary>
        [CustomListRequired(ValidationType = ValidationType.Publish, SecondRequiredFieldKey = "target_storesList"
            , PrerequisitePropertyName = "target_stores", PrerequisitePropertyOperator = ValidationCompareOperator.Equal
            , PrerequisitePropertyValue = "")]
        [TranslationKey("Scorecard.UsersTarget", "Users Target")]
        public List<String> targetList { get; set; }

        public string target_stores { get; set; }
        [TranslationKey("Scorecard.StoresTarget", "Stores Target")]
        public List<String> target_storesList { get; set; }

        public int target_type { get; set; }

        public int store_group_id { get; set; }

        public Boolean show_ranking { get; set; }

        /// <summary>
        /// Required by IObjectWithState and not mapped to a column here.
        /// </summary>
        public State State { get; set; }
    }
    
    public class ScorecardMap : EntityMap<Scorecard>
    {
        public ScorecardMap(){

            this.EntityName = "score_scorecard";

            // The key is read-only and used for ordering, so inserts do not write scorecard_id.
            this.Map(f => f.scorecard_id).Column("scorecard_id").Key().ReadOnly().OrderBy();
            this.Map(f => f.company_id).Column("company_id");
            this.Map(f => f.title).Column("title");
            this.Map(f => f.comments).Column("comments");
            this.Map(f => f.totalscore).Column("totalscore");
            this.Map(f => f.status).Column("status");
            this.Map(f => f.create_date).Column("create_date");
            this.Map(f => f.create_user).Column("create_user");
            this.Map(f => f.last_update).Column("last_update");
            this.Map(f => f.last_user).Column("last_user");

            // create_time and last_time come from the base entity and have no column in this
            // table.
            this.Map(f => f.create_time).Ignore();
            this.Map(f => f.last_time).Ignore();
            
            // status_descr and view_status are not bound to any column of score_scorecard.
            this.Map(f => f.status_descr).Ignore();
            this.Map(f => f.view_status).Ignore();

            this.Map(f => f.target).Column("target");
            // Although it is given a column name, the list is ignored for persistence; only the
            // string target column is stored.
            this.Map(f => f.targetList).Column("targetList").Ignore();

            this.Map(f => f.target_stores).Column("target_stores");
            this.Map(f => f.target_storesList).Column("targetStoresList").Ignore();

            this.Map(f => f.release_date).Column("release_date");
            this.Map(f => f.stopped_date).Column("stopped_date");

	        this.Map(f => f.target_type).Column("target_type");

            this.Map(f => f.show_ranking).Column("show_ranking");
            // store_group_id stays unmapped while the other Scorecard fields are bound above.
            this.Map(f => f.store_group_id).Ignore();
            this.AutoMap();
        }
        
    }

    public class ScorecardKo : KoObject<Scorecard>
    {
        public ScorecardKo(){
            this.ObjectName = "scorecard";

			this.Map (f => f.title).Required ();

            // scorecard_code left-pads the id with zeros to 12 characters, so 42 becomes
            // "000000000042"; an id longer than 12 digits gets a negative substr length, which
            // adds no zeros. show_ranking_yesno reads true as 1 and false as 2, and writing 1 sets
            // true while any other value sets false.
            this.Extends = @"
                        self.scorecard_code = ko.computed(function () {
                            return ""000000000000"".substr(0, ""000000000000"".toString().length - self.scorecard_id().toString().length) + self.scorecard_id().toString();
                        });

                        self.show_ranking_yesno = ko.computed({
                            read: function () {
                                return (self.show_ranking() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.show_ranking(true) : self.show_ranking(false))
                            }
                         });

                        self.categoriesArray = ko.observableArray([]).extend({ deferred: true });
                       ";
            this.AutoMap();

        }
    }

}
