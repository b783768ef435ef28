/*
 * Chooses the next question for a CAT answer session by testing ordered flow rules against the
 * session's current state, and fills a session's unfilled question slots with randomly drawn
 * questions. GenerateNextAction walks the setting's rules in display order, counts how many of
 * each rule's conditions hold, and runs the action of the first rule whose conditions all hold;
 * with no match it falls back to a random question from the default level. Each question-picking
 * helper branches on a level's is_entire_library flag between the library-visibility repository
 * and the level-question repository. UpserRemainingRandomQuestion tops the answer detail table up
 * to the setting's question count, writing a zero-point detail row and one unticked choice row per
 * choice for each drawn question. All data access goes through repositories that a constructor
 * sets once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Data.Repositories.Classes.CAT;

namespace SELMELIN.Data.Services.CAT
{
    /// <summary>
    /// Holds no state besides the repositories and connection settings assigned by its
    /// constructors. No method writes those fields, and each public method reads or writes only
    /// through the repositories.
    /// </summary>
    public class CATSmartFlowService
    {
        /// <summary>
        /// Connection string and provider handed to every repository that the first two
        /// constructors build. The repository-injecting constructor leaves both unset.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Repositories used by the rule engine and the question pickers. Every constructor assigns
        /// all eight, and nothing else writes them.
        /// </summary>
        private CATSettingRepository catSettingRepo { get; set; }
        private CATFlowRuleRepository catFlowRuleRepo { get; set; }
        private CATFlowRuleConditionRepository catFlowRuleConditionRepo { get; set; }
        private CATLevelQuestionRepository catLevelQuestionRepo { get; set; }
        private CATAnswerDetailsTableRepository catAnswerDetailsTableRepo { get; set; }
        private CATSettingLevelRepository catSettingLevelRepo { get; set; }
        private CATAnswerChoiceDetailRepository catAnswerChoiceDetailRepo { get; set; }
        private CATQuestionLibraryVisibleToRepository catQuestionLibraryVisibleToRepository { get; set; }
        /// <summary>
        /// Assigned only by the four-argument constructor, which builds it on the separate files
        /// connection pair. The other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// Builds every repository against the main connection, passing "id" as the key column
        /// argument to each. It also creates a notification service on the second connection pair.
        /// </summary>
        public CATSmartFlowService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            catSettingRepo = new CATSettingRepository(dbconnstr, dbprovider, "id");
            catFlowRuleRepo = new CATFlowRuleRepository(dbconnstr, dbprovider, "id");
            catFlowRuleConditionRepo = new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");
            catLevelQuestionRepo = new CATLevelQuestionRepository(dbconnstr, dbprovider, "id");
            catAnswerDetailsTableRepo = new CATAnswerDetailsTableRepository(dbconnstr, dbprovider, "id");
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
            catAnswerChoiceDetailRepo = new CATAnswerChoiceDetailRepository(dbconnstr, dbprovider, "id");
            catQuestionLibraryVisibleToRepository = new CATQuestionLibraryVisibleToRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Builds the same repository set as the four-argument constructor but creates no
        /// notification service, so notificationsSrv stays null.
        /// </summary>
        public CATSmartFlowService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            catSettingRepo = new CATSettingRepository(dbconnstr, dbprovider, "id");
            catFlowRuleRepo = new CATFlowRuleRepository(dbconnstr, dbprovider, "id");
            catFlowRuleConditionRepo = new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");
            catLevelQuestionRepo = new CATLevelQuestionRepository(dbconnstr, dbprovider, "id");
            catAnswerDetailsTableRepo = new CATAnswerDetailsTableRepository(dbconnstr, dbprovider, "id");
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
            catAnswerChoiceDetailRepo = new CATAnswerChoiceDetailRepository(dbconnstr, dbprovider, "id");
            catQuestionLibraryVisibleToRepository = new CATQuestionLibraryVisibleToRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes ready-made repositories, so callers supply their own instances. dbconnstr,
        /// dbprovider and notificationsSrv are left unset. A null passed here only shows up as an
        /// exception when a method calls that repository.
        /// </summary>
        public CATSmartFlowService(CATSettingRepository catSettingRepo, CATFlowRuleRepository catFlowRuleRepo, 
                                CATFlowRuleConditionRepository catFlowRuleConditionRepo, CATLevelQuestionRepository catLevelQuestionRepo
                                , CATAnswerDetailsTableRepository catAnswerDetailsTableRepo, CATSettingLevelRepository catSettingLevelRepo
            , CATAnswerChoiceDetailRepository catAnswerChoiceDetailRepo, CATQuestionLibraryVisibleToRepository catQuestionLibraryVisibleToRepository)
        {
            this.catSettingRepo = catSettingRepo;
            this.catFlowRuleRepo = catFlowRuleRepo;
            this.catFlowRuleConditionRepo = catFlowRuleConditionRepo;
            this.catLevelQuestionRepo = catLevelQuestionRepo;
            this.catAnswerDetailsTableRepo = catAnswerDetailsTableRepo;
            this.catSettingLevelRepo = catSettingLevelRepo;
            this.catAnswerChoiceDetailRepo = catAnswerChoiceDetailRepo;
            this.catQuestionLibraryVisibleToRepository = catQuestionLibraryVisibleToRepository;
        }

        /// <summary>
        /// Returns the question to serve next, or a marker result. Rules are read in ascending
        /// display_order, and the first rule whose conditions all match decides the outcome. Its
        /// action either picks a question or, for Complete_CAT, returns an empty DTO flagged
        /// is_time_elapsed. When the chosen picker finds nothing, the result is null. When no rule
        /// matches, a random question from currentCondition.default_level is returned instead.
        /// </summary>
        public CATQuestionDto GenerateNextAction(CATSmartFlowCurrentCondition currentCondition)
        {
            var catSetting = catSettingRepo.GetData("id = " + currentCondition.cat_setting_id,null).SingleOrDefault();
            // The sort order matters because the loop stops at the first full match. When several
            // rules would match, the one with the earlier display_order wins.
            var catFlowRuleDetail = catFlowRuleRepo.GetCATFlowRule(currentCondition.cat_setting_id, "display_order", "ASC");

            // Starts as an empty DTO rather than null. A matched Complete_CAT rule, or an action
            // value that none of the branches recognises, therefore still returns a non-null
            // object.
            CATQuestionDto currentCATQuestion = new CATQuestionDto();
            // stop records that some rule matched. isCheckTimeElapsed further marks that the match
            // was Complete_CAT. Both flags are read after the loop to choose the return path.
            bool stop = false;
            bool isCheckTimeElapsed = false;

            //check rules here

            if (catFlowRuleDetail != null && catFlowRuleDetail.Count > 0)
            {
                // Rules are tried one by one until one fully matches; the break statements further
                // down leave this loop.
                foreach (var item in catFlowRuleDetail)
                {
                    // Conditions are loaded per rule, so the number of queries grows with the
                    // number of rules tried before a match.
                    List<CATFlowRuleCondition> catFlowRuleConditions = catFlowRuleConditionRepo.GetData("cat_flow_rule_id = " + item.id,null).ToList();
                    // A rule with no conditions is skipped entirely and can never fire. An empty
                    // rule is not treated as always true.
                    if (catFlowRuleConditions != null && catFlowRuleConditions.Count > 0)
                    {
                        // Counts the conditions that hold; the rule fires only when this equals
                        // the condition count. A condition adds nothing if its value fails to
                        // parse, its parameter_id matches none of the blocks below, or its
                        // operator is not recognised, so such a condition blocks the rule.
                        // Example: CURRENT_LEVEL "3" plus CURRENT_ANSWER_POINTS greater than "5",
                        // with level 3 and 7 points, gives counter 2 of 2 and the rule fires. With
                        // 5 points the counter is 1, and the next rule is tried.
                        int counter = 0;
                        foreach (var conditionItem in catFlowRuleConditions)
                        {
                            //current_level
                            if (conditionItem.parameter_id == (int)CATRuleConditionParameter.CURRENT_LEVEL)
                            {
                                // The level is tested for equality only; operator_value is ignored
                                // here. An unparsable value throws, the exception is swallowed,
                                // and the condition counts as false.
                                try
                                {
                                    if (int.Parse(conditionItem.value) == currentCondition.current_level)
                                    {
                                        counter++;
                                    }
                                }
                                catch (Exception) { }
                            }

                            //current_answer_status
                            if (conditionItem.parameter_id == (int)CATRuleConditionParameter.CURRENT_ANSWER_STATUS)
                            {
                                try
                                {
                                    // Plain ordinal string equality, again ignoring
                                    // operator_value. A difference in case or spacing makes the
                                    // condition fail.
                                    if (conditionItem.value == currentCondition.current_answer_status)
                                    {
                                        counter++;
                                    }
                                }
                                catch (Exception) { }
                            }

                            //current_answer_points 
                            if (conditionItem.parameter_id == (int)CATRuleConditionParameter.CURRENT_ANSWER_POINTS)
                            {
                                try
                                {
                                    // operator_value must equal exactly the text
                                    // GetEnumDescription yields for one operator member. The chain
                                    // is else-if, so once one member's text matches, the others
                                    // are not compared. decimal.Parse uses the current culture,
                                    // and a parse failure skips the condition.
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.EQUAL).ToString())
                                    {
                                        if (decimal.Parse(conditionItem.value) == currentCondition.current_answer_points)
                                        {
                                            counter++;
                                        }
                                    }
                                    else if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHAN).ToString())
                                    {
                                        if (currentCondition.current_answer_points > decimal.Parse(conditionItem.value))
                                        {
                                            counter++;
                                        }
                                    }
                                    else if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHANEQUAL).ToString())
                                    {
                                        if (currentCondition.current_answer_points >= decimal.Parse(conditionItem.value))
                                        {
                                            counter++;
                                        }
                                    }
                                    else if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHEN).ToString())
                                    {
                                        if (currentCondition.current_answer_points < decimal.Parse(conditionItem.value))
                                        {
                                            counter++;
                                        }
                                    }
                                    else if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHENEQUAL).ToString())
                                    {
                                        if (currentCondition.current_answer_points <= decimal.Parse(conditionItem.value))
                                        {
                                            counter++;
                                        }
                                    }
                                }
                                catch (Exception) { }
                            }

                            //current_answer_score
                            if (conditionItem.parameter_id == (int)CATRuleConditionParameter.CURRENT_ANSWER_SCORE)
                            {
                                try
                                {
                                    // Uses the same operator set as the points block, but written
                                    // as independent ifs rather than an else-if chain. As long as
                                    // each operator has distinct description text, at most one
                                    // branch can increment.
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.EQUAL).ToString() && decimal.Parse(conditionItem.value) == currentCondition.current_answer_score)
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHAN).ToString() && currentCondition.current_answer_score > decimal.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHANEQUAL).ToString() && currentCondition.current_answer_score >= decimal.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHEN).ToString() && currentCondition.current_answer_score < decimal.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHENEQUAL).ToString() && currentCondition.current_answer_score <= decimal.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                }
                                catch (Exception) { }
                            }

                            //number_of_correct_answers
                            if (conditionItem.parameter_id == (int)CATRuleConditionParameter.NUMBER_OF_CORRECT_ANSWERS)
                            {
                                try
                                {
                                    // Counts are whole numbers, so int.Parse is used. A stored
                                    // value such as "2.5" throws, the exception is swallowed, and
                                    // the condition fails.
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.EQUAL).ToString() && int.Parse(conditionItem.value) == currentCondition.number_of_correct_answers)
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHAN).ToString() && currentCondition.number_of_correct_answers > int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHANEQUAL).ToString() && currentCondition.number_of_correct_answers >= int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHEN).ToString() && currentCondition.number_of_correct_answers < int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHENEQUAL).ToString() && currentCondition.number_of_correct_answers <= int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                }
                                catch (Exception) { }
                            }

                            //number_of_wrong_answers
                            if (conditionItem.parameter_id == (int)CATRuleConditionParameter.NUMBER_OF_WRONG_ANSWERS)
                            {
                                try
                                {
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.EQUAL).ToString() && int.Parse(conditionItem.value) == currentCondition.number_of_wrong_answers)
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHAN).ToString() && currentCondition.number_of_wrong_answers > int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHANEQUAL).ToString() && currentCondition.number_of_wrong_answers >= int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHEN).ToString() && currentCondition.number_of_wrong_answers < int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHENEQUAL).ToString() && currentCondition.number_of_wrong_answers <= int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                }
                                catch (Exception) { }
                            }

                            //number_of_questions_answered
                            if (conditionItem.parameter_id == (int)CATRuleConditionParameter.NUMBER_OF_QUESTIONS_ANSWERED)
                            {
                                try
                                {
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.EQUAL).ToString() && int.Parse(conditionItem.value) == currentCondition.number_of_questions_answered)
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHAN).ToString() && currentCondition.number_of_questions_answered > int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHANEQUAL).ToString() && currentCondition.number_of_questions_answered >= int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHEN).ToString() && currentCondition.number_of_questions_answered < int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHENEQUAL).ToString() && currentCondition.number_of_questions_answered <= int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                }
                                catch (Exception) { }
                            }

                            //time_elapsed
                            if (conditionItem.parameter_id == (int)CATRuleConditionParameter.TIME_ELAPSED)
                            {
                                try
                                {
                                    // time_elapsed is compared as an integer exactly as the caller
                                    // supplies it; no unit conversion is applied here.
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.EQUAL).ToString() && int.Parse(conditionItem.value) == currentCondition.time_elapsed)
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHAN).ToString() && currentCondition.time_elapsed > int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.GREATERTHANEQUAL).ToString() && currentCondition.time_elapsed >= int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHEN).ToString() && currentCondition.time_elapsed < int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                    if (conditionItem.operator_value == GetEnumDescription(CATRuleConditionOperator.LESSTHENEQUAL).ToString() && currentCondition.time_elapsed <= int.Parse(conditionItem.value))
                                    {
                                        counter++;
                                    }
                                }
                                catch (Exception) { }
                            }

                        }

                        // All conditions held, so stop is set and the level row is looked up by
                        // the rule's level id. Its library fields steer the pickers below.
                        if (counter == catFlowRuleConditions.Count)
                        {
                            stop = true;
                            // Looked up even for Complete_CAT, where only the library flag copy
                            // further down reads it.
                            var catSettingLevel = catSettingLevelRepo.GetData("id = " + item.level,null).FirstOrDefault();
                            // At most one action branch runs. An action value that matches none of
                            // them leaves currentCATQuestion as the empty DTO while stop stays
                            // true.
                            if (item.action == (int)CATRuleActions.Pick_a_RANDOM_Question)
                            {
                                // Pick a Random Question from a Level (Checkbox Button)
                                currentCATQuestion = Pick_a_RANDOM_Question_from_a_level(item.level, currentCondition.cat_answer_id, catSettingLevel.is_entire_library, catSettingLevel.library_id);
                            }
                            else if (item.action == (int)CATRuleActions.Pick_a_RANDOM_Question_from_all_Level)
                            {
                                //Pick a Random Question from all Level (Checkbox Button)
                                currentCATQuestion = Pick_a_RANDOM_Question_from_all_Level(currentCondition.cat_setting_id, currentCondition.cat_answer_id);
                            }
                            else if (item.action == (int)CATRuleActions.Pick_FIRST_Question_based_on_Question_Ordering_Level_Question)
                            {
                                //Pick First Question based on Question Ordering Level Question (Checkbox Button)
                                currentCATQuestion = Pick_FIRST_Question_based_on_Question_Ordering_Level_Question(item.level, catSettingLevel.is_entire_library, catSettingLevel.library_id);
                            }
                            else if (item.action == (int)CATRuleActions.Pick_NEXT_Question_based_on_Question_Ordering_Level_Question)
                            {
                                // Pick Next Question based on Question Ordering Level Question (Checkbox Button)
                                currentCATQuestion = Pick_NEXT_Question_based_on_Question_Ordering_Level_Question(item.level, currentCondition.cat_answer_id, catSettingLevel.is_entire_library, catSettingLevel.library_id);
                            }
                            else if (item.action == (int)CATRuleActions.Complete_CAT)
                            {
                                // No question is picked here. The empty DTO created at the start
                                // of the method carries on and is flagged after the loop.
                                isCheckTimeElapsed = true;
                                //Task will be completed when stop == true and isCheckTimeElapsed == true
                            }
                           
                            // A null here means the chosen picker found nothing. The loop still
                            // ends, so later rules are not tried and null is returned. For the
                            // all-level action, the copied flag comes from the rule's level, not
                            // from the level of the question that was picked.
                            if (currentCATQuestion == null)
                            {
                                break;
                            }
                            else
                            {
                                // The level's library flag is copied onto the returned DTO so the
                                // caller knows which source the question came from. This also runs
                                // for the COMPLETE_ASSESSMENT result when the level row exists.
                                if (catSettingLevel != null)
                                {
                                    currentCATQuestion.is_entire_library = catSettingLevel.is_entire_library;
                                }
                                break;
                            }
                        }
                    }
                }
            }

            // Complete_CAT path: the returned DTO carries no question. It has is_time_elapsed set
            // to true, plus is_entire_library when the rule's level row existed.
            if (stop && isCheckTimeElapsed)
            {
                currentCATQuestion.is_time_elapsed = true;
                return currentCATQuestion;
            }
            else if (stop)
            {
                // Any other matched action returns the picker's result unchanged, which may be
                // null.
                return currentCATQuestion;
            }
            else
            {
                //Default Level
                var defaultLevel = catSettingLevelRepo.GetData("id = " + currentCondition.default_level,null).FirstOrDefault();
                // Fallback when no rule matched, including when the setting has no rules at all.
                // It draws a random question from the caller-supplied default level, using that
                // level's library settings.
                currentCATQuestion = Pick_a_RANDOM_Question_from_a_level(currentCondition.default_level, currentCondition.cat_answer_id, defaultLevel.is_entire_library, defaultLevel.library_id);

                return currentCATQuestion;
            }
        }

        /// <summary>
        /// Sends a random pick to the library-visibility repository when the level draws on an
        /// entire library, otherwise to the level's own question list. cat_answer_id is passed to
        /// both. The initial empty DTO is always replaced, so a null from the repository reaches
        /// the caller.
        /// </summary>
        public CATQuestionDto Pick_a_RANDOM_Question_from_a_level(int cat_setting_level_id, int cat_answer_id, bool is_entire_library, int library_id)
        {
            CATQuestionDto catQuestion = new CATQuestionDto();

            if (is_entire_library)
            {
                catQuestion = catQuestionLibraryVisibleToRepository.Pick_a_RANDOM_Question_from_a_level(library_id, cat_answer_id);
                if (catQuestion != null)
                {
                    // The library query gets only the library id, so the result is stamped with
                    // the level id passed in here. The caller thus sees which level the pick
                    // belongs to.
                    catQuestion.cat_setting_level_id = cat_setting_level_id;
                }
            }
            else
            {
                // A level-question pick is returned as the repository built it; no level id is
                // stamped on it here.
                catQuestion = catLevelQuestionRepo.Pick_a_RANDOM_Question_from_a_level(cat_setting_level_id, cat_answer_id);
            }

            return catQuestion;
        }

        /// <summary>
        /// Picks a starting question by library id or by level id, depending on is_entire_library.
        /// Unlike the Pick_ helpers, it does not stamp cat_setting_level_id on library results, and
        /// no answer id is passed.
        /// </summary>
        public CATQuestionDto select_first_question_random(int cat_setting_level_id, bool is_entire_library, int library_id)
        {
            CATQuestionDto catQuestion = new CATQuestionDto();

            if (is_entire_library)
            {
                catQuestion = catQuestionLibraryVisibleToRepository.select_first_question(library_id);
            }
            else
            {
                catQuestion = catLevelQuestionRepo.select_first_question(cat_setting_level_id);
            }

            return catQuestion;
        }
        /// <summary>
        /// Same branching as select_first_question_random, but calls the repositories'
        /// first-of-level query. Library results again are not stamped with the level id.
        /// </summary>
        public CATQuestionDto select_first_question_first_of_level(int cat_setting_level_id, bool is_entire_library, int library_id)
        {
            CATQuestionDto catQuestion = new CATQuestionDto();

            if (is_entire_library)
            {
                catQuestion = catQuestionLibraryVisibleToRepository.select_first_question_first_of_level(library_id);
            }
            else
            {
                catQuestion = catLevelQuestionRepo.select_first_question_first_of_level(cat_setting_level_id);
            }

            return catQuestion;
        }
        /// <summary>
        /// Same branching again, for the next-of-level query. Only a level or library id is passed;
        /// no answer id is.
        /// </summary>
        public CATQuestionDto select_first_question_next_of_level(int cat_setting_level_id, bool is_entire_library, int library_id)
        {
            CATQuestionDto catQuestion = new CATQuestionDto();

            if (is_entire_library)
            {
                catQuestion = catQuestionLibraryVisibleToRepository.select_first_question_next_of_level(library_id);
            }
            else
            {
                catQuestion = catLevelQuestionRepo.select_first_question_next_of_level(cat_setting_level_id);
            }

            return catQuestion;
        }

        /// <summary>
        /// Always goes to the level-question repository by setting id and has no library branch, so
        /// is_entire_library on the rule's level does not affect which repository is used.
        /// </summary>
        private CATQuestionDto Pick_a_RANDOM_Question_from_all_Level(int cat_setting_id, int cat_answer_id)
        {
            return catLevelQuestionRepo.Pick_a_RANDOM_Question_from_all_Level(cat_setting_id, cat_answer_id);
        }

        /// <summary>
        /// Ordered pick of a level's first question. Nothing about the answer session is passed,
        /// only the level or library id. Library picks get the level id stamped, as in the random
        /// helper.
        /// </summary>
        private CATQuestionDto Pick_FIRST_Question_based_on_Question_Ordering_Level_Question(int cat_setting_level_id, bool is_entire_library, int library_id)
        {
            CATQuestionDto catQuestion = new CATQuestionDto();

            if (is_entire_library)
            {
                catQuestion = catQuestionLibraryVisibleToRepository.Pick_FIRST_Question_based_on_Question_Ordering_Level_Question(library_id);
                if (catQuestion != null)
                {
                    catQuestion.cat_setting_level_id = cat_setting_level_id;
                }
            }
            else
            {
                catQuestion = catLevelQuestionRepo.Pick_FIRST_Question_based_on_Question_Ordering_Level_Question(cat_setting_level_id);
            }

            return catQuestion;
        }

        /// <summary>
        /// Ordered counterpart of the FIRST helper that also passes cat_answer_id to whichever
        /// repository is chosen. Library results get the level id stamped.
        /// </summary>
        private CATQuestionDto Pick_NEXT_Question_based_on_Question_Ordering_Level_Question(int cat_setting_level_id, int cat_answer_id, bool is_entire_library, int library_id)
        {
            CATQuestionDto catQuestion = new CATQuestionDto();

            if (is_entire_library)
            {
                catQuestion = catQuestionLibraryVisibleToRepository.Pick_NEXT_Question_based_on_Question_Ordering_Level_Question(library_id, cat_answer_id);
                if (catQuestion != null)
                {
                    catQuestion.cat_setting_level_id = cat_setting_level_id;
                }
            }
            else
            {
                catQuestion = catLevelQuestionRepo.Pick_NEXT_Question_based_on_Question_Ordering_Level_Question(cat_setting_level_id, cat_answer_id);
            }

            return catQuestion;
        }

        /// <summary>
        /// Thin pass-through to the level-question repository; it returns whatever that query
        /// yields, including null.
        /// </summary>
        public CATQuestionDto GetQuestionDetailByQuestionId(int cat_question_id)
        {
            return catLevelQuestionRepo.Get_CatQuestionDetailByQuestionId(cat_question_id);
        }

        /// <summary>
        /// Passes the setting's reference max points flag and value and the question weight through
        /// unchanged. UpserRemainingRandomQuestion supplies the level question id as the first
        /// argument.
        /// </summary>
        public List<CATQuestionChoicesDto> GetQuestionChoicesByQuestionId(int cat_question_id, int cat_question_add_library_question_id, bool is_reference_max_points, int reference_max_points, int weight)
        {
            return catLevelQuestionRepo.Get_CatQuestionChoicesQuestionId(cat_question_id, cat_question_add_library_question_id,
                is_reference_max_points, reference_max_points, weight);
        }

        /// <summary>
        /// Tops up the answer detail rows for one answer session to the setting's no_of_questions
        /// by drawing random questions from all levels. Each drawn question gets a detail row with
        /// point 0 and one unticked row per choice. catAnswerDetail.id serves as the answer id
        /// throughout. Returns true when it completes; exceptions from repositories propagate.
        /// </summary>
        public bool UpserRemainingRandomQuestion(CATAnswerDetail catAnswerDetail)
        {
            var catSetting = catSettingRepo.GetCATById(catAnswerDetail.cat_setting_id);
            // Number of detail rows already stored for this answer. It sets the point where the
            // top-up loop starts.
            var totalRecordInCATAnswerDetailTable = catAnswerDetailsTableRepo.GetTotalCount("cat_answer_id=" + catAnswerDetail.id,null);

            // Nothing is written when the session already has no_of_questions rows or more.
            if (totalRecordInCATAnswerDetailTable < catSetting.no_of_questions)
            {
                // One draw per missing slot. Example: no_of_questions 10 with 7 stored rows runs i
                // = 7, 8, 9, so at most three questions are added. The count is not re-read, so a
                // draw that returns null leaves that slot empty for this call.
                for (int i = totalRecordInCATAnswerDetailTable; i < catSetting.no_of_questions; i++)
                {
                    // Same all-level random draw as the rule engine's action, with the detail's id
                    // standing in as the answer id.
                    var currentCATQuestion = catLevelQuestionRepo.Pick_a_RANDOM_Question_from_all_Level(catAnswerDetail.cat_setting_id, catAnswerDetail.id);

                    if (currentCATQuestion != null)
                    {
                        // The level row is found from the picked question's level id, only to
                        // supply the weight.
                        var catSettingLevel = catSettingLevelRepo.GetData("id = " + currentCATQuestion.cat_setting_level_id,null).FirstOrDefault();
                        var questionDetail = GetQuestionDetailByQuestionId(currentCATQuestion.cat_question_id);
                        if (questionDetail != null)
                        {
                            // Turns the stored numeric type into the enum member's name for
                            // cat_question_type_name. A value with no matching member gives its
                            // number as text.
                            var qType = (CAT_Question_Type)questionDetail.cat_question_type;
                            questionDetail.cat_question_type_name = qType.ToString();

                            // The detail query is keyed by question id, so the level question id
                            // from the pick is copied on. The choice lookup and the saved row both
                            // depend on it.
                            questionDetail.cat_level_question_id = currentCATQuestion.cat_level_question_id;
                            // Without a level row, weight keeps whatever value the detail query
                            // returned.
                            if (catSettingLevel != null)
                            {
                                questionDetail.weight = catSettingLevel.weight;
                            }

                            var questionChoicedDto = GetQuestionChoicesByQuestionId(questionDetail.cat_level_question_id
                                                                                    , questionDetail.cat_question_add_library_id
                                                                                    , catSetting.is_reference_max_points
                                                                                    , catSetting.reference_max_points
                                                                                    , questionDetail.weight);

                            // totalPoints sums the points of choices that are both is_checked and
                            // correct_flag; totalScore sums every choice's points and becomes
                            // max_point. Example: choices worth 2 (correct, checked), 1 (correct,
                            // unchecked) and 0 give totalPoints 2 and totalScore 3.
                            int totalPoints = 0;
                            int totalScore = 0;
                            if (questionChoicedDto != null && questionChoicedDto.Count > 0)
                            {
                                foreach (var questionChoiceItem in questionChoicedDto)
                                {
                                    if (questionChoiceItem.is_checked && questionChoiceItem.correct_flag)
                                        totalPoints = totalPoints + questionChoiceItem.point;

                                    totalScore = totalScore + questionChoiceItem.point;
                                }
                            }

                            var catAnswerDetailTableDetail = new CATAnswerDetailsTableDetail();
                            // The stored point starts at 0 whatever totalPoints is, while score
                            // below is computed from totalPoints.
                            catAnswerDetailTableDetail.point = 0;
                            catAnswerDetailTableDetail.max_point = totalScore;
                            catAnswerDetailTableDetail.weight = questionDetail.weight;
                            // Under Simple_Score the score is the raw totalPoints.
                            // Otherwise it is weight times totalPoints, so weight 2 with 3 points
                            // gives 6.
                            catAnswerDetailTableDetail.score = (catSetting.scoring_methods == (int)CAT_Scoring_Methods.Simple_Score) ? totalPoints : questionDetail.weight * totalPoints;
                            catAnswerDetailTableDetail.cat_level_question_id = questionDetail.cat_level_question_id;
                            catAnswerDetailTableDetail.cat_answer_id = catAnswerDetail.id;
                            // The upsert returns the saved row, whose id becomes the parent of the
                            // choice rows, so this call must come before them. Person and company
                            // are read from CurrentProfile.LoginUser, which must be set.
                            catAnswerDetailTableDetail = catAnswerDetailsTableRepo.UpsertCATAnswer(catAnswerDetailTableDetail,
                                                                                                            CurrentProfile.LoginUser.person_id,
                                                                                                            CurrentProfile.LoginUser.company);


                            // We need to save them in the catAnswerChoiceDetail so that can track for the 
                            // checked and correct answer

                            if (questionChoicedDto != null && questionChoicedDto.Count > 0)
                            {
                                foreach (var questionChoiceItem in questionChoicedDto)
                                {
                                    // Each choice is recorded with is_ticked false, regardless of
                                    // the is_checked flag used for totalPoints. Correctness and
                                    // point are copied from the choice.
                                    var catAnswerChoiceDetailDetail = new CATAnswerChoiceDetailDetail()
                                    {
                                        cat_answer_detail_id = catAnswerDetailTableDetail.id,
                                        cat_level_question_choice_id = questionChoiceItem.cat_level_question_choice_id,
                                        is_ticked = false,
                                        is_correct = questionChoiceItem.correct_flag,
                                        point = questionChoiceItem.point
                                    };
                                    catAnswerChoiceDetailDetail = catAnswerChoiceDetailRepo.UpsertCATAnswerChoiceDetail(catAnswerChoiceDetailDetail,
                                                                                                                            CurrentProfile.LoginUser.person_id,
                                                                                                                            CurrentProfile.LoginUser.company);
                                }
                            }

                        }
                    }

                }
            }


            // No path returns false: a session that was already full and one that received new
            // rows both return true.
            return true;
        }
    }
}
