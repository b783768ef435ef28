/*
 * Models one question attached to a questionnaire, with its table mapping and its Knockout view
 * model. ValidateRelation fills ValidationResults and sets IsValid. Without forPublish it checks
 * only the title. With forPublish it also checks that choice-based questions use one consistent
 * data source and that range or rating questions have a usable numeric range. The map stores the
 * scalar fields, while Choices, DetailIdsToDelete, master_list_description and IsValid stay in
 * memory. The Ko class carries IsValid and ValidationResults over from the incoming data when they
 * are present.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

using System;
using System.Linq;
using System.Collections.Generic;

using SELMELIN.POCOs.Extenders;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class QuestionnaireRelation
    {
        public int questionnaire_relationship_id { get; set; }
        public int questionnaire_id { get; set; }
        public int company_id { get; set; }
        public string description { get; set; } // title
        public string comments { get; set; } // relation comment
        public int question_type { get; set; }
        public int estimated_completion_seconds { get; set; } 
        public bool mandatory { get; set; } 
        public int order_no { get; set; } 
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }

        public string hint { get; set; }

        public string answer { get; set; }
        public string range_from { get; set; }
        public string range_to { get; set; }
        public string range_step { get; set; }

        /// <summary>
        /// Not mapped to a column. During publish validation of a choice-type question,
        /// ValidateRelation reads Count on it; if the list is null that read throws and ends in the
        /// Internal Error result.
        /// </summary>
        public List<QuestionnaireRelationChoice> Choices { get; set; }
        public List<int> DetailIdsToDelete { get; set; }

        /// <summary>
        /// Set true by the constructor and left that way until ValidateRelation runs, so a relation
        /// that has not been validated reports valid.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// When nonzero, choices come from a master list instead of Choices; the publish check
        /// rejects using both at once.
        /// </summary>
        public int master_list_id { get; set; }

        public string master_list_description { get; set; }

        /// <summary>
        /// Starts as an empty list. ValidateRelation clears it on each run, so results from earlier
        /// calls never pile up.
        /// </summary>
        public List<CustomValidationResult> ValidationResults = new List<CustomValidationResult>();

        public void ValidateRelation(bool forPublish=false)
        {
            try
            {
                // Reuses the existing list so that any reference already held to it sees the new
                // results. A null list, which the public field allows, is replaced with a new one.
                if (ValidationResults == null)
                {
                    ValidationResults = new List<CustomValidationResult>();
                } 
                else
                {
                    ValidationResults.Clear();
                }

                // Checked in both modes: a null, empty or whitespace-only description adds the
                // Title error.
                if (string.IsNullOrWhiteSpace(description))
                {
                    ValidationResults.Add(new CustomValidationResult() { Field = "Title", ErrorMessage = "Field Title Is Required." });
                }
                

                // Only publishing enforces the type-specific rules. Any question_type not listed
                // in the switch gets no further checks.
                if (forPublish==true)
                {

                    switch (question_type)
                    {
                        case (int)QuestionaryRelationType.QUESTIONS_CHECKBOXLIST:
                        case (int)QuestionaryRelationType.QUESTIONS_DROPDOWN:
                        case (int)QuestionaryRelationType.QUESTION_RADIOBUTTONLIST:
                            // A master_list_id of 0 means manual choices, and at least two are
                            // needed. With a master list, any manual choice is an error. For
                            // example, no list with one choice fails, while list 7 with zero
                            // choices passes.
                            if (master_list_id == 0)
                            {
                                if (Choices.Count < 2)
                                {
                                    ValidationResults.Add(new CustomValidationResult() { Field = "Choices", ErrorMessage = description + ": Field Choices requires at least 2 Choices." });
                                }
                            }
                            else
                            {
                                if (Choices.Count > 0)
                                {
                                    ValidationResults.Add(new CustomValidationResult() { Field = "DataSource", ErrorMessage = description + ": You can not have both manual choices and lists as datasources!" });
                                }
                            }
                            break;
                        case (int)QuestionaryRelationType.QUESTION_NUMERICALRANGE:
                        case (int)QuestionaryRelationType.QUESTION_RATING:
                            // Each range string is parsed separately, so every bad field gets its
                            // own message. fieldsOk skips the cross-checks when any parse failed,
                            // because the zero defaults would add misleading errors.
                            int rangeFrom = 0;
                            int rangeTo = 0;
                            int rangeStep = 0;

                            bool fieldsOk = true;

                            if (!int.TryParse(range_from, out rangeFrom))
                            {
                                ValidationResults.Add(new CustomValidationResult() { Field = "Range From", ErrorMessage = description + ": Field Range From Is Not A Valid Number." });
                                fieldsOk = false;
                            }
                            if (!int.TryParse(range_to, out rangeTo))
                            {
                                ValidationResults.Add(new CustomValidationResult() { Field = "Range To", ErrorMessage = description + ": Field Range To Is Not A Valid Number." });
                                fieldsOk = false;
                            }
                            if (!int.TryParse(range_step, out rangeStep))
                            {
                                ValidationResults.Add(new CustomValidationResult() { Field = "Range Step", ErrorMessage = description + ": Field Range Step Is Not A Valid Number." });
                                fieldsOk = false;
                            }

                            if (fieldsOk)
                            {
                                if (rangeFrom >= rangeTo)
                                {
                                    ValidationResults.Add(new CustomValidationResult() { Field = "Range From", ErrorMessage = description + ": Field Range From Must Be Less Than Range To." });
                                }

                                // Requires room for at least one step. With from 1, to 5 and step
                                // 5 this fails, because 1 + 5 = 6 is greater than 5.
                                if (rangeFrom + rangeStep > rangeTo)
                                {
                                    ValidationResults.Add(new CustomValidationResult() { Field = "Range Step", ErrorMessage = description + ": Field Range Step Must Allow At Least One Step From Range From." });
                                }

                                // The zero check comes before the modulo, which would otherwise
                                // throw DivideByZeroException.
                                if (rangeStep == 0)
                                {
                                    ValidationResults.Add(new CustomValidationResult() { Field = "Range Step", ErrorMessage = description + ": Field Range Step should not be equal to 0." });
                                }
                                else
                                {
                                    // The steps must land exactly on the upper bound. From 0 to
                                    // 10, step 5 passes because 10 % 5 is 0, but step 3 leaves 1
                                    // and fails. From 1 to 10, step 3 passes because 9 % 3 is 0.
                                    if ((rangeTo - rangeFrom) % rangeStep != 0)
                                    {
                                        ValidationResults.Add(new CustomValidationResult() { Field = "Range Step", ErrorMessage = description + ": Field Range Step Allows Stepping Over Range To." });
                                    }
                                }
                            }
                            break;
                    }
                }

                // Valid only when no rule added a result, in either mode.
                this.IsValid = ValidationResults.Count == 0;
            }
            catch (Exception)
            {
                // Any exception appends this entry after whatever results were already recorded
                // and forces IsValid to false.
                this.ValidationResults.Add(new CustomValidationResult() { Field = "Internal Error", ErrorMessage = "Relation Validation Failed." });
                this.IsValid = false;
            }

        }

        public QuestionnaireRelation()
        {
            IsValid = true;
        }
    }

    public class QuestionnaireRelationMap : EntityMap<QuestionnaireRelation>
    {

        public QuestionnaireRelationMap() : base()
        {
            EntityName = "questionnaire_related_question";
            Map(f => f.questionnaire_relationship_id).Column("questionnaire_relationship_id").Key().ReadOnly();
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.question_type).Column("question_type");
            Map(f => f.estimated_completion_seconds).Column("estimated_completion_seconds");
            Map(f => f.mandatory).Column("mandatory");
            Map(f => f.order_no).Column("order_no");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.hint).Column("hint");

            Map(f => f.answer).Column("answer");
            Map(f => f.range_from).Column("range_from");
            Map(f => f.range_to).Column("range_to");
            Map(f => f.range_step).Column("range_step"); 

            // These members have no column and are held only on the object.
            Map(f => f.Choices).Ignore();
            Map(f => f.DetailIdsToDelete).Ignore();

            // Only the master list id is stored; its description is ignored by the map.
            Map(f => f.master_list_id).Column("master_list_id");
            Map(f => f.master_list_description).Ignore();

            Map(f => f.IsValid).Ignore(); //computed

            AutoMap();
        }

    }

    public class QuestionnaireRelationKo : KoObject<QuestionnaireRelation>
    {
        public QuestionnaireRelationKo() : base()
        {
            ObjectName = "QuestionnaireRelation";
            Map(f => f.description).Required();
            // JavaScript that runs when the view model is built. IsValid and ValidationResults are
            // taken from the data when defined, and otherwise default to true and an empty array.
            // Choices is a deferred observable array, and hasChoices is true whenever Data.Choices
            // is truthy; an empty JavaScript array is truthy, so an empty list also sets it true.
            // is_mandatory_yesno reads 1 when mandatory and 2 otherwise; writing 1 sets mandatory
            // true and any other value sets it false. DetailIdsToDelete always starts empty on the
            // client.
            Extends = @"self.accordionNodeExpanded = ko.observable(false);
                        self.relationCode = ko.observable('');
                        if(Data.IsValid != undefined)
                            self.IsValid = ko.observable(Data.IsValid);
                        else
                            self.IsValid = ko.observable(true);
                        if(Data.ValidationResults != undefined)
                            self.ValidationResults = ko.observableArray(Data.ValidationResults);
                        else
                            self.ValidationResults = ko.observableArray([]);

                        self.enableRelationshipMarkdownPreview = ko.observable(false);
                        self.enableRelationCommentMarkdownPreview = ko.observable(false);
                        self.enableRelationshipHintMarkdownPreview = ko.observable(false);
                        self.question_type_descr = ko.observable('');
                        self.relation_type_descr = ko.observable('');
                        self.available_relations_count = ko.observable(0);
                        self.completeRelationAttempt = ko.observable(false);

                        if(!Data.Choices) {
                            self.Choices = ko.observableArray([]).extend({deferred:true});
                            self.hasChoices = ko.observable(false);
                        }
                        else {
                            self.Choices = ko.observableArray(Data.Choices).extend({deferred:true});
                            self.hasChoices = ko.observable(true);
                        }

                        self.is_mandatory_yesno = ko.computed({
                            read: function () {
                                return (self.mandatory() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.mandatory(true) : self.mandatory(false))
                            }
                        });
                        self.DetailIdsToDelete =ko.observableArray([]);";
            AutoMap();
        }
    }
}
