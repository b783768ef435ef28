/*
 * Derives an answer's state from its detail values. UpdateStatus sets the answered flag, while
 * IsValid checks the answer against a relation's mandatory flag and returns the outcome without
 * changing fields. Both read Details, which must be loaded before either is called. UpdateStatus
 * lets a null Details or unknown type escape as an exception, whereas IsValid turns both into
 * false. The two methods follow different rules for some types, so an answer can be marked
 * answered yet still be invalid.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Extenders;
using System;
using System.Linq;
using Binarytree.Data.Enums;
using Binarytree.Data;
using System.Collections.Generic;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// One person's answer to one relation, with its detail values.
    /// </summary>
    public class QuestionnaireRelationAnswer
    {
        public int questionnaire_relation_answer_id { get; set; }
        public int questionnaire_answer_id { get; set; }
        public int questionnaire_relation_id { get; set; }

        public int questionnaire_id { get; set; }
        public int store_id { get; set; }        
        public int person_id { get; set; }
        public int answer_type_id { get; set; }
        /// <summary>
        /// Written only by UpdateStatus here; for LABEL it keeps whatever value was loaded or set
        /// before.
        /// </summary>
        public bool answered { get; set; }
        public bool confirmed { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        /// <summary>
        /// Each entry holds the value for one option or field of the relation; which of its answer
        /// fields is read depends on answer_type_id.
        /// </summary>
        public List<QuestionnaireRelationAnswerValue> Details { get; set; }
        public List<int> DetailIDsToDelete { get; set; }
        public List<string> ValidationResults { get; set; }

        /// <summary>
        /// Sets answered from Details for the answer type; LABEL keeps the current value and an
        /// unknown type throws. Details must not be null.
        /// </summary>
        public void UpdateStatus()
        {
            // The stored integer is compared against the enum cast to int, so an id that matches
            // no member falls through to the default branch.
            switch (this.answer_type_id)
            {
                case (int)QuestionaryAnswerType.LABEL:
                    break;
                case (int)QuestionaryAnswerType.TEXT:
                    // Every detail needs non-empty text, so an empty Details list counts as
                    // answered.
                    this.answered = Details.Count(d => string.IsNullOrEmpty(d.answer_text)) == 0;
                    break;
                case (int)QuestionaryAnswerType.MULTIPLE_CHOICE:
                case (int)QuestionaryAnswerType.SINGLE_CHOICE:
                    // Choice types need at least one selected detail, so an empty list counts as
                    // not answered.
                    this.answered = Details.Where(x => x.answer_selected).Count() > 0;
                    break;
                case (int)QuestionaryAnswerType.DATE:
                    // A date is required on every detail. For example, three details where one has
                    // no date give a count of 1, so answered becomes false.
                    this.answered = Details.Count(d => d.answer_date == null) == 0;
                    break;
                case (int)QuestionaryAnswerType.BOOL:
                    this.answered = Details.Count(d => d.answer_boolean == null) == 0;
                    break;
                // INTEGER, RATING, NUMERICALRANGE, SCORE_QUESTION and DROPDOWN all share this
                // rule: every detail needs an integer, and an empty list counts as answered.
                case (int)QuestionaryAnswerType.INTEGER:
                    this.answered = Details.Count(d => d.answer_integer == null) == 0;
                    break;
                case (int)QuestionaryAnswerType.MONTH:
                    this.answered = Details.Count(d => d.answer_date == null) == 0;
                    break;
                case (int)QuestionaryAnswerType.RATING:
                    this.answered = Details.Count(d => d.answer_integer == null) == 0;
                    break;
                case (int)QuestionaryAnswerType.QUESTION_NUMERICALRANGE:
                    this.answered = Details.Count(x => x.answer_integer == null) == 0;
                    break;
                case (int)QuestionaryAnswerType.QUESTION_SCORE_QUESTION:
                    this.answered = Details.Count(x => x.answer_integer == null) == 0;
                    break;
                // Dropdown is judged by the stored integer here, but IsValid judges it by exactly
                // one selected detail.
                case (int)QuestionaryAnswerType.QUESTION_DROPDOWN:
                    this.answered = Details.Count(x => x.answer_integer == null) == 0;
                    break;
                // Checkbox lists follow the choice rule: at least one selected detail.
                case (int)QuestionaryAnswerType.QUESTION_CHECKBOXLIST:
                    this.answered = Details.Where(x => x.answer_selected).Count() > 0;
                    break;
                default:
                    throw new NotImplementedException("Question Type not valid!");
            }
        }

        /// <summary>
        /// Returns false for no relation, true for any answer to an optional relation, and
        /// otherwise applies the per-type rule below.
        /// </summary>
        public bool IsValid(QuestionnaireRelation relation)
        {
            // Without a relation the mandatory flag cannot be read, so the answer is rejected
            // before Details is touched.
            if(relation == null)
            {
                return false;
            }
            if(!relation.mandatory)
            {
                return true;
            }

            // The try covers the whole switch, so an exception from reading Details becomes false
            // instead of reaching the caller.
            try
            {
                // Starting at true means the per-value loops can only clear the result; once one
                // detail fails, later details cannot set it back.
                bool result = true;

                switch(this.answer_type_id)
                {
                    case (int)QuestionaryAnswerType.TEXT:
                        // For per-value types all details must be filled; with no details the
                        // result stays true.
                        Details.ForEach(z => result &= !string.IsNullOrEmpty(z.answer_text));
                        break;
                    case (int)QuestionaryAnswerType.BOOL:
                        // For example, booleans [true, null] give true, then false, so the result
                        // stays false.
                        Details.ForEach(z => result &= z.answer_boolean != null);
                        break;
                    case (int)QuestionaryAnswerType.DATE:
                        Details.ForEach(z => result &= z.answer_date != null);
                        break;
                    case (int)QuestionaryAnswerType.INTEGER:
                        Details.ForEach(z => result &= z.answer_integer != null);
                        break;
                    case (int)QuestionaryAnswerType.SINGLE_CHOICE:
                        // Single choice needs exactly one selection; two or zero selections fail.
                        result &= Details.Where(z => z.answer_selected == true).Count() == 1;
                        break;
                    case (int)QuestionaryAnswerType.MULTIPLE_CHOICE:
                        // Unlike single choice, any number of selections above zero passes.
                        result &= Details.Where(z => z.answer_selected == true).Count() > 0;
                        break;
                    case (int)QuestionaryAnswerType.QUESTION_NUMERICALRANGE:
                        // Counting missing integers gives the same outcome as the loop form used
                        // for INTEGER and RATING, including true for an empty list.
                        result &= Details.Where(z => z.answer_integer == null).Count() == 0;
                        break;
                    case (int)QuestionaryAnswerType.MONTH:
                        Details.ForEach(z => result &= z.answer_date != null);
                        break;
                    case (int)QuestionaryAnswerType.RATING:
                        Details.ForEach(z => result &= z.answer_integer != null);
                        break;
                    case (int)QuestionaryAnswerType.QUESTION_DROPDOWN:
                        // Dropdown passes only with exactly one selected detail; selected flags
                        // [true, false, false] count 1 and pass, while none or two fail.
                        result &= Details.Where(z => z.answer_selected == true).Count() == 1;
                        break;
                    case (int)QuestionaryAnswerType.QUESTION_CHECKBOXLIST:
                        result &= Details.Where(z => z.answer_selected == true).Count() > 0;
                        break;
                    case (int)QuestionaryAnswerType.QUESTION_SCORE_QUESTION:
                        // Score questions are checked by selection here, while UpdateStatus checks
                        // their integer value, so the two methods can disagree on the same
                        // details.
                        result &= Details.Where(z => z.answer_selected == true).Count() > 0;
                        break;
                    // A mandatory label needs no input and stays valid.
                    case (int)QuestionaryAnswerType.LABEL:
                        break;

                    default:
                        // Unknown types are invalid here, unlike UpdateStatus, which throws.
                        result = false;
                        break;
                }

                return result;
            }
            catch
            {
                // Any exception, including a null Details, is treated as invalid.
                return false;
            }

        }

    }
}
