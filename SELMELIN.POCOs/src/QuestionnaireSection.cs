/*
 * Defines a questionnaire section as a stored entity, as its mapping to the questionnaire_section
 * table, as a Knockout view-model definition and as a mobile DTO. A section has an order_no and a
 * parent_section_id, depth and linear_render_order_no, and all four reach the mobile app
 * unchanged. Three properties (pool_total_questions, number and sectionCode) are left out of the
 * table mapping. Code outside this file has to set them, and sectionCode is the only one of them
 * the DTO reads. The Knockout definition adds UI-only observables for expansion, completion
 * attempts and validation results. These observables have no counterpart in the entity.
 */
using Binarytree.Data.Mapping;
using System;
using System.Linq;
using System.Web;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
    public class QuestionnaireSection : SelmelinBaseEntity
    {
        /// <summary>
        /// Key column; the map marks it ReadOnly and uses it as the default ascending ordering.
        /// </summary>
        [PrimaryKey]
        public int questionnaire_section_id { get; set; }
        public int questionnaire_id { get; set; }
        [TranslationKey("QuestionnaireSection.Title", "Title")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int order_no { get; set; }
        public int number_of_questions { get; set; }
        public string colour { get; set; }
        public int parent_section_id { get; set; }
        public int depth { get; set; }
        /// <summary>
        /// Declared long, not int, and mapped to its own column; the DTO keeps the long type.
        /// </summary>
        public long linear_render_order_no { get; set; }
        /// <summary>
        /// Mapped to a column and labelled through a translation key, but it is not passed to the
        /// mobile DTO.
        /// </summary>
        [TranslationKey("QuestionnaireSection.RandomQuestionsPool", "Random questions pool")]
        public int random_questions_pool_id { get; set; }
        /// <summary>
        /// Stored with the section; it is not part of the mobile DTO.
        /// </summary>
        public int fixed_questions { get; set; }
        public int pool_total_questions { get; set; }        //mapping prop, ignored
        public int number {get; set; }                        //mapping prop, ignored
        public string sectionCode { get; set; }                        //mapping prop, ignored
        /// <summary>
        /// Mapped to the points column; it is not copied into the mobile DTO.
        /// </summary>
        public Decimal points { get; set; }
        public int render_type { get; set; }
    }

    public class QuestionnaireSectionMap : EntityMap<QuestionnaireSection>
    {
        public QuestionnaireSectionMap()
        {
            EntityName = "questionnaire_section";
            // Read-only key with ascending default ordering, matching the other questionnaire
            // entity maps.
            Map(f => f.questionnaire_section_id).Column("questionnaire_section_id").Key().ReadOnly().OrderBy(dbSortDirection.Ascending);
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            // company_id and the audit columns below are inherited from SelmelinBaseEntity, not
            // declared on this class.
            Map(f => f.company_id).Column("company_id");
            Map(f => f.title).Column("title");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.order_no).Column("order_no");
            Map(f => f.number_of_questions).Column("number_of_questions");
            Map(f => f.colour).Column("colour");
            Map(f => f.parent_section_id).Column("parent_section_id");
            Map(f => f.depth).Column("depth");
            Map(f => f.linear_render_order_no).Column("linear_render_order_no");
            Map(f => f.random_questions_pool_id).Column("random_questions_pool_id");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.fixed_questions).Column("fixed_questions");
            // Without these Ignore calls the three in-memory properties would be treated as
            // columns that the table does not have.
            Map(f => f.pool_total_questions).Ignore();
            Map(f => f.number).Ignore();
            Map(f => f.sectionCode).Ignore();
            Map(f => f.points).Column("points");
            Map(f => f.render_type).Column("render_type");
            AutoMap();
        }
    }

    public class QuestionnaireSectionKo : KoObject<QuestionnaireSection>
    {
        public QuestionnaireSectionKo()
        {
            ObjectName = "QuestionnaireSection";
            // Client-side required check on title, in step with the CustomRequired attribute on
            // the entity property.
            Map(f => f.title).Required();
            Map(f => f.create_date).ReadOnly().Format(@"moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format(@"moment(#Data#).format('DD/MM/YYYY')");
            // Adds client-only state: the accordion starts collapsed and completeSectionAttempt
            // starts false. ValidationResults comes from a Data.ValidationResults field that the
            // entity does not declare; if it is absent, Knockout starts the array empty. The
            // deferred extender batches change notifications, so a burst of updates fires
            // subscribers once.
            Extends = @"self.accordionNodeExpanded = ko.observable(false);
                        /*
                        self.random_questions_pool_id = ko.observable().extend({
                            validation: { validator: function (val, params) { this.message = 'This pool only contains ' + self.pool_total_questions() + ' questions. '; return (params.number() - params.fixed()) <= params.pool_total();},
                            message: '', params: { number: self.number_of_questions, fixed: self.fixed_questions, pool_total: self.pool_total_questions } }
                        });
                        */
                        //self.random_questions_pool_id = ko.observable();

                        self.completeSectionAttempt = ko.observable(false);

                        self.ValidationResults = ko.observableArray(Data.ValidationResults).extend({ deferred: true });
                       ";
            AutoMap();
        }
    }

    /// <summary>
    ///  This DTO class is necessary to avoid exposing data for editing in the mobile app
    /// </summary>
    public class MobileQuestionnaireSectionDTO
    {
        public int questionnaire_section_id { get; set; }
        public int questionnaire_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int order_no { get; set; }
        public string colour { get; set; }
        public int parent_section_id { get; set; }
        public int depth { get; set; }
        public long linear_render_order_no { get; set; }
        public string section_code { get; set; }
        public int render_type { get; set; }

        /// <summary>
        /// Copies the display and ordering fields, renaming sectionCode to section_code. It leaves
        /// out comments, question counts, pool settings, points and audit data, so the mobile app
        /// cannot receive or edit them.
        /// </summary>
        public MobileQuestionnaireSectionDTO(QuestionnaireSection data)
        {
            questionnaire_section_id = data.questionnaire_section_id;
            questionnaire_id = data.questionnaire_id;
            title = data.title;
            description = data.description;
            order_no = data.order_no;
            colour = data.colour;
            parent_section_id = data.parent_section_id;
            depth = data.depth;
            linear_render_order_no = data.linear_render_order_no;
            // sectionCode has no column, so this is empty unless code outside this file set it
            // before construction.
            section_code = data.sectionCode;
            render_type = data.render_type;
        }
    }
}
