/*
 * Holds one person's attempt at a CAT setting, with decimal scores and int answer counts, in two
 * shapes. CATAnswer implements IObjectWithState, and CATAnswerDetail has the same data fields
 * without State. The two constructors copy each field across unchanged, and State keeps its
 * default. Nothing here computes or checks the totals: total_score, total_score_virtual, max_score
 * and the three counts are stored as given. No rule ties total_question_answered to the correct
 * and incorrect counts.
 */
namespace SELMELIN.POCOs.CAT
{
    using BTInfra.Data;
    using SELMELIN.POCOs.Helpers;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Web;
    using AutoMapper;

    public class CATAnswer : IObjectWithState
    {
        /// <summary>
        /// This uses PrimaryKey from SELMELIN.POCOs.Helpers, not the DataAnnotations Key attribute
        /// used by the other CAT entities.
        /// </summary>
        [PrimaryKey]
        public int id { get; set; }

        /// <summary>
        /// person_id and cat_setting_id are plain ints. No navigation property or check links them
        /// to other rows here.
        /// </summary>
        public int person_id { get; set; }

        public int cat_setting_id { get; set; }

        /// <summary>
        /// Both dates default to DateTime.MinValue when unset. Nothing here requires end_datetime
        /// to come after start_datetime.
        /// </summary>
        public DateTime start_datetime { get; set; }

        public DateTime end_datetime { get; set; }

        /// <summary>
        /// The scores are decimal here, while CATAnswerDetails in this namespace keeps score and
        /// total_score as int. Moving a value from here to there needs an explicit conversion that
        /// drops any fraction.
        /// </summary>
        public decimal total_score { get; set; }

        public decimal total_score_virtual { get; set; }

        public decimal max_score { get; set; }

        public int total_correct_answer { get; set; }

        public int total_incorrect_answer { get; set; }

        public int total_question_answered { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        /// <summary>
        /// Both constructors copy completion_status unchanged. No values are defined for it in this
        /// file.
        /// </summary>
        public int completion_status { get; set; }

        public bool is_deleted { get; set; }

        /// <summary>
        /// AutoMapper skips State because of the IgnoreMap attribute. CATAnswerDetail has no State
        /// member.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Leaves all fields at their defaults: the dates are DateTime.MinValue and the scores and
        /// counts are 0.
        /// </summary>
        public CATAnswer()
        {}
        /// <summary>
        /// Copies every data field of the detail. State is not assigned.
        /// </summary>
        public CATAnswer(CATAnswerDetail model)
        {
            this.id = model.id;
            this.person_id = model.person_id;
            this.cat_setting_id = model.cat_setting_id;
            this.start_datetime = model.start_datetime;
            this.end_datetime = model.end_datetime;
            this.total_score = model.total_score;
            this.total_score_virtual = model.total_score_virtual;
            this.max_score = model.max_score;
            this.total_correct_answer = model.total_correct_answer;
            this.total_incorrect_answer = model.total_incorrect_answer;
            this.total_question_answered = model.total_question_answered;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
            this.completion_status = model.completion_status;
        }
    }

    /// <summary>
    /// Mirrors CATAnswer without the PrimaryKey attribute and without State.
    /// </summary>
    public class CATAnswerDetail
    {
        public int id { get; set; }

        public int person_id { get; set; }

        public int cat_setting_id { get; set; }

        public DateTime start_datetime { get; set; }

        public DateTime end_datetime { get; set; }

        public decimal total_score { get; set; }

        public decimal total_score_virtual { get; set; }

        public decimal max_score { get; set; }

        public int total_correct_answer { get; set; }

        public int total_incorrect_answer { get; set; }

        public int total_question_answered { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public int completion_status { get; set; }

        public CATAnswerDetail()
        { }

        /// <summary>
        /// Copies every data field back. CATAnswer's State has no counterpart here and is dropped.
        /// </summary>
        public CATAnswerDetail(CATAnswer model)
        {
            this.id = model.id;
            this.person_id = model.person_id;
            this.cat_setting_id = model.cat_setting_id;
            this.start_datetime = model.start_datetime;
            this.end_datetime = model.end_datetime;
            this.total_score = model.total_score;
            this.total_score_virtual = model.total_score_virtual;
            this.max_score = model.max_score;
            this.total_correct_answer = model.total_correct_answer;
            this.total_incorrect_answer = model.total_incorrect_answer;
            this.total_question_answered = model.total_question_answered;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
            this.completion_status = model.completion_status;
        }
    }
}
