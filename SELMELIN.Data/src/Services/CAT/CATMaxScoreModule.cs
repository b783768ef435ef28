/*
 * Computes the highest score a CAT setting can give by simulating a test in which every answer is
 * correct. CalculateMaxScore picks a starting question from the setting's starting level and
 * starting action. It then calls GenerateNextAction again and again, and each call checks the
 * setting's flow rules against a running CATSmartFlowCurrentCondition, falling back to the default
 * level when no rule matches. Both methods share the condition object and the list of picked
 * questions, and CalculateMaxScore updates them after every pick and adds that question's points
 * times weight to the total. The small wrappers at the end pass each selection request on to the
 * level-question repository.
 */
using SynoTo.Data;
using SELMELIN.POCOs.CAT;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
namespace SELMELIN.Data.Services.CAT
{
    /// <summary>
    /// The repositories are the class's working state, and no field changes after construction, so
    /// one instance can run several simulations in turn, each with its own condition object and
    /// question list.
    /// </summary>
    public class CATMaxScoreModule
    {
        /// <summary>
        /// Connection string shared by every repository built in the first two constructors; the
        /// repository-taking constructor leaves it null.
        /// </summary>
        private string dbconnstr { get; set; }
        /// <summary>
        /// Provider name paired with dbconnstr; it is null when the repositories are passed in
        /// ready-made.
        /// </summary>
        private string dbprovider { get; set; }
        /// <summary>
        /// Read by GenerateNextAction only to get the setting's starting_action for the
        /// default-level fallback.
        /// </summary>
        private CATSettingRepository catSettingRepo { get; set; }
        /// <summary>
        /// Source of every question pick; each wrapper at the end of the class forwards to one of
        /// its simulation methods.
        /// </summary>
        private CATLevelQuestionRepository catLevelQuestionRepo { get; set; }
        /// <summary>
        /// Returns the setting's flow rules already sorted by display_order, and GenerateNextAction
        /// checks them in that order.
        /// </summary>
        private CATFlowRuleRepository catFlowRuleRepo { get; set; }
        /// <summary>
        /// Gives the conditions of one rule at a time, looked up by cat_flow_rule_id inside the
        /// rule loop.
        /// </summary>
        private CATFlowRuleConditionRepository catFlowRuleConditionRepo { get; set; }
        /// <summary>
        /// Level rows supply is_entire_library and library_id, which choose the question pool for
        /// every pick.
        /// </summary>
        private CATSettingLevelRepository catSettingLevelRepo { get; set; }
        private CATQuestionLibraryVisibleToRepository catQuestionLibraryVisibleToRepository { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor, on the second connection pair; the other two
        /// constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        /// <summary>
        /// Builds all repositories on the first connection pair and the notification service on the
        /// second pair, dbConnStringFiles and dbProviderFiles.
        /// </summary>
        public CATMaxScoreModule(string dbConnString, string DbProvider,string dbConnStringFiles, string dbProviderFiles) {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;

            catSettingRepo = new CATSettingRepository(this.dbconnstr, this.dbprovider, "id");
            catLevelQuestionRepo = new CATLevelQuestionRepository(this.dbconnstr, this.dbprovider, "id");
            catFlowRuleRepo = new CATFlowRuleRepository(this.dbconnstr, this.dbprovider, "id");
            catFlowRuleConditionRepo = new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
            catQuestionLibraryVisibleToRepository = new CATQuestionLibraryVisibleToRepository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Same repositories as the four-argument constructor, each created with "id" as its last
        /// argument, but no notification service is built.
        /// </summary>
        public CATMaxScoreModule(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;

            catSettingRepo = new CATSettingRepository(this.dbconnstr, this.dbprovider, "id");
            catLevelQuestionRepo = new CATLevelQuestionRepository(this.dbconnstr, this.dbprovider, "id");
            catFlowRuleRepo = new CATFlowRuleRepository(this.dbconnstr, this.dbprovider, "id");
            catFlowRuleConditionRepo = new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
            catQuestionLibraryVisibleToRepository = new CATQuestionLibraryVisibleToRepository(this.dbconnstr, this.dbprovider, "id");           
        }
        /// <summary>
        /// Takes ready-made repositories, with the level-question repository first and the setting
        /// repository second, so positional callers must follow this order; dbconnstr, dbprovider
        /// and notificationsSrv stay null.
        /// </summary>
        public CATMaxScoreModule(CATLevelQuestionRepository catLevelQuestionRepo, CATSettingRepository catSettingRepo, CATFlowRuleRepository catFlowRuleRepo, CATFlowRuleConditionRepository catFlowRuleConditionRepo, CATSettingLevelRepository catSettingLevelRepo, CATQuestionLibraryVisibleToRepository catQuestionLibraryVisibleToRepository) {
            this.catSettingRepo = catSettingRepo;
            this.catLevelQuestionRepo = catLevelQuestionRepo;
            this.catFlowRuleRepo = catFlowRuleRepo;
            this.catFlowRuleConditionRepo = catFlowRuleConditionRepo;
            this.catSettingLevelRepo = catSettingLevelRepo;
            this.catQuestionLibraryVisibleToRepository = catQuestionLibraryVisibleToRepository;
        }
        /// <summary>
        /// Adds up no_of_questions questions, each treated as answered correctly: the starting
        /// question, then each one GenerateNextAction picks after it. A question's points are
        /// reference_max_points when is_reference_max_points is set, otherwise the question's
        /// total_point, and they are multiplied by its weight. For example, 10 points at weight 1.5
        /// gives 15. The method returns 0 when no_of_questions or starting_level is zero or negative,
        /// or when the starting level has no question for the starting action.
        /// </summary>
        public decimal CalculateMaxScore(CATSettingDetail catSettingDetails) {
            // Running total; it stays 0 when the guard below fails or the first pick is null.
            decimal maxscore = 0;
            // Upper bound on simulated questions; fewer are counted if a picker runs out.
            int maxquestions = catSettingDetails.no_of_questions;
            int startingLevel = catSettingDetails.starting_level;
            List<SimulatedScore> myAbilityScenarios = new List<SimulatedScore>();
            // Seeds the simulated state. The answer status is CORRECT and is never changed, while
            // wrong answers and elapsed time stay 0, so rules always see a correct answer at time
            // zero. default_level holds the starting level, which GenerateNextAction uses when no
            // rule matches.
            CATSmartFlowCurrentCondition currentCondition = new CATSmartFlowCurrentCondition() { cat_answer_id = 0, cat_setting_id = catSettingDetails.id, current_level = 0, default_level = startingLevel, current_answer_status = POCOs.Enums.CATRuleConditionValue.CORRECT.ToString(), current_answer_points = 0, current_answer_score = 0, number_of_correct_answers = 0, number_of_wrong_answers = 0, number_of_questions_answered = 0, time_elapsed = 0, total_questions = 0, is_entire_library= false, cat_question_add_library_id = 0 };

            // Every question picked so far, in order; GenerateNextAction reads their
            // cat_level_question_id values to build the lists of used ids it passes to the
            // pickers.
            List<CATQuestionPointDTO> questions = new List<CATQuestionPointDTO>();
            // Starts as an empty DTO, not null. If starting_action matches none of the three cases
            // it stays that way, passes the null check below, and its own point, weight and level
            // values are used.
            CATQuestionPointDTO nextAction = new CATQuestionPointDTO();
            // Both counts must be positive; otherwise no query runs and 0 is returned.
            if (maxquestions > 0 && startingLevel > 0)
            {
                //FIRST ITEM PART
                var levelDetail = catSettingLevelRepo.GetData("id = " + startingLevel).FirstOrDefault();
                // The starting level row must exist, because every case reads its
                // is_entire_library and library_id; if the lookup found nothing these member reads
                // would throw.
                switch (catSettingDetails.starting_action)
                {
                    //RANDOM
                    case (int)POCOs.Enums.CAT_Setting_Starting_Action.RANDOM:
                        // RANDOM start: asks the repository for a random question from the
                        // starting level's pool.
                        nextAction = select_first_question(startingLevel, levelDetail.is_entire_library, levelDetail.library_id);
                        break;
                    //FIRST
                    case (int)POCOs.Enums.CAT_Setting_Starting_Action.FIRSTQUESTION:
                        // FIRSTQUESTION start: asks for the first question by the level's question
                        // order.
                        nextAction = select_first_question_first_of_level(startingLevel, levelDetail.is_entire_library, levelDetail.library_id);
                        break;
                    //NEXT
                    case (int)POCOs.Enums.CAT_Setting_Starting_Action.NEXTQUESTION:
                        // NEXTQUESTION start; no used ids are passed, since nothing has been
                        // picked yet.
                        nextAction = select_first_question_next_of_level(startingLevel, levelDetail.is_entire_library, levelDetail.library_id);
                        break;
                }
                // A level with no matching question gives null, and the total is still 0 at this
                // point.
                if (nextAction == null)
                {
                    return maxscore;
                }
                // Stored before the loop so the first GenerateNextAction call sees this question's
                // id among the used ones.
                questions.Add(nextAction);
                // current_level becomes the level the question came from, and CURRENT_LEVEL
                // conditions are compared with it on the next call.
                currentCondition.current_level = nextAction.cat_setting_level_id;
                // With is_reference_max_points set, every question counts the same
                // reference_max_points whatever its own total_point; for example, a reference of
                // 20 scores 20 per question even for a 50-point question.
                currentCondition.current_answer_points = catSettingDetails.is_reference_max_points ? catSettingDetails.reference_max_points : nextAction.total_point;
                // The score is the points times the question's weight, so with reference 20 and
                // weight 0.5 the score is 10. CURRENT_ANSWER_SCORE conditions compare against this
                // value.
                currentCondition.current_answer_score = (catSettingDetails.is_reference_max_points ? catSettingDetails.reference_max_points : nextAction.total_point) * nextAction.weight;
                // Every simulated answer counts as correct, so this count always equals
                // number_of_questions_answered.
                currentCondition.number_of_correct_answers += 1;
                currentCondition.number_of_questions_answered += 1;
                // These two values are taken from the first question only; the loop below does not
                // update them.
                currentCondition.is_entire_library = levelDetail.is_entire_library;
                currentCondition.cat_question_add_library_id = nextAction.cat_question_add_library_id;
                //ADD HIGHEST POSSIBLE SCORE ON THE MY ABILITY SCENARIO
                maxscore = maxscore + ((catSettingDetails.is_reference_max_points ? catSettingDetails.reference_max_points : nextAction.total_point) * nextAction.weight);
                //NEXT ITEMS PART
                for (int i = 1; i < maxquestions; i++)
                {
                    // The loop starts at 1 because the first question is already counted, so
                    // no_of_questions 5 gives at most four calls here and five questions in all.
                    // Each call rereads the setting, its rules and their conditions from the
                    // database.
                    nextAction = GenerateNextAction(currentCondition, questions);
                    // No question available: the loop stops and the partial sum is returned. For
                    // example, three 10-point questions at weight 1 give 30 even when
                    // no_of_questions is 5.
                    if (nextAction == null)
                    {
                        break;
                    }
                    // Added before the next call so its id is among those passed to the following
                    // pick.
                    questions.Add(nextAction);
                    currentCondition.current_level = nextAction.cat_setting_level_id;
                    currentCondition.current_answer_points = catSettingDetails.is_reference_max_points ? catSettingDetails.reference_max_points : nextAction.total_point;
                    // Same product as the first item, computed from the points just stored; for
                    // example, 8 points at weight 2 give a score of 16.
                    currentCondition.current_answer_score = currentCondition.current_answer_points * nextAction.weight;
                    // After k questions both counters equal k, so count conditions see 1, 2, 3 and
                    // so on in successive calls.
                    currentCondition.number_of_correct_answers += 1;
                    currentCondition.number_of_questions_answered += 1;
                    // Only the score of the question just picked is added; rule matching reads
                    // current_answer_score as that question's score, not the total.
                    maxscore = maxscore + currentCondition.current_answer_score;
                }
            }
            // Sum of points times weight over every question picked, at most no_of_questions of
            // them.
            return maxscore;
        }
        /// <summary>
        /// Chooses the next question for the state in currentCondition. The first flow rule, in
        /// display order, whose conditions all hold decides the action and the level; if no rule
        /// holds, the setting's starting action is applied to default_level. allQuestions is only
        /// read, to collect the ids already used. Returns null when the chosen picker finds
        /// nothing, and an empty DTO when the action is not handled.
        /// </summary>
        public CATQuestionPointDTO GenerateNextAction(CATSmartFlowCurrentCondition currentCondition, List<CATQuestionPointDTO> allQuestions)
        {
            // SingleOrDefault throws if more than one row matches. The setting is read only in the
            // fallback branch, which needs it to be non-null.
            var catSetting = catSettingRepo.GetData("id = " + currentCondition.cat_setting_id).SingleOrDefault();
            // Rules come back in ascending display_order, so lower display_order values are tried
            // first.
            var smartFlowRules = catFlowRuleRepo.GetCATFlowRule(currentCondition.cat_setting_id, "display_order", "ASC");
            // Returned as it is, a non-null empty DTO, when a matched rule's action or the
            // setting's starting_action is none of the handled values.
            var nextAction = new CATQuestionPointDTO();
            // Becomes true only when every condition of some rule holds; it decides between the
            // rule's result and the default-level fallback.
            var hasConditions = false;
            // Set when any TIME_ELAPSED condition holds, even in a rule that then fails on another
            // condition, and it is never reset between rules.
            var IsTimerConditon = false;
            // With no rules the loop is skipped, and the fallback below picks the question.
            if (smartFlowRules != null && smartFlowRules.Count > 0)
            {
                foreach (CATFlowRuleDetail data in smartFlowRules)
                {
                    // This rule's conditions; a rule with none is skipped by the check below and
                    // so can never be chosen.
                    List<CATFlowRuleCondition> flowrulesConditions = catFlowRuleConditionRepo.GetData("cat_flow_rule_id = " + data.id).ToList();
                    if (flowrulesConditions != null && flowrulesConditions.Count > 0)
                    {
                        // Counts the conditions that hold. The rule fires only when this equals
                        // the number of conditions, so conditions within a rule are joined by AND.
                        // A condition whose parameter_id has no case below never counts, so its
                        // rule never fires.
                        int countConditions = 0;
                        foreach (CATFlowRuleCondition flowruleCondition in flowrulesConditions)
                        {
                            switch (flowruleCondition.parameter_id)
                            {
                                //CURRENT LEVEL
                                case (int)POCOs.Enums.CATRuleConditionParameter.CURRENT_LEVEL:
                                    // CURRENT_LEVEL ignores operator_value and tests equality
                                    // only. A value that int.Parse rejects, such as 2.5 or text,
                                    // throws; the exception is swallowed, so the condition just
                                    // does not count.
                                    try
                                    {
                                        if (int.Parse(flowruleCondition.value) == currentCondition.current_level)
                                        {
                                            countConditions++;
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    break;
                                //CURRENT STATUS
                                case (int)POCOs.Enums.CATRuleConditionParameter.CURRENT_ANSWER_STATUS:
                                    // Exact, case-sensitive string comparison with no operator. In
                                    // the simulation the status is always the CORRECT enum name,
                                    // so only a value spelled that way matches.
                                    try
                                    {
                                        if (flowruleCondition.value == currentCondition.current_answer_status)
                                        {
                                            countConditions++;
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    break;
                                //CURRENT POINTS
                                case (int)POCOs.Enums.CATRuleConditionParameter.CURRENT_ANSWER_POINTS:
                                    // Each operator_value is compared with an operator's
                                    // description text, and text that matches none adds nothing.
                                    // decimal.Parse follows the current culture, so a value it
                                    // rejects makes the condition fail silently.
                                    try
                                    {
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.EQUAL).ToString())
                                        {
                                            if (decimal.Parse(flowruleCondition.value) == currentCondition.current_answer_points)
                                            {
                                                countConditions++;
                                            }
                                        }
                                        else if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHAN).ToString())
                                        {
                                            // For example, with value 10 and current points of 15,
                                            // 15 > 10 holds and the condition counts; with points
                                            // of exactly 10 it does not.
                                            if (currentCondition.current_answer_points > decimal.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        else if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHANEQUAL).ToString())
                                        {
                                            if (currentCondition.current_answer_points >= decimal.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        else if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHEN).ToString())
                                        {
                                            if (currentCondition.current_answer_points < decimal.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        else if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHENEQUAL).ToString())
                                        {
                                            if (currentCondition.current_answer_points <= decimal.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    break;
                                //SCORE
                                case (int)POCOs.Enums.CATRuleConditionParameter.CURRENT_ANSWER_SCORE:
                                    // Same operators as the points case, but tested as separate
                                    // ifs against points times weight. For example, 10 points at
                                    // weight 1.5 give a score of 15, so "score >= 15" holds where
                                    // "points >= 15" would not.
                                    try
                                    {
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.EQUAL).ToString())
                                        {
                                            if (decimal.Parse(flowruleCondition.value) == currentCondition.current_answer_score)
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHAN).ToString())
                                        {
                                            if (currentCondition.current_answer_score > decimal.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHANEQUAL).ToString())
                                        {
                                            if (currentCondition.current_answer_score >= decimal.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHEN).ToString())
                                        {
                                            if (currentCondition.current_answer_score < decimal.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHENEQUAL).ToString())
                                        {
                                            if (currentCondition.current_answer_score <= decimal.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    break;
                                //CORRECT ANSWERS
                                case (int)POCOs.Enums.CATRuleConditionParameter.NUMBER_OF_CORRECT_ANSWERS:
                                    // int.Parse is used here, so a decimal value such as 1.5 never
                                    // matches. In the simulation this count equals the questions
                                    // answered, and both are 1 on the first GenerateNextAction
                                    // call.
                                    try
                                    {
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.EQUAL).ToString())
                                        {
                                            if (int.Parse(flowruleCondition.value) == currentCondition.number_of_correct_answers)
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHAN).ToString())
                                        {
                                            if (currentCondition.number_of_correct_answers > int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHANEQUAL).ToString())
                                        {
                                            if (currentCondition.number_of_correct_answers >= int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHEN).ToString())
                                        {
                                            if (currentCondition.number_of_correct_answers < int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHENEQUAL).ToString())
                                        {
                                            if (currentCondition.number_of_correct_answers <= int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    break;
                                //WRONG ANSWERS
                                case (int)POCOs.Enums.CATRuleConditionParameter.NUMBER_OF_WRONG_ANSWERS:
                                    // The wrong-answer count stays 0 in the simulation, so "wrong
                                    // answers > 0" never holds there and "wrong answers = 0"
                                    // always does.
                                    try
                                    {
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.EQUAL).ToString())
                                        {
                                            if (int.Parse(flowruleCondition.value) == currentCondition.number_of_wrong_answers)
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHAN).ToString())
                                        {
                                            if (currentCondition.number_of_wrong_answers > int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHANEQUAL).ToString())
                                        {
                                            if (currentCondition.number_of_wrong_answers >= int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHEN).ToString())
                                        {
                                            if (currentCondition.number_of_wrong_answers < int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHENEQUAL).ToString())
                                        {
                                            if (currentCondition.number_of_wrong_answers <= int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    break;
                                //QUESTIONS ANSWERED
                                case (int)POCOs.Enums.CATRuleConditionParameter.NUMBER_OF_QUESTIONS_ANSWERED:
                                    // For example, "questions answered >= 3" first holds on the
                                    // call after the third question, that is, when the fourth
                                    // question is chosen.
                                    try
                                    {
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.EQUAL).ToString())
                                        {
                                            if (int.Parse(flowruleCondition.value) == currentCondition.number_of_questions_answered)
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHAN).ToString())
                                        {
                                            if (currentCondition.number_of_questions_answered > int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHANEQUAL).ToString())
                                        {
                                            if (currentCondition.number_of_questions_answered >= int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHEN).ToString())
                                        {
                                            if (currentCondition.number_of_questions_answered < int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHENEQUAL).ToString())
                                        {
                                            if (currentCondition.number_of_questions_answered <= int.Parse(flowruleCondition.value))
                                            {
                                                countConditions++;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    break;
                                //TIME ELAPSED
                                case (int)POCOs.Enums.CATRuleConditionParameter.TIME_ELAPSED:
                                    // Elapsed time is 0 in the simulation, so "time elapsed < 60"
                                    // holds on every call and "time elapsed > 0" never does; every
                                    // hit also sets IsTimerConditon.
                                    try
                                    {
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.EQUAL).ToString())
                                        {
                                            if (int.Parse(flowruleCondition.value) == currentCondition.time_elapsed)
                                            {
                                                IsTimerConditon = true;
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHAN).ToString())
                                        {
                                            if (currentCondition.time_elapsed > int.Parse(flowruleCondition.value))
                                            {
                                                IsTimerConditon = true;
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.GREATERTHANEQUAL).ToString())
                                        {
                                            if (currentCondition.time_elapsed >= int.Parse(flowruleCondition.value))
                                            {
                                                IsTimerConditon = true;
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHEN).ToString())
                                        {
                                            if (currentCondition.time_elapsed < int.Parse(flowruleCondition.value))
                                            {
                                                IsTimerConditon = true;
                                                countConditions++;
                                            }
                                        }
                                        if (flowruleCondition.operator_value == POCOs.Enums.GetEnumDescription(POCOs.Enums.CATRuleConditionOperator.LESSTHENEQUAL).ToString())
                                        {
                                            if (currentCondition.time_elapsed <= int.Parse(flowruleCondition.value))
                                            {
                                                IsTimerConditon = true;
                                                countConditions++;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    break;
                            }
                        }
                        // All of this rule's conditions held; conditions that threw or matched no
                        // operator kept the count short and stopped this branch.
                        if (countConditions == flowrulesConditions.Count)
                        {
                            // Stays empty for the FIRST action, which gets no list of used ids.
                            List<int> cat_anwer_ids = new List<int>();
                            hasConditions = true;
                            // The rule's level row is loaded for every action, including the
                            // all-levels one, whose id filter below still reads its
                            // is_entire_library, so the row must exist.
                            var levelDetail = catSettingLevelRepo.GetData("id = " + data.level).FirstOrDefault();
                            switch (data.action)
                            {
                                //PICK A RANDOM QUESTION FROM A LEVEL
                                case (int)POCOs.Enums.CATRuleActions.Pick_a_RANDOM_Question:
                                    // Ids of questions already picked from a pool of the same kind
                                    // as the target level, entire library or not. For example,
                                    // picks with ids 4 (entire library) and 9 (not) and a target
                                    // level that is not entire library give [9].
                                    cat_anwer_ids = allQuestions.Where(x => x.is_entire_library == levelDetail.is_entire_library).Select(x => x.cat_level_question_id).ToList();
                                    nextAction = Pick_a_RANDOM_Question_from_a_level(data.level, levelDetail.is_entire_library, levelDetail.library_id, cat_anwer_ids);
                                    break;
                                //PICK A RANDOM QUESTION FROM ALL LEVELS
                                case (int)POCOs.Enums.CATRuleActions.Pick_a_RANDOM_Question_from_all_Level:
                                    cat_anwer_ids = allQuestions.Where(x => x.is_entire_library == levelDetail.is_entire_library).Select(x => x.cat_level_question_id).ToList();
                                    // Searches across the setting's levels by setting id; the
                                    // rule's level only supplies the pool kind used to filter the
                                    // ids.
                                    nextAction = Pick_a_RANDOM_Question_from_all_Level(currentCondition.cat_setting_id, cat_anwer_ids);
                                    break;
                                //PICK FIRST QUESTION BASED ON QUESTION ORDER IN LEVEL
                                case (int)POCOs.Enums.CATRuleActions.Pick_FIRST_Question_based_on_Question_Ordering_Level_Question:
                                    // No ids of earlier picks are passed to this picker.
                                    nextAction = Pick_FIRST_Question_based_on_Question_Ordering_Level_Question(data.level, levelDetail.is_entire_library, levelDetail.library_id);
                                    break;
                                //PICK THE NEXT QUESTION BASED ON QUESTION ORDER IN LEVEL
                                case (int)POCOs.Enums.CATRuleActions.Pick_NEXT_Question_based_on_Question_Ordering_Level_Question:
                                    cat_anwer_ids = allQuestions.Where(x => x.is_entire_library == levelDetail.is_entire_library).Select(x => x.cat_level_question_id).ToList();
                                    // The used ids go with the level and library, so the
                                    // repository can place the next question after those already
                                    // taken.
                                    nextAction = Pick_NEXT_Question_based_on_Question_Ordering_Level_Question(data.level, levelDetail.is_entire_library, levelDetail.library_id, cat_anwer_ids);
                                    break;
                            }
                            // The DTO is stamped with the target level's pool kind, so a later
                            // call's filtering on is_entire_library groups it correctly. A level
                            // with no question left gives null, which is returned as it is.
                            if (nextAction != null)
                            {
                                nextAction.is_entire_library = levelDetail.is_entire_library;
                            }
                            // Later rules are not checked, so when several rules would match, the
                            // one with the lowest display_order decides.
                            break; //break the loop here since condition was found
                        }
                    }
                }
            }
            // This branch and the next both return the rule's result; control reaches the fallback
            // only when no rule matched.
            if (hasConditions && IsTimerConditon)
            {
                return nextAction;
            }
            else if(hasConditions == true)
            {
                return nextAction;
            }
            else
            {
                //search the default level
                var levelDetail = catSettingLevelRepo.GetData("id = " + currentCondition.default_level).FirstOrDefault();
                // Fallback: default_level is the starting level set by CalculateMaxScore. Its row
                // must exist, because its pool kind filters the used ids.
                List<int> cat_anwer_ids = allQuestions.Where(x => x.is_entire_library == levelDetail.is_entire_library).Select(x => x.cat_level_question_id).ToList();
                // The starting action is mapped onto the Pick_* wrappers, not the select_first_*
                // ones used for the first question, so the RANDOM and NEXTQUESTION cases receive
                // the used ids.
                switch (catSetting.starting_action)
                {
                    case (int)POCOs.Enums.CAT_Setting_Starting_Action.RANDOM:
                        nextAction = Pick_a_RANDOM_Question_from_a_level(currentCondition.default_level, levelDetail.is_entire_library, levelDetail.library_id, cat_anwer_ids);
                        break;
                    case (int)POCOs.Enums.CAT_Setting_Starting_Action.FIRSTQUESTION:
                        // FIRSTQUESTION again asks for the first question of the level, with no
                        // used ids.
                        nextAction = Pick_FIRST_Question_based_on_Question_Ordering_Level_Question(currentCondition.default_level, levelDetail.is_entire_library, levelDetail.library_id);
                        break;
                    case (int)POCOs.Enums.CAT_Setting_Starting_Action.NEXTQUESTION:
                        nextAction = Pick_NEXT_Question_based_on_Question_Ordering_Level_Question(currentCondition.default_level, levelDetail.is_entire_library, levelDetail.library_id, cat_anwer_ids);
                        break;
                }
            }
            // Reached only from the fallback; the result is null when the default level has no
            // question left to give.
            return nextAction;
        }

        //=============
        // CAT SMART FLOW
        //=============

        public CATQuestionPointDTO select_first_question(int cat_setting_level_id, bool is_entire_library, int library_id) {
            // Used for the RANDOM starting action. Like every wrapper here it moves
            // is_entire_library to the front of the repository call, so callers pass the level id
            // first.
            return catLevelQuestionRepo.select_first_question_for_simulation(is_entire_library, cat_setting_level_id,library_id);
        }
        /// <summary>
        /// Used for the FIRSTQUESTION starting action, with the same argument reordering toward the
        /// repository.
        /// </summary>
        public CATQuestionPointDTO select_first_question_first_of_level(int cat_setting_level_id, bool is_entire_library, int library_id) {
            return catLevelQuestionRepo.select_first_question_of_a_level_for_simulation(is_entire_library, cat_setting_level_id, library_id);
        }
        /// <summary>
        /// Used for the NEXTQUESTION start. Unlike the NEXT picker used later, it takes no list of
        /// used ids.
        /// </summary>
        public CATQuestionPointDTO select_first_question_next_of_level(int cat_setting_level_id, bool is_entire_library, int library_id) {
            // The second question by the level's question order, for the simulation.
            return catLevelQuestionRepo.select_next_question_of_a_level_for_simulation(is_entire_library, cat_setting_level_id, library_id);
        }
        /// <summary>
        /// Public, and shared by the rule action for a random question from a level and by the
        /// RANDOM fallback.
        /// </summary>
        public CATQuestionPointDTO Pick_a_RANDOM_Question_from_a_level(int cat_setting_level_id, bool is_entire_library, int library_id, List<int> cat_answer_ids) {
            return catLevelQuestionRepo.Pick_a_RANDOM_Question_from_a_level_for_simulation(is_entire_library, cat_setting_level_id,library_id, cat_answer_ids);
        }
        /// <summary>
        /// Takes the setting id instead of a level id, and no pool flag or library id.
        /// </summary>
        private CATQuestionPointDTO Pick_a_RANDOM_Question_from_all_Level(int cat_setting_id, List<int> cat_answer_ids) {
            return catLevelQuestionRepo.Pick_a_RANDOM_Question_from_all_Level_for_simulation(cat_setting_id, cat_answer_ids);
        }
        /// <summary>
        /// Takes no list of used ids; it serves both the FIRST rule action and the FIRSTQUESTION
        /// fallback.
        /// </summary>
        private CATQuestionPointDTO Pick_FIRST_Question_based_on_Question_Ordering_Level_Question(int cat_setting_level_id, bool is_entire_library, int library_id) {
            return catLevelQuestionRepo.Pick_FIRST_Question_based_on_Question_Ordering_Level_Question_for_simulation(is_entire_library, cat_setting_level_id,library_id);
        }
        /// <summary>
        /// Serves the NEXT rule action and the NEXTQUESTION fallback, passing the ids of questions
        /// already picked in the same pool kind.
        /// </summary>
        private CATQuestionPointDTO Pick_NEXT_Question_based_on_Question_Ordering_Level_Question(int cat_setting_level_id, bool is_entire_library, int library_id, List<int> cat_answer_ids) {
            return catLevelQuestionRepo.Pick_NEXT_Question_based_on_Question_Ordering_Level_Question_for_simulation(is_entire_library, cat_setting_level_id,library_id, cat_answer_ids);
        }
    }
}
