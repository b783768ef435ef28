/*
 * Builds a read-only evaluation view of one submitted questionnaire answer for a company, and
 * saves a comment on a single question answer. The main method loads the questionnaire, the answer
 * header, sections, questions, choices, answers, answer values, attachments, relations and
 * relation answers and values. Each load goes through its own query method, and each opens its own
 * SQLExecute connection. The main method then links these lists into a tree in memory by matching
 * id fields. Sections get only questions that have an answer row, relations get their answer if
 * one exists, and single-user relation values are turned into person labels. Failures are logged
 * and turned into a null view model, or into false for the comment update.
 */
using SELMELIN.POCOs;
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
	public partial class QuestionnaireManager
    {
        /// <summary>
        /// Returns null if any step throws, including when no answer row matches the id and
        /// company, because the questionnaire id lookup uses First.
        /// </summary>
        public QuestionnaireAnswerEvaluationVM GetQuestionnaireAnswerEvaluationVM(int questAnswerID, int companyID)
        {
            try {
                // The questionnaire id comes from the answer row, so every later query keyed by
                // questionnaire is limited to the questionnaire this answer was given for.
                int _questID = GetQuestionnaireIDByQuestAnswerID(questAnswerID,companyID);
                QuestionnaireAE _quest = GetQuestionnaireAE(_questID, companyID);
                QuestionnaireAnswerAE _questAnswer = GetQuestionnaireAnswerAE(questAnswerID, companyID);
                List<QuestionnaireSectionAE> _sections = GetQuestionnaireAESections(_questID,companyID);
                List<QuestionnaireQuestionAnswerAttachmentAE> relatedAttachments = GetQuestionnaireAEAttachments(questAnswerID,companyID);
                // Questions and choices are already limited in SQL to those with an answer row in
                // this submission, so the in-memory filtering below works on a reduced set.
                List<QuestionnaireQuestionAE> Questions = GetQuestionnaireAEQuestions(_questID,questAnswerID,companyID);
                List<QuestionnaireQuestionChoiceAE> Choices = GetQuestionnaireAEQuestionChoices(_questID, questAnswerID, companyID);
                List<QuestionnaireQuestionAnswerAE> Answers = GetQuestionnaireAEAnswers(questAnswerID,companyID);
                List<QuestionnaireQuestionAnswerValueAE> AnswerValues = GetQuestionnaireAEAnswerValues(questAnswerID, companyID);
                List<QuestionnaireRelationAE> Relations = GetQuestionnaireAERelations(_questID,companyID);
                List<QuestionnaireRelationAnswerAE> RelationsAnswers = GetQuestionnaireAERelationsAnswers(questAnswerID, companyID);
                List<QuestionnaireRelationAnswerValueAE> RelationsAnswerValues = GetQuestionnaireAERelationAnswerValues(questAnswerID, companyID);

                // A section with no matching question is left as the query mapped it; Questions is
                // assigned only to sections that have at least one question.
                _sections.ForEach(s =>
                {
                    if (Questions.Any(q => q.questionnaire_section_id == s.questionnaire_section_id))
                    {
                        // A question is kept only if its id appears among the answer rows, and the
                        // kept questions are ordered by order_no. For example, if section 2 holds
                        // questions 5 and 7 and only 7 has an answer row, the section ends up with
                        // just question 7.
                        s.Questions = Questions.FindAll(q => q.questionnaire_section_id == s.questionnaire_section_id && Answers.Select(ra => ra.questionnaire_question_id).Contains(q.questionnaire_question_id)).OrderBy(q => q.order_no).ToList();
                        s.Questions.ForEach(q =>
                        {
                            // First cannot miss here because the filter above kept only questions
                            // with an answer row; if several rows share a question id, the first
                            // in query order is used.
                            q.Answer = Answers.First(a => a.questionnaire_question_id == q.questionnaire_question_id);
                            q.Choices = Choices.FindAll(ch => ch.questionnaire_question_id == q.questionnaire_question_id);
                            // Answer values and attachments are matched on the question answer id,
                            // not on the question id.
                            q.Answer.AnswerValues = AnswerValues.FindAll(av => av.questionnaire_question_answer_id == q.Answer.questionnaire_question_answer_id);
                            q.Answer.Attachments = relatedAttachments.FindAll(at => at.questionnaire_question_answer_id == q.Answer.questionnaire_question_answer_id);
                        });

                    }
                });
                // Sections are ordered by order_no as a flat list; parent_section_id is loaded but
                // is not used to nest sections here.
                _quest.Sections = _sections.OrderBy(s => s.order_no).ToList();

                // The Count check skips the matching loop for a questionnaire that has no
                // relations.
                if (Relations != null && Relations.Count > 0)
                {
                    Relations.ForEach(r =>
                    {
                        // The relation answer's questionnaire_relation_id is matched against the
                        // relation's questionnaire_relationship_id; a relation with no answer row
                        // keeps a null Answer and gets no values.
                        r.Answer = RelationsAnswers.FirstOrDefault(a => a.questionnaire_relation_id == r.questionnaire_relationship_id);
                        if (r.Answer != null)
                            r.Answer.AnswerValues = RelationsAnswerValues.FindAll(av => av.questionnaire_relation_answer_id == r.Answer.questionnaire_relation_answer_id);
                    });
                }
                // Relations are stored in order_no order whether or not they were answered.
                _quest.Relations = Relations.OrderBy(r => r.order_no).ToList();

                // The helper is always created, so the view model carries a DropdownSelections
                // object even when there is nothing to resolve.
                DropdownSelectionsHelper vmHelper = new DropdownSelectionsHelper();
                // Runs only when at least one relation is of the single-user type and at least one
                // relation answer value was loaded.
                if (Relations.Any(r => r.question_type == (int)QuestionType.SingleUser) && RelationsAnswerValues.Count > 0)
                {
                    // The relation ids of single-user type are collected first, then mapped to
                    // their answer ids, so that only those values are looked up as persons.
                    var userRelations = Relations.Where(r => r.question_type == (int)QuestionType.SingleUser).Select(r => r.questionnaire_relationship_id).ToList();
                    var userRelationAnswers = RelationsAnswers.FindAll(ra=> userRelations.Contains(ra.questionnaire_relation_id)).Select(r => r.questionnaire_relation_answer_id).ToList();
                    // One connection is shared by all per-value person lookups in the loop below.
                    using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        RelationsAnswerValues.FindAll(rav => userRelationAnswers.Contains(rav.questionnaire_relation_answer_id)).ForEach(rrav =>
                        {
                            // base_value_id is used as a person id, and the label is built as
                            // "employee_code - last_name first_name". For example, code A1, last
                            // name L and first name F give "A1 - L F". First throws when no person
                            // row matches, and that sends the whole method to the catch.
                            Generic_DropdownList chosenUser = DataContext.Query<Generic_DropdownList>(string.Format(@" select p.person_id as value, p.employee_code ||' - '|| p.last_name ||' '|| p.first_name as text from person p
												where p.person_id = {0};", rrav.base_value_id)).First();
                            // Each value adds its own entry holding a one-item list, so a relation
                            // answer with two values produces two entries with the same answer id.
                            vmHelper.relationHelper.Add(new RelationSelectedChoicesDescription() { questionnaire_relationship_answer_id = rrav.questionnaire_relation_answer_id, user_selections = new List<Generic_DropdownList> { chosenUser } });
                        });
                    }
                }

                return new QuestionnaireAnswerEvaluationVM() { Questionnaire = _quest, QuestionnaireAnswer = _questAnswer, DropdownSelections = vmHelper };
            } catch (Exception ex)
			{
                // Only the exception message is logged, and the caller sees just a null result.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswerEvaluationVM", string.Empty);
                return null;
			}
		}

        public int GetQuestionnaireIDByQuestAnswerID(int questAnswerID, int companyID)
        {
            // Reads the questionnaire id of one answer, limited to the given company.
            string SQL = string.Format($@" SELECT questionnaire_id FROM questionnaire_answer
											WHERE questionnaire_answer_id={questAnswerID} AND company_id={companyID};");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // First throws when no row matches, so callers must pass an answer id that exists
                // for the company.
                return DataContext.Query<int>(SQL).First();
            }
        }

        public QuestionnaireAE GetQuestionnaireAE(int questionnaireID, int companyID)
        {
            // Loads the questionnaire header row for the company.
            string SQL = string.Format($@"SELECT questionnaire_id, title, custom_thanks_message, company_id, end_date FROM questionnaire WHERE questionnaire_id = {questionnaireID} AND company_id = {companyID};
			");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // First throws when the questionnaire is not found, unlike the answer header query
                // below.
                return DataContext.Query<QuestionnaireAE>(SQL).First();
            }
        }

        public QuestionnaireAnswerAE GetQuestionnaireAnswerAE(int questAnswerID, int companyID)
        {
            // Loads the answer header: store, rating, comments and the finished and revision
            // flags.
            string SQL = string.Format($@"SELECT questionnaire_answer_id,store_id,rating,comments,finished,allow_revision, comments
											FROM questionnaire_answer
											WHERE questionnaire_answer_id = {questAnswerID} AND company_id={companyID};");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // FirstOrDefault returns null when no row matches, and the main method passes that
                // null on as QuestionnaireAnswer.
                return DataContext.Query<QuestionnaireAnswerAE>(SQL).FirstOrDefault();
            }
        }

        public List<QuestionnaireSectionAE> GetQuestionnaireAESections(int questionnaireID, int companyID)
        {
            // Loads all sections of the questionnaire, including ones with no answered questions;
            // the main method filters them in memory.
            string SQL = string.Format($@"SELECT questionnaire_id,questionnaire_section_id,title,colour,points,order_no,parent_section_id
											FROM questionnaire_section
											WHERE questionnaire_id = {questionnaireID} AND company_id = {companyID};");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return DataContext.Query<QuestionnaireSectionAE>(SQL).ToList();
            }
        }

        public List<QuestionnaireQuestionAE> GetQuestionnaireAEQuestions(int questionnaireID, int questAnswerID, int companyID)
        {
            // The IN subquery keeps only questions that have an answer row in the given
            // submission.
            string SQL = string.Format($@"SELECT questionnaire_question_id, questionnaire_section_id, description, mandatory, hint, photo_required, extra_hint, min_required_selections, max_allowed_selections, question_type, order_no
											FROM questionnaire_question
											WHERE questionnaire_id = {questionnaireID} AND company_id = {companyID} AND questionnaire_question_id IN ( SELECT questionnaire_question_id FROM questionnaire_question_answer WHERE questionnaire_answer_id = {questAnswerID});");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return DataContext.Query<QuestionnaireQuestionAE>(SQL).ToList();
            }
        }

        public List<QuestionnaireQuestionChoiceAE> GetQuestionnaireAEQuestionChoices(int questionnaireID, int questAnswerID, int companyID)
        {
            // Choices are limited the same way as questions, so only choices of answered questions
            // are loaded.
            string SQL = string.Format($@"SELECT questionnaire_question_choice_id, questionnaire_question_id, description, score, is_disabled, order_no, is_disabled, default_selection, require_comment_on_selection
											FROM questionnaire_question_choice
											WHERE questionnaire_id = {questionnaireID} AND company_id = {companyID} AND questionnaire_question_id IN (SELECT questionnaire_question_id FROM questionnaire_question_answer WHERE questionnaire_answer_id = {questAnswerID})");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return DataContext.Query<QuestionnaireQuestionChoiceAE>(SQL).ToList();
            }
        }

        public List<QuestionnaireQuestionAnswerAE> GetQuestionnaireAEAnswers(int questAnswerID, int companyID)
        {
            // Loads one row per answered question of the submission; the main method uses these
            // rows to decide which questions to show.
            string SQL = string.Format($@" SELECT questionnaire_question_answer_id ,questionnaire_question_id , answered, points ,comments,last_update
											FROM questionnaire_question_answer
											WHERE company_id = {companyID} AND questionnaire_answer_id = {questAnswerID};
			");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return DataContext.Query<QuestionnaireQuestionAnswerAE>(SQL).ToList();
            }
        }

        public List<QuestionnaireQuestionAnswerValueAE> GetQuestionnaireAEAnswerValues(int questAnswerID, int companyID)
        {
            // The subquery gathers the question answer ids of this submission and company, then
            // loads all values linked to them.
            string SQL = string.Format($@"
						SELECT answer_detail_id,questionnaire_question_answer_id,answer_selected,value_type,base_value_id, answer_boolean
						FROM questionnaire_question_answer_value
						WHERE questionnaire_question_answer_id IN (
							SELECT questionnaire_question_answer_id
							FROM questionnaire_question_answer
							WHERE company_id = {companyID} AND questionnaire_answer_id = {questAnswerID}
						);");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return DataContext.Query<QuestionnaireQuestionAnswerValueAE>(SQL).ToList();
            }
        }

        public List<QuestionnaireRelationAE> GetQuestionnaireAERelations(int questionnaireID, int companyID)
        {
            // Loads all relations defined on the questionnaire, whether answered or not; answers
            // are attached separately.
            string SQL = string.Format($@"SELECT questionnaire_relationship_id, description, comments, question_type, mandatory, order_no, hint
											FROM questionnaire_related_question
											WHERE questionnaire_id = {questionnaireID} AND company_id = {companyID};");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return DataContext.Query<QuestionnaireRelationAE>(SQL).ToList();
            }
        }

        public List<QuestionnaireRelationAnswerAE> GetQuestionnaireAERelationsAnswers(int questAnswerID, int companyID)
        {
            // Loads the relation answers given in this submission, keyed by
            // questionnaire_relation_id for matching in the main method.
            string SQL = string.Format($@"SELECT questionnaire_relation_answer_id, questionnaire_answer_id, questionnaire_relation_id, answered, confirmed
											FROM questionnaire_related_question_answer
											WHERE questionnaire_answer_id = {questAnswerID} AND company_id = {companyID};");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return DataContext.Query<QuestionnaireRelationAnswerAE>(SQL).ToList();
            }
        }

        public List<QuestionnaireRelationAnswerValueAE> GetQuestionnaireAERelationAnswerValues(int questAnswerID, int companyID)
        {
            // Loads relation answer values through the relation answers of this submission;
            // base_value_id is later read as a person id for single-user relations.
            string SQL = string.Format($@"
						SELECT answer_detail_id, questionnaire_relation_answer_id, answer_selected, base_value_id
						FROM questionnaire_related_question_answer_value
						WHERE questionnaire_relation_answer_id IN (
							SELECT questionnaire_relation_answer_id
							FROM questionnaire_related_question_answer
							WHERE questionnaire_answer_id = {questAnswerID} AND company_id = {companyID});");
            using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return DataContext.Query<QuestionnaireRelationAnswerValueAE>(SQL).ToList();
            }
        }


		/// <summary>
		/// Returns false for null data, a question answer id below 1, a null comment, or an
		/// exception. Returns true once the update has run, even if no row matched the id and
		/// company.
		/// </summary>
		public bool SubmitAnswerComment(QuestionAnswerComment data, int personID, int companyID)
		{
			try
			{
				if(data == null || data.questionnaire_question_answer_id < 1 || data.user_comment == null)
				{
					return false;
				}

				// Single quotes in the comment are doubled so the text stays inside the SQL string
				// literal. last_update takes the database's now() and last_user takes the caller's
				// person id.
				string SQL = string.Format($@"UPDATE questionnaire_question_answer
											SET comments='{data.user_comment.Replace("'", "''")}',
											   last_update=now(),
											   last_user={personID}
											WHERE questionnaire_question_answer_id = {data.questionnaire_question_answer_id} AND company_id = {companyID};");

				using (var DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					DataContext.NonQuery(SQL);
				}

				return true;                
            }
			catch(Exception ex)
            {
				// The failure is logged, and the caller only sees false.
				ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SubmitAnswerComment", string.Empty);
				return false;
			}
		}

    }
}
