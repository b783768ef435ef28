/*
 * Builds read models and writes records for questionnaire evaluations: an answer's evaluation
 * report, the team‑evaluation log and history, and mobile answer submissions. Each read opens its
 * own SQLExecute connection and runs SQL assembled with string.Format, then maps rows onto POCOs.
 * SetEvaluateeForQuestionnaireAnswer writes to questionnaire_answer_team_pvr_log, and
 * GetEvaluatedTeamMembersForTaskNotInTeam reads that same log back, so the log fills up only
 * through the first. CreateMobileEvaluationAnswer runs one transaction that inserts the answer
 * header, then per‑question answers, then their value rows and attachments, and it scores the
 * answer only after the commit.
 */
namespace SELMELIN.Data {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Binarytree.Data;
    using SELMELIN.Data.Data_Helpers;
    using SELMELIN.Data.Services;
    using SELMELIN.POCOs;
    using SELMELIN.Utilities;

    public partial class QuestionnaireManager {

        /// <summary>
        /// Gathers the stored report data for one questionnaire answer into a single
        /// QuestionnaireAnswerEvaluationReport. It runs six independent queries on one connection
        /// and marks asterisks in the question, hint and section text with
        /// Functions.BoldifyAsterisks.
        /// </summary>
        public QuestionnaireAnswerEvaluationReport GetEvaluationQuestionnaireAnswerReport(int questAnswerID) {
            // The header is the answer row itself; when no row has this id, FirstOrDefault leaves
            // Header null instead of throwing.
            string QueryAnswerReport = string.Format(@"SELECT questionnaire_answer_id, points, create_date, create_time, date_finished
													FROM questionnaire_answer
													WHERE questionnaire_answer_id = {0};", questAnswerID);

            // Finds the store through the store_id held on the answer row, so it returns nothing
            // when the answer does not exist.
            string QueryStoreInfo = string.Format(@" SELECT cs.store_id,
														cs.store_code,
														cs.description
													FROM company_stores cs
													WHERE cs.store_id = (SELECT store_id FROM questionnaire_answer WHERE questionnaire_answer_id = {0});", questAnswerID);

            // The inspector is the person recorded on the answer (qa.person_id). The consultant
            // columns come from the first store user holding role_id 93; LIMIT 1 has no ORDER BY,
            // so when several users match, which one is returned is not fixed.
            string QueryUsersInvolvedInfo = string.Format(@"SELECT p.person_id as inspector_person_id,
														(p.last_name ||  ' ' || p.first_name) inspector_description,
															 (SELECT p.person_id as inspector_person_id
															 FROM person p
															 JOIN company_store_users csu ON p.person_id = csu.user_id
															 JOIN company_role cr ON csu.role_id = cr.role_id
															 WHERE store_id = ( SELECT store_id FROM questionnaire_answer WHERE questionnaire_answer_id = qa.questionnaire_answer_id ) AND cr.role_id = 93 LIMIT 1) as consultant_person_id,
															 (SELECT (p.last_name ||' '|| p.first_name) AS inspector_description
															 FROM person p
															 JOIN company_store_users csu ON p.person_id = csu.user_id
															 JOIN company_role cr ON csu.role_id = cr.role_id
															 WHERE store_id = ( SELECT store_id FROM questionnaire_answer WHERE questionnaire_answer_id = qa.questionnaire_answer_id ) AND cr.role_id = 93 LIMIT 1) as consultant_description
														FROM questionnaire_answer qa
														INNER JOIN company_stores cs ON qa.store_id = cs.store_id
														INNER JOIN person p ON qa.person_id = p.person_id
														WHERE qa.questionnaire_answer_id = {0};", questAnswerID);

            // Reads per‑question points from questionnaire_answer_report_questions_info and adds
            // the question text, section title and the user's comments. Every join is an inner
            // join, so a question with no questionnaire_question_answer row for this answer is
            // left out. Rows are sorted by section order and then by question order inside each
            // section.
            string QueryUserAnswersInfo = string.Format(@"
								SELECT qq.questionnaire_question_id,
										qq.description as question_description,
										qq.hint as question_hint,
										qs.questionnaire_section_id,
										qs.title as section_description,
										qqa.comments as user_comments,
										qqinfo.user_answer_points as user_points,
										qqinfo.possible_answer_points as max_question_points,
										qq.question_type,
										qqinfo.answer_representation
								FROM questionnaire_answer_report_questions_info qqinfo
								JOIN questionnaire_question qq ON qq.questionnaire_question_id = qqinfo.questionnaire_question_id
								JOIN questionnaire_section qs ON qs.questionnaire_section_id = qq.questionnaire_section_id
								JOIN questionnaire_question_answer qqa ON qqa.questionnaire_question_id = qq.questionnaire_question_id AND qqa.questionnaire_answer_id = {0}
								WHERE qqinfo.questionnaire_answer_id = {0}
								ORDER BY qs.order_no,qq.order_no;", questAnswerID);

            // The LEFT JOIN keeps group rows with no matching group; rows whose question_group_id
            // is zero or less get the fixed label instead of a group title.
            string QueryGroupInfo = string.Format(@"
								SELECT grinfo.questionnaire_answer_id,
									grinfo.question_group_id,
									case when grinfo.question_group_id > 0 then gr.title else 'Λοιπά Πεδία' end as title,
									grinfo.group_calculation_weight,
									grinfo.group_questions_count,
									grinfo.group_max_points ,
									grinfo.group_earned_points ,
									grinfo.group_total_result ,
									grinfo.corrective_actions_modifier_applied,
									grinfo.rule_modifier
								FROM questionnaire_answer_report_groups_info grinfo
								LEFT JOIN questionnaire_question_group gr ON grinfo.question_group_id = gr.question_group_id
								WHERE grinfo.questionnaire_answer_id = {0};", questAnswerID);

            // Only rules not flagged as deleted are returned, along with whether each was applied
            // and its applied modifier.
            string QueryRulesInfo = string.Format(@"
								SELECT r.rule_id,r.type, rinfo.applied, rinfo.applied_modifier
								FROM questionnaire_answer_report_rules_info rinfo
								JOIN questionnaire_point_system_rule r ON rinfo.rule_id = r.rule_id
								WHERE questionnaire_answer_id = {0} AND r.is_deleted=false", questAnswerID);


            QuestionnaireAnswerHeader answerHeader;
            AnswerStoreInfo answerStoreInfo;
            QuestionnaireAnswerRelatedUsersInfo answerRelatedUsersInfo;
            List<UserAnswersInfo> userAnswersInfo;
            List<QuestionGroupsInfo> questionGroupsInfo;
            List<RulesInfoView> rulesInfo;

            // All six queries share one connection, which is disposed before the text formatting
            // below runs on the mapped objects.
            using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                answerHeader = db.Query<QuestionnaireAnswerHeader>(QueryAnswerReport).FirstOrDefault();
                answerStoreInfo = db.Query<AnswerStoreInfo>(QueryStoreInfo).FirstOrDefault();
                answerRelatedUsersInfo = db.Query<QuestionnaireAnswerRelatedUsersInfo>(QueryUsersInvolvedInfo).FirstOrDefault();
                userAnswersInfo = db.Query<UserAnswersInfo>(QueryUserAnswersInfo);
                questionGroupsInfo = db.Query<QuestionGroupsInfo>(QueryGroupInfo);
                rulesInfo = db.Query<RulesInfoView>(QueryRulesInfo);
            }

            // Rewrites the three text fields in place on each mapped row before they are handed to
            // the report.
            userAnswersInfo.ForEach(d => {
                d.question_description = Functions.BoldifyAsterisks(d.question_description);
                d.question_hint = Functions.BoldifyAsterisks(d.question_hint);
                d.section_description = Functions.BoldifyAsterisks(d.section_description);
            });

            // The single‑row parts can be null when their rows are missing, and the lists are
            // passed on as returned by the queries.
            return new QuestionnaireAnswerEvaluationReport {
                Header = answerHeader,
                StoreInfo = answerStoreInfo,
                UsersInfo = answerRelatedUsersInfo,
                QuestionGroupsInfo = questionGroupsInfo,
                UserAnswers = userAnswersInfo,
                RulesInfo = rulesInfo,
            };
        }

        /// <summary>
        /// Passes the update unchanged to the questionnaire service and returns its result.
        /// </summary>
        public bool UpdateEvaluationUserRelation(UpdateEvaluationUserRelationDTO data, int personID, int companyID) {
            return this.questSrv.UpdateEvaluationUserRelation(data, personID, companyID);
        }

        /// <summary>
        /// Returns the questionnaire linked to a task, scoped to the given company.
        /// </summary>
        public int GetQuestionnaireIDFromTaskID(int taskID, int companyID) {
            string query = string.Format("SELECT questionnaire_id FROM company_task WHERE task_id = {0} AND company_id = {1};", taskID, companyID);

            using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                // First() throws when no task matches both the id and the company, so callers get
                // an exception rather than a default of 0.
                return db.Query<int>(query).First();
            }
        }

        /// <summary>
        /// Records who was evaluated in an answer. It stores the evaluatee as the value of the
        /// answer's related question and appends a row to the team evaluation log. Any exception is
        /// logged with the three ids and turned into a false return.
        /// </summary>
        public bool SetEvaluateeForQuestionnaireAnswer(int taskID, int questAnswerID, int evaluateeID, int evaluatorID, int storeID, int companyID) {
            try {
                // The evaluated person's role is looked up at insert time from company_store_users
                // for that user and store, so the log keeps the role held when the evaluation was
                // made.
                string queryLog = string.Format(@"INSERT INTO questionnaire_answer_team_pvr_log( task_id, evaluator_id, store_id, quest_answer_id, evaluated_person_id, evaluated_person_role_id )
														VALUES ({0},{1},{2},{3},{4}, (SELECT role_id FROM company_store_users WHERE user_id = {4} AND store_id = {2}));", taskID, evaluatorID, storeID, questAnswerID, evaluateeID);

                // Works as an upsert in one statement. The CTE updates base_value_id on the value
                // row of the answer's related question answer with answer_type_id 120 and returns
                // the updated rows. The INSERT runs only when that CTE updated nothing, and then
                // creates the value row with answer_selected true.
                string query = string.Format(@"
							WITH ""update_items"" AS (
								UPDATE questionnaire_related_question_answer_value
								SET base_value_id = {0}
								WHERE questionnaire_relation_answer_id = (	SELECT questionnaire_relation_answer_id
								FROM questionnaire_related_question_answer
								WHERE answer_type_id = 120 AND questionnaire_answer_id = {1}  AND company_id = {2} LIMIT 1)
								RETURNING *
							)
								INSERT INTO questionnaire_related_question_answer_value( questionnaire_relation_answer_id, answer_selected, base_value_id)
								SELECT ( SELECT questionnaire_relation_answer_id FROM questionnaire_related_question_answer WHERE answer_type_id = 120 AND questionnaire_answer_id = {1}  AND company_id = {2} limit 1),true,{0}
								WHERE NOT EXISTS ( SELECT * FROM ""update_items"" )
				", evaluateeID, questAnswerID, companyID);

                // The value upsert runs before the log insert, on the same connection.
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                    db.NonQuery(query);
                    db.NonQuery(queryLog);
                }
                return true;
            } catch (Exception e) {
                // The method name and the three ids go into the error log, so the failing call can
                // be traced from it.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SetEvaluateeForQuestionnaireAnswer"
                    , @"evaluatorID:" + evaluatorID + ", Evaluatee: " + evaluateeID + ", QuestAnswerID: " + questAnswerID);
                return false;
            }
        }

        /// <summary>
        /// The team id is matched against store_id, so teams are stored as stores in the
        /// evaluations view.
        /// </summary>
        public List<TeamEvaluation> GetTeamEvaluationHistoryForTask(int taskID, int teamID) {
            string query = string.Format(@" SELECT * FROM questionnaire_answer_team_pvr_evals WHERE task_id={0} AND store_id={1};", taskID, teamID);

            using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                return db.Query<TeamEvaluation>(query).ToList();
            }
        }

        /// <summary>
        /// Lists people who appear in the evaluation log for this task and team but are not among
        /// the given current members.
        /// </summary>
        public List<TeamMember> GetEvaluatedTeamMembersForTaskNotInTeam(int taskID, int teamID, List<int> currentTeamMemberIDs) {
            string currentTeamMembersCSV = string.Join(",", currentTeamMemberIDs);
            // With no current members, the filter is dropped and every evaluated person is
            // returned. For ids [4, 7] the clause becomes " AND evaluated_person_id NOT IN (4,7)",
            // which is appended right after the store_id condition.
            string notInCurrentTeamClause = currentTeamMemberIDs.Count > 0 ? string.Format(" AND evaluated_person_id NOT IN ({0})", currentTeamMembersCSV) : "";

            // DISTINCT in the subquery removes people evaluated several times, so each appears
            // once in the result.
            string query = string.Format(@" SELECT p.person_id, p.employee_code, p.first_name, p.last_name
											FROM person p
											WHERE p.person_id in (
												SELECT distinct evaluated_person_id
												FROM questionnaire_answer_team_pvr_log
												WHERE task_id = {0} AND store_id = {1}{2}
											);", taskID, teamID, notInCurrentTeamClause);

            using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
                return db.Query<TeamMember>(query).ToList();
            }
        }

        /// <summary>
        /// Saves a finished answer sent from the mobile client and returns whether it was saved
        /// plus its score. Errors inside the transaction roll it back and are rethrown. The outer
        /// catch turns any exception into a failed response that carries the exception message.
        /// </summary>
        public EvaluationAnswerSubmitResponse CreateMobileEvaluationAnswer(MobileEvaluationAnswerDTO dto, int personID, int companyID) {
            try {

                // The answer header, question answers, value rows and attachments must be inserted
                // in this order, because each step needs ids generated by the one before it.
                using (SQLExecuteTrans tx = new SQLExecuteTrans(ConnectionHelpers.GetConnectionInfo())) {
                    try {
                        // A failed BEGIN is raised as the transaction's last error, so it reaches
                        // the rollback and then the failed response.
                        if (!tx.BeginTransaction()) {
                            throw tx.last_error;
                        }

                        // verify the questionnaire exists
                        var quest = tx.Query<Questionnaire>($@"select * from questionnaire where questionnaire_id = {dto.questionnaire_id}").FirstOrDefault();
                        // An unknown questionnaire id stops the submission before anything is
                        // inserted.
                        if (quest == null) {
                            throw new Exception($"Could not locate questionnaire with id {dto.questionnaire_id}");
                        }

                        // verify the questions exist in this questionnaire
                        // also use this later to join questionnaire_question_answers
                        var questions = tx.QueryNE<QuestionnaireQuestion>($@"select * from questionnaire_question where questionnaire_id = {dto.questionnaire_id}");
                        // QueryNE results are checked for null and then raise the transaction's
                        // last error, so a null is treated as a failed query. An empty list means
                        // the query ran but found no questions.
                        if (questions == null) {
                            throw tx.last_error;
                        }

                        // A questionnaire with no questions is rejected, since the answer would
                        // have nothing to record.
                        if (questions.Count == 0) {
                            throw new Exception("Could not locate questions for questionnaire");
                        }

                        // use this later to join questionnaire_question_answer_values
                        var choices = tx.QueryNE<QuestionnaireQuestionChoice>($@"select * from questionnaire_question_choice where questionnaire_id = {dto.questionnaire_id}");
                        // Only the null case is checked here; an empty choice list is allowed and
                        // simply produces no choice value rows below.
                        if (choices == null) {
                            throw tx.last_error;
                        }


                        // The header is created already finished. total_questions counts every
                        // question in the questionnaire, while confirmed_questions counts the
                        // entries the client sent.
                        QuestionnaireAnswer newAnswer = new QuestionnaireAnswer {
                            company_id = companyID,
                            questionnaire_id = dto.questionnaire_id,
                            start_date = DateTime.Now.Date,
                            end_date = quest.end_date,
                            store_id = dto.team_id,
                            person_id = personID,
                            create_date = DateTime.Now,
                            last_update = DateTime.Now,
                            create_time = DateTime.Now.TimeOfDay,
                            last_time = DateTime.Now.TimeOfDay,
                            create_user = personID,
                            require_qr_code = quest.require_qr_code,
                            created_by_recurrence = false,
                            created_on_demand = true,
                            exposed_via_url = false,
                            related_entity_code = "",
                            allow_revision = quest.allow_revision,
                            answer_for_company_task_id = 0,
                            mobile_id = dto.mobile_answer_id,
                            total_questions = questions.Count,
                            confirmed_questions = dto.answers.Count,
                            date_finished = DateTime.Now,
                            finished = true
                        };

                        // The returned object replaces newAnswer so the generated
                        // questionnaire_answer_id is available for the rows that follow.
                        newAnswer = tx.Insert(newAnswer);

                        // copy the list of mobile answers to final answers

                        var answers = new List<QuestionnaireQuestionAnswer>();
                        // One answer row is written for every question, including those the client
                        // did not answer; those rows get false for both confirmed and answered.
                        foreach (var question in questions) {
                            bool answered = dto.answers.Any(a => a.questionnaire_question_id == question.questionnaire_question_id);

                            // Details starts empty and is filled in the next loop, after the
                            // insert has assigned each row its questionnaire_question_answer_id.
                            answers.Add(new QuestionnaireQuestionAnswer {
                                company_id = companyID,
                                questionnaire_question_id = question.questionnaire_question_id,
                                questionnaire_answer_id = newAnswer.questionnaire_answer_id,
                                questionnaire_id = question.questionnaire_id,
                                is_random_question = false,
                                store_id = dto.team_id,
                                person_id = personID,

                                create_date = DateTime.Now,
                                create_user = personID,

                                answer_type_id = question.question_type,
                                last_update = DateTime.Now,
                                last_user = personID,
                                confirmed = answered,
                                answered = answered,
                                Details = new List<QuestionnaireQuestionAnswerValue>()
                            });
                        }

                        // The reassignment keeps the generated ids that the value rows and
                        // attachments refer to.
                        answers = tx.Insert(answers);


                        // Next we need to insert the right question answer values
                        foreach (var answer in answers) {
                            // The matching client entry can be null for unanswered questions; the
                            // branches below handle that case.
                            MobileEvaluationAnswersDTO mobileAnswer = dto.answers.FirstOrDefault(a => a.questionnaire_question_id == answer.questionnaire_question_id);
                            // Answer type 60 gets exactly one value row; when the question was not
                            // answered, answer_boolean is stored as null. Types other than 60, 30
                            // and 40 get no value rows.
                            if (answer.answer_type_id == 60) {
                                bool? values = mobileAnswer?.boolAnswer;
                                answer.Details.Add(new QuestionnaireQuestionAnswerValue {
                                    questionnaire_question_answer_id = answer.questionnaire_question_answer_id,
                                    answer_boolean = values,
                                    create_user = personID,
                                    create_date = DateTime.Now,
                                    last_user = personID,
                                    last_update = DateTime.Now,
                                    company_id = companyID
                                });
                            } else if (answer.answer_type_id == 30 || answer.answer_type_id == 40) {
                                // Types 30 and 40 get one row for every choice defined for the
                                // question, not just the selected ones.
                                var posibleChoices = choices.Where(c => c.questionnaire_question_id == answer.questionnaire_question_id);
                                foreach (var posChoice in posibleChoices) {
                                    // For a question with three choices where the client sent one
                                    // choice id, three rows are written, and only that one has
                                    // answer_selected set to true. When the question was not
                                    // answered, all rows are written with false.
                                    var isChecked = mobileAnswer != null && mobileAnswer.choices.Contains(posChoice.questionnaire_question_choice_id);
                                    answer.Details.Add(new QuestionnaireQuestionAnswerValue {
                                        questionnaire_question_answer_id = answer.questionnaire_question_answer_id,
                                        answer_selected = isChecked,
                                        create_user = personID,
                                        create_date = DateTime.Now,
                                        last_user = personID,
                                        last_update = DateTime.Now,
                                        base_value_id = posChoice.questionnaire_question_choice_id,
                                        company_id = companyID
                                    });
                                }
                            }
                        }

                        // Flattens the value rows of all answers into one list for a single
                        // insert.
                        var details = answers.SelectMany(a => a.Details).ToList();
                        tx.Insert(details);

                        // Insert the attachments
                        var attachments = new List<QuestionnaireQuestionAnswerAttachment>();
                        // Only client entries with at least one file name produce attachments.
                        foreach (var attachmentAnswer in dto.answers.Where(a => a.attachments != null && a.attachments.Count > 0)) {
                            foreach (var fileName in attachmentAnswer.attachments) {
                                // Entries whose question is not in this questionnaire have no
                                // answer row and are skipped.
                                var qqa = answers.FirstOrDefault(a => a.questionnaire_question_id == attachmentAnswer.questionnaire_question_id);
                                if (qqa != null) {
                                    attachments.Add(new QuestionnaireQuestionAnswerAttachment {
                                        questionnaire_answer_id = newAnswer.questionnaire_answer_id,
                                        questionnaire_question_answer_id = qqa.questionnaire_question_answer_id,
                                        questionnaire_question_id = attachmentAnswer.questionnaire_question_id,
                                        questionnaire_id = dto.questionnaire_id,
                                        file_type = "photo",
                                        file_name = fileName,
                                        file_size = 0,
                                        file_data = "",
                                        thumb_data = "",
                                        create_user = personID,
                                        create_date = DateTime.Now,
                                        last_user = personID,
                                        last_update = DateTime.Now,
                                        company_id = companyID
                                    });
                                }
                            }
                        }
                        // Attachments are recorded by file name only: the type is fixed to
                        // "photo", the size is 0, and the data and thumbnail are empty strings.
                        attachments = tx.Insert(attachments);






                        // A failed commit is raised like any other error and leads to the rollback
                        // path.
                        if (!tx.CommitTransaction()) {
                            throw tx.last_error;
                        }

                        // attempt to get a return value for evaluation answers
                        decimal points = 0;
                        // Scoring runs only after the commit. If it throws, the error is swallowed
                        // and points stay 0, and the already committed answer is kept and reported
                        // as a success.
                        try {
                            // The evaluation result is multiplied by 100, so a returned 0.85 is
                            // reported as 85.
                            points = (GetQuestionnaireAnswerEvaluationPoints(newAnswer.questionnaire_answer_id) * 100);
                        } catch (Exception) {
                        }

                        // A successful submission carries an empty message.
                        return new EvaluationAnswerSubmitResponse(true, points, "");
                    } catch (Exception) {
                        // The rollback runs before the exception is rethrown to the outer handler.
                        tx.RollbackTransaction();
                        throw;
                    }
                }
            } catch (Exception e) {
                // Every failure is reported with zero points and the exception message instead of
                // being thrown to the caller.
                return new EvaluationAnswerSubmitResponse(false, decimal.Zero, e.Message);
            }
        }
    }
}
