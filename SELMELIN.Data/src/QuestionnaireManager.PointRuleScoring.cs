using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using Dapper;
using Binarytree.Data;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Regenerates the score of a questionnaire answer<para />
        /// Scores are calculated by question groups and adjusted by the point system rules of the questionnaire<para />
        /// The score and the report information of groups, questions and rules are saved
        /// </summary>
        public decimal GetQuestionnaireAnswerEvaluationPoints(int questAnswerID)
        {
            string s = string.Empty;
            int questionnaireID = 0;

            decimal 
                distributedWeight = 0, // (qc) The weight of a questiongroup, if all groups have equal weights, it will be 1 over the number of qroups that have the option 'used_only_for_rule_condition' unchecked
                overallScore = 0; // (n6) The overall score of the questionnaire

            int finalRuleModifier = 0;
            bool rulesApplied = false;
            bool completeRuleFailed = false;

            List<QuestionnaireQuestionChoice> Choices;
            List<QuestionnaireQuestion> Questions;
            List<QuestionnaireQuestionAnswer> QuestAnswers;
            List<QuestionnaireQuestionAnswerValue> QuestAnswerValues;
            List<QuestionGroupRelation> questionsGroupsRelations;


            #region Load needed data

            //Get first parameter
            s = $"select questionnaire_id from questionnaire_answer where questionnaire_answer_id = {questAnswerID};";

            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // Throws when the id matches no questionnaire_answer row, because First() requires
                // at least one result; nothing is written in that case.
                questionnaireID = execute.Query<int>(s).First();
            }


            // Load Answers list
            s = $"select * from questionnaire_question_choice where questionnaire_id = {questionnaireID} AND questionnaire_question_id IN ( SELECT questionnaire_question_id FROM questionnaire_question_answer WHERE questionnaire_answer_id = {questAnswerID});";

            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                Choices = execute.Query<QuestionnaireQuestionChoice>(s).ToList();
            }

            // Will assume that all answers for one Questionnaire are from the same company so...
            var Company_id = Choices.FirstOrDefault()?.company_id;

            
            // Load Questions list
            s = $"select * from questionnaire_question where questionnaire_id = {questionnaireID} AND questionnaire_question_id IN ( SELECT questionnaire_question_id FROM questionnaire_question_answer WHERE questionnaire_answer_id = {questAnswerID});";

            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                Questions = execute.Query<QuestionnaireQuestion>(s).ToList();
            }


            s = $@"select *
									from questionnaire_question_answer
									where questionnaire_answer_id ={questAnswerID};";

            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                QuestAnswers = execute.Query<QuestionnaireQuestionAnswer>(s).ToList();
            }

            s = $@"select *
									from questionnaire_question_answer_value
									where questionnaire_question_answer_id in (
										select questionnaire_question_answer_id
										from questionnaire_question_answer
										where questionnaire_answer_id = {questAnswerID}
									)";

            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                QuestAnswerValues = execute.Query<QuestionnaireQuestionAnswerValue>(s).ToList();
            }

            // Check image questions
            var imageQuestions = new List<QuestionnaireQuestion>();
            if (Questions.Any(q => q.question_type == (byte)QuestionTypes.Image))
            {
                imageQuestions.AddRange(Questions.FindAll(q => q.question_type == (byte)QuestionTypes.Image));
            }

            // Loading questiongroups
            var questionGroups = this.GetQuestionnaireQuestionGroups(questionnaireID);

            // Loadign relations between questions and questiongroups
            s = $@"SELECT *
									FROM questionnaire_question_question_groups where question_group_id in (
										SELECT question_group_id
										FROM questionnaire_question_group qqg
										WHERE is_deleted=false AND questionnaire_id = {questionnaireID})";

            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                questionsGroupsRelations = execute.Query<QuestionGroupRelation>(s).ToList();
            }

            Questions.ForEach(q=> {
                q.AddGroups(questionsGroupsRelations.Where(r=> r.question_id == q.questionnaire_question_id).Select(r=> r.question_group_id).ToList());
            });

            // Groups flagged used_only_for_rule_condition are left out of the earned points in the
            // FentaNia branch, and each question in them is skipped when the per-group maxima are
            // counted.
            var groupsNotInScoring = questionGroups.Where(g => g.used_only_for_rule_condition == true).Select(g => g.question_group_id).ToList();

            // If there exist ungrouped group then create a group with id -1 to supress that this questions are not included in some group but ensure to not include it in score
            if (Questions.Any(q => q.questionGroupIds.Count == 0))
            {
                // The -1 group is appended after the weight list is formed and is left out when
                // distributedWeight is computed, so it does not count as a scoring group. Example:
                // 3 real groups plus -1 gives a weight of 1/3.
                questionGroups.Add(new QuestionnaireQuestionGroup { question_group_id = -1, used_only_for_rule_condition = false });
            }

            var questGroup_total_max_possible = new Dictionary<int, int>();

            var questGroup_max_by_choices = new Dictionary<int, int>();

            var qg_zero_point_answers_count = new Dictionary<int, int>();

            var zero_points_question_answers = new List<Tuple<int, int>>();

            // Every group, including -1, starts at 0 points and 0 max. Groups whose max is still 0
            // at the end score 0 and are not written to the group report.
            var groupsScores = questionGroups.Select(qg => new ReportAnswerGroupInfo(qg.question_group_id, 0, 0)).ToList();

            var nonPerfectAnswers = new Dictionary<int, Tuple<int, int>>();

            var allAnswersInfo = new List<ReportAnswerQuestionInfo>();
            var RuleResultsInfo = new List<RulesInfo>();
            #endregion
            #region Calculation Process

            var GroupsPoints = new Dictionary<int, decimal>();

            var GroupsContributions = new Dictionary<int, decimal>();

            bool? globalBoolAnswer = null;

            // (qc) Start calculating score only if questionnaire has groups
            if (questionGroups != null && questionGroups.Count > 0)
            {
                var currentGroupQuestions = (List<QuestionnaireQuestion>)null;
                bool? currentBoolAnswer = null;
                decimal? currentBoolAnswerValue = null;

                // (qc) Get the weight of a grup, if all groups have equal weights, it will be 1 over the number of qroups that have the option 'used_only_for_rule_condition' unchecked
                distributedWeight = decimal.Divide(decimal.One, Math.Max(1, questionGroups.Count(qg => !qg.used_only_for_rule_condition && qg.question_group_id != -1)));

                questionGroups.ForEach(qg =>
                {
                    // A question that belongs to several groups is processed once per group, so
                    // its points and report rows are added for each of those groups.
                    currentGroupQuestions = Questions.FindAll(q => q.questionGroupIds.Contains(qg.question_group_id));

                    // (qc) Start calculating points ofr this criteriaGroup only if criteriaGroup has questions
                    if (currentGroupQuestions != null && currentGroupQuestions.Count > 0)
                    {
                        currentGroupQuestions.ForEach(q =>
                        {
                            #region Max for questiongroup calculation 

                            int currentCriteriaGroupId = 0;
                            var criteriaGroup = questionGroups.FirstOrDefault(crtr => crtr.question_group_id == qg.question_group_id);

                            // The -1 group is never matched by Contains here, because no relation
                            // has id -1. This branch is only reached when a question has no groups
                            // at all.
                            if (q.questionGroupIds.Count == 0)
                            {
                                currentCriteriaGroupId = -1;//the id of created group for ungrouped group 
                            }
                            else
                            {
                                currentCriteriaGroupId = criteriaGroup.question_group_id;
                            }

                            if (!qg.used_only_for_rule_condition)
                            {
                                // (qc) Counting the maximum points in a question, based on the question's type

                                // Number question
                                if (q.question_type == (int)QuestionTypes.Number)
                                {
                                    var criteriaGroupId = currentCriteriaGroupId;
                                    // numericGroupCountInGroups and mul_val_qg_counter_dictionary
                                    // are instance fields and are not cleared in this method, so
                                    // their counts build up across calls on the same instance.
                                    var numericGroupCounter = this.numericGroupCountInGroups
                                        .FirstOrDefault(g => g.question_group_id == criteriaGroupId);

                                    if (numericGroupCounter == null)
                                    {
                                        // First numeric question.
                                        // Add the group to the list so next questions may be be counted
                                        this.numericGroupCountInGroups.Add(new GroupCounter
                                        {
                                            question_group_id = criteriaGroupId,
                                            counter = 1
                                        });
                                    }
                                    else
                                    {
                                        // There are already numeric questions in this group,
                                        // so increament the counter
                                        numericGroupCounter.counter++;
                                    }
                                }

                                // Multiple Choices question
                                if (q.question_type == (int)QuestionTypes.MultipleChoice)
                                {
                                    var criteriaGroupForValueChoice = this.mul_val_qg_counter_dictionary.FirstOrDefault(fo => fo.group_id == currentCriteriaGroupId);

                                    // (qc) if the criterion group already has at least one multivalue question, add the 
                                    // maximum of current question to the existing maximum. This is later used in calculating the total points
                                    // earned by the user for the criterion group
                                    if (criteriaGroupForValueChoice != null)
                                    {
                                        // Throws when a multiple-choice question has no
                                        // maximum_value.
                                        criteriaGroupForValueChoice.max_value = criteriaGroupForValueChoice.max_value + q.maximum_value.Value;
                                    }
                                    else
                                    {
                                        this.mul_val_qg_counter_dictionary.Add(new QuestionGroupDictionary(currentCriteriaGroupId, q.maximum_value.Value));
                                    }
                                }
                            }

                            #endregion

                            //Now we process for all scoring data for each answer
                            QuestionnaireQuestionAnswer answer = null;
                            // Throws NullReferenceException on the next line when a question has
                            // no answer row. The question list is loaded only from answered
                            // questions, so that case is not expected.
                            answer = QuestAnswers.FirstOrDefault(qa => qa.questionnaire_question_id == q.questionnaire_question_id) as QuestionnaireQuestionAnswer;

                            int? questionID = answer.questionnaire_question_id;

                            if (questionID.HasValue)
                            {
                                List<Tuple<string, int>> answerVals = null;
                                answerVals = QuestAnswerValues.Where(qav => qav.questionnaire_question_answer_id == answer.questionnaire_question_answer_id).Select(qav => new Tuple<string, int>(qav.value, qav.points.Value)).ToList();
                                // Throws when the answer has no value rows, because First() needs
                                // at least one. A null points value in any row also throws.
                                var requestAnswerIsEmpty = !IsQuestionAnswerValueValid(q.question_type.Value, answerVals.First().Item1, q.maximum_value, q);
                                
                                var valChoice = Choices.FindAll(c => c.questionnaire_question_choice_id == answer.questionnaire_question_choice_id);

                                //calculating points for each question in each context (group)
                                if (answer.questionnaire_question_choice_id.HasValue)
                                {
                                    // (qc) Points user earned from the multiplechoice questions
                                    int mulValChoiceUserPoints = 0;

                                    // These are all the choices of the question, while valChoice
                                    // holds only the chosen one. The highest point value among
                                    // them counts as the question's maximum.
                                    var valChoices = Choices.FindAll(qc => qc.questionnaire_question_id == answer.questionnaire_question_id);

                                    answerVals.ForEach(ansVal =>
                                    {
                                        // (qc) add points earned from this answer
                                        mulValChoiceUserPoints += ansVal.Item2;

                                        // Calculate points for each group
                                        if (groupsScores.Exists(gs => gs.group_id == currentCriteriaGroupId))
                                        {
                                            // Only the points grow here. The group max is raised
                                            // once per question after all answer values are added.
                                            groupsScores.Find(gs => gs.group_id == currentCriteriaGroupId).points += ansVal.Item2;
                                        }

                                        // A zero-point answer is recorded once per value row, so
                                        // one answer with two zero rows counts twice for its
                                        // group.
                                        if (ansVal.Item2 == 0 && !qg.used_only_for_rule_condition)
                                        {
                                            QuestionnaireQuestion currentQuestionData = Questions.FirstOrDefault(question => question.questionnaire_question_id == questionID.Value);
                                            if (currentQuestionData.questionGroupIds.Count == 0)
                                            {
                                                currentCriteriaGroupId = -1;
                                            }

                                            if (!qg_zero_point_answers_count.ContainsKey(currentCriteriaGroupId))
                                            {
                                                qg_zero_point_answers_count.Add(currentCriteriaGroupId, 1);
                                                zero_points_question_answers.Add(new Tuple<int, int>(currentCriteriaGroupId, (int)questionID));
                                            }
                                            else
                                            {
                                                qg_zero_point_answers_count[currentCriteriaGroupId]++;
                                                zero_points_question_answers.Add(new Tuple<int, int>(currentCriteriaGroupId, (int)questionID));
                                            }
                                        }
                                    });

                                    if (groupsScores.Exists(gs => gs.group_id == currentCriteriaGroupId))
                                    {
                                        groupsScores.Find(gs => gs.group_id == currentCriteriaGroupId).max += valChoices.Max(vc => vc.points.Value);
                                    }

                                    // Check if the criterion group of this question is in the 
                                    // count table. If it is the case, add this question's points to the total 
                                    // number of points in the criterion group
                                    if (questGroup_max_by_choices.ContainsKey(currentCriteriaGroupId))
                                    {
                                        // Max() throws when the question has no choices in the
                                        // Choices list.
                                        questGroup_max_by_choices[currentCriteriaGroupId] += valChoices.Max(vc => vc.points.Value);
                                    }
                                    else
                                    {
                                        questGroup_max_by_choices.Add(currentCriteriaGroupId, valChoices.Max(vc => vc.points.Value));
                                    }

                                    var critiralGroupForValueChoice = this.mul_val_qg_counter_dictionary.FirstOrDefault(fo => fo.group_id == currentCriteriaGroupId);

                                    // (qc) if the criterion group already has at least one multivalue question, add the user's points to total points. 
                                    // This is later used in calculating the total points earned by the user for the criterion group
                                    if (critiralGroupForValueChoice != null)
                                    {
                                        critiralGroupForValueChoice.used_value = critiralGroupForValueChoice.used_value + mulValChoiceUserPoints;
                                    }


                                    var nonPrefectAnswerTotals = nonPerfectAnswers.ContainsKey(currentCriteriaGroupId) ? nonPerfectAnswers[currentCriteriaGroupId] : null;

                                    if (nonPrefectAnswerTotals == null)
                                    {
                                        nonPerfectAnswers.Add(currentCriteriaGroupId, new Tuple<int, int>(mulValChoiceUserPoints, valChoices.Max(vc => vc.points.Value)));
                                    }
                                    else
                                    {
                                        nonPerfectAnswers[currentCriteriaGroupId] = new Tuple<int, int>(nonPrefectAnswerTotals.Item1 + mulValChoiceUserPoints, nonPrefectAnswerTotals.Item2 + valChoices.Max(vc => vc.points.Value));
                                    }

                                    valChoice.ForEach(vc =>
                                    {
                                        // The cast (int)vc.points throws when the chosen choice
                                        // has no points.
                                        allAnswersInfo.Add(new ReportAnswerQuestionInfo(q.questionnaire_question_id.Value, (int)vc.points, valChoices.Max(vch => vch.points).Value, vc.choice));
                                    });
                                }
                                else if (requestAnswerIsEmpty)
                                {
                                    if (q.question_type == (int)QuestionTypes.Image) // Image questions should only be considered for critical answers.
                                    {
                                        // Add to answers so it could be identified as fail
                                        allAnswersInfo.Add(new ReportAnswerQuestionInfo(q.questionnaire_question_id.Value, 0, 0, string.Empty));
                                    }
                                    else
                                    {
                                        // (qc) Check if the question is reqired and is unanswered
                                        if (q.is_required == true)
                                        {
                                            // (qc) penalize the required and unanswered question
                                            criteriaGroup.mandatory_question_passed = false;
                                        }
                                    }

                                    if (q.question_type != (int)QuestionTypes.Image)
                                    {
                                        // Unanswered required or optional questions still add
                                        // their best choice to the group maximum, so skipping one
                                        // lowers that group's share. The report lists every choice
                                        // at 0 points.
                                        var valChoices = Choices.FindAll(qc => qc.questionnaire_question_id == answer.questionnaire_question_id);

                                        if (questGroup_max_by_choices.ContainsKey(currentCriteriaGroupId))
                                        {
                                            questGroup_max_by_choices[currentCriteriaGroupId] += valChoices.Max(vc => vc.points.Value);
                                        }
                                        else
                                        {
                                            questGroup_max_by_choices.Add(currentCriteriaGroupId, valChoices.Max(vc => vc.points.Value));
                                        }

                                        valChoices.ForEach(vc => allAnswersInfo.Add(new ReportAnswerQuestionInfo(q.questionnaire_question_id.Value, 0, valChoices.Max(vch => vch.points).Value, vc.choice)));
                                    }

                                }

                                if (answer.numeric_answer_value.HasValue)
                                {
                                    // Throws when the group has no min_max_behavior set.
                                    var criteriaGroupBehaviorInfo = criteriaGroup.min_max_behavior.Value;
                                    // (qc) Check the method to see if it applies multiplication (criteriaGroupBehaevior=30) or division (criteriaGroupBehaevior=31) operator on the queston's max value
                                    var maximumValue = this.GetNumericMax(q.maximum_value.Value, q.weight.Value, q.minimum_value.Value, q.middle_value.Value, q.minimum_range.Value, q.maximum_range.Value, criteriaGroupBehaviorInfo.minimum_range_behavior, criteriaGroupBehaviorInfo.maximum_range_behavior);

                                    var qAnswerValue = this.SetNumericValue(q.maximum_value.Value, q.weight.Value, q.minimum_value.Value, q.middle_value.Value, q.minimum_range.Value, q.maximum_range.Value, answer.numeric_answer_value.Value, criteriaGroupBehaviorInfo.minimum_range_behavior, criteriaGroupBehaviorInfo.maximum_range_behavior);
                                    // The raw value is mapped into the range 0 to maximum_value
                                    // before it is counted as points.
                                    var answerPoint = this.RemapNumericAnswer(qAnswerValue, 0, q.maximum_value.Value);

                                    if (q.question_type == (int)QuestionTypes.Number)
                                    {
                                        // Add the group to numeric questions group counter if it's not in yes
                                        var criteriaGroupId = currentCriteriaGroupId;
                                        // For number questions the counter is raised a second
                                        // time, once in the max pass above and once here, so each
                                        // answered number question counts twice.
                                        var group = numericGroupCountInGroups.FirstOrDefault(g => g.question_group_id == criteriaGroupId);

                                        if (group == null)
                                        {
                                            group = new GroupCounter { counter = 1, question_group_id = criteriaGroupId };
                                            this.numericGroupCountInGroups.Add(group);
                                        }
                                        else
                                        {
                                            group.counter = group.counter + 1;
                                        }
                                    }

                                    // (qc) If the question is critcal then keep track of its points and its maximum
                                    if (q.is_critical == true)
                                    {
                                        var nonPrefectAnswerTotals = nonPerfectAnswers.ContainsKey(currentCriteriaGroupId) ? nonPerfectAnswers[currentCriteriaGroupId] : null;

                                        if (nonPrefectAnswerTotals == null)
                                        {
                                            // Critical numeric answers build up (earned, possible)
                                            // per group in nonPerfectAnswers. Example: 3 of 5 and
                                            // then 0 of 5 gives (3, 10).
                                            nonPerfectAnswers.Add(currentCriteriaGroupId, new Tuple<int, int>(answerPoint, maximumValue));
                                        }
                                        else
                                        {
                                            nonPerfectAnswers[currentCriteriaGroupId] = new Tuple<int, int>(nonPrefectAnswerTotals.Item1 + answerPoint, nonPrefectAnswerTotals.Item2 + maximumValue);
                                        }
                                    }

                                    allAnswersInfo.Add(new ReportAnswerQuestionInfo(q.questionnaire_question_id.Value, answerPoint, maximumValue, answer.numeric_answer_value.ToString()));

                                    // Calculate points for each group
                                    if (groupsScores.Exists(gs => gs.group_id == currentCriteriaGroupId))
                                    {
                                        groupsScores.Find(gs => gs.group_id == currentCriteriaGroupId).points += answerPoint;
                                        groupsScores.Find(gs => gs.group_id == currentCriteriaGroupId).max += maximumValue;
                                    }

                                    if (answerPoint == 0 && !qg.used_only_for_rule_condition)
                                    {
                                        QuestionnaireQuestion currentQuestionData = Questions.FirstOrDefault(question => question.questionnaire_question_id == questionID.Value);
                                        if (currentQuestionData.questionGroupIds.Count == 0)
                                        {
                                            currentCriteriaGroupId = -1;
                                        }
                                        if (!qg_zero_point_answers_count.ContainsKey(currentCriteriaGroupId))
                                        {
                                            qg_zero_point_answers_count.Add(currentCriteriaGroupId, 1);
                                            zero_points_question_answers.Add(new Tuple<int, int>(currentCriteriaGroupId, (int)questionID));
                                        }
                                        else
                                        {
                                            qg_zero_point_answers_count[currentCriteriaGroupId]++;
                                            zero_points_question_answers.Add(new Tuple<int, int>(currentCriteriaGroupId, (int)questionID));
                                        }
                                    }
                                }


                                if (answer.boolean_answer_value.HasValue)
                                {
                                    var criteriaGroupBehaviorInfo = criteriaGroup.min_max_behavior.Value;
                                    int? maximumValue = null;
                                    var qAnswerValue = this.SetNumericValue(q.maximum_value.Value, q.weight.Value, q.minimum_value.Value, q.middle_value.Value, q.minimum_range.Value, q.maximum_range.Value, answer.boolean_answer_value.Value ? 1 : 0, criteriaGroupBehaviorInfo.minimum_range_behavior, criteriaGroupBehaviorInfo.maximum_range_behavior);
                                    var answerPoint = this.RemapNumericAnswer(qAnswerValue, 0, q.maximum_value.Value);

                                    if (q.question_type == (int)QuestionTypes.YesNo)
                                    {
                                        var weight = q.weight.Value;

                                        if (weight < 0)
                                        {
                                            // Only questions with negative weight set this value,
                                            // and it is reset after scoring and never read before
                                            // the group report.
                                            currentBoolAnswer = answer.boolean_answer_value.Value;
                                        }
                                        // The maximum is maximum_value times weight, so a negative
                                        // weight gives a negative maximum. Example: a maximum of
                                        // 10 with weight -1 gives -10.
                                        maximumValue = q.maximum_value.Value * weight;

                                        // (qc) If the question is critical then keep track of its points and its maximum
                                        if (q.is_critical == true)
                                        {
                                            var nonPrefectAnswerTotals = nonPerfectAnswers.ContainsKey(currentCriteriaGroupId) ? nonPerfectAnswers[currentCriteriaGroupId] : null;

                                            if (nonPrefectAnswerTotals == null)
                                            {
                                                nonPerfectAnswers.Add(currentCriteriaGroupId, new Tuple<int, int>(answerPoint, maximumValue.Value));
                                            }
                                            else
                                            {
                                                nonPerfectAnswers[currentCriteriaGroupId] = new Tuple<int, int>(nonPrefectAnswerTotals.Item1 + answerPoint, nonPrefectAnswerTotals.Item2 + maximumValue.Value);
                                            }
                                        }
                                    }

                                    // used in rules
                                    if (q.question_type == (int)QuestionTypes.YesNo)
                                    {
                                        // Counts how many yes/no answers were yes. Example: yes,
                                        // no, yes gives 2.
                                        currentBoolAnswerValue = currentBoolAnswerValue == null ? answer.boolean_answer_value.Value ? 1 : 0 : currentBoolAnswerValue.Value + (answer.boolean_answer_value.Value ? 1 : 0);
                                    }

                                    // maximumValue is only set for YesNo questions. A boolean
                                    // answer on any other question type throws here.
                                    allAnswersInfo.Add(new ReportAnswerQuestionInfo(q.questionnaire_question_id.Value, answerPoint, maximumValue.Value, answer.boolean_answer_value.ToString()));

                                    // Calculate points for each group
                                    if (groupsScores.Exists(gs => gs.group_id == currentCriteriaGroupId))
                                    {
                                        groupsScores.Find(gs => gs.group_id == currentCriteriaGroupId).points += answerPoint;
                                        groupsScores.Find(gs => gs.group_id == currentCriteriaGroupId).max += maximumValue.Value;
                                    }

                                    if (answerPoint == 0 && !qg.used_only_for_rule_condition)
                                    {
                                        QuestionnaireQuestion currentQuestionData = Questions.FirstOrDefault(question => question.questionnaire_question_id == questionID.Value);
                                        if (currentQuestionData.questionGroupIds.Count == 0)
                                        {
                                            currentCriteriaGroupId = -1;
                                        }
                                        if (!qg_zero_point_answers_count.ContainsKey(currentCriteriaGroupId))
                                        {
                                            qg_zero_point_answers_count.Add(currentCriteriaGroupId, 1);
                                            zero_points_question_answers.Add(new Tuple<int, int>(currentCriteriaGroupId, (int)questionID));
                                        }
                                        else
                                        {
                                            qg_zero_point_answers_count[currentCriteriaGroupId]++;
                                            zero_points_question_answers.Add(new Tuple<int, int>(currentCriteriaGroupId, (int)questionID));
                                        }
                                    }
                                }
                            }
                        });
                    }
                });// (qc) End forEach for each single group

                // Apply rule changes if need be
                var ruleTypes = this.GetQuestionnairePointSystemRules(questionnaireID);
                // Nothing ever adds to this set, so the zero-out branch below never runs as
                // written.
                var groups_to_zero_out = new HashSet<int>();

                if (ruleTypes != null)
                {
                    if (ruleTypes.Any(r => r.type == (int)PointSystemRuleType.NUMERIC_COMBINATION))
                    {
                        // Numeric-combination rules are reported as not applied, with a 0
                        // modifier, and never change the score.
                        ruleTypes.FindAll(r => r.type == (int)PointSystemRuleType.NUMERIC_COMBINATION).ForEach(rule =>
                        {
                            // Rules asking for range are deprecated, so they are never applied
                            RuleResultsInfo.Add(new RulesInfo()
                            {
                                questionnaire_answer_id = QuestAnswers.First().questionnaire_answer_id,
                                rule_id = rule.rule_id,
                                applied = false,
                                applied_modifier = 0
                            });
                        });
                    }
                }

                // (qc) Set the total score by the sum of all group grades with respect to their contributions, in this mode every group contribution sums up with other group gontribution to 1

                foreach (var groupScore in groupsScores)
                {
                    // A group with max 0 scores 0 instead of dividing by zero. Example: 7 of 10
                    // gives 0.7.
                    decimal groupPercentageScore = groupScore.max > 0 ? decimal.Divide(groupScore.points, groupScore.max) : decimal.Zero;

                    // Check if the groups is used in rule scoring (mainly to mute the critical answer) and has zero points,
                    // If zero them, then let it's score zero because the calculation later counts this questionnaire as failed
                    if (groups_to_zero_out.Contains(groupScore.group_id))
                    {
                        GroupsPoints.Add(groupScore.group_id, 0.00m);
                    }
                    else
                    {
                        GroupsPoints.Add(groupScore.group_id, groupPercentageScore);
                    }
                }

                foreach (var groupPoint in GroupsPoints)
                {
                    // Example: a group at 0.7 with a weight of 0.25 adds 0.175 to the overall
                    // score.
                    GroupsContributions.Add(groupPoint.Key, groupsNotInScoring.Contains(groupPoint.Key) ? decimal.Zero : decimal.Multiply(groupPoint.Value, distributedWeight));
                }

                if ((Company_id ?? QuestAnswers.FirstOrDefault()?.company_id) == (int)Companies.FentaNia)
                {
                    // Rule-only groups are left out of both the earned points and the maximum,
                    // so they never change this score. Example: 30 of 40 scoring points
                    // plus a rule-only group with max 10 gives 30/40 = 0.75.
                    int groupsEarnedPoints = groupsScores.Where(gs => !groupsNotInScoring.Contains(gs.group_id)).Sum(gs => gs.points);
                    int maximumPoints = groupsScores.Where(gs => !groupsNotInScoring.Contains(gs.group_id)).Sum(gs => gs.max);

                    if (maximumPoints == 0)
                    {
                        overallScore = 0.00M;
                    }
                    else
                    {
                        overallScore = decimal.Divide(groupsEarnedPoints, maximumPoints);
                    }
                }
                else
                {
                    overallScore = GroupsContributions.Sum(g => g.Value);
                }

                // Rounds scores just below 1, such as 0.999999 left over from splitting the weight
                // into thirds, up to exactly 1.
                if (overallScore > 0.99999M)
                {
                    overallScore = 1.00M;
                }

                currentBoolAnswer = null;
                currentBoolAnswerValue = null;

                if (ruleTypes != null)
                {
                    if (ruleTypes.Any(r => r.type == (int)PointSystemRuleType.CRITICAL_ANSWER))
                    {
                        ruleTypes.FindAll(r => r.type == (int)PointSystemRuleType.CRITICAL_ANSWER).ForEach(rule =>
                        {
                            // Get the answer for the question
                            var question = Questions.FirstOrDefault(r => r.questionnaire_question_id == rule.question_reference) as QuestionnaireQuestion;

                            // Check if the question is actually in the questionnaire
                            if (question != null)
                            {
                                // Get the answer given by the user
                                var currentGroupAnswer = allAnswersInfo.LastOrDefault(answer => answer.questionId == question.questionnaire_question_id) as ReportAnswerQuestionInfo;

                                // Answer is critical as its 0
                                if ((currentGroupAnswer?.points ?? 1) == 0)
                                {
                                    // set the overall to 0% (failed questionnaire)
                                    // but keep record of failed reason
                                    overallScore = 0;
                                }

                                // Save any applied rule
                                RuleResultsInfo.Add(new RulesInfo()
                                {
                                    questionnaire_answer_id = QuestAnswers.First().questionnaire_answer_id,
                                    rule_id = rule.rule_id,
                                    applied = overallScore == 0 ? true : false,
                                    applied_modifier = overallScore == 0 ? rule.points : 0
                                });
                            }
                        });
                    }

                    if (ruleTypes.Any(r => r.type == (int)PointSystemRuleType.IS_COMPLETE))
                    {
                        ruleTypes.FindAll(r => r.type == (int)PointSystemRuleType.IS_COMPLETE).ForEach(rule =>
                        {
                            // Get Groups
                            var group = groupsScores.FirstOrDefault(gs => gs.group_id == rule.question_group_reference) as ReportAnswerGroupInfo;

                            // Group is full
                            if (group != null)
                            {
                                // Both symmetric and non-symmetric rules add to finalRuleModifier
                                // here, which is applied once below. Example: 5 points give +0.05.
                                if (group.points == group.max)
                                {
                                    if (rule.is_symmetric.HasValue)
                                    {
                                        finalRuleModifier += (int)rule.points;
                                    }
                                }

                                // Group has less than intended score
                                if (group.points < group.max && rule.is_symmetric == false)
                                {
                                    // The modifier below is not added once this rule has failed,
                                    // so the final score stays 0.
                                    overallScore = 0;
                                    completeRuleFailed = true;
                                }
                            }

                            // Save applied rule
                            RuleResultsInfo.Add(new RulesInfo()
                            {
                                questionnaire_answer_id = QuestAnswers.First().questionnaire_answer_id,
                                rule_id = rule.rule_id,
                                applied = group != null && group.points == group.max,
                                applied_modifier = group != null && group.points == group.max ? rule.points : 0
                            });
                        });
                    }
                }

                if (finalRuleModifier != 0)
                {
                    rulesApplied = true;
                    // Example: a modifier of 10 adds 0.10, so 0.85 becomes 0.95.
                    overallScore = completeRuleFailed ? 0 : overallScore + (decimal.Divide((finalRuleModifier), 100));
                }

                // (qc) End If statement about checking empty groups
            }

            // Limit the overall to be 0 <= overall <= 1
            if (overallScore > decimal.One)
            {
                overallScore = decimal.One;
            }
            else if (overallScore < 0)
            {
                overallScore = decimal.Zero;
            }

            // Save the calculated grade to the answer
            s = $@"UPDATE questionnaire_answer
									SET points={(overallScore * 100).ToString("0.0#", System.Globalization.CultureInfo.InvariantCulture)}
									WHERE questionnaire_answer_id={questAnswerID};";

            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                execute.NonQuery(s);
            }

            var groupQuestionsCount = 0;
            string globalBoolAnswerText = "";
            if (!globalBoolAnswer.HasValue)
            {
                globalBoolAnswerText = "null";
            }
            else
            {
                // globalBoolAnswer is never set in this method, so "null" is always written.
                globalBoolAnswerText = globalBoolAnswer.ToString().ToLower();
            }

            // (qc) Save report group general information
            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // The old report rows are deleted first, so running the method again replaces the
                // report instead of adding duplicate rows.
                execute.NonQuery($@"delete from questionnaire_answer_report_groups_info where questionnaire_answer_id={questAnswerID}");

                foreach (var groupScore in groupsScores.Where(gs => gs.max > 0))
                {
                    if (groupScore.group_id == -1)
                    {
                        groupQuestionsCount = Questions.Count(q => q.questionGroupIds.Count == 0);
                    }
                    else
                    {
                        groupQuestionsCount = Questions.Count(q => q.questionGroupIds.Contains(groupScore.group_id));
                    }

                    int countAnsweredQuestions = 0;

                    if (groupScore.group_id == -1)
                    {
                        countAnsweredQuestions = Questions.Count(q => q.questionGroupIds.Count == 0);
                    }
                    else
                    {
                        // This uses the same count as the group's question total, so the answered
                        // count always equals the question count.
                        countAnsweredQuestions = Questions.Count(q => q.questionGroupIds.Contains(groupScore.group_id));
                    }
                    s = $@"
							INSERT INTO questionnaire_answer_report_groups_info( questionnaire_answer_id, question_group_id, group_calculation_weight, group_answered_questions_count, group_questions_count, group_max_points, group_earned_points, group_total_result, corrective_actions_modifier_applied, rule_modifier)
							VALUES ({questAnswerID}, {groupScore.group_id}, {distributedWeight.ToString("0.0#", System.Globalization.CultureInfo.InvariantCulture)}, {countAnsweredQuestions}, {groupQuestionsCount}, {groupScore.max}, {groupScore.points}, {GroupsContributions[groupScore.group_id].ToString("0.0###", System.Globalization.CultureInfo.InvariantCulture)}, {globalBoolAnswerText},{(rulesApplied == true ? finalRuleModifier.ToString() : "0")});
						";

                    execute.NonQuery(s);
                }
            }

            // (qc) Save questionnaire question answers info
            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                execute.NonQuery($@"delete from questionnaire_answer_report_questions_info where questionnaire_answer_id={questAnswerID}");

                foreach (var quesAnswer in allAnswersInfo)
                {
                    s = $@"
							INSERT INTO questionnaire_answer_report_questions_info( questionnaire_answer_id, questionnaire_question_id, user_answer_points, possible_answer_points, answer_representation, critical)
							VALUES ({questAnswerID}, {quesAnswer.questionId}, {quesAnswer.points}, {quesAnswer.max}, '{quesAnswer.representation?.Replace("'", "''")}', {quesAnswer.critical} );
						";

                    execute.NonQuery(s);
                }
            }


            // (qc) Save rules info
            using (var execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                execute.NonQuery($"delete from questionnaire_answer_report_rules_info where questionnaire_answer_id={questAnswerID}");

                foreach (var ruleInfo in RuleResultsInfo)
                {
                    s = $@" INSERT INTO questionnaire_answer_report_rules_info( questionnaire_answer_id, rule_id, applied, applied_modifier)
											VALUES ({ruleInfo.questionnaire_answer_id}, {ruleInfo.rule_id}, {ruleInfo.applied}, {ruleInfo.applied_modifier}); ";

                    execute.NonQuery(s);
                }
            }

            #endregion Calculation Process

            return overallScore;
        }
    }
}
