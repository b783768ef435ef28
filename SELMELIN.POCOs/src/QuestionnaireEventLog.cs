/*
 * Data holder for one questionnaire log entry: a numeric log_type, the answer and person it
 * concerns, the company, when it happened, and a free-form data string.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Questionnaire Event Log
	/// </summary>
	public class QuestionnaireEventLog
	{
		public int questionnaire_log_id {get;set;}
		public int log_type {get;set;}
		public int questionnaire_answer_id {get;set;}
        public DateTime event_timestamp { get; set; }
        public int person_id {get;set;}
		public int company_id {get;set;}
		public string data {get;set;}
	}
}
