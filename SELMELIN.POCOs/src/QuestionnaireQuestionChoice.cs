/*
 * Defines one answer choice of a questionnaire question in four forms: the stored entity, its
 * mapping to the questionnaire_question_choice table, a Knockout view-model definition for the
 * browser, and a reduced copy for the mobile app. The map and the Knockout object both start from
 * the entity's properties, and the DTO is built from an entity instance. Three members
 * (SubQuestions, is_choice_other, DetailIdsToDelete) are excluded from the table mapping, so they
 * live only in memory. is_choice_other is still copied into the DTO.
 */
using Binarytree.Data.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class QuestionnaireQuestionChoice : SelmelinBaseEntity
    {
        /// <summary>
        /// Marked Key and ReadOnly in the map below, and used there as the default ascending sort
        /// order.
        /// </summary>
        [PrimaryKey]
        public int questionnaire_question_choice_id { get; set; }
        public int questionnaire_question_id { get; set; }
        public int questionnaire_id { get; set; }
        [TranslationKey("QuestionnaireQuestionChoice.Description", "Description")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string description { get; set; }
        public string comments { get; set; }
        public int next_questionnaire_question_id { get; set; }
        public int next_questionnaire_group_id { get; set; }
        /// <summary>
        /// The client-side script caps this at 100; nothing on the entity itself enforces a range.
        /// </summary>
        public Decimal score { get; set; }
        public int order_no { get; set; }
        /// <summary>
        /// Ignored by the map, so loading a choice leaves this unset and saving does not write it;
        /// other code has to fill it.
        /// </summary>
        public List<QuestionnaireQuestion> SubQuestions { get; set; }
        /// <summary>
        /// Not persisted; it carries ids from the caller and is never stored in the choice row.
        /// </summary>
        public List<int> DetailIdsToDelete { get; set; }
        public bool is_disabled { get; set; }
        public bool default_selection { get; set; }
        /// <summary>
        /// Ignored by the map, so it never comes from the database, but the mobile DTO copies it as
        /// is.
        /// </summary>
        public bool is_choice_other { get; set; }
        public bool exclude_question_from_points { get; set; }
        public bool require_comment_on_selection { get; set; }
    }

    public class QuestionnaireQuestionChoiceMap : EntityMap<QuestionnaireQuestionChoice>
    {
        public QuestionnaireQuestionChoiceMap()
        {
            EntityName = "questionnaire_question_choice";
            Map(f => f.questionnaire_question_choice_id).Column("questionnaire_question_choice_id").Key().ReadOnly().OrderBy(dbSortDirection.Ascending);
            Map(f => f.questionnaire_question_id).Column("questionnaire_question_id");
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            // company_id and the create_* and last_* audit fields are not declared in the entity
            // class; they come from SelmelinBaseEntity.
            Map(f => f.company_id).Column("company_id");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.next_questionnaire_question_id).Column("next_questionnaire_question_id");
            Map(f => f.next_questionnaire_group_id).Column("next_questionnaire_group_id");
            Map(f => f.score).Column("score");
            Map(f => f.order_no).Column("order_no");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.is_disabled).Column("is_disabled");
            Map(f => f.default_selection).Column("default_selection");
            Map(f => f.exclude_question_from_points).Column("exclude_question_from_points");
            Map(f => f.require_comment_on_selection).Column("require_comment_on_selection");
            // These three properties have no column; every other property above is mapped to a
            // column of the same name.
            Map(f => f.SubQuestions).Ignore();
            Map(f => f.is_choice_other).Ignore();
            Map(f => f.DetailIdsToDelete).Ignore();
            AutoMap();
        }
    }

    public class QuestionnaireQuestionChoiceKo : KoObject<QuestionnaireQuestionChoice>
    {
        public QuestionnaireQuestionChoiceKo()
        {
            ObjectName = "QuestionnaireQuestionChoice";
            // On the client the audit dates are read-only and shown in day/month/year form via
            // moment.
            Map(f => f.create_date).ReadOnly().Format(@"moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format(@"moment(#Data#).format('DD/MM/YYYY')");
            // Injected script adds a client-side maximum of 100 on score and rebuilds description
            // as a required observable from the raw Data value. This matches the server-side
            // CustomRequired attribute on description.
            Extends = @" self.score.extend({
                            max:{
                                message: 'Value cannot be greater than 100.',
                                params: 100
                            }
                         });
                        self.description = ko.observable(Data.description).extend({required:true});
                       ";
            AutoMap();
        }
    }

    /// <summary>
    /// This DTO class maps pretty much all properties s as they are thus it could be considered unneeded.
    /// However it is being kept to be compliant with the api pattern that requires the existance of 
    /// such a DTO class.
    /// </summary>
    public class MobileQuestionnaireQuestionChoiceDTO
    {
        public int questionnaire_question_choice_id { get; set; }
        public int questionnaire_question_id { get; set; }
        public int questionnaire_id { get; set; }
        public string description { get; set; }
        public Decimal score { get; set; }
        public int order_no { get; set; }
        public bool is_disabled { get; set; }
        public bool default_selection { get; set; }
        public bool is_choice_other { get; set; }

        /// <summary>
        /// Copies nine fields unchanged and drops comments, the next_* links, the flags that are
        /// not copied, SubQuestions and the audit fields; a null argument throws on the first read.
        /// </summary>
        public MobileQuestionnaireQuestionChoiceDTO(QuestionnaireQuestionChoice data)
        {
            questionnaire_question_choice_id = data.questionnaire_question_choice_id;
            questionnaire_question_id = data.questionnaire_question_id;
            questionnaire_id = data.questionnaire_id;
            description = data.description;
            score = data.score;
            order_no = data.order_no;
            is_disabled = data.is_disabled;
            default_selection = data.default_selection;
            is_choice_other = data.is_choice_other;
        }
    }
}
