/*
 * Turns prefixed target keys into lists of person and store ids, expanding roles, tags and store
 * groups through CompanyManager lookups. It then creates a questionnaire answer for each person
 * and store pair that has none yet for the given iteration. Each new answer gets one answer row
 * per fixed question and per relation, plus rows for questions drawn at random from the question
 * pools of the questionnaire's sections. A pool question drawn for the first time is saved as a
 * questionnaire question in its section and reused on later draws. The second method takes person
 * and store id lists of the kind the first one returns.
 */
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Returns false when no key in either list has a known prefix, leaving both out lists
        /// empty. Otherwise persons holds the explicit users plus those found through roles, stores
        /// and tags, with duplicates removed.
        /// </summary>
        private bool GetTargetPersonsAndStores(List<string> target_users, List<string> target_stores, int company_id,
            out List<int> persons, out List<int> stores)
        {
            persons = new List<int>();
            stores = new List<int>();
            List<int> roles = new List<int>();
            List<int> tags = new List<int>();

            CompanyManager cm = new CompanyManager(db);
            // Keys are read by prefix: "u_" is a person, "r_" a role, "t_" a tag. Any other key is
            // ignored, and int.Parse throws a FormatException if the text left after the prefix is
            // not a number.
            foreach (var t in target_users)
            {
                if (t.StartsWith("u_"))
                {
                    persons.Add(int.Parse(t.Replace("u_", "")));
                }
                else if (t.StartsWith("r_"))
                {
                    roles.Add(int.Parse(t.Replace("r_", "")));
                }

                if (t.StartsWith("t_"))
                {
                    tags.Add(int.Parse(t.Replace("t_", "")));
                }
            }

            // In store keys, "s_" is a single store and "d_" a group whose stores are added
            // through GetStoresByGroup. Other keys are ignored.
            foreach (var t in target_stores)
            {
                if (t.StartsWith("s_"))
                {
                    stores.Add(int.Parse(t.Replace("s_", "")));
                }
                else if (t.StartsWith("d_"))
                {
                    int group_id = int.Parse(t.Replace("d_", ""));
                    stores.AddRange(cm.GetStoresByGroup(company_id, group_id));
                }
            }

            // Roles, stores and tags are deduplicated here so that the expansion below queries
            // each id only once. Persons are deduplicated at the end, after the expansion has
            // added to them.
            roles = new HashSet<int>(roles).ToList();
            stores = new HashSet<int>(stores).ToList();
            tags = new HashSet<int>(tags).ToList();

            // The branches below choose the lookup from which of roles, stores and tags are
            // present. For example, ["u_5","r_2","t_7"] with no stores gives persons [5], roles
            // [2] and tags [7]. That falls into the roles-and-tags branch, which adds people by
            // role 2 and by tag 7 to the 5 already listed.
            if (persons.Count() == 0 && roles.Count() == 0 && stores.Count() == 0 && tags.Count() == 0)
            {
                return false;
            }
            else
            {
                // With only explicit persons, the list is kept exactly as parsed.
                if (persons.Count() > 0 && roles.Count() == 0 && stores.Count() == 0 && tags.Count() == 0)
                {

                }
                else if (persons.Count() > 0 && roles.Count() > 0 && stores.Count() == 0 && tags.Count() == 0)
                {
                    foreach (var rol in roles)
                    {
                        persons.AddRange(cm.GetPersonsByRoleInStore(company_id, rol));
                    }
                }
                else if (persons.Count() > 0 && roles.Count() > 0 && stores.Count() > 0 && tags.Count() == 0)
                {
                    foreach (var st in stores)
                    {
                        foreach (var rol in roles)
                        {
                            persons.AddRange(cm.GetPersonsByStoreByRole(company_id, st, rol));
                        }
                    }
                }
                else if (persons.Count() > 0 && roles.Count() == 0 && stores.Count() > 0 && tags.Count() == 0)
                {

                }
                else if (persons.Count() == 0 && roles.Count() > 0 && stores.Count() == 0 && tags.Count() == 0)
                {
                    foreach (var rol in roles)
                    {
                        persons.AddRange(cm.GetPersonsByRoleInStore(company_id, rol));
                    }
                }
                else if (persons.Count() == 0 && roles.Count() > 0 && stores.Count() > 0 && tags.Count() == 0)
                {
                    foreach (var st in stores)
                    {
                        foreach (var rol in roles)
                        {
                            persons.AddRange(cm.GetPersonsByStoreByRole(company_id, st, rol));
                        }
                    }
                }
                else if (persons.Count() == 0 && roles.Count() == 0 && stores.Count() > 0 && tags.Count() == 0)
                {
                    foreach (var st in stores)
                    {
                        persons.AddRange(cm.GetPersonsByStore(company_id, st, false));
                    }
                }
                else if (roles.Count() > 0 && stores.Count() == 0 && tags.Count() > 0)
                {
                    foreach (var rol in roles)
                    {
                        persons.AddRange(cm.GetPersonsByRoleInStore(company_id, rol));
                    }

                    foreach (var tag in tags)
                    {
                        persons.AddRange(cm.GetPersonsByTagInStore(company_id, tag));
                    }
                }
                else if (roles.Count() > 0 && stores.Count() > 0 && tags.Count() > 0)
                {
                    foreach (var st in stores)
                    {
                        foreach (var rol in roles)
                        {
                            persons.AddRange(cm.GetPersonsByStoreByRole(company_id, st, rol));
                        }

                        foreach (var tag in tags)
                        {
                            persons.AddRange(cm.GetPersonsByStoreByTag(company_id, st, tag));
                        }
                    }
                }
                else if (roles.Count() == 0 && stores.Count() > 0 && tags.Count() > 0)
                {
                    foreach (var st in stores)
                    {
                        foreach (var tag in tags)
                        {
                            persons.AddRange(cm.GetPersonsByStoreByTag(company_id, st, tag));
                        }
                    }
                }
                else if (roles.Count() == 0 && stores.Count() == 0 && tags.Count() > 0)
                {
                    foreach (var tag in tags)
                    {
                        persons.AddRange(cm.GetPersonsByTagInStore(company_id, tag));
                    }
                }
            }

            // Removes people found twice, for example someone listed explicitly who also holds one
            // of the listed roles.
            persons = new HashSet<int>(persons).ToList();

            return true;
        }

        /// <summary>
        /// Returns false if any answer failed to save. The loops still continue after a failure, so
        /// created_answers_count counts only the answers that were saved. quest_iteration separates
        /// recurring rounds, and revisionFor is copied into revision_for.
        /// </summary>
        private bool CreateQuestionnaireAnswerIfNotExist(SELMELIN.POCOs.QuestionnaireInfo questionnaire, List<int> persons,
            List<int> stores, int person_id, out int created_answers_count, int quest_iteration, int revisionFor = 0)
        {
            bool result = true;
            created_answers_count = 0;

            CompanyManager cm = new CompanyManager(db);
            PersonManager pm = new PersonManager(db);
            List<int> us_stores = new List<int>();
            // pool_collection records, for each pool id, which pool question indexes have already
            // been drawn. It is reset for each new answer.
            Dictionary<int, HashSet<int>> pool_collection = new Dictionary<int, HashSet<int>>();
            Random random = new Random();
            List<QuestionnaireQuestion> existent_qs = new List<QuestionnaireQuestion>();
            QuestionnaireQuestion qq = new QuestionnaireQuestion();
            List<QuestionnaireQuestionChoice> qcs = new List<QuestionnaireQuestionChoice>();
            // Distinct stops a person who appears twice from being processed twice.
            foreach (var person in persons.Distinct())
            {
                us_stores.Clear();
                // With no stores given, the person gets an answer in every store they are assigned
                // to. Otherwise only the stores that are both assigned to the person and in the
                // given list are used.
                if (stores.Count == 0)
                {
                    us_stores = cm.getCompanyStoreUsersByUserID(person).Select(s => s.store_id).ToList();
                }
                else
                {
                    us_stores = cm.getCompanyStoreUsersByUserID(person).Select(s => s.store_id).Where(i => stores.Any(ts => ts == i)).ToList();
                }

                foreach (var us_store in us_stores)
                {
                    // Pairs that already have an answer for this questionnaire, person, store and
                    // iteration are skipped. Running this again for the same targets therefore
                    // adds only the missing answers.
                    if (!QuestionnaireAnswerExists(questionnaire.Header.questionnaire_id, person, us_store, quest_iteration))
                    {
                        QuestionnaireAnswerInfo qai = new QuestionnaireAnswerInfo();
                        qai.QuestionnaireAnswer = new QuestionnaireAnswer()
                        {
                            questionnaire_answer_id = 0,
                            questionnaire_id = questionnaire.Header.questionnaire_id,
                            company_id = questionnaire.Header.company_id,
                            start_date = DateTime.Now.Date,
                            end_date = questionnaire.Header.end_date,
                            store_id = us_store,
                            person_id = person,
                            last_update = DateTime.Now,
                            create_date = DateTime.Now,
                            create_time = DateTime.Now.TimeOfDay,
                            last_time = DateTime.Now.TimeOfDay,
                            last_user = person_id,
                            create_user = person_id,
                            require_qr_code = questionnaire.Header.require_qr_code,
                            questionnaire_iteration = quest_iteration,
                            created_by_recurrence = quest_iteration > 0 ? true : false,
                            created_on_demand = false,
                            allow_revision = questionnaire.Header.allow_revision,
                            revision_for = revisionFor,
                            mobile_id = Guid.NewGuid()
                        };
                        qai.QuestionAnswers = new List<QuestionnaireQuestionAnswer>();
                        // Adds one empty answer row for each fixed question in the questionnaire.
                        foreach (var q in questionnaire.Details)
                        {
                            QuestionnaireQuestionAnswer qqa = new QuestionnaireQuestionAnswer();
                            qqa.questionnaire_question_id = q.questionnaire_question_id;
                            qqa.questionnaire_id = q.questionnaire_id;
                            qqa.company_id = questionnaire.Header.company_id;
                            qqa.store_id = us_store;
                            qqa.person_id = person;
                            qqa.create_date = DateTime.Now;
                            qqa.create_user = person;
                            qqa.last_update = DateTime.Now;
                            qqa.last_user = person;
                            qqa.company_id = questionnaire.Header.company_id;
                            qqa.Attachments = new List<QuestionnaireQuestionAnswerAttachment>();
                            qqa.answer_type_id = q.question_type;

                            // Only questions with no master list get their answer values
                            // initialized. Master list questions start with an empty Details list.
                            if (q.master_list_id == 0)
                            {
                                InitializeQQAnswerDetails(qqa);
                            }
                            else
                            {
                                qqa.Details = new List<QuestionnaireQuestionAnswerValue>();
                            }

                            qai.QuestionAnswers.Add(qqa);
                        }

                        qai.RelationAnswers = new List<QuestionnaireRelationAnswer>();
                        // Adds one answer row for each relation, with its answer values
                        // initialized.
                        foreach (var qr in questionnaire.Relations)
                        {
                            QuestionnaireRelationAnswer qra = new QuestionnaireRelationAnswer();
                            qra.questionnaire_relation_id = qr.questionnaire_relationship_id;
                            qra.questionnaire_id = qr.questionnaire_id;
                            qra.company_id = questionnaire.Header.company_id;
                            qra.store_id = us_store;
                            qra.person_id = person;
                            qra.create_date = DateTime.Now;
                            qra.create_user = person;
                            qra.last_update = DateTime.Now;
                            qra.last_user = person;
                            qra.company_id = questionnaire.Header.company_id;
                            qra.answer_type_id = qr.question_type;
                            InitializeQRAnswerDetails(qra);
                            qai.RelationAnswers.Add(qra);
                        }

                        // Random draws are made separately for each answer, so different people
                        // and stores can receive different pool questions.
                        pool_collection = new Dictionary<int, HashSet<int>>();
                        random = new Random();
                        QuestionnairePool qp = new QuestionnairePool();
                        List<QuestionnairePoolQuestion> pool_questions = new List<QuestionnairePoolQuestion>();
                        foreach (var section in questionnaire.Sections)
                        {
                            // The tracking set is keyed by pool id, so two sections that share a
                            // pool never draw the same pool question within one answer. Sections
                            // without a pool are registered under key 0.
                            if (!pool_collection.ContainsKey(section.random_questions_pool_id))
                            {
                                pool_collection.Add(section.random_questions_pool_id, new HashSet<int>());
                            }

                            if (section.random_questions_pool_id != 0)
                            {
                                qp = GetQuestionnairePoolHeader(section.random_questions_pool_id);
                                pool_questions = GetQuestionnairePoolQuestions(section.random_questions_pool_id);
                            }

                            List<int> rnd_questions = new List<int>();
                            // The first random question in a section is placed after the section's
                            // fixed questions. For example, if their order numbers are 1, 2 and 5,
                            // max_question_order_no is 6, and a pool question with order_no 2
                            // becomes order 8.
                            int current_q_count = questionnaire.Details.Where(q => q.questionnaire_section_id == section.questionnaire_section_id).Count();
                            int max_question_order_no = 0;
                            if (current_q_count > 0)
                            {
                                max_question_order_no = questionnaire.Details.Where(q => q.questionnaire_section_id == section.questionnaire_section_id).Max(a => a.order_no) + 1;
                            }

                            // A pool with fewer questions than the section asks for gives no
                            // random questions to that section.
                            if (pool_questions.Count() >= section.number_of_questions)
                            {
                                // Draws random indexes into pool_questions and keeps only those
                                // not yet taken, stopping at 100 tries. For example, with 10 pool
                                // questions and 3 wanted, an index such as 4 is drawn and skipped
                                // if it was already used.
                                for (int i = 0; rnd_questions.Count() < section.number_of_questions && i < 100; i++) // loop to get unique question numbers retrievied from the pool
                                {
                                    int rn = random.Next(0, pool_questions.Count());
                                    if (!pool_collection[section.random_questions_pool_id].Contains(rn))
                                    {
                                        pool_collection[section.random_questions_pool_id].Add(rn);
                                        rnd_questions.Add(rn);
                                    }
                                }

                                // If 100 tries did not find enough unused indexes, the remainder
                                // is filled with unused indexes counted up from 0. This search
                                // only covers indexes below number_of_questions.
                                if (rnd_questions.Count() < section.number_of_questions) // Last attempt
                                {
                                    for (int i = 0, j = section.number_of_questions; i < j && rnd_questions.Count() < section.number_of_questions; i++)
                                    {
                                        if (!pool_collection[section.random_questions_pool_id].Contains(i))
                                        {
                                            pool_collection[section.random_questions_pool_id].Add(i);
                                            rnd_questions.Add(i);
                                        }
                                    }
                                }
                            }

                            if (rnd_questions != null && rnd_questions.Count() > 0)
                            {
                                // Turns the drawn indexes into pool question ids and fetches any
                                // questionnaire questions that were already created from those
                                // pool questions.
                                existent_qs = GetQuestionnaireQuestionByQuetionPoolIDs(rnd_questions.Select(x => pool_questions[x].questionnaire_pool_question_id).ToList<int>(),
                                    questionnaire.Header.questionnaire_id, questionnaire.Header.company_id); // Checking if the respective QQs already exist
                            }

                            foreach (var q in rnd_questions)
                            {
                                QuestionnairePoolQuestion qpq = pool_questions[q];
                                // A match must come from the same pool question and the same
                                // section. If there is none, a new question is built from the pool
                                // question and saved.
                                qq = existent_qs.FirstOrDefault(x => x.question_pool_questionnaire_question_id == qpq.questionnaire_pool_question_id && x.questionnaire_section_id == section.questionnaire_section_id);
                                if (qq == null)
                                {
                                    // The pool question's choices are copied with an id of 0 and
                                    // no question id, so they are saved as new choices along with
                                    // the question.
                                    qcs = qpq.Choices.Select(ch => new QuestionnaireQuestionChoice()
                                    {
                                        company_id = ch.company_id,
                                        comments = ch.comments,
                                        create_date = DateTime.Now,
                                        create_time = DateTime.Now.TimeOfDay,
                                        create_user = person_id,
                                        description = ch.description,
                                        questionnaire_id = questionnaire.Header.questionnaire_id,
                                        questionnaire_question_choice_id = 0,
                                        questionnaire_question_id = 0,
                                        score = ch.score,
                                        SubQuestions = new List<QuestionnaireQuestion>(),
                                        DetailIdsToDelete = new List<int>(),
                                        default_selection = ch.default_selection,
                                        exclude_question_from_points = ch.exclude_question_from_points,
                                        is_disabled = ch.is_disabled,
                                        require_comment_on_selection = ch.require_comment_on_selection,
                                        is_choice_other = ch.is_choice_other,
                                        order_no = ch.order_no

                                    }).ToList();

                                    // The question's points come from the pool header, while the
                                    // other fields come from the pool question itself.
                                    qq = new QuestionnaireQuestion()
                                    {
                                        questionnaire_question_id = 0,
                                        questionnaire_section_id = section.questionnaire_section_id,
                                        is_random_question = true,
                                        company_id = questionnaire.Header.company_id,
                                        create_date = DateTime.Now,
                                        create_time = DateTime.Now.TimeOfDay,
                                        create_user = person_id,
                                        answer = qpq.answer,
                                        Choices = qcs,
                                        comments = qpq.comments,
                                        description = qpq.description,
                                        DetailIdsToDelete = qpq.DetailIdsToDelete,
                                        estimated_completion_seconds = qpq.estimated_completion_seconds,
                                        formula = qpq.formula,
                                        hint = qpq.hint,
                                        extra_hint = qpq.extra_hint,
                                        mandatory = qpq.mandatory,
                                        order_no = max_question_order_no + qpq.order_no,
                                        points = qp.points,
                                        question_type = qpq.question_type,
                                        questionnaire_group_id = qpq.questionnaire_group_id,
                                        questionnaire_id = questionnaire.Header.questionnaire_id,
                                        skippable = qpq.skippable,
                                        weight = qpq.weight,
                                        range_from = qpq.range_from,
                                        range_to = qpq.range_to,
                                        range_step = qpq.range_step,
                                        correct_answer = qpq.correct_answer,
                                        photo_required = qpq.photo_required,
                                        question_pool_questionnaire_question_id = qpq.questionnaire_pool_question_id
                                    };
                                    // The saved question is used from here on, so the answer row
                                    // below points to its questionnaire_question_id.
                                    qq = SaveQuestionnaireQuestion(qq, questionnaire.Header.company_id, person_id);
                                }

                                // Adds an answer row flagged as random for each drawn question,
                                // whether it was reused or just created.
                                QuestionnaireQuestionAnswer qqa = new QuestionnaireQuestionAnswer();
                                qqa.questionnaire_question_id = qq.questionnaire_question_id;
                                qqa.questionnaire_id = qq.questionnaire_id;
                                qqa.is_random_question = true;
                                qqa.company_id = questionnaire.Header.company_id;
                                qqa.store_id = us_store;
                                qqa.person_id = person;
                                qqa.Attachments = new List<QuestionnaireQuestionAnswerAttachment>();
                                qqa.answer_type_id = qpq.question_type;
                                InitializeQQAnswerDetails(qqa);
                                qai.QuestionAnswers.Add(qqa);
                            }
                        }

                        // total_questions counts the fixed question rows plus the random ones, but
                        // not the relation answers.
                        qai.QuestionnaireAnswer.total_questions = qai.QuestionAnswers.Count();
                        qai = SaveQuestionnaireAnswer(qai, questionnaire.Header.company_id, person_id);

                        // A null return from SaveQuestionnaireAnswer is counted as a failure. The
                        // method still continues with the remaining stores and persons.
                        if (qai == null)
                        {
                            result = false;
                        }
                        else
                        {
                            created_answers_count++;
                        }
                    }
                }
            }

            return result;
        }
    }
}
