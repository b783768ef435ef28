/*
 * Holds a reusable question template record, ties it to the questionnaire_question_template entity
 * and validates it in code. QuestionnaireQuestionTemplate carries stored columns plus working data
 * such as Choices, DetailIdsToDelete, ValidationResults and IsValid, which the map marks as
 * ignored rather than binding them to columns. Validation comes from two places: declarative
 * attributes on description, Choices and range_step, and ValidateQuestion, which rewrites
 * ValidationResults and can clear IsValid. Callers must supply a ValidationResults list before
 * calling ValidateQuestion, and should set IsValid themselves, since the method only ever sets it
 * to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

using Binarytree.Data;
using System.ComponentModel.DataAnnotations;
using SELMELIN.Utilities.Reporting;
using System.Data;
using Binarytree.Data.Enums;
using AutoMapper;

namespace SELMELIN.POCOs
{ 
	public class QuestionnaireQuestionTemplate
	{
        /// <summary>
        /// The map marks this as the key, read-only, and sorts by it ascending.
        /// </summary>
        [PrimaryKey]
        public int questionnaire_question_template_id { get; set; }

        [TranslationKey("QuestionnaireQuestion.Description", "Description")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string description { get; set; }

        public int questionnaire_question_template_category_id { get; set; }

        public string comments { get; set; }

        /// <summary>
        /// Selects which checks apply: in ValidateQuestion, 30, 40 and 100 need choices and 70 and
        /// 90 need a valid range; the attributes check choices for 30 and 40 on publish and the
        /// step for 70.
        /// </summary>
        public int question_type { get; set; }

        public int estimated_completion_seconds { get; set; }

        public bool mandatory { get; set; }

        public bool photo_required { get; set; }

        public decimal weight { get; set; }

        public decimal points { get; set; }

        public string formula { get; set; }

        public string hint { get; set; }

        public string answer { get; set; }

        /// <summary>
        /// Each CustomListRequired applies at publish time, one when question_type equals 30 and
        /// one when it equals 40; ValidateQuestion is stricter, requiring at least two choices, and
        /// also covers type 100.
        /// </summary>
        [TranslationKey("QuestionnaireQuestion.MultipleChoiceChoices", "Multiple choice choices")]
        [CustomListRequired(ValidationType = ValidationType.Publish, PrerequisitePropertyName = "question_type", PrerequisitePropertyOperator = ValidationCompareOperator.Equal, PrerequisitePropertyValue = "30")]
        [CustomListRequired(ValidationType = ValidationType.Publish, PrerequisitePropertyName = "question_type", PrerequisitePropertyOperator = ValidationCompareOperator.Equal, PrerequisitePropertyValue = "40")]
        // ATENTION, this below decorator serves to validate items of the questionnaire question list. Please don't erase it!
        [ValidationIncludeItemValidations]
        public List<QuestionnaireQuestionTemplateChoice> Choices { get; set; }

        public List<int> DetailIdsToDelete { get; set; }

        [TranslationKey("QuestionnaireQuestion.RangeFrom", "Range from")]
        public int range_from { get; set; }

        [TranslationKey("QuestionnaireQuestion.RangeTo", "Range to")]
        public int range_to { get; set; }

        /// <summary>
        /// CustomRangeStep compares against range_from and range_to, and only when question_type is
        /// 70, on every validation pass.
        /// </summary>
        [TranslationKey("QuestionnaireQuestion.RangeStep", "Range step")]
        [CustomRangeStep("range_from", "range_to", ValidationType = ValidationType.Always, PrerequisitePropertyName = "question_type", PrerequisitePropertyOperator = ValidationCompareOperator.Equal, PrerequisitePropertyValue = "70")]
        public int range_step { get; set; }

        public string question_type_descr { get; set; }

        public string questionCode { get; set; }

        public bool correct_answer { get; set; }

        public int choices_render_type { get; set; }

        public int min_required_selections { get; set; }

        public int max_allowed_selections { get; set; }

        public int other_choice_id { get; set; }

        public string other_choice_question_description { get; set; }

        public bool allow_other_choice { get; set; }

        /// <summary>
        /// Must be non-null before ValidateQuestion runs, because the method clears and appends to
        /// this list without ever creating it.
        /// </summary>
        public List<CustomValidationResult> ValidationResults { get; set; }

        public bool IsValid { get; set; }

        /// <summary>
        /// Records each problem as a field name and message in ValidationResults and sets IsValid
        /// to false when at least one is found. A blank or whitespace description always fails
        /// under the field name "Title", then the type-specific checks run. An exception after the
        /// list is cleared, such as a null Choices list or a range_step of zero, becomes one
        /// Internal Error entry plus IsValid false instead of escaping the method.
        /// </summary>
        public void ValidateQuestion()
        {
            try
            {
                // Clearing first stops results from an earlier call from lingering; IsValid is not
                // reset here.
                ValidationResults.Clear();

                if (string.IsNullOrWhiteSpace(this.description))
                {
                    ValidationResults.Add(new CustomValidationResult() { Field = "Title", ErrorMessage = "Field Title Is Required." });
                }

                switch (this.question_type)
                {
                    case 30:
                    case 40:
                    case 100:

                        // Choices is dereferenced without a null check, so a null list ends in the
                        // catch block's Internal Error entry rather than this message; a list of
                        // one choice gets this message.
                        if (this.Choices.Count < 2)
                        {
                            ValidationResults.Add(new CustomValidationResult() { Field = "Choices", ErrorMessage = "Field Choices requires at least 2 Choices." });
                        }

                        break;

                    case 70:
                    case 90:

                        // These locals shadow the properties, and every range check below reads
                        // the copies.
                        int range_from = this.range_from;

                        int range_to = this.range_to;

                        int range_step = this.range_step;

                        bool validate_range = true;

                        if (!int.TryParse(range_from.ToString(), out range_from))
                        {
                            ValidationResults.Add(new CustomValidationResult() { Field = "Range From", ErrorMessage = "Field Range From Is Not A Valid Number." });

                            validate_range = false;
                        }

                        if (!int.TryParse(range_to.ToString(), out range_to))
                        {
                            ValidationResults.Add(new CustomValidationResult() { Field = "Range To", ErrorMessage = "Field Range To Is Not A Valid Number." });

                            validate_range = false;
                        }

                        if (!int.TryParse(range_step.ToString(), out range_step))
                        {
                            ValidationResults.Add(new CustomValidationResult() { Field = "Range Step", ErrorMessage = "Field Range Step Is Not A Valid Number." });

                            validate_range = false;
                        }

                        // Tracing range_from 0, range_to 10, range_step 3: 0 < 10 passes, 0 + 3 <=
                        // 10 passes, but 10 % 3 is 1, so the stepping-over message is added; step
                        // 5 passes all three. Equal bounds such as 5 and 5 fail the first check,
                        // and one question can collect several messages.
                        if (validate_range)
                        {
                            if (range_from >= range_to)
                            {
                                ValidationResults.Add(new CustomValidationResult() { Field = "Range From", ErrorMessage = "Field Range From Must Be Less Than Range To." });
                            }

                            if (range_from + range_step > range_to)
                            {
                                ValidationResults.Add(new CustomValidationResult() { Field = "Range Step", ErrorMessage = "Field Range Step Must Allow At Least One Step From Range From." });
                            }

                            // A range_step of zero makes this modulo throw DivideByZeroException,
                            // which the catch reports as Internal Error instead of a range
                            // message.
                            if ((range_to - range_from) % range_step != 0)
                            {
                                ValidationResults.Add(new CustomValidationResult() { Field = "Range Step", ErrorMessage = "Field Range Step Allows Stepping Over Range To." });
                            }
                        }

                        break;

                    default:

                        break;
                }

                // With no errors IsValid keeps whatever value it had before the call.
                if (ValidationResults.Count > 0)
                {
                    this.IsValid = false;
                }
            }
            catch (Exception)
            {
                // This catch adds a message and sets IsValid to false.
                ValidationResults.Add(new CustomValidationResult() { Field = "Internal Error", ErrorMessage = "Question Validation Failed." });

                this.IsValid = false;
            }
        }

        //provided by Row Add default
        public int create_user { get; set; }		
		public DateTime create_date {get;set;}
		public int last_user {get;set;}
		public DateTime last_update {get;set;}	
		public int company_id {get;set;}		
		
    }
    
	/// <summary>
	/// Ties QuestionnaireQuestionTemplate to the questionnaire_question_template entity: stored
	/// properties get explicit columns of the same name, working-only properties are ignored, and
	/// AutoMap runs last.
	/// </summary>
	public class QuestionnaireQuestionTemplateMap : EntityMap<QuestionnaireQuestionTemplate>
    {
        public QuestionnaireQuestionTemplateMap() : base()
        {
		
			this.EntityName = "questionnaire_question_template";
			
 			this.Map(f => f.questionnaire_question_template_id).Column("questionnaire_question_template_id").Key().ReadOnly().OrderBy(dbSortDirection.ASC);
			
			this.Map(f => f.questionnaire_question_template_category_id).Column("questionnaire_question_template_category_id");
			
			this.Map(f => f.company_id).Column("company_id");
			
			this.Map(f => f.description).Column("description");
			
			this.Map(f => f.comments).Column("comments");
			
			this.Map(f => f.question_type).Column("question_type");
			
			this.Map(f => f.estimated_completion_seconds).Column("estimated_completion_seconds");
			
			this.Map(f => f.mandatory).Column("mandatory");
			
			this.Map(f => f.photo_required).Column("photo_required");
			
			this.Map(f => f.weight).Column("weight");
			
			this.Map(f => f.points).Column("points");
			
			this.Map(f => f.formula).Column("formula");
			
			this.Map(f => f.hint).Column("hint");
			
			this.Map(f => f.answer).Column("answer");
			
			this.Map(f => f.create_user).Column("create_user");
			
			this.Map(f => f.create_date).Column("create_date");
			
			this.Map(f => f.last_user).Column("last_user");
			
			this.Map(f => f.last_update).Column("last_update");
			
			this.Map(f => f.range_from).Column("range_from");
			
			this.Map(f => f.range_to).Column("range_to");
			
			this.Map(f => f.range_step).Column("range_step");

            // Choices, DetailIdsToDelete, the type description, question code and validation state
            // are ignored, so none of them has a column in this mapping.
            this.Map(f => f.Choices).Ignore();

            this.Map(f => f.DetailIdsToDelete).Ignore();

            this.Map(f => f.question_type_descr).Ignore();
            
            this.Map(f => f.questionCode).Ignore();

            this.Map(f => f.IsValid).Ignore();

            this.Map(f => f.ValidationResults).Ignore();

            /********************************************* Fields for Multi Answer *********************************************/
            this.Map(f => f.correct_answer).Column("correct_answer");

            this.Map(f => f.choices_render_type).Column("choices_render_type");

            this.Map(f => f.min_required_selections).Column("min_required_selections");

            this.Map(f => f.max_allowed_selections).Column("max_allowed_selections");

            this.Map(f => f.other_choice_id).Column("other_choice_id");

            // Within the multi-answer group these two are ignored while the others map to columns,
            // so their values come only from code that sets them.
            this.Map(f => f.other_choice_question_description).Ignore();

            this.Map(f => f.allow_other_choice).Ignore();
            /********************************************* Fields for Multi Answer *********************************************/

            this.AutoMap();
	    }
    }
    
}
