/*
 * Saves and scores evaluation questionnaire answers in the database. SubmitEvaluationAnswer
 * rewrites the selected values of one questionnaire answer, confirms the question answers that now
 * hold a value, recounts confirmed and finished on the answer row and marks sent report logs as
 * edited. It then calls GetQuestionnaireAnswerEvaluationPoints, which stores per-question and
 * total points and rebuilds the report rows. AutoSaveEvaluationAnswer writes a single choice or
 * boolean as the user changes it, and SubmitAnswerAttachment stores an attachment info line with
 * ids copied from its parent question answer. Most methods open a fresh SQLExecute per call and,
 * on an exception, log it through ErrorHandler and return null, -1 or false;
 * GetQuestionnaireAnswerEvaluationPoints lets exceptions through to its caller.
 */
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Dapper;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        public EvaluationAnswerSubmitResponse SubmitEvaluationAnswer(EvaluationQuestionnaireAnswer data, int personID, int companyID)
        {
            try
            {
                // The joined ids become the SQL IN list; for example choices 4 and 9 give "4,9".
                // An empty collection gives an empty string, which is why the select step below is
                // skipped. A null collection makes string.Join throw, which lands in the outer
                // catch and returns a failed response.
                var choicesStr = string.Join(",", data.selectedChoices);
                /********** reset all questionnaire_question_answer_value belonging to the answer **********/
                var execStringSetAllDefault = string.Format(@" UPDATE questionnaire_question_answer_value
									SET answer_selected=false, last_update=now(), last_user={1}
									WHERE questionnaire_question_answer_id in (
										SELECT questionnaire_question_answer_id
										FROM questionnaire_question_answer
										WHERE questionnaire_answer_id = {0}
									);", data.questionnaire_answer_id, personID);
                /********** set selected all questionnaire_question_answer_value belonging to the answer ( only for choices ) **********/
                var execStringSetAllSelected = string.Format(@" UPDATE questionnaire_question_answer_value
											 SET answer_selected=true, last_update=now(), last_user={1}
											 WHERE  questionnaire_question_answer_id in ( select questionnaire_question_answer_id from questionnaire_question_answer where questionnaire_answer_id = {0})
											 AND base_value_id in ({2});", data.questionnaire_answer_id, personID, choicesStr);
                /*************** Confirm Questions Exec By questionnaire_answer_id   **********/
                if (string.IsNullOrEmpty(data.answer_comments))
                {
                    // A null comment is turned into an empty string so the answer's comments
                    // column is written as '' rather than the text null.
                    data.answer_comments = "";
                }
                else
                {
                    // Single quotes are doubled because the comment is placed inside a quoted SQL
                    // string literal in the update statement below; an unescaped quote would end
                    // the literal early.
                    data.answer_comments = data.answer_comments.Replace("'", "''");
                }
                // A question answer is confirmed when at least one of its value rows is selected
                // or has a non-null boolean. Boolean rows depend on the answer_boolean check,
                // because the reset step clears answer_selected on every row and only choice ids
                // are selected again.
                var execStringConfirmQuestions = string.Format(@"UPDATE questionnaire_question_answer
										SET answered=true,
										confirmed=true,
										last_update=now(),
										last_user={1}
										WHERE questionnaire_question_answer_id IN (
											SELECT questionnaire_question_answer_id
											FROM questionnaire_question_answer_value
											WHERE  questionnaire_question_answer_id IN (
												SELECT questionnaire_question_answer_id
												FROM questionnaire_question_answer
												WHERE questionnaire_answer_id = {0}
											)
										AND ( answer_selected=true OR answer_boolean is not null )
										)", data.questionnaire_answer_id, personID);

                /* Update our evaluation record by executing both confirmed_questions, finished, fields with a subquery*/
                var execStringUpdateData = string.Format(@"
													WITH update_helper AS (
													SELECT (SELECT count(questionnaire_question_answer_id) FROM questionnaire_question_answer WHERE questionnaire_answer_id = {0} AND confirmed=true) as confirmed_questions,
															( SELECT count(questionnaire_question_answer_id) FROM questionnaire_question_answer WHERE questionnaire_answer_id = {0} AND confirmed=true ) = (SELECT count(questionnaire_question_answer_id) FROM questionnaire_question_answer WHERE questionnaire_answer_id = {0}) as finished
													)
													UPDATE questionnaire_answer
													SET comments = '{2}',
														last_update = now(),
													    confirmed_questions = ( select confirmed_questions from update_helper  ),
														finished = ( select finished from update_helper ),
														date_finished = case when (select finished from update_helper) = true then now() else null end
													WHERE questionnaire_answer_id = {0};", data.questionnaire_answer_id, personID, data.answer_comments);

                /* Update our pdf flag if a pdf was sent before, and is now required to be resent after the edit */
                var execUpdatePDFFlag = string.Format(@" UPDATE questionnaire_answer_report_custom_sent_log
															SET action='EDITED'
															WHERE questionnaire_answer_id = {0} AND action = 'SENT';", data.questionnaire_answer_id);

                // The order matters. Reset must run before select so that earlier choices are
                // cleared. Confirm needs the new selections, and the count update needs the new
                // confirmed flags. Each statement is sent as its own NonQuery on the same
                // SQLExecute.
                using (SQLExecute execute = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    execute.NonQuery(execStringSetAllDefault);
                    // An empty id list would produce "base_value_id in ()", which is not valid
                    // SQL, so the select step runs only when choices exist.
                    if (!string.IsNullOrEmpty(choicesStr))
                    {
                        execute.NonQuery(execStringSetAllSelected);
                    }
                    execute.NonQuery(execStringConfirmQuestions);
                    execute.NonQuery(execStringUpdateData);
                    execute.NonQuery(execUpdatePDFFlag);
                }
                decimal evaluationPoints = 0;
                // A scoring failure does not undo the saved answer. It is swallowed here, and the
                // response still reports success with 0 points.
                try
                {
                    // The score comes back as earned points over possible points, and multiplying
                    // by 100 gives a percentage; for example 12 of 15 gives 0.8, which becomes 80.
                    evaluationPoints = GetQuestionnaireAnswerEvaluationPoints(data.questionnaire_answer_id) * 100;
                }
                catch { }
                return new EvaluationAnswerSubmitResponse(true, evaluationPoints, "");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SubmitEvaluationAnswer", string.Empty);
                // Any failure before scoring, including the SQL updates, reports failure with 0
                // points after the message is logged.
                return new EvaluationAnswerSubmitResponse(false, 0, "");
            }
        }
        /**
         * This method saves the users answer when he chages the choices value for a question
         * */
        public bool AutoSaveEvaluationAnswer(AutoSaveEvaluationAnswerDTO data, int personID)
        {
            try
            {
                string execString = string.Empty;
                // A choice question takes exactly one selected value row. With base_value_id 7,
                // the row for 7 is set true and every other row of that question answer is set
                // false in one statement.
                if (!data.is_bool_question)
                {
                    /* we dont save comments via this method, choices only */
                    execString = string.Format(@" UPDATE questionnaire_question_answer_value
												SET last_update=now(),
												    last_user={2},
													answer_selected = CASE WHEN base_value_id={0} THEN true ELSE false END
												WHERE questionnaire_question_answer_id={1};", data.base_value_id, data.questionnaire_question_answer_id, personID);
                }
                else
                {
                    // A null answer is written as the SQL literal null. Otherwise the bool's
                    // "True" or "False" is lowercased to match SQL boolean literals.
                    string answervalue = data.answer_selected == null ? "null" : data.answer_selected.ToString().ToLower();
                    // Setting answer_selected to true here has no effect on confirmation at submit
                    // time, because the submit reset clears it; the submit step confirms boolean
                    // rows through answer_boolean instead.
                    string answerselected = "true";/* always true for booleans */
                    execString = string.Format(@" UPDATE questionnaire_question_answer_value
												 SET last_update=now(),
												    last_user={0},
													answer_boolean = {1},
													answer_selected = {2}
												 WHERE questionnaire_question_answer_id={3};", personID, answervalue, answerselected, data.questionnaire_question_answer_id);
                }

                using (SQLExecute execute = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    execute.NonQuery(execString);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:AutoSaveEvaluationAnswer", string.Empty);
                return false;
            }
        }

        /// <summary>
        /// Inserts an answer attachment (the info line), retrieves the inserted record, and return the ID of it.
        /// </summary>
        /// <param name="data"> The POCO </param>
        /// <param name="personID">The people_id of the user uploading the attachment</param>
        /// <param name="companyID">The attachment company</param>
        public int SubmitAnswerAttachment(QuestionnaireQuestionAnswerAttachment data, int personID, int companyID)
        {
            try
            {
                // The parent question answer row supplies the answer, question and questionnaire
                // ids, so the caller only needs to send questionnaire_question_answer_id.
                string execGetStringHelper = string.Format(@" SELECT questionnaire_question_answer_id,questionnaire_answer_id ,questionnaire_question_id,questionnaire_id
										FROM questionnaire_question_answer
										WHERE questionnaire_question_answer_id = {0};", data.questionnaire_question_answer_id);
                QuestionnaireQuestionAnswerAttachment tmpObject;
                using (SQLExecute execute = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    tmpObject = execute.Query<QuestionnaireQuestionAnswerAttachment>(execGetStringHelper).FirstOrDefault();
                }
                // An unknown question answer id stops the insert. The exception is caught below
                // and the method returns -1.
                if (tmpObject == null)
                {
                    throw new ApplicationException("Helper object required for this proccess. (SELMELIN.Data.QuestionnaireManager.SubmitAnswerAttachment => tmpObject is null)");
                }
                data.create_date = data.last_update = DateTime.Now;
                data.last_user = data.create_user = personID;
                data.company_id = companyID;
                data.questionnaire_answer_id = tmpObject.questionnaire_answer_id;
                data.questionnaire_question_id = tmpObject.questionnaire_question_id;
                data.questionnaire_id = tmpObject.questionnaire_id;
                // The stored row keeps only the info line; any base64 content sent in file_data is
                // cleared before the insert.
                data.file_data = string.Empty; /* set any b64 code inside the file_data field to empty string */
                using (SQLExecute execute = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The inserted object is assigned back to data, and its
                    // questionnaire_question_answer_attachment_id is the value returned.
                    data = execute.Insert<QuestionnaireQuestionAnswerAttachment>(data); //id gets filled after insert
                }
                return data.questionnaire_question_answer_attachment_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SubmitAnswerAttachment", string.Empty);
                // -1 marks failure for callers, because a successful insert returns the new row's
                // id instead.
                return -1;
            }
        }

        /**
		 *  This method fills questionnaire_question_answer_attachment_id, questionnaire_question_answer_id, file_name
		 * by looking up all the attachments for this evaluation.  It does not contain the b64 file data.
		 * **/
        public List<QuestionnaireQuestionAnswerAttachmentAE> GetQuestionnaireAEAttachments(int questAnswerID, int companyID)
        {
            try
            {
                // All attachments of every question answer under the questionnaire answer are
                // selected, without file data. No matches give an empty list, while an error gives
                // null.
                var execString = $@"	SELECT questionnaire_question_answer_id,questionnaire_question_answer_attachment_id,file_name
										FROM questionnaire_question_answer_attachment
										WHERE questionnaire_question_answer_id IN ( SELECT questionnaire_question_answer_id FROM questionnaire_question_answer WHERE questionnaire_answer_id = {questAnswerID});";
                using (var execute = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return execute.Query<QuestionnaireQuestionAnswerAttachmentAE>(execString).ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetAnswerEvaluationAttachment", string.Empty);
                return null;
            }
        }

        public List<int> GetAnswerValuesForComparison(int questAnswerID)
        {
            // The lookup is passed unchanged to the questSrv field.
            return questSrv.GetAnswerValuesForComparison(questAnswerID);
        }




        ///// NEW POINT SYSTEM /////



        public PointSystemModel GetPointSystemModel(int questionnaireAnswerID)
        {
            return new PointSystemModel();
        }

        /// <summary>
        /// Gets All the answers,choices,answer values for a questionnaire_answer_id
        /// </summary>
        public List<PointSystemQuestionAnswer> GetAnswersData(int questAnswerID)
        {
            try
            {
                // Questions, choices and value rows are all resolved through the questionnaire of
                // the given answer; the limit 1 keeps the subquery to a single id.
                string execQuestionsByEvaluation = $@"SELECT *
															FROM questionnaire_question
															WHERE questionnaire_id = ( SELECT questionnaire_id FROM questionnaire_answer WHERE questionnaire_answer_id={questAnswerID} limit 1)";

                string execChoicesByQuestEvaluation = $@" SELECT *
															FROM questionnaire_question_choice
															WHERE questionnaire_id = ( SELECT questionnaire_id FROM questionnaire_answer WHERE questionnaire_answer_id={questAnswerID} limit 1);";

                string execAnswerValuesByQuestEvaluation = $@" SELECT * FROM questionnaire_question_answer_value
															WHERE questionnaire_question_answer_id in (
																SELECT questionnaire_question_answer_id FROM questionnaire_question_answer WHERE questionnaire_answer_id = {questAnswerID});";

                using (var execute = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {

                    var srcQuests = execute.Query<QuestionnaireQuestion>(execQuestionsByEvaluation).ToList();
                    var choices = execute.Query<QuestionnaireQuestionChoice>(execChoicesByQuestEvaluation).ToList();
                    var values = execute.Query<QuestionnaireQuestionAnswerValue>(execAnswerValuesByQuestEvaluation).ToList();
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetAnswersData", questAnswerID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Gets the question groups from a questionnaire answer ID
        /// </summary>
        public List<PointSystemQuestionnaireQuestionGroup> GetQuestionGroups(int questAnswerID)
        {
            try
            {
                // If no questionnaire_answer row matches, the subquery yields null, the equality
                // matches nothing, and an empty list is returned rather than null.
                var execString = $@" SELECT *
										FROM questionnaire_question_group
										WHERE questionnaire_id =  ( SELECT questionnaire_id FROM questionnaire_answer WHERE questionnaire_answer_id={questAnswerID} LIMIT 1);";
                using (var execute = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return execute.Query<PointSystemQuestionnaireQuestionGroup>(execString).ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionGroups", questAnswerID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Gets a list of rules based on a given questionnaire_answer_id
        /// </summary>
        public List<PointSystemRule> GetRulesByQuestionnaireAnswerID(int questAnswerID)
        {
            try
            {
                // Rules are found through the answer's questionnaire in the same way as the
                // groups, so an unknown answer id also gives an empty list.
                string execString = $@" SELECT *
									FROM questionnaire_point_system_rule
									WHERE questionnaire_id = ( SELECT questionnaire_id FROM questionnaire_answer WHERE questionnaire_answer_id={questAnswerID} limit 1);";
                using (var execute = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return execute.Query<PointSystemRule>(execString).ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetRulesByQuestionnaireAnswerID", questAnswerID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Scores an evaluation answer by this version's rule: each question answer gets the points of
        /// QuestionnaireQuestionAnswer.CalculateAnswerPoints (its selected choices' scores, or its yes/no
        /// against the correct answer, over the question's points), the answer gets their sum as
        /// QuestionnaireAnswerInfo.CalculateScore adds them, and each question gets a report row with its
        /// points, the points it could earn and the answer as text. Returns the points earned over the
        /// points the scored questions (choices, yes/no) could earn, 0 when they could earn none. No
        /// group weights or point-system rule modifiers are applied: this version has no rule for them.
        /// </summary>
        public decimal GetQuestionnaireAnswerEvaluationPoints(int questAnswerID)
        {
            // There is no try block here, so lookup or database errors reach the caller;
            // SubmitEvaluationAnswer catches them and keeps 0 points.
            QuestionnaireAnswerInfo answer = GetQuestionnaireAnswerInfo(questAnswerID);
            List<QuestionnaireQuestion> questions = GetQuestionnaireQuestions(answer.QuestionnaireAnswer.questionnaire_id);
            var reportRows = new List<object>();
            decimal possiblePoints = 0;

            foreach (QuestionnaireQuestionAnswer questAnswer in answer.QuestionAnswers)
            {
                // A question answer whose question is not found still gets a report row, with 0
                // possible points and an empty representation.
                QuestionnaireQuestion question = questions.FirstOrDefault(q => q.questionnaire_question_id == questAnswer.questionnaire_question_id);
                questAnswer.CalculateAnswerPoints(question);
                // Only question types 30, 40 and 60 add to the possible total; other types
                // contribute 0 even when the question has points.
                decimal possible = question != null && (question.question_type == 30 || question.question_type == 40 || question.question_type == 60) ? question.points : 0;
                possiblePoints += possible;
                reportRows.Add(new
                {
                    questAnswerID,
                    questionID = questAnswer.questionnaire_question_id,
                    questAnswer.points,
                    possible,
                    representation = question != null && questAnswer.Details.Count > 0 ? GetQuestionAnswerString(question, questAnswer) : string.Empty
                });
            }
            // The total on QuestionnaireAnswer.points is computed from the per-question points set
            // in the loop, so this call must come after the loop.
            answer.CalculateScore();

            using (var connection = Data_Helpers.ConnectionHelpers.GetConnectionInfo().Connection)
            {
                // Dapper runs this statement once for each element of the list, binding each
                // question answer's points and questionnaire_question_answer_id properties.
                connection.Execute("UPDATE questionnaire_question_answer SET points = @points WHERE questionnaire_question_answer_id = @questionnaire_question_answer_id;", answer.QuestionAnswers);
                connection.Execute("UPDATE questionnaire_answer SET points = @points WHERE questionnaire_answer_id = @questAnswerID;", new { answer.QuestionnaireAnswer.points, questAnswerID });
                // The old report rows are deleted before the insert so that scoring the same
                // answer again replaces them instead of adding duplicates.
                connection.Execute("DELETE FROM questionnaire_answer_report_questions_info WHERE questionnaire_answer_id = @questAnswerID;", new { questAnswerID });
                // Dapper inserts one row per anonymous report object, matching its property names
                // to the parameter names.
                connection.Execute(@"INSERT INTO questionnaire_answer_report_questions_info (questionnaire_answer_id, questionnaire_question_id, user_answer_points, possible_answer_points, answer_representation)
                                        VALUES (@questAnswerID, @questionID, @points, @possible, @representation);", reportRows);
            }

            // For example, 12 earned points over possible points of 5 and 10 returns 0.8. When no
            // scored question can earn points, 0 is returned instead of dividing by zero.
            return possiblePoints > 0 ? answer.QuestionnaireAnswer.points / possiblePoints : 0;
        }
    }
}
