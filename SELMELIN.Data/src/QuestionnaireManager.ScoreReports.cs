/*
 * Builds and stores the score report for one submitted questionnaire answer. calculateScoreReport
 * drives the work. It loads the questionnaire definition, per-group maximums and rules through
 * GetUserScoringSystemMinifiedStep1, and reads the user's answers, choices and group rows.
 * gatherQuestionnaireInfo then preloads per-question info and one RulesInfo per rule.
 * ProcessScoreReport takes all of it and changes the group rows, rule results and answer info
 * lists in place. Those rows are then written back one SQL function call at a time.
 * removeAnswerReportData deletes the rows those writes create for one answer, and each method
 * opens its own ROOLLDB context.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SELMELIN.POCOs;
using SELMELIN.POCOs.ViewModels;
using SELMELIN.Utilities;
using SELMELIN.Infrastructure;
using System.Data;
using System.Linq;
using System.Linq.Dynamic;
using SELMELIN.Data.Utilities;
using Dapper;
using SELMELIN.POCOs.ViewModels.Questionnaire;

namespace SELMELIN.Data
{
    /// <summary>
    /// Every method below opens and disposes its own ROOLLDB context, so no connection or tracked
    /// state is shared between calls on the same instance.
    /// </summary>
    public class QuestionnaireManager
    {       
        /// <summary>
        /// Gets the users report general info.
        /// </summary>
        /// <param name="answer_id">The answer identifier.</param>
        /// <returns></returns>
        public List<ReportAnswerQuestionInfo> GetUsersReportGeneralInfo(int answer_id)
        {
            using (ROOLLDB context = new ROOLLDB())
            {
                // Dapper maps each returned row to a ReportAnswerQuestionInfo by column name.
                // ToList materialises the rows before the context and its connection are disposed
                // at the end of the using block.
                return context.Database.Connection
                    .Query<ReportAnswerQuestionInfo>(
                        "off_question_report_GetData_Step2_Part1", 
                        new { answer_id }, commandType: CommandType.StoredProcedure
                    ).ToList();
            }
        }

        /// <summary>
        /// Calculates the score report.
        /// </summary>
        /// <param name="answer_at_id">The answer at identifier.</param>
        /// <param name="report">The report.</param>
        public void calculateScoreReport(int answer_at_id, ref AnswerReportScores report)
        {
            // This context is used for the report query and the inserts. The definition load and
            // gatherQuestionnaireInfo each open their own context, so the steps do not share one
            // transaction.
            using (ROOLLDB context = new ROOLLDB())
            {
                Questionnaire tmpQuestionnaire = null;

                // 1) load questionnaire definition
                GetUserScoringSystemMinifiedStep1(
                    report.questionarreID, out tmpQuestionnaire, 
                    out Dictionary<int, List<QuestionnaireQuestion>> questionGroupQuestions, out Dictionary<int, int> questGroup_total_max_possible, 
                    out Dictionary<int, int> questGroup_max_by_choices, out List<PointSystemRule> scoreRules, 
                    out List<QuestionnaireRelationAnswer> possRelationAnswers, out List<QuestionnaireRelationAnswerValue> RelationAnswerValues
                );

                // 2) load report data
                var reportQuery = context.Database.Connection.QueryMultiple(
                    "off_question_report_GetData_Step2_Part2", 
                    new { answer_id = answer_at_id },
                    commandType: CommandType.StoredProcedure
                );


                // Dapper's grid reader hands back result sets strictly in the order the procedure
                // returns them, so these four Read calls must stay in this order and match the
                // procedure's SELECT order.
                List<QuestionnaireQuestionAnswer> QuestAnswers = reportQuery.Read<QuestionnaireQuestionAnswer>().ToList();
                List<QuestionnaireQuestionAnswerValue> QuestAnswerValues = reportQuery.Read<QuestionnaireQuestionAnswerValue>().ToList();
                List<QuestionnaireQuestionChoice> Choices = reportQuery.Read<QuestionnaireQuestionChoice>().ToList();
                List<ReportAnswerGroupInfo> groupsScores = reportQuery.Read<ReportAnswerGroupInfo>().ToList();

                // This call must run before ProcessScoreReport. It creates the single RulesInfo
                // entry for each rule that ProcessScoreReport later finds with First, and without
                // it those lookups throw. It also fills allAnswersInfo with stored rows, which
                // ProcessScoreReport only adds to for questions not yet listed.
                gatherQuestionnaireInfo(answer_at_id, tmpQuestionnaire, scoreRules, out List<ReportAnswerQuestionInfo> allAnswersInfo, out List<RulesInfo> RuleResultsInfo);

                // 3) process scores
                string result = ProcessScoreReport(tmpQuestionnaire.Questions, QuestAnswers, QuestAnswerValues, Choices, questionGroupQuestions, questGroup_total_max_possible,
                        questGroup_max_by_choices, groupsScores, tmpQuestionnaire.QuestionsGroups, possRelationAnswers, RelationAnswerValues, scoreRules, allAnswersInfo, RuleResultsInfo);

                // 4) save group scores and rules applied
                foreach (ReportAnswerGroupInfo g in groupsScores)
                {            
                    // Every group is written here, after rule zeroing in ProcessScoreReport.
                    context.Database.ExecuteSqlCommand("SELECT off_AnswerReport_InsertGroupScores(@p0, @p1, @p2, @p3)", answer_at_id, g.group_id, g.points, g.applied_rule_modifiers);
                }

                // One row is written per rule, whether or not ProcessScoreReport marked it
                // applied, so the stored rule results always cover every rule of the
                // questionnaire.
                foreach (RulesInfo r in RuleResultsInfo)
                {
                    context.Database.ExecuteSqlCommand(
                        "SELECT off_AnswerReport_InsertRulesApplied(@p0, @p1, @p2, @p3)", answer_at_id, r.rule_id, r.applied, r.applied_modifier
                    );
                }

                // The answer list returned to the caller is the same list gatherQuestionnaireInfo
                // created and ProcessScoreReport extended, including its cut-off and critical
                // flags.
                report.Results = allAnswersInfo;
            }
        }

        /// <summary>
        /// Removes the answer report data.
        /// </summary>
        /// <param name="answer_at_id">The answer at identifier.</param>
        public void removeAnswerReportData(int answer_at_id)
        {
            using (ROOLLDB context = new ROOLLDB())
            {
                // Clears the rule results and group scores written by calculateScoreReport for
                // this answer id. Each statement binds the id as the positional parameter @p0.
                context.Database.ExecuteSqlCommand(@"DELETE FROM offline_answer_questions_rules_applied WHERE answer_id = @p0", answer_at_id);
                context.Database.ExecuteSqlCommand(@"DELETE FROM offline_answer_groups_score WHERE answer_id = @p0", answer_at_id);
            }
        }

        /// <summary>
        /// Gets the user scoring system minified step1.
        /// </summary>
        /// <param name="questionnaire_id">The questionnaire identifier.</param>
        /// <param name="foundQuestionnaireDefinition">The found questionnaire definition.</param>
        /// <param name="questionGroupQuestions">The question group questions.</param>
        /// <param name="questGroup_total_max_possible">The quest group total maximum possible.</param>
        /// <param name="questGroup_max_by_choices">The quest group maximum by choices.</param>
        /// <param name="scoreRules">The score rules.</param>
        /// <param name="possRelationAnswers">The poss relation answers.</param>
        /// <param name="RelationAnswerValues">The relation answer values.</param>
        public void GetUserScoringSystemMinifiedStep1(int questionnaire_id, out Questionnaire foundQuestionnaireDefinition, out Dictionary<int, List<QuestionnaireQuestion>> questionGroupQuestions,
                out Dictionary<int, int> questGroup_total_max_possible, out Dictionary<int, int> questGroup_max_by_choices,
                out List<PointSystemRule> scoreRules, out List<QuestionnaireRelationAnswer> possRelationAnswers, out List<QuestionnaireRelationAnswerValue> RelationAnswerValues)
        {

            // Loads the questionnaire definition and works out, for each group, the highest
            // reachable score. The results come back through out parameters.
            using (ROOLLDB context = new ROOLLDB())
            {
                // The grid reader returns ten result sets that are read sequentially below, so the
                // Read calls must follow the order of the procedure's SELECT statements.
                var answerGroupingQuery = context.Database.Connection.QueryMultiple(
                    "off_question_report_GetData_Step1_Part1",
                    new { questionnaire_id },
                    commandType: CommandType.StoredProcedure
                );

                var Questions = answerGroupingQuery.Read<QuestionnaireQuestion>().ToList();
                var QuestionsGroups = answerGroupingQuery.Read<QuestionnaireQuestionGroup>().ToList();
                var Choices = answerGroupingQuery.Read<QuestionnaireQuestionChoice>().ToList();
                var questionsGroupsRelations = answerGroupingQuery.Read<QuestionGroupRelation>().ToList();
                var scoreRulesTmp = answerGroupingQuery.Read<PointSystemRule>().ToList();
                var RuleConditions = answerGroupingQuery.Read<PointSystemRuleCondition>().ToList();
                var possQuestAnswers = answerGroupingQuery.Read<QuestionnaireQuestionAnswer>().ToList();
                var allQuestAnswerValues = answerGroupingQuery.Read<QuestionnaireQuestionAnswerValue>().ToList();
                var possRelativeQuestAnswers = answerGroupingQuery.Read<QuestionnaireRelationAnswer>().ToList();
                var allRelativeQuestAnswerValues = answerGroupingQuery.Read<QuestionnaireRelationAnswerValue>().ToList();

                // A group is left out of scoring when it is flagged not to be used in the score or
                // is used only as a rule condition. Its ids drive the pseudo-group -1 and the
                // max-by-choices sums below.
                List<int> groupsNotInScoring = QuestionsGroups.Where(grp => grp.do_not_use_in_score == true || grp.used_only_for_rule_condition == true).Select(grp => grp.question_group_id).ToList();
                // Question ids that have at least one relation to a scored group. A question
                // related to several scored groups appears more than once, which only matters for
                // Contains checks.
                List<int> scoredQuestionsGroupRelations = questionsGroupsRelations.Where(gr => !groupsNotInScoring.Contains(gr.question_group_id)).Select(gr => gr.questionnaire_question_id).ToList();

                foreach (var q in Questions)
                {
                    // Attaches each question's choices and group ids onto the question itself.
                    // Every later step reads these two lists, so both are non-null after this
                    // loop, and an ungrouped question gets an empty list.
                    q.Choices = Choices.Where(c => c.questionnaire_question_id == q.questionnaire_question_id).ToList();
                    q.question_group_ids = questionsGroupsRelations.Where(r => r.questionnaire_question_id == q.questionnaire_question_id).Select(gr => gr.question_group_id).ToList();
                }


                // The questionnaire id is bound to a procedure parameter named question_id.
                var allQAResult = context.Database.Connection.QueryMultiple(
                    "off_question_report_GetData_Step1_Part2",
                    new { question_id = questionnaire_id },
                    commandType: CommandType.StoredProcedure
                );
                List<QuestionnaireQuestionAnswer> allQuestAnswers = allQAResult.Read<QuestionnaireQuestionAnswer>().ToList();



                // Only Questions and QuestionsGroups are set here. PointSystems is filled later by
                // gatherQuestionnaireInfo.
                foundQuestionnaireDefinition = new POCOs.Questionnaire
                {
                    Questions = Questions,
                    QuestionsGroups = QuestionsGroups
                };
                // Returned empty. None of the code here adds entries to it.
                questionGroupQuestions = new Dictionary<int, List<QuestionnaireQuestion>>();
                questGroup_total_max_possible = new Dictionary<int, int>();
                questGroup_max_by_choices = new Dictionary<int, int>();

                foreach (QuestionnaireQuestionGroup qg in QuestionsGroups)
                {
                    List<QuestionnaireQuestion> currentGroupQuestions = new List<POCOs.QuestionnaireQuestion>();
                    // Group id -1 acts as a catch-all. It collects questions with no group, or
                    // whose groups are all excluded from scoring. For example, a question related
                    // only to a rule-condition group lands in -1.
                    if (qg.question_group_id == -1)
                    {
                        currentGroupQuestions = Questions.Where(q => q.question_group_ids.Count == 0 || q.question_group_ids.All(qgi => groupsNotInScoring.Contains(qgi))).ToList();
                    }
                    else
                    {
                        currentGroupQuestions = Questions.Where(q => q.question_group_ids.Contains(qg.question_group_id)).ToList();
                    }

                    // Groups without questions get no key in either dictionary, so callers must
                    // not assume every group id is present.
                    if (currentGroupQuestions.Count == 0) continue;

                    // Sums each question's highest choice score. For example, questions whose best
                    // choices score 100 and 50 give 150, and the cast to int drops any fraction.
                    // Max throws if a question in the group has no choices.
                    decimal groupTotalMax = currentGroupQuestions
                                                .Where(q => !groupsNotInScoring.Contains(qg.question_group_id))
                                                .Sum(q => q.Choices.Max(c => c.score));
                    // Dictionary.Add throws if the definition returns the same group id twice.
                    questGroup_total_max_possible.Add(qg.question_group_id, (int)groupTotalMax);

                    // Counts only questions that belong to at least one scored group. For the -1
                    // group this usually leaves out the questions gathered there.
                    decimal groupMaxByUserChoices = currentGroupQuestions
                                                        .Where(q => scoredQuestionsGroupRelations.Contains(q.questionnaire_question_id))
                                                        .Sum(q => q.Choices.Max(c => c.score));
                    questGroup_max_by_choices.Add(qg.question_group_id, (int)groupMaxByUserChoices);
                }

                scoreRules = new List<PointSystemRule>();
                foreach (PointSystemRule r in scoreRulesTmp)
                {
                    // Each rule is rebuilt with its conditions attached by matching point_rule_id
                    // to rule_id. A rule without conditions gets an empty list, so the ForEach
                    // calls in ProcessScoreReport never meet null.
                    PointSystemRule tmpRule = new PointSystemRule
                    {
                        rule_id = r.rule_id,
                        name = r.name,
                        rule_type = r.rule_type,
                        cut_off_percentage = r.cut_off_percentage,
                        result_text = r.result_text,
                        result_color = r.result_color,
                        modifier = r.modifier,
                        Conditions = RuleConditions.Where(c => c.point_rule_id == r.rule_id).ToList()
                    };

                    scoreRules.Add(tmpRule);
                }

                // The relation answers and their values are passed through as read, with no
                // filtering.
                possRelationAnswers = possRelativeQuestAnswers;
                RelationAnswerValues = allRelativeQuestAnswerValues;

            }
        }

        /// <summary>
        /// Processes the score report.
        /// </summary>
        /// <param name="Questions">The questions.</param>
        /// <param name="QuestAnswers">The quest answers.</param>
        /// <param name="QuestAnswerValues">The quest answer values.</param>
        /// <param name="Choices">The choices.</param>
        /// <param name="questionGroupQuestions">The question group questions.</param>
        /// <param name="questGroupTotalMaxPossible">The quest group total maximum possible.</param>
        /// <param name="questGroupMaxByChoices">The quest group maximum by choices.</param>
        /// <param name="groupsScores">The groups scores.</param>
        /// <param name="QuestionsGroups">The questions groups.</param>
        /// <param name="possRelationAnswers">The poss relation answers.</param>
        /// <param name="RelationAnswerValues">The relation answer values.</param>
        /// <param name="scoreRules">The score rules.</param>
        /// <param name="allAnswersInfo">All answers information.</param>
        /// <param name="RuleResultsInfo">The rule results information.</param>
        /// <returns></returns>
        private string ProcessScoreReport(List<QuestionnaireQuestion> Questions, List<QuestionnaireQuestionAnswer> QuestAnswers, List<QuestionnaireQuestionAnswerValue> QuestAnswerValues,
                                               List<QuestionnaireQuestionChoice> Choices, Dictionary<int, List<QuestionnaireQuestion>> questionGroupQuestions, Dictionary<int, int> questGroupTotalMaxPossible,
                                               Dictionary<int, int> questGroupMaxByChoices, List<ReportAnswerGroupInfo> groupsScores, List<QuestionnaireQuestionGroup> QuestionsGroups,
                                               List<QuestionnaireRelationAnswer> possRelationAnswers, List<QuestionnaireRelationAnswerValue> RelationAnswerValues, List<PointSystemRule> scoreRules,
                                               List<ReportAnswerQuestionInfo> allAnswersInfo, List<RulesInfo> RuleResultsInfo)
        {
            // Stays "none". The scoring results travel through the mutated lists, not through this
            // return value.
            string resultColor = "none";
            // Running total of rule modifiers from steps 3 and 4. One rule adds its modifier once
            // for each matching condition.
            decimal finalRuleModifier = 0;

            // Pairs of question id and group id for answers worth zero points that are not
            // excluded. A question in two groups adds one pair per group.
            List<Tuple<int, int>> zero_points_question_answers = new List<Tuple<int, int>>();
            // Zero-point answer count per group id. Step 4 compares it against each condition's
            // limit.
            Dictionary<int, int> qg_zero_point_answers_count = new Dictionary<int, int>();
            // Keyed by question id. It holds user points and max points for the first group in
            // which the question scored below the best enabled choice.
            Dictionary<int, Tuple<int, int>> nonPerfectAnswers = new Dictionary<int, Tuple<int, int>>();

            // ------------------ STEP 1 ----------------
            foreach (QuestionnaireQuestionGroup qg in QuestionsGroups)
            {
                List<QuestionnaireQuestion> currentGroupQuestions = new List<POCOs.QuestionnaireQuestion>();
                if (qg.question_group_id == -1)
                {
                    // Unlike the -1 pseudo-group in GetUserScoringSystemMinifiedStep1, this test
                    // only treats rule-condition-only groups as non-scoring. A question in a
                    // do-not-use-in-score group is therefore handled under that group here, not
                    // under -1.
                    currentGroupQuestions = Questions.Where(q => q.question_group_ids.Count == 0 || !q.question_group_ids.Any(qgid => QuestionsGroups.FindAll(questg => !questg.used_only_for_rule_condition).Select(questg => questg.question_group_id).Contains(qgid))).ToList();
                }
                else
                {
                    currentGroupQuestions = Questions.Where(q => q.question_group_ids.Contains(qg.question_group_id)).ToList();
                }

                if (currentGroupQuestions.Count == 0) continue;

                // Declared outside the lambda and overwritten for each question, so values never
                // carry over between questions in a way that matters.
                int questionnaireQuestionAnswerID = 0;
                decimal maxPercent = 0;
                int questionPoints = 0;
                int userAnswerPoints = 0;
                int maxPossiblePoints = 0;

                currentGroupQuestions.ForEach(gq =>
                {
                    // First throws if a question in the group has no answer row. Every grouped
                    // question needs an answer in the report data.
                    questionnaireQuestionAnswerID = QuestAnswers.First(qa => qa.questionnaire_question_id == gq.questionnaire_question_id).questionnaire_question_answer_id;
                    var relatedAnswerValues = QuestAnswerValues.Where(qav => qav.questionnaire_question_answer_id == questionnaireQuestionAnswerID);

                    // Type 40 questions are scored from a single selected choice. Type 60
                    // questions only record a boolean for display, and other types are skipped.
                    if (gq.question_type == 40)
                    {
                        // The first answer value's base_value_id is taken as the id of the chosen
                        // choice. First throws if the answer has no value rows or the id matches
                        // no choice.
                        int userAnswerChoiceID = relatedAnswerValues.First().base_value_id;
                        QuestionnaireQuestionChoice userSelectedChoice = Choices.First(c => c.questionnaire_question_choice_id == userAnswerChoiceID);
                        
                        // Only enabled choices count towards the best score, so a disabled choice
                        // with a higher score does not raise the maximum.
                        maxPercent = Choices.Where(c => c.questionnaire_question_id == gq.questionnaire_question_id && c.is_disabled == false).Select(c => c.score).Max();
                        questionPoints = (int)gq.points;
                        // Choice scores are percentages of the question's points. With 10 points
                        // and a choice score of 50, the user gets 10*50/100 = 5. With 3 points and
                        // 50 the result is 1.5, which the int cast truncates to 1.
                        userAnswerPoints = (int)( ((decimal)questionPoints * userSelectedChoice.score) / 100);
                        maxPossiblePoints = (int)(((decimal)questionPoints * maxPercent) / 100);
                        // Choices flagged to exclude the question from points never count as zero
                        // answers, even when they give 0 points.
                        if (userAnswerPoints == 0 && !userSelectedChoice.exclude_question_from_points)
                        {
                            zero_points_question_answers.Add(new Tuple<int, int>(gq.questionnaire_question_id, qg.question_group_id));

                            if (qg_zero_point_answers_count.ContainsKey(qg.question_group_id))
                            {
                                qg_zero_point_answers_count[qg.question_group_id]++;
                            }
                            else
                            {
                                qg_zero_point_answers_count[qg.question_group_id] = 1;
                            }
                        }

                        // Records answers below the best enabled score. Because of the ContainsKey
                        // check, a question seen again under a later group keeps its first entry.
                        if ( userSelectedChoice.score != Choices.Where(c => c.questionnaire_question_id == gq.questionnaire_question_id && c.is_disabled == false).Max(c => c.score) && !userSelectedChoice.exclude_question_from_points && !nonPerfectAnswers.ContainsKey(gq.questionnaire_question_id))
                        {
                            nonPerfectAnswers.Add(
                                gq.questionnaire_question_id, 
                                new Tuple<int, int>(userAnswerPoints, maxPossiblePoints)
                            );
                        }

                        // Points and maxima go to every scored group the question belongs to, so a
                        // question in two groups adds to both. Groups without a row in
                        // groupsScores are silently skipped.
                        if (!userSelectedChoice.exclude_question_from_points && !qg.used_only_for_rule_condition)
                        {
                            var tmpGroupPoints = groupsScores.FirstOrDefault(gs => gs.group_id == qg.question_group_id);
                            if (tmpGroupPoints != null)
                            {
                                tmpGroupPoints.points += userAnswerPoints;
                                tmpGroupPoints.max += maxPossiblePoints;
                            }
                        }


                        // Questions already listed, whether preloaded by gatherQuestionnaireInfo
                        // or added under an earlier group, keep their existing entry. Excluded
                        // answers are stored with -1 points, which gatherQuestionnaireInfo treats
                        // as outside the cut-off.
                        if (allAnswersInfo.Count(a => a.questionId == gq.questionnaire_question_id) == 0)
                        {
                            allAnswersInfo.Add(new ReportAnswerQuestionInfo(
                                                    gq.questionnaire_question_id,
                                                    (userSelectedChoice.exclude_question_from_points ? -1 : userAnswerPoints),
                                                    maxPossiblePoints,
                                                    userSelectedChoice.description, false
                                                ));
                        }
                        
                    }
                    else if (gq.question_type == 60)
                    {
                        // Boolean questions carry 0 points and 0 max. Only the text shown for the
                        // answer is derived.
                        string bool_answ_val = string.Empty;

                        var tmpBoolValue = relatedAnswerValues.First().answer_boolean;

                        if (!tmpBoolValue.HasValue)
                        {
                            // A missing boolean answer is shown as "-". Otherwise one of two fixed
                            // strings is used for true and false.
                            bool_answ_val = "-";
                        }
                        else
                        {
                            bool_answ_val = tmpBoolValue.Value ? "ΝΑΙ" : "ΟΧΙ";
                        }

                        if (allAnswersInfo.Count(a => a.questionId == gq.questionnaire_question_id) == 0)
                        {
                            allAnswersInfo.Add(new ReportAnswerQuestionInfo(
                                                    gq.questionnaire_question_id,
                                                    0,
                                                    0,
                                                    bool_answ_val, false
                                                ));
                        }
                    }
                });
            }
            // -------------------------------------------

            // ------------------ STEP 2 ----------------
            var groups_to_zero_out = new HashSet<int>();
            // Step 2 lets a rule zero out whole groups. If any question listed in the rule has a
            // zero-point answer, every group in which that question scored zero is marked, and the
            // rule is flagged as applied.
            foreach (PointSystemRule r in scoreRules)
            {
                // Rules whose list is null or empty are skipped.
                if (r.QuestionsZeroQuestionGroup != null && r.QuestionsZeroQuestionGroup.Count > 0)
                {
                    r.QuestionsZeroQuestionGroup.ForEach(qid =>
                    {
                        if (zero_points_question_answers.Any(i => i.Item1 == qid))
                        {
                            zero_points_question_answers.FindAll(i => i.Item1 == qid).ForEach(i =>
                            {
                                groups_to_zero_out.Add(i.Item2);
                                // First throws when the rule has no RulesInfo entry, which
                                // gatherQuestionnaireInfo prevents by adding one per rule.
                                RulesInfo tmpRuleResultsInfo = RuleResultsInfo.First(rs => rs.rule_id == r.rule_id);
                                tmpRuleResultsInfo.applied = true;
                            });
                        }
                    });
                }
            }

            // After the loop, the groups collected in groups_to_zero_out have zero points, and
            // all groups are saved by the caller.
            foreach (ReportAnswerGroupInfo gs in groupsScores.Where(g => groups_to_zero_out.Contains(g.group_id)))
            {
                // Only points are cleared. The group's max stays as summed in step 1.
                gs.points = 0;
            }
            //-------------------------------------------

            // ------------------ STEP 3 ----------------
            foreach (PointSystemRule r in scoreRules)
            {
                // Step 3 checks boolean conditions. When the stored boolean answer of the
                // condition's question equals the expected value, the rule's modifier is added and
                // recorded on its RulesInfo.
                r.Conditions.ForEach(rc =>
                {
                    // First throws if the condition names a question without an answer or an
                    // answer without a value row.
                    QuestionnaireQuestionAnswer currentBoolAnswer = QuestAnswers.First(qa => qa.questionnaire_question_id == rc.question_id);
                    QuestionnaireQuestionAnswerValue currentBoolAnswerValue = QuestAnswerValues.First(qav => qav.questionnaire_question_answer_id == currentBoolAnswer.questionnaire_question_answer_id);
                    if (currentBoolAnswerValue.answer_boolean == rc.bool_answer_comparer)
                    {
                        finalRuleModifier += r.modifier;
                        
                        RulesInfo tmpRuleResultsInfo = RuleResultsInfo.First(rs => rs.rule_id == r.rule_id);
                        tmpRuleResultsInfo.applied = true;
                        tmpRuleResultsInfo.applied_modifier = r.modifier;
                    }
                });
            }
            // -------------------------------------------

            // ------------------ STEP 4 ----------------
            foreach (PointSystemRule r in scoreRules)
            {
                // Apply group modifiers
                r.Conditions.ForEach(rc =>
                {
                    // Every answer in the condition's group is marked critical whether or not the
                    // rule fires, so any group named by a condition is highlighted in the report.
                    var ruleCriticalQuestionIds = Questions.Where(q => q.question_group_ids.Contains(rc.question_group_id)).Select(q => q.questionnaire_question_id).ToList();
                    allAnswersInfo.Where(a => ruleCriticalQuestionIds.Contains(a.questionId)).ToList().ForEach(a => a.critical = true);

                    // Fires when the group's zero-point count reaches the limit. With three zero
                    // answers and a limit of 2 the modifier is added. A group with no zero answers
                    // has no key, so its condition never fires, even with a limit of 0.
                    if (qg_zero_point_answers_count.ContainsKey(rc.question_group_id) && qg_zero_point_answers_count[rc.question_group_id] >= rc.zero_points_answers_limit)
                    {
                        finalRuleModifier += r.modifier;

                        RulesInfo tmpRuleResultsInfo = RuleResultsInfo.First(rs => rs.rule_id == r.rule_id);
                        tmpRuleResultsInfo.applied = true;
                        tmpRuleResultsInfo.applied_modifier = r.modifier;

                    }
                });
            }
            // -------------------------------------------
            return resultColor;
        }

        /// <summary>
        /// Gathers the questionnaire information.
        /// </summary>
        /// <param name="answer_id">The answer identifier.</param>
        /// <param name="tmpQuestionnaire">The temporary questionnaire.</param>
        /// <param name="scoreRules">The score rules.</param>
        /// <param name="allAnswersInfo">All answers information.</param>
        /// <param name="RuleResultsInfo">The rule results information.</param>
        private void gatherQuestionnaireInfo(int answer_id, Questionnaire tmpQuestionnaire, List<PointSystemRule> scoreRules, out List<ReportAnswerQuestionInfo> allAnswersInfo, out List<RulesInfo> RuleResultsInfo)
        {
            // These starting lists are replaced below. allAnswersInfo ends up as the same list
            // object as answersInfo, so the cut-off updates made through answersInfo land in the
            // returned list.
            allAnswersInfo = new List<ReportAnswerQuestionInfo>();
            RuleResultsInfo = new List<RulesInfo>();
            using (ROOLLDB context = new ROOLLDB())
            {
                // Three result sets are read in order: per-question info, per-group cut-off rows
                // and the point systems.
                var result = context.Database.Connection.QueryMultiple(
                    "off_question_report_GetData_Step3",
                    new { answer_id },
                    commandType: CommandType.StoredProcedure
                );

                List<ReportAnswerQuestionInfo> answersInfo = result.Read<ReportAnswerQuestionInfo>().ToList();
                allAnswersInfo = answersInfo;

                // For each group row, the cut-off is copied onto that group's answers whose stored
                // points are zero or more, so answers marked -1 keep no cut-off. When a question
                // sits in several groups, the row processed last wins.
                result.Read<ReportAnswerGroupInfo>().ToList().ForEach(entry =>
                {
                    List<int> questionIDS;
                    List<int> nonZeroValuesQuestions;
                    if (entry.group_id == -1)
                    {
                        // Same -1 membership test as in ProcessScoreReport: questions with no
                        // group, or none outside the rule-condition-only groups.
                        questionIDS = tmpQuestionnaire.Questions.Where(q => q.question_group_ids.Count == 0 || !q.question_group_ids.Any(qgid => tmpQuestionnaire.QuestionsGroups.FindAll(questg => !questg.used_only_for_rule_condition).Select(questg => questg.question_group_id).Contains(qgid))).Select(tq => tq.questionnaire_question_id).ToList();
                        // Because of the OR, questions with no group at all pass even when their
                        // points are negative. For the other questions, First throws if they have
                        // no row in answersInfo.
                        nonZeroValuesQuestions = tmpQuestionnaire.Questions.Where(q => q.question_group_ids.Count == 0 || (!q.question_group_ids.Any(qgid => tmpQuestionnaire.QuestionsGroups.FindAll(questg => !questg.used_only_for_rule_condition).Select(questg => questg.question_group_id).Contains(qgid)) && answersInfo.First(a => a.questionId == q.questionnaire_question_id).points >= 0)).Select(tq => tq.questionnaire_question_id).ToList();
                    }
                    else
                    {
                        questionIDS = tmpQuestionnaire.Questions.Where(q => q.question_group_ids.Contains(entry.group_id)).Select(tq => tq.questionnaire_question_id).ToList();
                        // First throws if a question of this group has no row in the per-question
                        // result set.
                        nonZeroValuesQuestions = tmpQuestionnaire.Questions.Where(q => q.question_group_ids.Contains(entry.group_id) && answersInfo.First(a => a.questionId == q.questionnaire_question_id).points >= 0).Select(tq => tq.questionnaire_question_id).ToList();
                    }

                    answersInfo.Where(a => questionIDS.Contains(a.questionId) && nonZeroValuesQuestions.Contains(a.questionId)).ToList().ForEach(a => {
                        a.cut_off_section_group_id = entry.group_id;
                        a.cut_off = entry.cut_off;
                    });
                });

                // The third result set is stored on the shared questionnaire object, not returned.
                tmpQuestionnaire.PointSystems = result.Read<PointSystem>().ToList();

                foreach (PointSystemRule r in scoreRules)
                {
                    // One entry per rule, in rule order. The First lookups by rule_id in
                    // ProcessScoreReport rely on these entries.
                    RuleResultsInfo.Add(new RulesInfo(answer_id, r.rule_id));
                }
            }
        }
    }
}
