/*
 * Bundles one answered questionnaire: the answer header, its question and relation answers, and
 * the ids of question and relation answers to delete. CalculateScore totals the question answer
 * points into the header. IsValid checks that every mandatory question's answer is filled in the
 * way its answer type needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data;

namespace SELMELIN.POCOs {
    public class ROQuestionnaireAnswerInfo {
        
        public ROQuestionnaireAnswer QuestionnaireAnswer { get; set; }
        public List<ROQuestionnaireQuestionAnswer> QuestionAnswers { get; set; }
        public List<Int32> QuestionIdsToDelete { get; set; }
        public List<ROQuestionnaireRelationAnswer> RelationAnswers { get; set; }
        public List<Int32> RelationIdsToDelete { get; set; }
        /// <summary>
        /// Overwrites the header's points with the sum over all question answers, e.g. 2, 3 and 0
        /// give 5; an empty list gives 0. Both QuestionnaireAnswer and QuestionAnswers must be set.
        /// </summary>
        public void CalculateScore() {
            QuestionnaireAnswer.points = QuestionAnswers.Sum(a => a.points);
        }
        public Boolean validated { get; set; }
        public bool IsValid(List<QuestionnaireQuestion> questions) {

            Dictionary<Int32, bool> qDict = new Dictionary<int,bool>();

            // Maps each question id to its mandatory flag. A repeated id makes Add throw before
            // the try, so that exception reaches the caller instead of turning into false.
            for (int z=0, zz=questions.Count; z<zz;z++) {
                qDict.Add(questions[z].questionnaire_question_id, questions[z].mandatory);
            }

            // Inside the try, an answer whose question id is not in the list, or a mandatory
            // answer with null Details, throws and the method returns false.
            try {
                
                // Each check ANDs into result, so one failure makes the whole set invalid, though
                // later answers are still visited.
                var result = true;

                this.QuestionAnswers.ForEach(x => {

                    // Answers to non-mandatory questions are not checked at all.
                    if (qDict[x.questionnaire_question_id]) {

                        switch (x.answer_type_id) {

                            //	[10]-text
                            case 10:
                                // Type 10 passes without looking at its details.
                                break;
                            //	[20]-free text
                            case 20:
                                // Every detail needs non-empty answer_text; as with the other
                                // per-detail checks, an answer with no details passes.
                                x.Details.ForEach(z => {
                                    result = result && !String.IsNullOrEmpty(z.answer_text);
                                });
                                break;
                            //	[30]-dropdown single
                            case 30:
                                // Passes when at least one detail is selected.
                                result =
                                    result
                                    && (x.Details.Where(z => z.answer_selected).Count() > 0);
                                break;
                            //	[40]-dropdown multiple
                            case 40:
                                // Needs exactly one selected detail, so none or two selected both
                                // fail.
                                result =
                                    result
                                    && (x.Details.Where(z => z.answer_selected).Count() == 1);
                                break;
                            //	[50-]date
                            case 50:
                                // Types 50 and 80 need answer_date on every detail.
                                x.Details.ForEach(z => {
                                    result = result && z.answer_date.HasValue;
                                });
                                break;
                            //	[60]-checkbox
                            case 60:
                                // Either boolean value counts as answered; only null fails.
                                x.Details.ForEach(z => {
                                    result = result && z.answer_boolean.HasValue;
                                });
                                break;
                            //	[70]-integer
                            case 70:
                                // Types 70, 90, 110, 120 and 130 all need answer_integer on every
                                // detail.
                                x.Details.ForEach(z => {
                                    result = result && z.answer_integer.HasValue;
                                });
                                break;
                            //	[80]-date time
                            case 80:
                                x.Details.ForEach(z => {
                                    result = result && z.answer_date.HasValue;
                                });
                                break;
                            //	[90]-time
                            case 90:
                                x.Details.ForEach(z => {
                                    result = result && z.answer_integer.HasValue;
                                });
                                break;
                            //	[100]-x/y typing
                            case 100:
                                // Same rule as the integer types, written as a count of details
                                // missing answer_integer.
                                result =
                                    result
                                    && (x.Details.Where(z => !z.answer_integer.HasValue).Count() == 0);
                                break;
                            //	[110]-year range
                            case 110:
                                x.Details.ForEach(z => {
                                    result = result && z.answer_integer.HasValue;
                                });
                                break;
                            //	[120]-month range
                            case 120:
                                x.Details.ForEach(z => {
                                    result = result && z.answer_integer.HasValue;
                                });
                                break;
                            //	[130]-week range
                            case 130:
                                x.Details.ForEach(z => {
                                    result = result && z.answer_integer.HasValue;
                                });
                                break;
                            // A mandatory question with any other answer type makes the set
                            // invalid.
                            default:
                                result = false;
                                break;
                        }
                    }
                });

                return result;
            }
            catch (Exception) {
                return false;
            }
        }
    }
}
