/*
 * Holds one answer to a questionnaire question, with its value details and attachments, and
 * derives two stored values from the details. CalculateAnswerPoints sets points from the
 * question's type, choices and correct answer, and UpdateStatus sets answered from this answer's
 * answer_type_id. Scoring keys on question.question_type while status keys on answer_type_id. Both
 * read Details: scoring skips a null list, but UpdateStatus needs it non-null.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;
using System.Linq;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Questionnaire Question Answer
	/// </summary>
	public class QuestionnaireQuestionAnswer
	{
		/// <summary>
		/// The PrimaryKey attribute marks the same key the map declares.
		/// </summary>
		[PrimaryKey]
		public int questionnaire_question_answer_id { get; set; }
		public int questionnaire_answer_id { get; set; }
		public int questionnaire_question_id { get; set; }
		public int questionnaire_id { get; set; }
		public int store_id { get; set; }
		public int person_id { get; set; }
		public int answer_type_id { get; set; }
		public bool answered { get; set; }
		public bool confirmed { get; set; }
		public string comments { get; set; }
		public int completion_time { get; set; }
		public bool is_random_question { get; set; }
		public decimal points { get; set; }
		public int create_user { get; set; }
		public DateTime create_date { get; set; }
		public int last_user { get; set; }
		public DateTime last_update { get; set; }
		public int company_id { get; set; }
		/// <summary>
		/// Attachments and Details are not loaded by the map, which ignores them; Details feeds
		/// both scoring and status.
		/// </summary>
		public List<QuestionnaireQuestionAnswerAttachment> Attachments { get; set; }
        public List<QuestionnaireQuestionAnswerValue> Details { get; set; }
        public List<int> DetailIDsToDelete { get; set; }
        public int AttachmentCount { get; set; }
		public bool photo_uploaded { get; set; }
        public List<int> AttachmentIdsToDelete { get; set; }
        public bool validated { get; set; }
        public string answer_number { get; set; }
        public int section_number { get; set; }

        public bool IsValid { get; set; }

        public bool IsValidAnswer(QuestionnaireQuestion question)
        {
            return true;
        }

        public DateTime? no_confirm_submission { get; set; }
        public DateTime? confirm_submission { get; set; }

        /// <summary>
        /// points is reset to 0 first, so a null question, a type other than 30, 40 or 60, or
        /// missing details or choices leaves no score.
        /// </summary>
        public void CalculateAnswerPoints(QuestionnaireQuestion question)
        {
            points = 0;
            if (question != null)
            {
                switch (question.question_type) {
                    // Type 30 sums the scores of each selected choice whose id matches a detail's
                    // base_value_id, skipping unmatched ids. It caps the sum at 100 and takes that
                    // percentage of question.points: scores 40 and 80 on a 10-point question give
                    // 120, capped to 100, so 10.
                    case 30:
                        if (question.Choices != null && question.Choices.Count > 0 && Details != null)
                        {
                            List<int> selected_choice_ids = Details.FindAll(d => d.answer_selected).Select(d => d.base_value_id).ToList();
                            decimal score = 0;
                            foreach (int choice_id in selected_choice_ids)
                            {
                                QuestionnaireQuestionChoice choice = question.Choices.FirstOrDefault(c => c.questionnaire_question_choice_id == choice_id);
                                if(choice != null)
                                    score += choice.score;
                            }
                            if (score > 100) score = 100;
                            points = question.points * score / 100;
                        }
                        break;
                    // Type 40 uses only the first selected detail. An id of 0 or less, or no
                    // matching choice, gives 0, while a choice scoring 50 on an 8-point question
                    // gives 4.
                    case 40:
                        if (Details != null && Details.Count > 0 && Details.Count(d => d.answer_selected) > 0 && question.Choices != null && question.Choices.Count > 0)
                        {
                            int selected_choice_id = Details.First(d => d.answer_selected).base_value_id;
                            if (selected_choice_id > 0)
                            {
                                QuestionnaireQuestionChoice choice = question.Choices.FirstOrDefault(c => c.questionnaire_question_choice_id == selected_choice_id);
                                points = choice != null ? question.points * choice.score / 100: 0;
                                
                            }
                        }
                        break;
                    // Type 60 compares the first non-null boolean detail with correct_answer and
                    // awards either all of question.points or none.
                    case 60:
                        if (Details != null && Details.Count(d => d.answer_boolean != null) > 0)
                        {
                            bool? detail_answer = Details.First(x => x.answer_boolean != null).answer_boolean;
                            bool correct_answer = question.correct_answer;

                            points = detail_answer == correct_answer ? question.points : 0;
                        }
                        break;
                    default:
                        points = 0;
                        break;
                }
                    
            }
        }

        /// <summary>
        /// Sets answered from Details according to answer_type_id. Details must not be null for any
        /// type but 10, since the LINQ calls throw on a null source. An empty list counts as
        /// answered for every type except 30 and 40.
        /// </summary>
        public void UpdateStatus()
        {
            switch (answer_type_id)
            {
                // Type 20 treats null or empty text as unanswered; unlike the client script, a
                // string of spaces counts as answered.
                case 20: answered = Details.Count(d => string.IsNullOrEmpty( d.answer_text)) == 0; break;
                case 30:
                case 40:
                    answered = Details.Where(x => x.answer_selected).Count() > 0; break;
                case 50: answered = Details.Count(d => !d.answer_date.HasValue) == 0; break;
                case 60: answered = Details.Count(d => !d.answer_boolean.HasValue) == 0; break;
                case 70: answered = Details.Count(d => !d.answer_integer.HasValue) == 0; break;
                case 80: answered = Details.Count(d => !d.answer_date.HasValue) == 0; break;
                case 90: answered = Details.Count(d => !d.answer_integer.HasValue) == 0; break;
                case 100: answered = Details.Count(x => !x.answer_integer.HasValue) == 0; break;
                case 120: answered = Details.Count(x => !x.answer_integer.HasValue) == 0; break;
                case 130: answered = Details.Count(x => !x.answer_integer.HasValue) == 0; break;
                case 110: answered = Details.Count(x => !x.answer_integer.HasValue) == 0; break;
                // Type 140 groups details by sub_value_id and needs at least one selected detail
                // in each group. With groups 1 and 2 and a selection only in 1, answered ends
                // false.
                case 140:
                    answered = true;
                    foreach (var d in Details.ToLookup(det => det.sub_value_id, det => det.answer_selected))
                    {
                        if (d.Count(v => v == true) == 0)
                        {
                            answered = false;
                            break;
                        }
                    }
                    break;
                // Type 10 leaves answered as it was.
                case 10: break;
                // Any other type throws, so each new answer type needs its own case here.
                default: throw new NotImplementedException("Question Type not valid!");
            }
        }

	}
}
