/*
 * Builds the demo questionnaire for a company and user: one header, two sections and twelve
 * questions, each showing a question type, with fixed choices on three of them.
 * GetIntroductoryQuestionnaire first calls CreateIntroductoryMasterList and then fills one
 * QuestionnaireInfo object initializer; from that call it reads back only the master list's id and
 * title. Sections, questions and choices are linked only through negative ids: each question
 * points at section -1 or -2, and each choice carries the id of the question that owns it. Every
 * timestamp comes from its own read of DateTime.Now, so values can differ by a few ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Dapper;
using SELMELIN.Utilities;

using Binarytree.Data;
using SynoTo.Data;

using SELMELIN.POCOs;

using SynoTo;

namespace SELMELIN.Data
{
	/// <summary>
    /// Business logic for administrative operations with Questionnaires. The different actions include, among other things,
    /// creating a new Questionnaire, visualising an existing one, editing it, or duplicating it, deleting it and changing its' state.
	/// </summary>
	public partial class QuestionnaireManager
	{


        /// <summary>
        /// Returns the demo questionnaire for createUser within companyID, and checks or looks up
        /// neither value. They are copied as company_id, create_user and last_user onto the header,
        /// both sections, all twelve questions and all twelve fixed choices. userTargets must not
        /// be null, because the header joins it with ToArray and an instance call on null throws
        /// NullReferenceException. An empty list gives an empty target string. storeTargets is
        /// stored as given, null included. Each call builds a new header, new sections, questions
        /// and choices, and new empty lists. The two target lists passed in are kept as the same
        /// objects, so changing them later also changes the result.
        /// </summary>
        public QuestionnaireInfo GetIntroductoryQuestionnaire(int createUser, int companyID, List<string> userTargets, List<string> storeTargets)
        {
            // The master list is fetched before the initializer because questions -8 and -10 take
            // its id as master_list_id, and questions -8, -10, -11 and -12 copy its title into
            // master_list_description. The call takes companyID before createUser, which is the
            // reverse of this method's parameter order. If it returns null, reading masterList.id
            // inside the initializer throws NullReferenceException. If the call throws, the
            // exception passes straight out. In both cases no QuestionnaireInfo is returned,
            // because the whole result is one expression evaluated after this line.
            MasterList masterList = CreateIntroductoryMasterList(companyID, createUser);

            // The header has questionnaire_id 0, and the sections and questions use negative ids,
            // so the result describes a questionnaire that is not yet stored. target is the
            // comma-joined form of userTargets, for example ["12","15"] becomes "12,15", and
            // targetList keeps the same list object. Store targets go only into target_storesList,
            // while target_stores is an empty string. start_date is today's date with the time
            // part dropped, and completion_days_limit is 10. With a start on the 1st, this gives
            // ten days from that date. categories and categories_list are empty, and the header
            // has no relations. Empty ValidationResults, DetailIdsToDelete, Choices, QuestionGroups
            // and PointSystemRules lists are set explicitly, so code reading them sees an empty
            // list rather than null.
            return new QuestionnaireInfo
            {
                Header = new Questionnaire
                {
                    allow_revision = true,
                    available_on_demand = true,
                    can_pause = true,
                    company_id = companyID,
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_user = createUser,
                    create_user = createUser,
                    create_time = DateTime.Now.TimeOfDay,
                    status = (int)Enums.QuestionnaireStatusDescr.Draft,       
                    categories = string.Empty,
                    categories_list = new List<string>(),
                    target = String.Join(",", userTargets.ToArray()),
                    target_stores = string.Empty,
                    comments = @"You can enter your comments here...",
                    description = @"This is a demo questionnaire showcasing basic questionnaire features.",
                    title = "Welcome To SELMELIN Questionnaires!",
                    evaluate = true,
                    last_time = DateTime.Now.TimeOfDay,
                    questionnaire_id = 0,
                    targetList = userTargets,
                    target_storesList = storeTargets,
                    related_entitiesList = new List<int>(),
                    start_date = DateTime.Now.Date,
                    completion_days_limit = 10,
                    ValidationResults = new List<CustomValidationResult>()
                },
                Relations = new List<QuestionnaireRelation>(),
                QuestionGroups = new List<QuestionnaireQuestionGroup>(),
                PointSystemRules = new List<PointSystemRule>(),
                Sections = new List<QuestionnaireSection>{

                    new QuestionnaireSection(){
                        // Section -1 holds questions -1 to -7 and section -2 holds questions -8 to
                        // -12. That grouping rests only on each question's
                        // questionnaire_section_id, so renumbering a section means changing every
                        // matching question as well. order_no 10 and 20 put section -1 first when
                        // sections are ordered by that field. sectionCode is the string form of
                        // the section's position, "1" and "2". Both sections use the same
                        // render_type value. comments, colour, description and pagecode are set to
                        // string.Empty rather than left unset, so code reading them gets an empty
                        // string and not a null.
                        questionnaire_section_id = -1,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        title =  "Basic Question Types",
                        render_type = 20,
                        order_no = 10,
                        sectionCode = "1",
                        comments  = string.Empty,
                        colour = string.Empty,
                        description = string.Empty,
                        pagecode = string.Empty,
                        ValidationResults = new List<CustomValidationResult>()

                    },
                     new QuestionnaireSection(){
                        questionnaire_section_id = -2,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        render_type = 20,
                        order_no = 20,
                        title =  "Advanced Question Types",
                        sectionCode = "2",
                        comments  = string.Empty,
                        colour = string.Empty,
                        description = string.Empty,
                        pagecode = string.Empty,
                        ValidationResults = new List<CustomValidationResult>()

                    }
                },
                Details = new List<QuestionnaireQuestion>{

                    new QuestionnaireQuestion(){
                        // Each question's questionCode is its id without the sign, so -3 gets "3"
                        // and -12 gets "12". In section -1, order_no rises 10, 20, 30, 40, 50, 60,
                        // then 65. Section -2 uses 70, 75, 80, 70 and 90. Eight of the twelve
                        // questions are mandatory: -3, -5, -6 and -7 in the first section and -8
                        // to -11 in the second. estimated_completion_seconds add up to 130 in
                        // section -1 and 95 in section -2, 225 in total. Questions without fixed
                        // choices get an empty Choices list. range_from, range_to and range_step
                        // stay empty except on -5 (0 to 10 step 1, eleven whole values) and -11 (0
                        // to 700 step 1).
                        questionnaire_question_id = -1,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -1,
                        description = "Welcome! What is your name?? " +
                                      "This is a question of type Text. You can enter your answer as free text to the box below." + 
                                      "Click on the check button to the bottom-right of the screen, to confirm your answer, and proceed to the next question.",
                        hint = "",
                        mandatory = false,
                        order_no = 10,
                        question_type = (int)QuestionType.Text,
                        estimated_completion_seconds = 20,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>(),
                        DetailIdsToDelete = new List<int>(),                        
                        master_list_description = string.Empty,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "1",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -2,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -1,
                        description = "Do you own a car? " +
                                       "This is a True/False type of question. You can use this type when a user is required to choose from either option. " + 
                                       "This question is also associated with a hint. Please hit the info icon to the top-left " +
                                       "of the question, in order to see the hint.",
                        hint = "This is a hint, you can use this whenever you want to provide help or further information regarding the question",
                        mandatory = false,
                        order_no = 20,
                        question_type = (int)QuestionType.Boolean,
                        estimated_completion_seconds = 20,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>(),
                        DetailIdsToDelete = new List<int>(),                        
                        master_list_description = string.Empty,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "2",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -3,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -1,
                        description = "Please select your favourite kind of beer! " +
                                      "This is a multiple choice - single selection type of question." +
                                      "You are able to create your own choices! " +
                                      "This question is also mandatory so go ahead and try to confirm without giving an answer!",
                        hint = "This is a hint, you can use this whenever you want to provide help or further information regarding the question.",
                        mandatory = true,
                        order_no = 30,
                        question_type = (int)QuestionType.MultipleSingle,
                        estimated_completion_seconds = 20,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>{
                            new QuestionnaireQuestionChoice{
                                // Each of the four choices of question -3 sets
                                // questionnaire_question_id to -3, and that value is their only
                                // link back to their owner. Moving a choice to another question
                                // means changing it too. A choice sets no id or order number of
                                // its own, only the audit fields, pagecode, comments and
                                // description. Their sequence is therefore given only by their
                                // position in this list. Unlike questions, choices set no
                                // ValidationResults or DetailIdsToDelete, so those keep whatever
                                // the type gives by default. Question -3 is the mandatory
                                // MultipleSingle question that carries its own list. Question -10
                                // uses the same type but draws its options from the master list.
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -3,
                                description = "Heineken"
                            },
                            new QuestionnaireQuestionChoice{
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -3,
                                description = "Amstel"
                            },
                            new QuestionnaireQuestionChoice{
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -3,
                                description = "Fix Hellas"
                            },
                            new QuestionnaireQuestionChoice{
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -3,
                                description = "Kaiser"
                            }


                        },
                        DetailIdsToDelete = new List<int>(),                        
                        master_list_description = string.Empty,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "3",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -4,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -1,
                        description = "What kind of movies do you like? (Multiple Choices - Many Selections). " +
                                      "If you think we are missing a genre, " +
                                      "please tell us in this question's comments (hit the Speech Bubble Icon in the bottom left).",
                        hint = "This is a hint, you can use this whenever you want to provide help or further information regarding the question.",
                        mandatory = false,
                        order_no = 40,
                        question_type = (int)QuestionType.MultipleMany,
                        estimated_completion_seconds = 20,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>{
                            new QuestionnaireQuestionChoice{
                                // Question -4 is the only MultipleMany question and has mandatory
                                // set to false. Its four choices follow the same shape as those of
                                // question -3 and point back with questionnaire_question_id -4.
                                // Across the three questions with fixed choices, -3, -4 and -7,
                                // there are twelve choices, four each. Each choice carries its
                                // owner's id explicitly and is not matched by position, so
                                // reordering the questions in Details leaves these links intact.
                                // Changing question -4's id, however, requires updating all four
                                // entries below. Otherwise they would point at a question that is
                                // not in the result.
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -4,
                                description = "Action Movies"
                            },
                            new QuestionnaireQuestionChoice{
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -4,
                                description = "Adventure Movies"
                            },
                            new QuestionnaireQuestionChoice{
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -4,
                                description = "Romantic Movies"
                            },
                            new QuestionnaireQuestionChoice{
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -4,
                                description = "Comedies"
                            }


                        },
                        DetailIdsToDelete = new List<int>(),                        
                        master_list_description = string.Empty,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "4",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -5,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -1,
                        description = "How would you rate your experience with SELMELIN so far?",
                        hint = "",
                        mandatory = true,
                        order_no = 50,
                        question_type = (int)QuestionType.Slider,
                        estimated_completion_seconds = 15,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>(),
                        DetailIdsToDelete = new List<int>(),                        
                        master_list_description = string.Empty,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = "0",
                        range_to = "10",
                        range_step = "1",
                        questionCode = "5",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -6,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -1,
                        description = "In this year which day was or will be your birthday? Check hint info!",
                        hint = "We may want to surprise you, don't lie on purpose!",
                        mandatory = true,
                        order_no = 60,
                        question_type = (int)QuestionType.Date,
                        estimated_completion_seconds = 15,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>(),
                        DetailIdsToDelete = new List<int>(),                        
                        master_list_description = string.Empty,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "6",
                        ValidationResults = new List<CustomValidationResult>()
                    },
                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -7,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        master_list_id =0,
                        questionnaire_section_id = -1,
                        description = "How many cars from each manufacturer below, " +
                                      "do you have in your family? " +
                                      "(Multiple Choices - Values). " +
                                      "In this type of question you can only answer by giving an integer number",
                        hint = "This is a hint, you can use this whenever you want to provide help or further information regarding the question.",
                        mandatory = true,
                        order_no = 65,
                        question_type = (int)QuestionType.MultipleValue,
                        estimated_completion_seconds = 20,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>{
                            new QuestionnaireQuestionChoice{
                                // Questions -7 and -8 are both MultipleValue. Question -7 sets
                                // master_list_id to 0 and carries these four fixed choices, each
                                // with questionnaire_question_id -7. Question -8 takes
                                // masterList.id and an empty Choices list. Together they show the
                                // same type fed once from a fixed list and once from a master
                                // list, as -3 and -10 do for MultipleSingle. Like the other
                                // choices, these set only the audit fields, pagecode, comments and
                                // description, with the same company and user as the rest of the
                                // result. Their order comes only from their position here.
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -7,
                                description = "Toyota"
                            },
                            new QuestionnaireQuestionChoice{
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -7,
                                description = "Opel"
                            },
                            new QuestionnaireQuestionChoice{
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -7,
                                description = "Renault"
                            },
                            new QuestionnaireQuestionChoice{
                                company_id = companyID,
                                create_date = DateTime.Now,
                                last_update = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                last_time = DateTime.Now.TimeOfDay,
                                create_user = createUser,
                                last_user = createUser,
                                pagecode = string.Empty,
                                comments = string.Empty,
                                questionnaire_question_id = -7,
                                description = "Huyndai"
                            }


                        },
                        DetailIdsToDelete = new List<int>(),                        
                        master_list_description = string.Empty,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "7",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -8,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -2,
                        description = "By using Master Lists you can dynamically allow users to create their own Choices! " +
                                      "Try to search for some car manufacturer's brands and tell us how many cars , you believe, " +
                                      "each of them produces per year!",
                        hint = "",
                        mandatory = true,
                        order_no = 70,
                        question_type = (int)QuestionType.MultipleValue,
                        master_list_id = masterList.id,
                        estimated_completion_seconds = 15,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>(),
                        DetailIdsToDelete = new List<int>(),
                        master_list_description = masterList.title,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "8",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -9,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -2,
                        description = "What is, in your opinion, the best period to go on vacation this year? " +
                                      "In this type of question you should choose a range between two different dates",
                        hint = "",
                        mandatory = true,
                        order_no = 75,
                        question_type = (int)QuestionType.DateRange,
                        estimated_completion_seconds = 20,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>(),
                        DetailIdsToDelete = new List<int>(),
                        master_list_description = string.Empty,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "9",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -10,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -2,
                        description = "All multiple choice questions support a Master List selection, " +
                                      "giving the power to the user to shape his answer as needed. " +
                                      "Type a selection and search for what you are looking for in a registered list." +
                                      "For example here the question is 'What make is your car?'",
                        hint = "",
                        mandatory = true,
                        order_no = 80,
                        question_type = (int)QuestionType.MultipleSingle,
                        master_list_id = masterList.id,
                        estimated_completion_seconds = 20,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>(),
                        DetailIdsToDelete = new List<int>(),
                        master_list_description = masterList.title,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "10",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -11,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -2,
                        description = "Estimate approximately how much money do you spend on gas per month " +
                                      "and please choose a range between two values",
                        hint = "This type of question is a range slider.You should choose a range between two values",
                        mandatory = true,
                        order_no = 70,
                        question_type = (int)QuestionType.RangeSlider,
                        master_list_id = 0,
                        estimated_completion_seconds = 20,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>(),
                        DetailIdsToDelete = new List<int>(),
                        master_list_description = masterList.title,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = "0",
                        range_to = "700",
                        range_step = "1",
                        questionCode = "11",
                        ValidationResults = new List<CustomValidationResult>()
                    },

                    new QuestionnaireQuestion(){
                        questionnaire_question_id = -12,
                        company_id = companyID,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        last_time = DateTime.Now.TimeOfDay,
                        create_user = createUser,
                        last_user = createUser,
                        questionnaire_section_id = -2,
                        description = "Congratulations!You have completed your first Questionnaire!" +
                                      "If you wish to see your anwsers click [here](http://admin-console.example/) " +
                                      "to vist the Administrative Console ",
                        hint = "",
                        mandatory = false,
                        order_no = 90,
                        question_type = (int)QuestionType.Presentation,
                        master_list_id = 0,
                        estimated_completion_seconds = 20,
                        answer = string.Empty,
                        comments = string.Empty,
                        formula = string.Empty,
                        Choices = new List<QuestionnaireQuestionChoice>(),
                        DetailIdsToDelete = new List<int>(),
                        master_list_description = masterList.title,
                        pagecode = string.Empty,
                        question_section_descr = string.Empty,
                        question_type_descr = string.Empty,
                        range_from = string.Empty,
                        range_to = string.Empty,
                        range_step = string.Empty,
                        questionCode = "12",
                        ValidationResults = new List<CustomValidationResult>()
                    }


                }
            };
        }
    }
}
