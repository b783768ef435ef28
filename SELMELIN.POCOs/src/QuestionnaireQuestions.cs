using System.Collections.Generic;
using System.Linq;
using System.Web;
using Binarytree.Data.Mapping;
using System.ComponentModel.DataAnnotations;
using System.Data;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Mapping for QuestionnaireQuestion
    /// </summary>
    public class QuestionnaireQuestionMap : EntityMap<QuestionnaireQuestion>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnaireQuestionMap"/> class.
        /// </summary>
        public QuestionnaireQuestionMap()
        {
            // declare our table name for this entity
            EntityName = "questionnaire_question";

            // declare our properties and the corresponding column they are mapped to
            Map(f => f.questionnaire_question_id).Column("questionnaire_question_id").Key().ReadOnly().OrderBy();
            // The explicit Column mappings up to the Ignore block bind properties to columns of
            // questionnaire_question with the same names. Renaming a property must keep its Column
            // string, or the column binding is lost.
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.question_type).Column("question_type");
            Map(f => f.estimated_completion_seconds).Column("estimated_completion_seconds");
            Map(f => f.mandatory).Column("mandatory");
            Map(f => f.photo_required).Column("photo_required");
            Map(f => f.skippable).Column("skippable");
            Map(f => f.order_no).Column("order_no");
            Map(f => f.questionnaire_group_id).Column("questionnaire_group_id");
            Map(f => f.questionnaire_section_id).Column("questionnaire_section_id");
            Map(f => f.weight).Column("weight");
            Map(f => f.points).Column("points");
            Map(f => f.formula).Column("formula");
            Map(f => f.hint).Column("hint");
            Map(f => f.answer).Column("answer");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.parent_question_id).Column("parent_question_id");
            Map(f => f.parent_question_choice_id).Column("parent_question_choice_id");
            Map(f => f.is_subquestion).Column("is_subquestion");
            Map(f => f.range_from).Column("range_from");
            Map(f => f.range_to).Column("range_to");
            Map(f => f.range_step).Column("range_step");

            // These members are not stored in questionnaire_question. Choices, subquestions,
            // delete lists and the descriptive texts are filled or used outside this table and
            // must stay ignored so reads and writes do not expect such columns.
            Map(f => f.Choices).Ignore();
            Map(f => f.Subquestions).Ignore();
            Map(f => f.DetailIdsToDelete).Ignore();
            Map(f => f.SubquestionsIDsToDelete).Ignore();
            Map(f => f.question_type_descr).Ignore();
            Map(f => f.question_section_descr).Ignore();
            Map(f => f.questionCode).Ignore();
            // is_random_question, correct_answer and master_list_id are real columns even though
            // they sit among ignored members. Keep each line's Column or Ignore as it is when
            // moving entries.
            Map(f => f.is_random_question).Column("is_random_question");
            Map(f => f.correct_answer).Column("correct_answer");
            Map(f => f.master_list_id).Column("master_list_id");
            // master_list_description is only carried for display and transfer; master_list_id is
            // the stored value.
            Map(f => f.master_list_description).Ignore();
            Map(f => f.extra_hint).Column("extra_hint");
            Map(f => f.choices_render_type).Column("choices_render_type");
            Map(f => f.min_required_selections).Column("min_required_selections");
            Map(f => f.max_allowed_selections).Column("max_allowed_selections");
            // other_choice_id is stored, while allow_other_choice below is ignored. The browser
            // model derives allow_other_choice from other_choice_id being non-zero, so zero means
            // "no other choice".
            Map(f => f.other_choice_id).Column("other_choice_id");
            Map(f => f.other_choice_question_description).Ignore();
            Map(f => f.allow_other_choice).Ignore();
            Map(f => f.question_group_ids).Ignore();
            // AutoMap is called after every explicit declaration, as in the other maps in these
            // files.
            AutoMap();
        }
    }

    /// <summary>
    /// Knockout extensions for QuestionnaireQuestion model.
    /// </summary>
    public class QuestionnaireQuestionKo : KoObject<QuestionnaireQuestion>
    {
        #region Constructor

        /// <summary>
        /// Generates Knockout extensions for QuestionnaireQuestion class.
        /// </summary>
        public QuestionnaireQuestionKo()
        {
            // set our entity type name
            ObjectName = "QuestionnaireQuestion";

            // add observables available for this entity
            Map(f => f.description).Required();
            // A questionnaire_section_id of zero is treated as no reference, so a question must be
            // placed in a real section before validation passes.
            Map(f => f.questionnaire_section_id).IsNotZeroReferenceID();
            // The date fields are shown read-only through Moment.js in day/month/year order, with
            // #Data# replaced by the field value. The stored value is not changed by this format.
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            // This script runs inside the generated Knockout object, where self and Data refer to
            // the view model and the raw entity. The yes/no computeds map true to 1 and false to 2
            // for option controls. On write, only the value 1 gives true, so 2 and any other
            // value, including a string such as "1 " or undefined, give false. allow_other_choice
            // starts true exactly when Data.other_choice_id is not zero. The range patterns accept
            // only unsigned digit strings, so "-5", "1.5" or "10a" fail validation.
            // question_type_descr and question_section_descr are created here because the server
            // map ignores them. ValidationResults uses deferred updates so that many changes cause
            // one notification.
            Extends = @"
						self.allow_other_choice = ko.observable(Data.other_choice_id != 0 ? true:false);

						self.is_mandatory_yesno = ko.computed({
                            read: function () {
                                return (self.mandatory() ? 1 : 2);
                            },
                            write: function (value) {
                                if (value == 1){
                                    self.mandatory(true);
                                }
                                else {
                                    self.mandatory(false);
                                }
                            }
                        });

                        self.is_skippable_yesno = ko.computed({
                            read: function () {
                                return (self.skippable() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.skippable(true) : self.skippable(false))
                            }
                        });

						self.allow_other_choice_yesno = ko.computed({
                            read: function () {
                                return (self.allow_other_choice() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.allow_other_choice(true) : self.allow_other_choice(false))
                            }
                        });

						self.is_photo_required = ko.computed({
                            read: function () {
                                return (self.photo_required() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.photo_required(true) : self.photo_required(false))
                            }
                        });

                        self.range_from.extend({
                            pattern: {
                                message: 'Only numbers are allowed.',
                                params: /^\d+$/
                            }
                        });

                        self.range_to.extend({
                            pattern: {
                                message: 'Only numbers are allowed.',
                                params: /^\d+$/
                            }
                        });

                        self.range_step.extend({
                            pattern: {
                                message: 'Only numbers are allowed.',
                                params: /^\d+$/
                            }
                        });
                        self.question_type_descr = ko.observable('');
                        self.question_section_descr = ko.observable('');
                        self.accordionNodeExpanded = ko.observable(false);
                        self.hasChoices = ko.observable(false);
                        self.completeQuestionAttempt = ko.observable(false);
                        self.enableQuestionMarkdownPreview = ko.observable(false);
                        self.enableCommentMarkdownPreview = ko.observable(false);
                        self.enableHintMarkdownPreview = ko.observable(false);

                        self.correct_answer_yesno = ko.computed({
                            read: function () {
                                return (self.correct_answer() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.correct_answer(true) : self.correct_answer(false))
                            }
                         });

                        self.ValidationResults = ko.observableArray(Data.ValidationResults).extend({ deferred: true });
                       ";
            // AutoMap runs after the explicit observables and the Extends script have been set.
            AutoMap();
        }
        #endregion

    }

    /// <summary>
    /// Contains the link between questions and question groups. Used for quality question management.
    /// </summary>
    public class QuestionGroupRelations
    {
        /// <summary>
        /// The question ID
        /// </summary>
        public int questionnaire_question_id { get; set; }
        /// <summary>
        /// The questionnaire ID
        /// </summary>
        public int questionnaire_id { get; set; }
        /// <summary>
        /// The question group ID
        /// </summary>
        public int question_group_id { get; set; }
    }

    /// <summary>
    /// DTO they are going to iterate through the questionnaire hierarchy.
    /// </summary>
    public class MobileQuestionnaireQuestionDTO
    {
        /// <summary>
        /// The questionnaire question identifier
        /// </summary>
        public int questionnaire_question_id { get; set; }
        /// <summary>
        /// The questionnaire identifier
        /// </summary>
        public int questionnaire_id { get; set; }
        /// <summary>
        /// The description
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// The question type
        /// </summary>
        public int question_type { get; set; }

        /// <summary>
        /// Gets or sets the estimated completion seconds.
        /// </summary>
        /// <value>
        /// The estimated completion seconds.
        /// </value>
        public int estimated_completion_seconds { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MobileQuestionnaireQuestionDTO"/> is mandatory.
        /// </summary>
        /// <value>
        ///   <c>true</c> if mandatory; otherwise, <c>false</c>.
        /// </value>
        public bool mandatory { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [photo required].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [photo required]; otherwise, <c>false</c>.
        /// </value>
        public bool photo_required { get; set; }
        /// <summary>
        /// The order no
        /// </summary>
        public int order_no { get; set; }
        /// <summary>
        /// The questionnaire section identifier
        /// </summary>
        public int questionnaire_section_id { get; set; }
        /// <summary>
        /// The points
        /// </summary>
        public decimal points { get; set; }
        /// <summary>
        /// The hint
        /// </summary>
        public string hint { get; set; }
        /// <summary>
        /// Gets or sets the range from.
        /// </summary>
        /// <value>
        /// The range from.
        /// </value>
        public int range_from { get; set; }
        /// <summary>
        /// Gets or sets the range to.
        /// </summary>
        /// <value>
        /// The range to.
        /// </value>
        public int range_to { get; set; }
        /// <summary>
        /// Gets or sets the range step.
        /// </summary>
        /// <value>
        /// The range step.
        /// </value>
        public int range_step { get; set; }
        /// <summary>
        /// Gets or sets the question code.
        /// </summary>
        /// <value>
        /// The question code.
        /// </value>
        public string question_code { get; set; }
        /// <summary>
        /// Gets or sets the master list identifier.
        /// </summary>
        /// <value>
        /// The master list identifier.
        /// </value>
        public int master_list_id { get; set; }
        /// <summary>
        /// Gets or sets the master list description.
        /// </summary>
        /// <value>
        /// The master list description.
        /// </value>
        public string master_list_description { get; set; }
        /// <summary>
        /// Gets or sets the extra hint.
        /// </summary>
        /// <value>
        /// The extra hint.
        /// </value>
        public string extra_hint { get; set; }
        /// <summary>
        /// Gets or sets the type of the choices render.
        /// </summary>
        /// <value>
        /// The type of the choices render.
        /// </value>
        public int choices_render_type { get; set; }
        /// <summary>
        /// Gets or sets the minimum required selections.
        /// </summary>
        /// <value>
        /// The minimum required selections.
        /// </value>
        public int min_required_selections { get; set; }
        /// <summary>
        /// Gets or sets the maximum allowed selections.
        /// </summary>
        /// <value>
        /// The maximum allowed selections.
        /// </value>
        public int max_allowed_selections { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [allow other choice].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow other choice]; otherwise, <c>false</c>.
        /// </value>
        public bool allow_other_choice { get; set; }
        /// <summary>
        /// Gets or sets the other choice identifier.
        /// </summary>
        /// <value>
        /// The other choice identifier.
        /// </value>
        public int other_choice_id { get; set; }
        /// <summary>
        /// Gets or sets the other choice question description.
        /// </summary>
        /// <value>
        /// The other choice question description.
        /// </value>
        public string other_choice_question_description { get; set; }

        /// <summary>
        /// Gets or sets the choices.
        /// </summary>
        /// <value>
        /// The choices.
        /// </value>
        public List<MobileQuestionnaireQuestionChoiceDTO> Choices { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileQuestionnaireQuestionDTO"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public MobileQuestionnaireQuestionDTO(QuestionnaireQuestion data)
        {
            // range_from, range_to and range_step arrive as strings and are parsed to int.
            // TryParse leaves 0 when parsing fails, so null, "", "1.5", "abc" or "3000000000",
            // which overflows int, all become 0, while "10" becomes 10. A 0 here cannot be told
            // apart from a real 0.
            int rangeFrom = 0;
            int.TryParse(data.range_from,out rangeFrom);
            int rangeTo = 0;
            int.TryParse(data.range_to, out rangeTo);
            int rangeStep = 0;
            int.TryParse(data.range_step, out rangeStep);
            questionnaire_question_id = data.questionnaire_question_id;
            questionnaire_id = data.questionnaire_id;
            description = data.description;
            question_type = data.question_type;
            estimated_completion_seconds = data.estimated_completion_seconds;
            mandatory = data.mandatory;
            photo_required = data.photo_required;
            order_no = data.order_no;
            questionnaire_section_id = data.questionnaire_section_id;
            points = data.points;
            hint = data.hint;
            range_from = rangeFrom;
            range_to = rangeTo;
            range_step = rangeStep;
            // The mobile name question_code is taken from the entity's questionCode, which the map
            // ignores, so it holds whatever the caller set before building the DTO.
            question_code = data.questionCode;
            master_list_id = data.master_list_id;
            master_list_description = data.master_list_description;
            extra_hint = data.extra_hint;
            choices_render_type = data.choices_render_type;
            min_required_selections = data.min_required_selections;
            max_allowed_selections = data.max_allowed_selections;
            // allow_other_choice is ignored by the map, so it is only true here if the caller set
            // it on the entity; a freshly loaded row gives false.
            allow_other_choice = data.allow_other_choice;
            other_choice_id = data.other_choice_id;
            other_choice_question_description = data.other_choice_question_description;
            // Choices is always a non-null list. It is empty when the source Choices is null or
            // empty, so mobile consumers never receive null.
            Choices = new List<MobileQuestionnaireQuestionChoiceDTO>();
            if (data.Choices != null && data.Choices.Count > 0)
            {
                // Each choice is converted one to one, in source order.
                Choices.AddRange(data.Choices.Select((c) =>
                {
                    return new MobileQuestionnaireQuestionChoiceDTO(c);
                }));
            }
        }
    }

}
