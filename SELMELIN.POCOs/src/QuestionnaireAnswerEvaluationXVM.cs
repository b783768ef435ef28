/*
 * Tree of view-model objects for evaluating one questionnaire answer. A questionnaire holds
 * sections, and each section holds questions with their choices and at most one answer, with that
 * answer's values and attachments hanging below it. Relation entries form a parallel branch with
 * their own answer and values. Children repeat their parent's id (questionnaire_id,
 * questionnaire_section_id, questionnaire_question_answer_id and so on), so each node can be
 * matched to its parent by id. The answer header, QuestionnaireAnswerAE, sits beside the tree, and
 * DropdownSelectionsHelper carries the chosen dropdown items per relation answer.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data.Extenders;

namespace SELMELIN.POCOs
{
	#region Main ViewModel elements

	public class QuestionnaireAE
	{
		public int questionnaire_id { get; set; }
		public string title { get; set; }
		public string custom_thanks_message { get; set; }
		public DateTime end_date { get; set; }

		/// <summary>
		/// Sections and Relations have no initializer, so they are null until filled.
		/// </summary>
		public List<QuestionnaireSectionAE> Sections { get; set; }

		public List<QuestionnaireRelationAE> Relations { get; set; }
	}

	public class QuestionnaireSectionAE
	{
		public int questionnaire_id { get; set; }
		public int questionnaire_section_id { get; set; }
		public string title { get; set; }
		public string colour { get; set; }
		public decimal points { get; set; }
		public int order_no { get; set; }
		public int parent_section_id { get; set; }

		public List<QuestionnaireQuestionAE> Questions { get; set; }
	}

	public class QuestionnaireQuestionAE
	{
		public int questionnaire_question_id { get; set; }
		public int questionnaire_section_id { get; set; }
		public string description { get; set; }
		public bool mandatory { get; set; }
		public string hint { get; set; }
		public bool photo_required { get; set; }
		public string extra_hint { get; set; }
		/// <summary>
		/// These are bounds on how many choices may be picked; nothing in this class enforces them.
		/// </summary>
		public int min_required_selections { get; set; }
		public int max_allowed_selections { get; set; }
		public int question_type { get; set; }
		public int order_no { get; set; }

		public List<QuestionnaireQuestionChoiceAE> Choices { get; set; }

		/// <summary>
		/// A single answer object, null until one is attached.
		/// </summary>
		public QuestionnaireQuestionAnswerAE Answer { get; set; }
	}

	public class QuestionnaireQuestionChoiceAE
	{
		public int questionnaire_question_choice_id { get; set; }
		public int questionnaire_question_id { get; set; }
		public string description { get; set; }
		public decimal score { get; set; }
		public int order_no { get; set; }
		public bool is_disabled { get; set; }
		public bool default_selection { get; set; }
		public bool require_comment_on_selection { get; set; }
	}

	public class QuestionnaireQuestionAnswerAttachmentAE
	{
		public int questionnaire_question_answer_id { get; set; }
		public int questionnaire_question_answer_attachment_id { get; set; }
		public string file_name { get; set; }
	}

	public class QuestionnaireQuestionAnswerAE
	{
		public int questionnaire_question_answer_id { get; set; }
		public int questionnaire_question_id { get; set; }
		public bool answered { get; set; }
		public decimal points { get; set; }
		public string comments { get; set; }
		public DateTime last_update { get; set; }

		/// <summary>
		/// Both lists start null; Attachments holds file names linked to this answer through
		/// questionnaire_question_answer_id.
		/// </summary>
		public List<QuestionnaireQuestionAnswerValueAE> AnswerValues { get; set; }
		public List<QuestionnaireQuestionAnswerAttachmentAE> Attachments { get; set; }
	}

	public class QuestionnaireQuestionAnswerValueAE
	{
		public int answer_detail_id { get; set; }
		public int questionnaire_question_answer_id { get; set; }
		public bool answer_selected { get; set; }
		/// <summary>
		/// Nullable, so an unset boolean answer can be told apart from false.
		/// </summary>
		public bool? answer_boolean { get; set; }
		public int value_type { get; set; }
		public int base_value_id { get; set; }
	}

	public class QuestionnaireAnswerAE
	{
		public int questionnaire_answer_id { get; set; }
		public int store_id { get; set; }
		public int rating { get; set; }
		public string comments { get; set; }
		public bool finished { get; set; }
		public bool allow_revision { get; set; }
	}

	public class QuestionnaireRelationAE
	{
		public int questionnaire_relationship_id { get; set; }
		public string description { get; set; }
		public string comments { get; set; }
		public int question_type { get; set; }
		public bool mandatory { get; set; }
		public int order_no { get; set; }
		public string hint { get; set; }

		/// <summary>
		/// One answer per relation entry, mirroring QuestionnaireQuestionAE.Answer.
		/// </summary>
		public QuestionnaireRelationAnswerAE Answer { get; set; }
	}

	public class QuestionnaireRelationAnswerAE
	{
		public int questionnaire_relation_answer_id { get; set; }
		public int questionnaire_answer_id { get; set; }
		public int questionnaire_relation_id { get; set; }
		public bool answered { get; set; }
		public bool confirmed { get; set; }

		public List<QuestionnaireRelationAnswerValueAE> AnswerValues { get; set; }
	}

	public class QuestionnaireRelationAnswerValueAE
	{
		public int answer_detail_id { get; set; }
		public int questionnaire_relation_answer_id { get; set; }
		public bool answer_selected { get; set; }
		public int base_value_id { get; set; }
	}

	//Generic Class for All Dropdowns to return
	public class DropdownSelectionsHelper
	{
		public List<RelationSelectedChoicesDescription> relationHelper { get; set; }

		/// <summary>
		/// Starts relationHelper as an empty list, so callers can add to it without a null check.
		/// </summary>
		public DropdownSelectionsHelper()
		{
			relationHelper = new List<RelationSelectedChoicesDescription>();
		}
	}

	/// <summary>
	/// Ties one relation answer id to the dropdown items picked for it.
	/// </summary>
	public class RelationSelectedChoicesDescription
	{
		public int questionnaire_relationship_answer_id { get; set; }
		public List<Generic_DropdownList> user_selections { get; set; }
	}

	#endregion Main ViewModel elements
}
