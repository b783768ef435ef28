/*
 * Holds one answer to a single questionnaire question, with its detail values, attachments and
 * lists of ids pending deletion, and computes two results from the details. CalculateAnswerPoints
 * reads the question's type, choices and points and writes points. UpdateStatus reads
 * answer_type_id and writes answered. UpdateStatus needs a non-null Details list for every code
 * except 10, while CalculateAnswerPoints checks Details for null. Properties marked [IgnoreMap]
 * are left out of AutoMapper mappings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using AutoMapper;
using BTInfra.Data;
namespace SELMELIN.POCOs
{
	
	public class ROQuestionnaireQuestionAnswer : IObjectWithState
    {
	
		
		[Key]
		public int questionnaire_question_answer_id
		{
			set;
			get;
		}
		public int questionnaire_answer_id
		{
			set;
			get;
		}
		public int questionnaire_question_id
		{
			set;
			get;
		}
		public int questionnaire_id
		{
			set;
			get;
		}
		public int store_id
		{
			set;
			get;
		}
		public int person_id
		{
			set;
			get;
		}
		public int answer_type_id
		{
			set;
			get;
		}
		public bool answered
		{
			set;
			get;
		}
		public bool confirmed
		{
			set;
			get;
		}
		public string comments
		{
			set;
			get;
		}
		public int completion_time
		{
			set;
			get;
		}
		public bool is_random_question
		{
			set;
			get;
		}
		public decimal points
		{
			set;
			get;
		}
		public int create_user
		{
			set;
			get;
		}
		public System.DateTime create_date
		{
			set;
			get;
		}
		public int last_user
		{
			set;
			get;
		}
		public System.DateTime last_update
		{
			set;
			get;
		}
		public int company_id
		{
			set;
			get;
		}

		[IgnoreMap]
		public int AttachmentCount { get; set; }

		[IgnoreMap]
		public bool photo_uploaded { get; set; }

		[IgnoreMap]
		public List<QuestionnaireQuestionAnswerAttachment> Attachments { get; set; }

		/// <summary>
		/// Detail rows holding selections, booleans and typed values; both calculation methods read
		/// them.
		/// </summary>
		[IgnoreMap]
		public List<ROQuestionnaireQuestionAnswerValue> Details { get; set; }

		[IgnoreMap]
		public List<int> DetailIDsToDelete { get; set; }

		[IgnoreMap]
		public List<int> AttachmentIdsToDelete { get; set; }

		[IgnoreMap]
		public bool validated { get; set; }

		[IgnoreMap]
		public string answer_number { get; set; }

		[IgnoreMap]
		public int section_number { get; set; }

		[IgnoreMap]
		public bool IsValid { get; set; }

		
		public bool IsValidAnswer(QuestionnaireQuestion question)
		{
			return true;
		}

		public void CalculateAnswerPoints(QuestionnaireQuestion question)
		{
			// Reset first so a null question, an unhandled type or an unmet guard leaves 0 rather
			// than a stale score.
			points = 0;

			if (question != null)
			{
				switch (question.question_type)
				{
					case (int)QuestionType.MultipleMany:	//MULTIPLE CHOICE
						if (question.Choices != null && question.Choices.Count > 0 && Details != null)
						{
							var choices = Details.FindAll(d => d.answer_selected).Select(d => d.base_value_id).ToList();
							decimal score_accumulated = 0;

							foreach (var choice_id in choices)
							{
								var choice = question.Choices.FirstOrDefault(c => c.questionnaire_question_choice_id == choice_id);
								if (choice != null) score_accumulated += choice.score;
							}

							// Choice scores are summed as percentages and capped at 100. Example:
							// question.points 10 with selected scores 60 and 70 sums to 130,
							// capped to 100, so points = 10 * 100 / 100 = 10; with only 60, points
							// = 6. Selected ids with no matching choice add nothing.
							if (score_accumulated > 100) score_accumulated = 100;
							points = question.points * score_accumulated / 100;
						}
						break;
					case (int)QuestionType.MultipleSingle:	//SINGLE CHOICE
						if (Details != null && Details.Count > 0 && Details.Count(d => d.answer_selected) > 0 && question.Choices != null && question.Choices.Count > 0)
						{
							// Only the first selected detail counts, and an id of 0 or below
							// leaves points at 0. Example: question.points 10 and a choice score
							// of 40 give 10 * 40 / 100 = 4.
							var selected_choice_id = Details.First(d => d.answer_selected).base_value_id;
							if (selected_choice_id > 0)
							{
								var choice = question.Choices.FirstOrDefault(c => c.questionnaire_question_choice_id == selected_choice_id);
								points = choice != null ? (question.points * choice.score / 100) : 0;
							}
						}
						break;
					case (int)QuestionType.Boolean:	//BOOLEAN
						if (Details != null && Details.Count(d => d.answer_boolean.HasValue) > 0)
						{
							// Uses the first detail that has a boolean value; a match with
							// correct_answer earns all of question.points, a mismatch earns 0.
							bool? answer_boolean = Details.First(x => x.answer_boolean.HasValue).answer_boolean;
							bool correct_answer = question.correct_answer;
							points = (answer_boolean == correct_answer) ? question.points : 0;
						}
						break;
					default:
						points = 0;
						break;
				}
			}
		}

		public void UpdateStatus()
		{
			// Switches on numeric answer_type_id codes, not the QuestionType enum used for points.
			// For the codes that require every detail to hold a value, an empty Details list
			// counts as answered because no detail is missing. Code 10 leaves answered unchanged,
			// and an unlisted code throws NotImplementedException.
			switch (this.answer_type_id)
			{
				case 20:	//ONE LINE Text/Number or SINGLE PARAGRAPH
					answered = Details.Count(d => string.IsNullOrEmpty(d.answer_text)) == 0;
					break;

				case 30:    //MULTI CHOICE
				case 40:    //SINGLE CHOICE
					// Answered once any detail is selected; an empty list gives false.
					answered = Details.Where(x => x.answer_selected).Count() > 0;
					break;

				case 50:	//DATE
					answered = Details.Count(d => !d.answer_date.HasValue) == 0;
					break;

				case 60:	//BOOLEAN
					answered = Details.Count(d => !d.answer_boolean.HasValue) == 0;
					break;

				case 70:	//INTEGER
					answered = Details.Count(d => !d.answer_integer.HasValue) == 0;
					break;

				case 80:	//DATETIME
					answered = Details.Count(d => !d.answer_date.HasValue) == 0;
					break;

				case 90:	//TIME 
					answered = Details.Count(d => !d.answer_integer.HasValue) == 0;
					break;

				case 100:	//MATRIX
					answered = Details.Count(x => !x.answer_integer.HasValue) == 0;
					break;

				case 120:	//LIKERT
					answered = Details.Count(x => !x.answer_integer.HasValue) == 0;
					break;

				case 130: //SERVICE_LEVEL
					answered = Details.Count(x => !x.answer_integer.HasValue) == 0;
					break;

                    case 110:	//RATING_OPTIONS
                        answered = Details.Count(x => !x.answer_integer.HasValue) == 0;
					break;

				case 140:	//RANKING
					answered = true;
					
					// Groups details by sub_value_id, and each group needs at least one selected
					// row. Example: sub_value_id 1 with a selected row and sub_value_id 2 with
					// none gives false. An empty list gives true.
					foreach (var add in Details.ToLookup(det=>det.sub_value_id, det => det.answer_selected))
					{
						if (add.Count(v => v) == 0)
						{
							answered = false;
							break;	//...Getting out of the loop!
						}
					}
					break;

				case 10:	//HTML_TEMPLATE
					break;

                default:
					throw new NotImplementedException("Question Type not valid!");
			}
		}
		#region IObjectWithState Members

		public State State
		{
			set;
			get;
		}

		#endregion
	}
}
