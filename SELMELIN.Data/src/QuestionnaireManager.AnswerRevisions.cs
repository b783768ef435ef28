/*
 * Creates a new revision of a stored questionnaire answer by copying its header, question answers
 * and relation answers into fresh rows whose revision_number is one higher. There are two
 * variants, and they differ in how an existing revision is detected and how attachments are
 * carried over. Both look up the source rows by question and relation id, fetch the matching
 * questions and relations, and build copies with ids of zero. They save through
 * SaveQuestionnaireAnswer so the new rows get ids, link attachments to those ids, and then save
 * again. Both return the new answer id, -2 when the next revision already exists, or 0 when the
 * final save returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Binarytree.Data;
using Dapper;
using SELMELIN.POCOs.Company;
using SELMELIN.Data.Data_Helpers;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Checks that the person belongs to the store and that the next revision does not exist
        /// yet, then copies the answer. Attachments are duplicated with SQL INSERT ... SELECT
        /// statements against the source answer rows. Returns -1 with Message set when the store
        /// check fails, -2 when a revision exists, 0 when the last save yields null, and otherwise
        /// the new questionnaire_answer_id.
        /// </summary>
        int CreateQuestionnaireAnswerForRevision(QuestionnaireAnswerInfo currentAnswer, QuestionnaireInfo questionnaire, int person, int store, int requestingPerson, int quest_iteration, int revisionFor, out string Message)
        {
            CompanyManager cMGR = new CompanyManager(db);
            PersonManager pMGR = new PersonManager(db);

            Message = "";

            // FirstOrDefault yields 0 when none of the person's store rows has the requested id.
            // For example, a person in stores 4 and 7 asking for store 5 gets 0 and so -1, and a
            // requested store of 0 can never pass this check.
            var storeID = cMGR.getCompanyStoreUsersByUserID(person).Select(s => s.store_id).Where(i => i == store).FirstOrDefault();
            if (storeID == 0)
            {
                Message = "User does not belong to the specified Store.";
                return -1;
            }

            // Maps each question id to the id of the source answer row it was copied from; after
            // the first save this is what lets attachments be copied from the old row to the new
            // one.
            var QuestionAnswerIDMappings = new Dictionary<int, int>();


            // Lookups allow several answer rows per id; the loops below take only the first row
            // for each id and ignore the rest.
            var questionIDAnswers = currentAnswer.QuestionAnswers.ToLookup(x => x.questionnaire_question_id);
            var relationIDAnswers = currentAnswer.RelationAnswers.ToLookup(x => x.questionnaire_relation_id);

            // Only questions and relations returned here are copied, so a source answer whose
            // question or relation is not returned gets no row in the revision.
            var questions = GetQuestionnaireQuestionsByIds(questionnaire.Header.questionnaire_id, currentAnswer.QuestionAnswers.Select(a => a.questionnaire_question_id).ToList(), true);
            var relations = GetQuestionnaireRelationsByIds(questionnaire.Header.questionnaire_id, currentAnswer.RelationAnswers.Select(r => r.questionnaire_relation_id).ToList());

            // The check uses the next revision number. For example, a source at revision 2 checks
            // for revision 3 under revisionFor, and if one is found nothing is written and -2 is
            // returned.
            if (!QuestionnaireAnswerExists(questionnaire.Header.questionnaire_id, person, store, quest_iteration, currentAnswer.QuestionnaireAnswer.revision_number + 1, revisionFor))
            {
                var newAnswer = new QuestionnaireAnswerInfo();
                // Dates and user fields are set to now and to the requesting person, while
                // end_date, iteration, completion_time, exposed_via_url and the task id come from
                // the source. require_qr_code and allow_revision are taken from the questionnaire
                // header, and a new Guid gives the copy its own mobile_id. created_by_recurrence
                // is true only for quest_iteration above zero, so 3 gives true and 0 gives false.
                var header = new QuestionnaireAnswer()
                {
                    questionnaire_answer_id = 0,
                    questionnaire_id = questionnaire.Header.questionnaire_id,
                    company_id = questionnaire.Header.company_id,
                    start_date = DateTime.Now.Date,
                    end_date = currentAnswer.QuestionnaireAnswer.end_date,
                    store_id = store,
                    person_id = person,
                    last_update = DateTime.Now,
                    create_date = DateTime.Now,
                    create_time = DateTime.Now.TimeOfDay,
                    last_time = DateTime.Now.TimeOfDay,
                    last_user = requestingPerson,
                    create_user = requestingPerson,
                    require_qr_code = questionnaire.Header.require_qr_code,
                    questionnaire_iteration = currentAnswer.QuestionnaireAnswer.questionnaire_iteration,
                    created_by_recurrence = (quest_iteration > 0) ? true : false,
                    created_on_demand = false,
                    exposed_via_url = currentAnswer.QuestionnaireAnswer.exposed_via_url,
                    allow_revision = questionnaire.Header.allow_revision,
                    revision_for = revisionFor,
                    completion_time = currentAnswer.QuestionnaireAnswer.completion_time,
                    revision_number = currentAnswer.QuestionnaireAnswer.revision_number + 1,

                    revised_by = requestingPerson,
                    answer_for_company_task_id = currentAnswer.QuestionnaireAnswer.answer_for_company_task_id,
                    mobile_id = Guid.NewGuid()
                };

                newAnswer.QuestionnaireAnswer = header;

                newAnswer.QuestionAnswers = new List<QuestionnaireQuestionAnswer>();
                var currqa = new QuestionnaireQuestionAnswer();
                foreach (var q in questions)
                {
                    // First throws if no source row carries this question id.
                    currqa = questionIDAnswers[q.questionnaire_question_id].First();
                    // The copy carries the source's answer values but resets confirmed and
                    // is_random_question to false and starts with an empty Attachments list, since
                    // attachments are copied only after the save.
                    var qa = new QuestionnaireQuestionAnswer()
                    {
                        questionnaire_question_answer_id = 0,
                        questionnaire_answer_id = 0,
                        questionnaire_question_id = q.questionnaire_question_id,
                        questionnaire_id = q.questionnaire_id,
                        is_random_question = false,
                        company_id = questionnaire.Header.company_id,
                        store_id = store,
                        person_id = person,
                        Attachments = new List<QuestionnaireQuestionAnswerAttachment>(),
                        create_date = DateTime.Now,
                        create_user = requestingPerson,
                        answer_number = currqa.answer_number,
                        answer_type_id = currqa.answer_type_id,
                        answered = currqa.answered,
                        comments = currqa.comments,
                        completion_time = currqa.completion_time,
                        confirmed = false,
                        IsValid = currqa.IsValid,
                        last_update = DateTime.Now,
                        last_user = requestingPerson,
                        points = currqa.points,
                        section_number = currqa.section_number,
                        Details = currqa.Details
                    };
                    // Dictionary.Add throws if the same question id appears twice in questions.
                    QuestionAnswerIDMappings.Add(qa.questionnaire_question_id, currqa.questionnaire_question_answer_id);
                    newAnswer.QuestionAnswers.Add(qa);
                }

                newAnswer.RelationAnswers = new List<QuestionnaireRelationAnswer>();
                var currra = new QuestionnaireRelationAnswer();
                foreach (var r in relations)
                {
                    // Relation definitions are keyed by questionnaire_relationship_id, and this is
                    // matched against questionnaire_relation_id on the source answers.
                    currra = relationIDAnswers[r.questionnaire_relationship_id].First();
                    var ra = new QuestionnaireRelationAnswer()
                    {
                        questionnaire_relation_answer_id = 0,
                        questionnaire_answer_id = 0,
                        questionnaire_relation_id = r.questionnaire_relationship_id,
                        questionnaire_id = r.questionnaire_id,
                        company_id = questionnaire.Header.company_id,
                        store_id = store,
                        person_id = person,
                        create_date = DateTime.Now,
                        create_user = requestingPerson,
                        answer_type_id = currra.answer_type_id,
                        answered = currra.answered,
                        confirmed = false,
                        last_update = DateTime.Now,
                        last_user = requestingPerson,
                        Details = currra.Details
                    };
                    newAnswer.RelationAnswers.Add(ra);
                }

                // The first save assigns the ids that the attachment copy below needs as targets;
                // attachments cannot be linked before this point.
                newAnswer = SaveQuestionnaireAnswer(newAnswer, questionnaire.Header.company_id, requestingPerson);
                string copyAttachments = null;

                // The statements run through a new SQLExecute built from ConnectionHelpers
                // connection info rather than through db.
                using (var DataContext = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    int tmpQAnswerID = 0;
                    QuestionAnswerIDMappings.ToList().ForEach(x =>
                        {
                            // Finds the saved copy for the mapped question; First throws if the
                            // saved answer has no row for it.
                            tmpQAnswerID = newAnswer.QuestionAnswers.First(q => q.questionnaire_question_id == x.Key).questionnaire_question_answer_id + 0;

                            // A copy left without a positive id gets no attachments copied.
                            if (tmpQAnswerID > 0)
                            {
                                // Copies every attachment row of the source answer row (x.Value)
                                // while setting the new answer-row id, the question id and the new
                                // answer id. File data, thumbnails and the create and last user
                                // and date columns come from the source rows. For example, source
                                // row 120 with two attachments and new row 305 of answer 88
                                // produce two rows carrying 305 and 88.
                                copyAttachments = new StringBuilder("INSERT INTO questionnaire_question_answer_attachment( ")
                                    .Append("questionnaire_question_answer_id, ")
                                    .Append("questionnaire_question_id, ")
                                    .Append("questionnaire_id, ")
                                    .Append("company_id, ")
                                    .Append("file_type, ")
                                    .Append("file_name, ")
                                    .Append("file_size, ")
                                    .Append("file_data, ")
                                    .Append("create_user, ")
                                    .Append("create_date, ")
                                    .Append("last_user, ")
                                    .Append("last_update, ")
                                    .Append("questionnaire_answer_id, ")
                                    .Append("thumb_data, ")
                                    .Append("data_image) ")
                                    .Append("SELECT ").Append(tmpQAnswerID).Append(",")
                                    .Append(x.Key).Append(", ")
                                    .Append("questionnaire_id, ")
                                    .Append("company_id, ")
                                    .Append("file_type, ")
                                    .Append("file_name, ")
                                    .Append("file_size, ")
                                    .Append("file_data, ")
                                    .Append("create_user, ")
                                    .Append("create_date, ")
                                    .Append("last_user, ")
                                    .Append("last_update, ")
                                    .Append(newAnswer.QuestionnaireAnswer.questionnaire_answer_id).Append(", ")
                                    .Append("thumb_data, ")
                                    .Append("data_image FROM ")
                                    .Append("questionnaire_question_answer_attachment ")
                                    .Append("where ")
                                    .Append("questionnaire_question_answer_id = ").Append(x.Value).ToString();
                                // One statement is run per mapped question; a source row without
                                // attachments inserts nothing.
                                DataContext.NonQuery(copyAttachments);
                            }
                        });
                }

                // total_questions is the number of copied question rows, for example 12 for 12
                // copies, and the second save persists it.
                newAnswer.QuestionnaireAnswer.total_questions = newAnswer.QuestionAnswers.Count();
                newAnswer = SaveQuestionnaireAnswer(newAnswer, questionnaire.Header.company_id, requestingPerson);


                // A null result from the second save is reported as 0, which lies between the -2
                // and -1 failure codes and the positive ids.
                return newAnswer == null ? 0 : newAnswer.QuestionnaireAnswer.questionnaire_answer_id;
            }
            else
            {
                // -2 tells the caller that the next revision number already exists for this
                // revisionFor.
                Message = "There is already a Pending Revision of this Answer";
                return -2;
            }
        }

        /// <summary>
        /// This variant is for answers tied to a related_entity_code. It has no store membership
        /// check, so it returns only -2, 0 or a new id. Source attachments are loaded as objects
        /// before saving, retargeted to the new rows and saved one by one. Its header does not set
        /// last_update, last_time or last_user, and total_questions is not recomputed.
        /// </summary>
        int CreateExposedQuestionnaireAnswerForRevision(QuestionnaireAnswerInfo currentAnswer, QuestionnaireInfo questionnaire, int person, int store, int requestingPerson, int quest_iteration, int revisionFor, out string Message)
        {
            CompanyManager cMGR = new CompanyManager(db);
            PersonManager pMGR = new PersonManager(db);

            Message = "";

            // Holds, per question id, the attachments loaded from the source answer row; they are
            // kept here because the copies start with empty lists and get ids only after saving.
            var QuestionAttachments = new Dictionary<int, List<QuestionnaireQuestionAnswerAttachment>>();

            var questionIDAnswers = currentAnswer.QuestionAnswers.ToLookup(x => x.questionnaire_question_id);
            var relationIDAnswers = currentAnswer.RelationAnswers.ToLookup(x => x.questionnaire_relation_id);

            var questions = GetQuestionnaireQuestionsByIds(questionnaire.Header.questionnaire_id, currentAnswer.QuestionAnswers.Select(a => a.questionnaire_question_id).ToList(), true);
            var relations = GetQuestionnaireRelationsByIds(questionnaire.Header.questionnaire_id, currentAnswer.RelationAnswers.Select(r => r.questionnaire_relation_id).ToList());

            // Unlike the store variant, the existence check also matches related_entity_code, so
            // revisions for different entities of the same questionnaire are told apart.
            if (!ExposedQuestionnaireAnswerExists(questionnaire.Header.questionnaire_id, person, store, quest_iteration, currentAnswer.QuestionnaireAnswer.related_entity_code, currentAnswer.QuestionnaireAnswer.revision_number + 1, revisionFor))
            {
                var newAnswer = new QuestionnaireAnswerInfo();
                // related_entity_code is copied so that the revision stays tied to the same entity
                // as the source answer.
                var header = new QuestionnaireAnswer()
                {
                    questionnaire_answer_id = 0,
                    questionnaire_id = questionnaire.Header.questionnaire_id,
                    company_id = questionnaire.Header.company_id,
                    start_date = DateTime.Now.Date,
                    end_date = currentAnswer.QuestionnaireAnswer.end_date,
                    store_id = store,
                    person_id = person,
                    create_date = DateTime.Now,
                    create_time = DateTime.Now.TimeOfDay,
                    create_user = requestingPerson,
                    require_qr_code = questionnaire.Header.require_qr_code,
                    questionnaire_iteration = currentAnswer.QuestionnaireAnswer.questionnaire_iteration,
                    created_by_recurrence = (quest_iteration > 0) ? true : false,
                    created_on_demand = false,
                    exposed_via_url = currentAnswer.QuestionnaireAnswer.exposed_via_url,
                    allow_revision = questionnaire.Header.allow_revision,
                    revision_for = revisionFor,
                    completion_time = currentAnswer.QuestionnaireAnswer.completion_time,
                    revision_number = currentAnswer.QuestionnaireAnswer.revision_number + 1,
                    related_entity_code = currentAnswer.QuestionnaireAnswer.related_entity_code,
                    revised_by = requestingPerson,
                    answer_for_company_task_id = currentAnswer.QuestionnaireAnswer.answer_for_company_task_id,
                    mobile_id = Guid.NewGuid()
                };

                newAnswer.QuestionnaireAnswer = header;

                newAnswer.QuestionAnswers = new List<QuestionnaireQuestionAnswer>();
                var currqa = new QuestionnaireQuestionAnswer();
                foreach (var q in questions)
                {
                    // First throws if no source row carries this question id; only the first row
                    // per id is used.
                    currqa = questionIDAnswers[q.questionnaire_question_id].First();
                    var qa = new QuestionnaireQuestionAnswer()
                    {
                        questionnaire_question_answer_id = 0,
                        questionnaire_answer_id = 0,
                        questionnaire_question_id = q.questionnaire_question_id,
                        questionnaire_id = q.questionnaire_id,
                        is_random_question = false,
                        company_id = questionnaire.Header.company_id,
                        store_id = store,
                        person_id = person,
                        Attachments = new List<QuestionnaireQuestionAnswerAttachment>(),
                        create_date = DateTime.Now,
                        create_user = requestingPerson,
                        answer_number = currqa.answer_number,
                        answer_type_id = currqa.answer_type_id,
                        answered = currqa.answered,
                        comments = currqa.comments,
                        completion_time = currqa.completion_time,
                        confirmed = false,
                        IsValid = currqa.IsValid,
                        last_update = DateTime.Now,
                        last_user = requestingPerson,
                        points = currqa.points,
                        section_number = currqa.section_number,
                        Details = currqa.Details
                    };
                    // Attachments are read from the source row now, while its id is at hand; Add
                    // throws if a question id repeats.
                    QuestionAttachments.Add(qa.questionnaire_question_id, GetQuestionnaireQuestionAnswerAttachments(currqa.questionnaire_question_answer_id));
                    newAnswer.QuestionAnswers.Add(qa);
                }

                newAnswer.RelationAnswers = new List<QuestionnaireRelationAnswer>();
                var currra = new QuestionnaireRelationAnswer();
                foreach (var r in relations)
                {
                    // The relationship id of the definition is matched against
                    // questionnaire_relation_id on the source relation answers.
                    currra = relationIDAnswers[r.questionnaire_relationship_id].First();
                    var ra = new QuestionnaireRelationAnswer()
                    {
                        questionnaire_relation_answer_id = 0,
                        questionnaire_answer_id = 0,
                        questionnaire_relation_id = r.questionnaire_relationship_id,
                        questionnaire_id = r.questionnaire_id,
                        company_id = questionnaire.Header.company_id,
                        store_id = store,
                        person_id = person,
                        create_date = DateTime.Now,
                        create_user = requestingPerson,
                        answer_type_id = currra.answer_type_id,
                        answered = currra.answered,
                        confirmed = false,
                        last_update = DateTime.Now,
                        last_user = requestingPerson,
                        Details = currra.Details
                    };
                    newAnswer.RelationAnswers.Add(ra);
                }

                // The save gives each copied question row its id, which the attachments are
                // pointed at next.
                newAnswer = SaveQuestionnaireAnswer(newAnswer, questionnaire.Header.company_id, requestingPerson);

                // The indexer throws KeyNotFoundException if a saved row has a question id that
                // was not collected above, and rows whose loaded list is null are skipped.
                newAnswer.QuestionAnswers.ForEach(a =>
                    {
                        a.Attachments = QuestionAttachments[a.questionnaire_question_id];
                        if (a.Attachments != null)
                        {
                            a.Attachments.ForEach(x =>
                                {
                                    // The loaded attachment objects are reassigned in place to the
                                    // new answer row and answer; their own ids are not changed here.
                                    x.questionnaire_question_answer_id = a.questionnaire_question_answer_id;
                                    x.questionnaire_answer_id = newAnswer.QuestionnaireAnswer.questionnaire_answer_id;
                                });
                        }
                    });

                // Each retargeted attachment is saved on its own once every row has its new id.
                foreach (var qa in newAnswer.QuestionAnswers)
                {
                    if (qa.Attachments != null)
                    {
                        qa.Attachments.ForEach(x =>
                            {
                                SaveQuestionnaireQuestionAnswerAttachment(x);
                            });
                    }
                }

                // The answer is saved a second time, now with the attachments on its rows, and the
                // result decides the return value.
                newAnswer = SaveQuestionnaireAnswer(newAnswer, questionnaire.Header.company_id, requestingPerson);


                // A null result from the second save is reported as 0; otherwise the id of the new
                // revision is returned.
                return newAnswer == null ? 0 : newAnswer.QuestionnaireAnswer.questionnaire_answer_id;
            }
            else
            {
                // -2 means a revision with this number, revisionFor and related_entity_code
                // already exists.
                Message = "There is already a Pending Revision of this Answer";
                return -2;
            }
        }
    }
}
