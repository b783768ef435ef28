/*
 * Builds and saves a new questionnaire answer, created on demand for one person and store, from a
 * loaded questionnaire definition. Each fixed question and relation of the definition gets an
 * empty answer record. Each section linked to a question pool also gets questions picked at random
 * from that pool; these are saved as questionnaire questions first, so that their answers can
 * point at real ids. The private builder works with the QuestionnaireAnswerInfo types and saves
 * through this class. The public builder works with the RO types, reuses questions already made
 * from the same pool question in the same section, and saves through questSrv.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Utilities;
using SELMELIN.POCOs;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Services;
using SELMELIN.Data.Data_Helpers;
using System.Data;
using System.Data.SqlClient;
using Npgsql;
using Dapper;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        #region CreateQuestionnaireAnswer

        /// <summary>
        /// Builds the answer in memory with fixed questions first, then relations, then the random
        /// pool questions of each section, and saves everything in one SaveQuestionnaireAnswer call
        /// at the end. The random questions are saved one by one earlier, inside the section loop.
        /// Returns the saved header, or null if any step throws.
        /// </summary>
        private QuestionnaireAnswer CreateQuestionnaireAnswerOnDemand(QuestionnaireInfo questionnaire, int personID, int storeID, string relatedEntityCode = "", int usedForTaskID = 0)
        {
            try
            {
                QuestionnaireAnswerInfo _QuestionnaireAnswerInfo = new QuestionnaireAnswerInfo();
                // The start date is today's date with no time part, while the end date is copied
                // from the questionnaire header. A fresh mobile_id Guid is assigned to every
                // answer made here.
                _QuestionnaireAnswerInfo.QuestionnaireAnswer = new QuestionnaireAnswer
                {
                    questionnaire_id = questionnaire.Header.questionnaire_id,
                    company_id = questionnaire.Header.company_id,
                    start_date = DateTime.Now.Date,
                    end_date = questionnaire.Header.end_date,
                    store_id = storeID,
                    person_id = personID,
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    create_time = DateTime.Now.TimeOfDay,
                    last_time = DateTime.Now.TimeOfDay,
                    create_user = personID,
                    require_qr_code = questionnaire.Header.require_qr_code,
                    created_by_recurrence = false,
                    created_on_demand = true,
                    exposed_via_url = false,
                    related_entity_code = relatedEntityCode,
                    allow_revision = questionnaire.Header.allow_revision,
                    answer_for_company_task_id = usedForTaskID,
                    mobile_id = Guid.NewGuid()
                };

                // All four lists start empty because this answer is new, so there are no rows to
                // delete yet.
                _QuestionnaireAnswerInfo.QuestionAnswers = new List<QuestionnaireQuestionAnswer>();
                _QuestionnaireAnswerInfo.RelationAnswers = new List<QuestionnaireRelationAnswer>();
                _QuestionnaireAnswerInfo.QuestionIdsToDelete = new List<int>();
                _QuestionnaireAnswerInfo.RelationIdsToDelete = new List<int>();

                // Each fixed question of the definition gets one answer record, tied to the
                // question's own id and type.
                foreach (QuestionnaireQuestion q in questionnaire.Details)
                {
                    QuestionnaireQuestionAnswer _QuestionnaireQuestionAnswer = new QuestionnaireQuestionAnswer
                    {
                        questionnaire_question_id = q.questionnaire_question_id,
                        questionnaire_id = q.questionnaire_id,
                        is_random_question = false,
                        company_id = questionnaire.Header.company_id,
                        store_id = storeID,
                        person_id = personID,
                        Attachments = new List<QuestionnaireQuestionAnswerAttachment>(),
                        create_date = DateTime.Now,
                        create_user = personID,
                        answer_type_id = q.question_type
                    };

                    // Only questions without a master list get their answer values set up by
                    // InitializeQQAnswerDetails. Master-list questions start with an empty Details
                    // list instead.
                    if (q.master_list_id == 0)
                        InitializeQQAnswerDetails(_QuestionnaireQuestionAnswer);
                    else
                        _QuestionnaireQuestionAnswer.Details = new List<QuestionnaireQuestionAnswerValue>();

                    _QuestionnaireAnswerInfo.QuestionAnswers.Add(_QuestionnaireQuestionAnswer);
                }

                // Relations are handled like questions, except that InitializeQRAnswerDetails is
                // always called.
                foreach (QuestionnaireRelation qr in questionnaire.Relations)
                {
                    QuestionnaireRelationAnswer _QuestionnaireRelationAnswer = new QuestionnaireRelationAnswer
                    {
                        questionnaire_relation_id = qr.questionnaire_relationship_id,
                        questionnaire_id = qr.questionnaire_id,
                        company_id = questionnaire.Header.company_id,
                        store_id = storeID,
                        person_id = personID,
                        answer_type_id = qr.question_type,
                    };

                    InitializeQRAnswerDetails(_QuestionnaireRelationAnswer);
                    _QuestionnaireAnswerInfo.RelationAnswers.Add(_QuestionnaireRelationAnswer);
                }

                // Only sections with a positive pool id take part. Each one draws its own random
                // set, so two sections that share a pool can receive the same pool question.
                foreach (QuestionnaireSection section in questionnaire.Sections.Where(s => s.random_questions_pool_id > 0))
                {
                    QuestionnairePool _QuestionnairePool = GetQuestionnairePoolHeader(section.random_questions_pool_id);
                    List<QuestionnairePoolQuestion> _QuestionnairePoolQuestions = GetQuestionnairePoolQuestions(section.random_questions_pool_id);
                    List<int> Indexes = new List<int>();

                    // The count is only used as a guard, because Max on an empty sequence throws.
                    // A section with no fixed questions starts its random questions at order 0.
                    int base_order_no = questionnaire.Details.Where(q => q.questionnaire_section_id == section.questionnaire_section_id).Count();
                    int new_question_order_no = 0;

                    // Example: fixed questions in the section with order_no 1, 2 and 5 give 6
                    // here. A pool question with order_no 2 then gets order 8, which places random
                    // questions after the fixed ones.
                    if (base_order_no > 0)
                        new_question_order_no = questionnaire.Details.Where(q => q.questionnaire_section_id == section.questionnaire_section_id).Max(a => a.order_no) + 1;

                    int total_random_questions = section.number_of_questions;

                    // When the pool holds enough questions, exactly number_of_questions distinct
                    // indexes are drawn. Otherwise every pool question is used.
                    if (_QuestionnairePoolQuestions.Count() >= total_random_questions)
                    {
                        Random rnd = new Random();

                        // Draws are retried until enough distinct indexes are found, so duplicate
                        // draws are simply discarded. With number_of_questions at 0 or below the
                        // loop does not run and no random question is added.
                        while (Indexes.Count() < total_random_questions)
                        {
                            int idx = rnd.Next(0,_QuestionnairePoolQuestions.Count());

                            if (!Indexes.Contains(idx))
                                Indexes.Add(idx);
                        }
                    }
                    else
                    {
                        // Example: a pool of 3 questions with 5 requested yields the indexes 0, 1
                        // and 2 in shuffled order.
                        for (int i = 0; i < _QuestionnairePoolQuestions.Count(); i++)
                        {
                            Indexes.Add(i);
                        }

                        ListUtilities.Shuffle(Indexes);

                        // Writes the real count back into the caller's section object, so later
                        // readers of this questionnaire see 3 rather than 5 in the example above.
                        section.number_of_questions = _QuestionnairePoolQuestions.Count();
                    }

                    // Indexes arrive in random order, but order_no comes from the pool question's
                    // own order, not from the draw order.
                    foreach (int item_idx in Indexes)
                    {
                        QuestionnairePoolQuestion _QuestionnairePoolQuestion = _QuestionnairePoolQuestions[item_idx];

                        // Copies the pool question into a new questionnaire question for this
                        // section. Points come from the pool header, not from the question, and
                        // the order is offset as computed above.
                        QuestionnaireQuestion _QuestionnaireQuestion = new QuestionnaireQuestion
                        {
                            questionnaire_section_id = section.questionnaire_section_id,
                            is_random_question = true,
                            company_id = questionnaire.Header.company_id,
                            create_date = DateTime.Now,
                            create_time = DateTime.Now.TimeOfDay,
                            create_user = personID,
                            answer = _QuestionnairePoolQuestion.answer,
                            Choices = new List<QuestionnaireQuestionChoice>(),
                            comments = _QuestionnairePoolQuestion.comments,
                            description = _QuestionnairePoolQuestion.description,
                            DetailIdsToDelete = _QuestionnairePoolQuestion.DetailIdsToDelete,
                            estimated_completion_seconds = _QuestionnairePoolQuestion.estimated_completion_seconds,
                            formula = _QuestionnairePoolQuestion.formula,
                            hint = _QuestionnairePoolQuestion.hint,
                            extra_hint = _QuestionnairePoolQuestion.extra_hint,
                            mandatory = _QuestionnairePoolQuestion.mandatory,
                            order_no = new_question_order_no + _QuestionnairePoolQuestion.order_no,
                            points = _QuestionnairePool.points,
                            question_type = _QuestionnairePoolQuestion.question_type,
                            questionnaire_group_id = _QuestionnairePoolQuestion.questionnaire_group_id,
                            questionnaire_id = questionnaire.Header.questionnaire_id,
                            skippable = _QuestionnairePoolQuestion.skippable,
                            weight = _QuestionnairePoolQuestion.weight,
                            range_from = _QuestionnairePoolQuestion.range_from,
                            range_to = _QuestionnairePoolQuestion.range_to,
                            range_step = _QuestionnairePoolQuestion.range_step,
                            correct_answer = _QuestionnairePoolQuestion.correct_answer,
                            photo_required = _QuestionnairePoolQuestion.photo_required                
                        };

                        //Create answer copy
                        foreach (QuestionnairePoolQuestionChoice c in _QuestionnairePoolQuestion.Choices)
                        {
                            // Only comments, company, description and score are copied from each
                            // pool choice. The choice gets new creation data and empty
                            // sub-question and delete lists.
                            _QuestionnaireQuestion.Choices.Add(new QuestionnaireQuestionChoice
                            {
                                comments = c.comments,
                                company_id = c.company_id,
                                create_date = DateTime.Now,
                                create_time = DateTime.Now.TimeOfDay,
                                create_user = personID,
                                description = c.description,
                                questionnaire_id = questionnaire.Header.questionnaire_id,
                                score = c.score,
                                SubQuestions = new List<QuestionnaireQuestion>(),
                                DetailIdsToDelete = new List<int>()
                            });
                        }

                        //save into database to use id_questionnaire_question as soon as possible
                        _QuestionnaireQuestion = SaveQuestionnaireQuestion(_QuestionnaireQuestion, questionnaire.Header.company_id, personID);

                        // The answer uses the id returned by the save above, so that save must
                        // come before this point.
                        QuestionnaireQuestionAnswer X = new QuestionnaireQuestionAnswer();

                        X.questionnaire_question_id = _QuestionnaireQuestion.questionnaire_question_id;
                        X.questionnaire_id = _QuestionnaireQuestion.questionnaire_id;
                        X.is_random_question = true;
                        X.company_id = questionnaire.Header.company_id;
                        X.store_id = storeID;
                        X.person_id = personID;
                        X.Attachments = new List<QuestionnaireQuestionAnswerAttachment>();
                        X.create_date = DateTime.Now;
                        X.create_user = personID;
                        X.answer_type_id = _QuestionnairePoolQuestion.question_type;

                        // Random questions always get their answer values set up, because the
                        // master-list check applies only to fixed questions.
                        InitializeQQAnswerDetails(X);

                        _QuestionnaireAnswerInfo.QuestionAnswers.Add(X);
                    }
                }

                // The returned info replaces the local one, so the header sent back is the saved
                // version.
                _QuestionnaireAnswerInfo = SaveQuestionnaireAnswer(_QuestionnaireAnswerInfo, questionnaire.Header.company_id, personID);

                return _QuestionnaireAnswerInfo.QuestionnaireAnswer;

            }
            catch (Exception ex)
            {
                // Both builders log under the same tag. Any failure, including one after random
                // questions were already saved, ends in a null result.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:CreateQuestionnaireAnswerIfNotExist", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Does the same job as the private builder with the RO types, and adds two changes.
        /// Indexes already used for one pool are tracked across all sections, so sections sharing a
        /// pool get different questions. Questionnaire questions already created from a pool
        /// question for the same section are reused instead of saved again.
        /// </summary>
        public ROQuestionnaireAnswer NewCreateQuestionnaireAnswerOnDemand(QuestionnaireInfo questionnaire, int personID, int storeID, string relatedEntityCode = "", int usedForTaskID = 0)
        {
            try
            {
                // One timestamp is taken and reused, so every record built in this call carries
                // the same creation time.
                DateTime now = DateTime.Now;

                var _ROQuestionnaireAnswerInfo = new ROQuestionnaireAnswerInfo()
                {
                    QuestionAnswers = new List<ROQuestionnaireQuestionAnswer>(),
                    QuestionnaireAnswer = new ROQuestionnaireAnswer
                    {
                        questionnaire_id = questionnaire.Header.questionnaire_id,
                        company_id = questionnaire.Header.company_id,
                        start_date = now.Date,
                        end_date = questionnaire.Header.end_date,
                        store_id = storeID,
                        comments = "",
                        mobile_error_message = "",
                        person_id = personID,
                        create_date = now,
                        last_update = now,
                        create_time = now.TimeOfDay,
                        last_time = now.TimeOfDay,
                        create_user = personID,
                        require_qr_code = questionnaire.Header.require_qr_code,
                        created_by_recurrence = false,
                        created_on_demand = true,
                        exposed_via_url = false,
                        related_entity_code = relatedEntityCode,
                        allow_revision = questionnaire.Header.allow_revision,
                        answer_for_company_task_id = usedForTaskID,
                        mobile_id = Guid.NewGuid()
                    },
                };

                // Question answers 

                foreach (var question in questionnaire.Details)
                {
                    // Details starts as an empty list for every question, and
                    // InitializeQQAnswerDetails then fills it only for questions without a master
                    // list.
                    var questionAnswer = new ROQuestionnaireQuestionAnswer()
                    {
                        questionnaire_question_id = question.questionnaire_question_id,
                        questionnaire_id = question.questionnaire_id,
                        is_random_question = false,
                        company_id = questionnaire.Header.company_id,
                        store_id = storeID,
                        comments = "",
                        person_id = personID,
                        Attachments = new List<QuestionnaireQuestionAnswerAttachment>(),
                        create_date = now,
                        create_user = personID,
                        answer_type_id = question.question_type,
                        Details = new List<ROQuestionnaireQuestionAnswerValue>()
                    };

                    if (question.master_list_id == 0)
                    {
                        InitializeQQAnswerDetails(questionAnswer);
                    }

                    _ROQuestionnaireAnswerInfo.QuestionAnswers.Add(questionAnswer);
                }

                // Relation answers

                _ROQuestionnaireAnswerInfo.RelationAnswers = new List<ROQuestionnaireRelationAnswer>();

                // Each relation gets an answer record with an empty Details list, which
                // InitializeQRAnswerDetails then fills.
                foreach (QuestionnaireRelation relation in questionnaire.Relations)
                {
                    ROQuestionnaireRelationAnswer relationAnswer = new ROQuestionnaireRelationAnswer
                    {
                        questionnaire_relation_id = relation.questionnaire_relationship_id,
                        questionnaire_id = relation.questionnaire_id,
                        company_id = questionnaire.Header.company_id,
                        store_id = storeID,
                        person_id = personID,
                        answer_type_id = relation.question_type,
                        Details = new List<ROQuestionnaireRelationAnswerValue>()
                    };

                    InitializeQRAnswerDetails(relationAnswer);
                    _ROQuestionnaireAnswerInfo.RelationAnswers.Add(relationAnswer);
                }

                // Maps a pool id to the pool indexes already handed out in this call. Every
                // section uses it, so a later section drawing from the same pool skips indexes
                // taken by an earlier one.
                var prevInedexesPool = new Dictionary<int, HashSet<int>>();

                // These are declared once, outside the section loop, and are overwritten as
                // sections and pool questions are processed.
                var rnd = new Random();
                var questions = new List<QuestionnaireQuestion>();
                var question2 = new QuestionnaireQuestion();
                var choices = new List<QuestionnaireQuestionChoice>();
                var pool = new QuestionnairePool();

                var pool_questions = new List<QuestionnairePoolQuestion>();
                foreach (var section in questionnaire.Sections)
                {
                    // An entry is created even for pool id 0, so the lookups below never miss a
                    // key.
                    if (!prevInedexesPool.ContainsKey(section.random_questions_pool_id))
                    {
                        prevInedexesPool.Add(section.random_questions_pool_id, new HashSet<int>());
                    }

                    // The pool header and its questions are loaded only for sections that have a
                    // pool.
                    if (section.random_questions_pool_id != 0)
                    {
                        pool = GetQuestionnairePoolHeader(section.random_questions_pool_id);
                        pool_questions = GetQuestionnairePoolQuestions(section.random_questions_pool_id);
                    }

                    int poolQuestionsCount = pool_questions.Count;
                    int quetionsToCreateCount = section.number_of_questions;
                    var poolIndexes = new List<int>();


                    // As in the private builder, the count only guards Max against an empty
                    // sequence. Example: fixed orders 1, 2 and 5 give a base of 6.
                    int base_order_no = questionnaire.Details.Where(q => q.questionnaire_section_id == section.questionnaire_section_id).Count();
                    int new_question_order_no = 0;

                    if (base_order_no > 0)
                        new_question_order_no = questionnaire.Details.Where(q => q.questionnaire_section_id == section.questionnaire_section_id).Max(a => a.order_no) + 1;

                    // Equal counts take this branch. Example: a pool of 10 with 4 requested draws
                    // indexes here, while a pool of 3 with 4 requested goes to the else branch.
                    if (poolQuestionsCount >= quetionsToCreateCount)
                    {
                        int generateAttemtsCount = 0;
                        // The random draw is capped at 100 attempts, so heavy overlap with indexes
                        // used by other sections cannot loop forever. A drawn index counts only if
                        // no earlier section already used it for this pool.
                        while (poolIndexes.Count() < quetionsToCreateCount && generateAttemtsCount < 100)
                        {
                            int createdIndex = rnd.Next(0, poolQuestionsCount);

                            if (!prevInedexesPool[section.random_questions_pool_id].Contains(createdIndex))
                            {
                                prevInedexesPool[section.random_questions_pool_id].Add(createdIndex);
                                poolIndexes.Add(createdIndex);
                            }

                            generateAttemtsCount++;
                        }

                        // If the capped draw falls short, indexes from 0 up to the requested count
                        // minus one are scanned in order, and each free one is taken until the
                        // target is reached.
                        if (poolIndexes.Count() < quetionsToCreateCount)
                        {
                            for (int idx = 0, end = quetionsToCreateCount; idx < end && poolIndexes.Count() < quetionsToCreateCount; idx++)
                            {
                                if (!prevInedexesPool[section.random_questions_pool_id].Contains(idx))
                                {
                                    prevInedexesPool[section.random_questions_pool_id].Add(idx);
                                    poolIndexes.Add(idx);
                                }
                            }
                        }

                    }
                    else
                    {
                        // When the pool is too small, no random questions are added for this
                        // section. If any other section also asks for questions from the same
                        // pool, the NotSupportedException thrown here is caught below, and the
                        // whole call returns null.
                        if (questionnaire.Sections.Where(s => s.questionnaire_section_id != section.questionnaire_section_id)
                                                  .Any(s => s.random_questions_pool_id == section.random_questions_pool_id
                                                            && s.number_of_questions > 0))
                        {
                            throw new NotSupportedException("This business logic is not supported");
                        }
                    }

                    // A single query loads any questionnaire questions already created from the
                    // chosen pool questions for this questionnaire and company.
                    if (poolIndexes != null && poolIndexes.Count() > 0)
                    {
                        questions = GetQuestionnaireQuestionByQuetionPoolIDs(poolIndexes.Select(x => pool_questions[x].questionnaire_pool_question_id).ToList(),
                                                questionnaire.Header.questionnaire_id, questionnaire.Header.company_id);
                    }

                    foreach (int item_idx in poolIndexes)
                    {
                        QuestionnairePoolQuestion _QuestionnairePoolQuestion = pool_questions[item_idx];

                        // A match needs both the same pool question and the same section. The same
                        // pool question in another section therefore gets its own questionnaire
                        // question.
                        question2 = questions.FirstOrDefault(x => x.question_pool_questionnaire_question_id == _QuestionnairePoolQuestion.questionnaire_pool_question_id && x.questionnaire_section_id == section.questionnaire_section_id);
                        // Only when no earlier question matches is a new one built and saved. Its
                        // choices copy more flags than the private builder copies, including
                        // default selection, disabled state and order.
                        if (question2 == null)
                        {
                            // convert and fill choices to get method
                            choices = _QuestionnairePoolQuestion.Choices.Select(
                                    c => new QuestionnaireQuestionChoice
                                    {
                                        comments = c.comments,
                                        company_id = c.company_id,
                                        create_date = now,
                                        create_time = now.TimeOfDay,
                                        create_user = personID,
                                        description = c.description,
                                        questionnaire_id = questionnaire.Header.questionnaire_id,
                                        score = c.score,
                                        SubQuestions = new List<QuestionnaireQuestion>(),
                                        DetailIdsToDelete = new List<int>(),
                                        default_selection = c.default_selection,
                                        exclude_question_from_points = c.exclude_question_from_points,
                                        is_disabled = c.is_disabled,
                                        require_comment_on_selection = c.require_comment_on_selection,
                                        is_choice_other = c.is_choice_other,
                                        order_no = c.order_no
                                    }).ToList();

                            // Same copy as the private builder, plus
                            // question_pool_questionnaire_question_id. That link lets later calls
                            // find and reuse this question through the query above.
                            QuestionnaireQuestion _QuestionnaireQuestion = new QuestionnaireQuestion
                            {
                                questionnaire_section_id = section.questionnaire_section_id,
                                is_random_question = true,
                                company_id = questionnaire.Header.company_id,
                                create_date = now,
                                create_time = now.TimeOfDay,
                                create_user = personID,
                                answer = _QuestionnairePoolQuestion.answer,
                                Choices = choices,
                                comments = _QuestionnairePoolQuestion.comments,
                                description = _QuestionnairePoolQuestion.description,
                                DetailIdsToDelete = _QuestionnairePoolQuestion.DetailIdsToDelete,
                                estimated_completion_seconds = _QuestionnairePoolQuestion.estimated_completion_seconds,
                                formula = _QuestionnairePoolQuestion.formula,
                                hint = _QuestionnairePoolQuestion.hint,
                                extra_hint = _QuestionnairePoolQuestion.extra_hint,
                                mandatory = _QuestionnairePoolQuestion.mandatory,
                                order_no = new_question_order_no + _QuestionnairePoolQuestion.order_no,
                                points = pool.points,
                                question_type = _QuestionnairePoolQuestion.question_type,
                                questionnaire_group_id = _QuestionnairePoolQuestion.questionnaire_group_id,
                                questionnaire_id = questionnaire.Header.questionnaire_id,
                                skippable = _QuestionnairePoolQuestion.skippable,
                                weight = _QuestionnairePoolQuestion.weight,
                                range_from = _QuestionnairePoolQuestion.range_from,
                                range_to = _QuestionnairePoolQuestion.range_to,
                                range_step = _QuestionnairePoolQuestion.range_step,
                                correct_answer = _QuestionnairePoolQuestion.correct_answer,
                                photo_required = _QuestionnairePoolQuestion.photo_required,
                                question_pool_questionnaire_question_id = _QuestionnairePoolQuestion.questionnaire_pool_question_id
                            };

                            // The saved question returned by SaveQuestionnaireQuestion supplies
                            // the id used by the answer below.
                            question2 = _QuestionnaireQuestion;

                            //save into database to use id_questionnaire_question as soon as possible
                            question2 = SaveQuestionnaireQuestion(question2, questionnaire.Header.company_id, personID);
                        }

                        // The answer type comes from the pool question, even when an existing
                        // questionnaire question was reused.
                        ROQuestionnaireQuestionAnswer questionAnswer = new ROQuestionnaireQuestionAnswer
                        {
                            questionnaire_question_id = question2.questionnaire_question_id,
                            questionnaire_id = question2.questionnaire_id,
                            is_random_question = true,
                            company_id = questionnaire.Header.company_id,
                            comments = string.Empty,
                            store_id = storeID,
                            person_id = personID,
                            Attachments = new List<QuestionnaireQuestionAnswerAttachment>(),
                            create_date = now,
                            create_user = personID,
                            answer_type_id = _QuestionnairePoolQuestion.question_type
                        };

                        // Random questions always get their answer values initialised, whatever
                        // their master list.
                        InitializeQQAnswerDetails(questionAnswer);

                        _ROQuestionnaireAnswerInfo.QuestionAnswers.Add(questionAnswer);
                    }
                }

                // Saved through questSrv, which takes the person id before the company id, the
                // reverse of the private save call.
                _ROQuestionnaireAnswerInfo = questSrv.SaveQuestionnaireAnswer(_ROQuestionnaireAnswerInfo, personID, questionnaire.Header.company_id);

                return _ROQuestionnaireAnswerInfo.QuestionnaireAnswer;

            }
            catch (Exception ex)
            {
                // Uses the same log tag as the private builder, so log entries do not show which
                // builder failed.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:CreateQuestionnaireAnswerIfNotExist", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Returns the questionnaire questions of one questionnaire and company whose pool-question
        /// link is in the given list, or null if the query throws.
        /// </summary>
        public List<QuestionnaireQuestion> GetQuestionnaireQuestionByQuetionPoolIDs(List<int> question_pool_ids, int questionnaire_id, int companyID)
        {
            try
            {
                List<QuestionnaireQuestion> questions = null;
                // Three filters are combined: questionnaire equals, company equals, and the pool
                // link "in" a comma-joined list. Example: ids 4 and 9 become the value "4,9".
                var qpe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("","","","") { key = "questionnaire_id", mark="equals", value = questionnaire_id.ToString()},
                        new FilterNode("","","","") { key = "question_pool_questionnaire_question_id", mark="in", value = string.Join(",",question_pool_ids)},
                        new FilterNode("","","","") { key = "company_id", mark="equals", value = companyID.ToString()},
                    },
                    sort = new List<SortNode>
                    {
                        
                    },
                    quickFilter = new List<FilterNode>
                    {

                    }
                };

                using (SQLExecute sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The paging extender is turned into a query for the PostgreSQL database type,
                    // and the rows are mapped to QuestionnaireQuestion objects.
                    questions = sql.Select<QuestionnaireQuestion>(qpe.GetExtender<QuestionnaireQuestion>(Binarytree.Data.Enums.dbType.POSTSQL), false);
                }

                return questions;
            }
            catch (Exception ex)
            {
                // On failure the error is logged and null is returned, so callers receive null
                // instead of an empty list.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionByQusetionPoolIDs", "");
                return null;
            }
        }
        #endregion
    }
}
