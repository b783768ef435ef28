/*
 * Holds one question of a questionnaire with its choices, subquestions and editing helpers, and
 * checks it before it is saved or published. ValidateQuestion rebuilds the ValidationResults list
 * on each call and sets IsValid from whether any result was added. A blank description is always
 * reported. The section, choice, range and selection-count checks run only when forPublish is
 * true, and which of them apply depends on question_type, master_list_id and the Choices list. Any
 * exception during the checks is caught and turned into one generic error with IsValid false.
 */
using System.Collections.Generic;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class QuestionnaireQuestion : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int questionnaire_question_id { get; set; }

        public int questionnaire_id { get; set; }

        /// <summary>
        /// The attribute requires a description, and ValidateQuestion checks it again under the
        /// field name Title.
        /// </summary>
        [CustomRequired(ValidationType = ValidationType.Always)]
        [Helpers.TranslationKey("QuestionnaireQuestion.Description", "Description")]
        public string description { get; set; }

        public string comments { get; set; }

        public int question_type { get; set; }

        public int estimated_completion_seconds { get; set; }

        public bool mandatory { get; set; }

        public bool photo_required { get; set; }

        public bool skippable { get; set; }

        public int order_no { get; set; }

        public int questionnaire_group_id { get; set; }

        //CustomLookupRequired
        [CustomLookupRequired(ValidationType = ValidationType.Always)]
        [Helpers.TranslationKey("QuestionnaireQuestion.Section", "Section")]
        public int questionnaire_section_id { get; set; }

        public decimal weight { get; set; }

        public decimal points { get; set; }

        public string formula { get; set; }

        public string hint { get; set; }

        public string answer { get; set; }

        #region Fields for external usage

        //Question choices
        public List<QuestionnaireQuestionChoice> Choices { get; set; }

        //Subquestions
        public List<QuestionnaireQuestionSubquestion> Subquestions { get; set; }

        //Helper field for deleting choices
        public List<int> DetailIdsToDelete { get; set; }

        //Helper field for deleting subquestions
        public List<int> SubquestionsIDsToDelete { get; set; }

        public int parent_question_id { get; set; }

        public int parent_question_choice_id { get; set; }

        public bool is_subquestion { get; set; }

        //Range from value
        [Helpers.TranslationKey("QuestionnaireQuestion.RangeFrom", "Range from")]
        public string range_from { get; set; }

        //Range to value
        [Helpers.TranslationKey("QuestionnaireQuestion.RangeTo", "Range to")]
        public string range_to { get; set; }

        //Range step value
        [Helpers.TranslationKey("QuestionnaireQuestion.RangeStep", "Range step")]
        [CustomRangeStep("range_from", "range_to", ValidationType = ValidationType.Always, PrerequisitePropertyName = "question_type", PrerequisitePropertyOperator = ValidationCompareOperator.Equal, PrerequisitePropertyValue = "70")]
        public string range_step { get; set; }

        public string question_type_descr { get; set; }

        public string question_section_descr { get; set; }

        //Internal code for the question id - used for border
        public string questionCode { get; set; }

        public bool is_random_question { get; set; }

        public bool correct_answer { get; set; }

        /// <summary>
        /// A non-zero master_list_id means the choices come from a list. ValidateQuestion then
        /// forbids manual Choices for types 40 and 100 and skips comparing the selection counts
        /// with the number of Choices.
        /// </summary>
        public int master_list_id { get; set; }

        public string master_list_description { get; set; }

        public string extra_hint { get; set; }

        public int choices_render_type { get; set; }

        public int min_required_selections { get; set; }

        public int max_allowed_selections { get; set; }

        public int other_choice_id { get; set; }

        public string other_choice_question_description { get; set; }

        public bool allow_other_choice { get; set; }

        //Question Groups ids - used for question pools
        public List<int> question_group_ids { get; set; }

        //Used for advanced questionnaire questions
        public int question_pool_questionnaire_question_id { get; set; }

        #endregion

        /// <summary>
        /// Validates the question
        /// </summary>
        public void ValidateQuestion(bool forPublish = false)
        {
            // The try covers the whole method, including each read of Choices.Count, so a null
            // Choices list ends in the generic error below instead of reaching the caller. An
            // existing results list is cleared first, so a repeated call does not keep messages
            // from the last run.
            try
            {
                //Initialize selected question validation results
                if (ValidationResults == null) ValidationResults = new List<CustomValidationResult>();

                else ValidationResults.Clear();

                //Validate Description
                if (string.IsNullOrWhiteSpace(description))
                {
                    // Empty or whitespace-only text fails; unlike the publish messages, this one
                    // is not prefixed with the description, which is blank here.
                    ValidationResults.Add(new CustomValidationResult { Field = "Title", ErrorMessage = "Field Title Is Required." });
                }

				// Everything below runs only for publishing, so a plain save checks nothing but
				// the description.
				if (forPublish)
                {
                    //Validate Section field
                    if (questionnaire_section_id == 0)
                    {
                        // A section id of 0 means none was chosen. Each publish message starts
                        // with the description so it can be matched to its question.
                        ValidationResults.Add(new CustomValidationResult { Field = "Section", ErrorMessage = string.Format("{0}: Field Section Is Required.", description) });
                    }

                    //Question validation depending on question type
                    switch (question_type)
                    {
                        //Validate choices - only with control type multi-choice and answer type 40 Multiple Choice
                        case 40:
                        //Validate choices - only with control type multi-choice and answer type 100 Rank
                        case 100:
                            // Without a master list the question needs at least two manual
                            // choices, so one choice fails and two pass. With a master list any
                            // manual choice is an error, so only one data source is allowed.
                            if (master_list_id == 0)
                            {
                                if (Choices.Count < 2)
                                {
                                    ValidationResults.Add(new CustomValidationResult { Field = "Choices", ErrorMessage = string.Format("{0}: Field Choices requires at least 2 Choices.", description) });
                                }
                            }
                            else if (Choices.Count > 0)
                            {
                                ValidationResults.Add(new CustomValidationResult { Field = "DataSource", ErrorMessage = string.Format("{0}: You can not have both manual choices and lists as datasources!", description) });
                            }

                            break;

                        //Validate Range From and Range To
                        case 70:
                        //Validate Range From and Range To
                        case 90:
                            //Range From value
                            int range_from_int = 0;
                            //Range To value
                            int range_to_int = 0;
                            //Range Step value
                            int range_step_int = 0;
                            //Result
                            var valid_integers = true;

                            // Each field is parsed and reported on its own, so up to three parse
                            // messages can appear. Null, empty, decimal text such as 2.5, or
                            // values outside the int range fail. The comparisons further down run
                            // only when all three parse, because a failed parse leaves its value
                            // at 0.
                            if (!int.TryParse(range_from, out range_from_int))
                            {
                                ValidationResults.Add(new CustomValidationResult { Field = "Range From", ErrorMessage = string.Format("{0}: Field Range From Is Not A Valid Number.", description) });

                                valid_integers = false;
                            }

                            if (!int.TryParse(range_to, out range_to_int))
                            {
                                ValidationResults.Add(new CustomValidationResult { Field = "Range To", ErrorMessage = string.Format("{0}: Field Range To Is Not A Valid Number.", description) });

                                valid_integers = false;
                            }

                            if (!int.TryParse(range_step, out range_step_int))
                            {
                                ValidationResults.Add(new CustomValidationResult { Field = "Range Step", ErrorMessage = string.Format("{0}: Field Range Step Is Not A Valid Number.", description) });

                                valid_integers = false;
                            }

                            //Range From must be less than Range To
                            if (valid_integers)
                            {
                                // Equal bounds fail as well, e.g. from 5 to 5. This check and the
                                // step checks below are independent, so one range can collect
                                // several messages.
                                if (range_from_int >= range_to_int)
                                {
                                    ValidationResults.Add(new CustomValidationResult { Field = "Range From", ErrorMessage = string.Format("{0}: Field Range From Must Be Less Than Range To.", description) });
                                }

                                //Range step must allow at lease one step to Range From
                                if (range_from_int + range_step_int > range_to_int)
                                {
                                    // Reached when a single step from the start passes the end:
                                    // from 1 with step 10 and end 5 gives 11 > 5.
                                    ValidationResults.Add(new CustomValidationResult { Field = "Range Step", ErrorMessage = string.Format("{0}: Field Range Step Must Allow At Least One Step From Range From.", description) });
                                }

                                // Zero is tested before the modulo below, which would throw
                                // DivideByZeroException for a zero step.
                                if (range_step_int == 0)
                                {
                                    ValidationResults.Add(new CustomValidationResult { Field = "Range Step", ErrorMessage = string.Format("{0}: Field Range Step should not be equal to 0.", description) });
                                }
                                else
                                {
                                    //Range step must allow stepping to Range To
                                    if ((range_to_int - range_from_int) % range_step_int != 0)
                                    {
                                        // Reached when the span is not a whole number of steps.
                                        // From 0 to 10 with step 3 leaves 10 % 3 = 1 and fails,
                                        // while from 1 to 10 with step 3 leaves 9 % 3 = 0 and
                                        // passes.
                                        ValidationResults.Add(new CustomValidationResult { Field = "Range Step", ErrorMessage = string.Format("{0}: Field Range Step Allows Stepping Over Range To.", description) });
                                    }
                                }
                            }

                            break;
                    }

                    //Multiple Choice Single Choice validations
                    if (question_type == (int)QuestionType.MultipleMany)
                    {
                        //Validate Min required selections
                        if (mandatory && min_required_selections == 0)
                        {
                            // A mandatory question of this type must have a minimum; a minimum of
                            // 0 is reported as missing.
                            ValidationResults.Add(new CustomValidationResult { Field = "Choices", ErrorMessage = string.Format("{0}: Minimum required selections field is required.", description) });
                        }

                        //Validate selections
                        if (max_allowed_selections != 0)
                        {
                            // A max of 0 skips both checks in this block. Choices.Count is read
                            // before master_list_id is tested, so Choices must not be null even
                            // with a master list. With three manual choices a max of 4 fails.
                            if (max_allowed_selections > this.Choices.Count && master_list_id == 0)
                            {
                                ValidationResults.Add(new CustomValidationResult { Field = "Choices", ErrorMessage = string.Format("{0}: Max Allowed Selections should not be more than Choices.", description) });
                            }

                            if (max_allowed_selections > 0 && min_required_selections > max_allowed_selections)
                            {
                                // A max below the min is rejected, e.g. min 3 with max 2.
                                ValidationResults.Add(new CustomValidationResult { Field = "Choices", ErrorMessage = string.Format("{0}: Max Allowed Selections should not be less than Minimum required selections.", description) });
                            }
                        }

                        //Validate selections
                        if (min_required_selections > this.Choices.Count && master_list_id == 0)
                        {
                            // Runs whether or not a max is set: with three manual choices, a min
                            // of 4 fails.
                            ValidationResults.Add(new CustomValidationResult { Field = "Choices", ErrorMessage = string.Format("{0}: Minimum Required Selections should not be more than Choices.", description) });
                        }
                    }
                }

                //Question is valid
                IsValid = (ValidationResults.Count == 0);
            }
            catch (System.Exception ex)
            {
                //Add default error message
                ValidationResults.Add(new CustomValidationResult { Field = "Internal Error", ErrorMessage = "Question Validation Failed." });

                // The catch adds to whatever results were already gathered rather than replacing
                // them, then sets IsValid to false.
                IsValid = false;
            }
        }
    }
}
