/*
 * Holds one answer to a questionnaire relation with its detail rows and ids pending deletion, and
 * derives two results from the details by answer_type_id. UpdateStatus sets answered from whether
 * the needed values are present. IsValid checks a mandatory relation's answer against per-type
 * rules and returns a bool without assigning any field. UpdateStatus needs a non-null Details list
 * for every code except 10.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using AutoMapper;
using BTInfra.Data;
using Newtonsoft.Json;
namespace SELMELIN.POCOs
{
	
	public class ROQuestionnaireRelationAnswer : IObjectWithState
    {
		
		[Key]
		public int questionnaire_relation_answer_id
		{
			set;
			get;
		}
		public int questionnaire_answer_id
		{
			set;
			get;
		}
		public int questionnaire_relation_id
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
		public List<ROQuestionnaireRelationAnswerValue> Details { get; set; }
		[IgnoreMap]
		public List<int> DetailIDsToDelete { get; set; }
		[IgnoreMap]
		public List<string> ValidationResults { get; set; }

		public void UpdateStatus()
		{
			// Code 10 leaves answered unchanged; unlisted codes throw NotImplementedException.
			switch(this.answer_type_id)
			{
				case 20:	//ONE LINE TEXT
					answered = Details.Count(d => string.IsNullOrEmpty(d.answer_text)) == 0;
					break;

				    case 30: //MULTI CHOICE
                    case 40: //SINGLE CHOICE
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
					// Unlike the plain presence checks above, Likert and service level require at
					// least one detail, so an empty list gives false rather than true.
					answered = Details.Count > 0 && Details.Count(x => !x.answer_integer.HasValue) == 0;
					break;

				case 130: //SERVICE_LEVEL
					answered = Details.Count > 0 && Details.Count(x => !x.answer_integer.HasValue) == 0;
					break;

                case 110: //RATING_OPTIONS
                    // Rating options count as answered once any detail is selected, not by integer
                    // values.
                    answered = Details.Where(x => x.answer_selected).Count() > 0;
                    break;

				case 10:	//HTML_TEMPLATE
					break;

                default:
					throw new NotImplementedException("Question Type not valid!");
			}
		}

		public bool IsValid(QuestionnaireRelation relation)
		{
			// A null relation is invalid, and a relation that is not mandatory is valid, both
			// before Details is read.
			if (relation == null) return false;
			if (!relation.mandatory) return true;
			try
			{
				bool result = true;

				switch (this.answer_type_id)
				{
					case 20:	//ONE LINE TEXT
						// Each detail is folded in with &=, so an empty list leaves result true.
						// Example: texts "a" and "" give false.
						Details.ForEach(z => result &= !string.IsNullOrEmpty(z.answer_text));
						break;

					case 60:	//BOOLEAN
						Details.ForEach(z => result &= z.answer_boolean.HasValue);
						break;

					case 50:	//DATE
						Details.ForEach(z => result &= z.answer_date.HasValue);
						break;

					case 70:	//INTEGER
						Details.ForEach(z => result &= z.answer_integer.HasValue);
						break;

					case 40:	//SINGLE CHOICE
						// Exactly one selected detail is required, so two selections or none give
						// false; codes 110 and 120 use the same rule.
						result &= Details.Where(z => z.answer_selected).Count() == 1;
						break;

					case 30:	//MULTI CHOICE
						result &= Details.Where(z => z.answer_selected).Count() > 0;
						break;

					case 100:	//MATRIX
						result &= Details.Where(z => !z.answer_integer.HasValue).Count() == 0;
						break;

					case 80:	//DATETIME
						Details.ForEach(z => result &= z.answer_date.HasValue);
						break;

					case 90:	//TIME 
						Details.ForEach(z => result &= z.answer_integer.HasValue);
						break;

					case 110:	//RATING_OPTIONS
						result &= Details.Where(z => z.answer_selected).Count() == 1;
						break;

					case 120:	//LIKERT
						result &= Details.Where(z => z.answer_selected).Count() == 1;
						break;

					case 130:	//SERVICE_LEVEL
						result &= Details.Where(z => z.answer_selected).Count() > 0;
						break;

					case 10:	//HTML_TEMPLATE
						break;

					default:
						// Unlisted codes are reported invalid here, whereas UpdateStatus throws
						// for them.
						result = false;
						break;
				}

				return result;
			}
			catch
			{
				// Any exception, such as one from a null Details list, becomes false instead of
				// propagating.
				return false;
			}
		}

		[IgnoreMap]
		public State State
		{
			set;
			get;
		}
	}
}
