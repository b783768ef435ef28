/*
 * Carries the same fields as Temp_CATQuestionChoice, except the Questions list, as a plain class.
 * It keeps a State property excluded from mapping but does not implement IObjectWithState.
 * Constructors copy values in each direction.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using SELMELIN.POCOs.Knockout;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.CAT
{
    public class Temp_CATQuestionChoiceDetail
    {
		public string description { get; set; }
		public string comment { get; set; }
		public int? default_point { get; set; }
		public bool correct_flag { get; set; }
		public int question_id { get; set; }
		public int? choice_id { get; set; }
		public int que_flag { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }
		public string que_description { get; set; }
		public int que_type { get; set; }
		public int type { get; set; }
		[IgnoreMap]
		public State State { get; set; }

        /// <summary>
        /// Copies the same fields as the reverse constructor. Neither direction assigns que_flag,
        /// so a round trip through the two classes leaves que_flag at 0. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public Temp_CATQuestionChoiceDetail(Temp_CATQuestionChoice data)
        {
            description = data.description;
            comment = data.comment;
            default_point = data.default_point;
            correct_flag = data.correct_flag;
            question_id = data.question_id;
            choice_id = data.choice_id;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            que_description = data.que_description;
            que_type = data.que_type;
            type = data.type;
        }
        public Temp_CATQuestionChoiceDetail()
        {
        }
    }
}
