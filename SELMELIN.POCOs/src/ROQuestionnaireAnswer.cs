/*
 * Holds one answered questionnaire as flat properties, with no logic. These cover ids for the
 * questionnaire, store, person, task and poi, progress counters and status flags, and display text
 * for the store, person and user. They also cover revision and mobile fields and audit stamps.
 * State, required by IObjectWithState, is left out of AutoMapper mappings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
namespace SELMELIN.POCOs
{
	public class ROQuestionnaireAnswer : IObjectWithState
    {
	
		
		/// <summary>
		/// [Key] from DataAnnotations marks questionnaire_answer_id as the record's primary key.
		/// </summary>
		[Key]
		public int questionnaire_answer_id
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
		public int rating
		{
			set;
			get;
		}
		public string comments
		{
			set;
			get;
		}
		public System.DateTime start_date
		{
			set;
			get;
		}
		public System.DateTime end_date
		{
			set;
			get;
		}
		public int completion_time
		{
			set;
			get;
		}
		public bool paused
		{
			set;
			get;
		}
		public bool stopped
		{
			set;
			get;
		}
		public bool finished
		{
			set;
			get;
		}
		public int confirmed_questions
		{
			set;
			get;
		}
		public int total_questions
		{
			set;
			get;
		}
		public string store_descr
		{
			set;
			get;
		}
		public string person_descr
		{
			set;
			get;
		}
		public decimal points
		{
			set;
			get;
		}
		public bool require_qr_code
		{
			set;
			get;
		}
		public string user_first_name
		{
			set;
			get;
		}
		public string user_last_name
		{
			set;
			get;
		}
		public string user_employee_code
		{
			set;
			get;
		}
		/// <summary>
		/// Nullable, unlike start_date and end_date, so it can stay null where those would default
		/// to DateTime.MinValue.
		/// </summary>
		public DateTime? date_finished
		{
			set;
			get;
		}
		public int questionnaire_iteration
		{
			set;
			get;
		}
		public bool created_by_recurrence
		{
			set;
			get;
		}
		public bool created_on_demand
		{
			set;
			get;
		}
		public bool exposed_via_url
		{
			set;
			get;
		}
		public string related_entity_code
		{
			set;
			get;
		}
		public bool allow_revision
		{
			set;
			get;
		}
		public bool is_deleted
		{
			set;
			get;
		}
		public int task_id
		{
			set;
			get;
		}
		public int poi_id
		{
			set;
			get;
		}
		public int revision_for
		{
			set;
			get;
		}
		public int revision_number
		{
			set;
			get;
		}
		public int revised_by
		{
			set;
			get;
		}
		public int origin
		{
			set;
			get;
		}
		public int mobile_status
		{
			set;
			get;
		}
		public string mobile_error_message
		{
			set;
			get;
		}
		public Guid mobile_id
		{
			set;
			get;
		}
		public int person_aod_aa
		{
			set;
			get;
		}
		public int device_id
		{
			set;
			get;
		}
		public int answer_for_company_task_id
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
		/// <summary>
		/// Creation is stored as a DateTime date plus a separate TimeSpan time; last_update and
		/// last_time use the same split.
		/// </summary>
		public TimeSpan create_time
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
		public TimeSpan last_time
		{
			set;
			get;
		}
		public int company_id
		{
			set;
			get;
		}
			


		/// <summary>
		/// [IgnoreMap] makes AutoMapper skip State, so a mapping into or out of this class does not
		/// carry it.
		/// </summary>
		[IgnoreMap]
		public State State
		{
			set;
			get;
		}
	}
}
