/*
 * Bundles one questionnaire answer with its question and relation answers and the ids of rows to
 * delete, and offers scoring and completeness checks over them. CalculateScore stores the sum of
 * per-question points on the parent answer. IsValid checks every answer to a mandatory question
 * against the rule for its answer type.
 */
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Utilities;

namespace SELMELIN.POCOs
{
    public class QuestionnaireAnswerInfo
    {
        public QuestionnaireAnswer QuestionnaireAnswer { get; set; }

        public List<QuestionnaireQuestionAnswer> QuestionAnswers { get; set; }
        public List<int> QuestionIdsToDelete { get; set; }

        public List<QuestionnaireRelationAnswer> RelationAnswers { get; set; }
        public List<int> RelationIdsToDelete { get; set; }

        //it's really better to keep this method in the server and not in the client because this way if
        //we need to change some parameters, we will not need to deploy again the apk
        public void CalculateScore()
        {
            // Overwrites the parent total rather than adding to it, e.g. answers worth 2, 3 and 5
            // give 10; both QuestionnaireAnswer and QuestionAnswers must be set.
            QuestionnaireAnswer.points = QuestionAnswers.Sum(a => a.points);
        }

        public bool IsValid(List<QuestionnaireQuestion> questions)
        {
            // Maps each question id to its mandatory flag; Add throws on a duplicate id, and
            // because this loop runs before the try, that exception reaches the caller.
            var qDict = new Dictionary<int, bool>();
            for (int i = 0, c = questions.Count; i < c; i++)
            {
                qDict.Add(questions[i].questionnaire_question_id, questions[i].mandatory);
            }
            try
            {
                bool valid = true;
                // Uses &= with no early exit, so one failing answer keeps the result false while
                // the rest are still checked; answers to optional questions are skipped entirely.
                QuestionAnswers.ForEach(x => {
                    // An answer whose question id is not in the list throws KeyNotFoundException
                    // here, and a null Details list throws in every case except label and the
                    // default; the catch turns both into false.
                    if (qDict[x.questionnaire_question_id]) //Will be true if it mandatory
                    {
                        switch ((QuestionnaireEnums)x.answer_type_id)
                        {
                            // Label questions take no input, so a mandatory one always passes.
                            case QuestionnaireEnums.TYPE_LABEL:
                                break;
                            case QuestionnaireEnums.TYPE_TEXT:
                                x.Details.ForEach(z => valid &= !string.IsNullOrEmpty(z.answer_text));
                                break;
                            case QuestionnaireEnums.TYPE_BOOLEAN:
                                x.Details.ForEach(z => valid &= z.answer_boolean.HasValue);
                                break;
                            case QuestionnaireEnums.TYPE_DATE:
                                x.Details.ForEach(z => valid &= z.answer_date.HasValue);
                                break;
                            case QuestionnaireEnums.TYPE_INTEGER:
                                x.Details.ForEach(z => valid &= z.answer_integer.HasValue);
                                break;
                            case QuestionnaireEnums.TYPE_MULTIPLE_CHOICE:
                                // Exactly one selected detail is required: none or two selected
                                // make the answer invalid.
                                valid &= x.Details.Where(z => z.answer_selected).Count() == 1;
                                break;
                            case QuestionnaireEnums.TYPE_MULTIPLE_OPTION:
                                // At least one detail must be selected; any count above zero
                                // passes.
                                valid &= x.Details.Where(z => z.answer_selected).Count() > 0;
                                break;
                            case QuestionnaireEnums.TYPE_RANGE:
                                // Every detail needs an integer; an empty Details list passes
                                // here, as it does for the ForEach checks.
                                valid &= x.Details.Where(z => !z.answer_integer.HasValue).Count() == 0;
                                break;
                            case QuestionnaireEnums.TYPE_DATERANGE:
                                x.Details.ForEach(z => valid &= z.answer_date.HasValue);
                                break;
                            case QuestionnaireEnums.TYPE_TIME:
                                x.Details.ForEach(z => valid &= z.answer_integer.HasValue);
                                break;
                            case QuestionnaireEnums.TYPE_LIKERT:
                                x.Details.ForEach(z => valid &= z.answer_integer.HasValue);
                                break;
                            case QuestionnaireEnums.TYPE_STARRATE:
                                x.Details.ForEach(z => valid &= z.answer_integer.HasValue);
                                break;
                            case QuestionnaireEnums.TYPE_NUMBER:
                                x.Details.ForEach(z => valid &= z.answer_integer.HasValue);
                                break;
                            default:
                                // An answer type not listed above fails a mandatory question.
                                valid = false;
                                break;
                        }
                    }
                });
                return valid;
            }
            catch {
                return false;
            }

        }

        /// <summary>
        /// IsValid neither reads nor sets this flag.
        /// </summary>
        public bool validated { get; set; }
    }
}
