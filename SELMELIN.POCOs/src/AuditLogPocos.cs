/*
 * Two flat records: one pairs a rule id with a questionnaire question id, the other pairs a
 * question answer id with the user's comment text.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Knockout;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
	public class PointSystemRuleQuestionsZeroSections
	{
		public int rule_id { get; set; }
		public int questionnaire_question_id { get; set; }
	}

	public class QuestionAnswerComment
	{
		public int questionnaire_question_answer_id { get; set; }
		public string user_comment { get; set; }
	}
}
