/*
 * Holds a summary row of one person's answer to a CAT setting in two shapes, with int scores,
 * times, string durations and person names. CATAnswerDetails implements IObjectWithState.
 * CATAnswerDetails_Detail lacks both State and total_score_virtual. The constructor from the
 * detail fills total_score_virtual from score, and the reverse constructor has nowhere to put it,
 * so a round trip resets total_score_virtual to score. Every other data field is copied across
 * unchanged.
 */
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using AutoMapper;

namespace SELMELIN.POCOs.CAT
{
    public class CATAnswerDetails : IObjectWithState
    {
        [Key]
        public int id { get; set; }

        public int answer { get; set; }

        public int person_id { get; set; }

        public DateTime start_datetime { get; set; }

        public DateTime end_datetime { get; set; }

        public int score { get; set; }

        /// <summary>
        /// Not read by the reverse constructor. Its value lives only on this class.
        /// </summary>
        public int total_score_virtual { get; set; }

        public string person_name { get; set; }

        public DateTime answered_date { get; set; }

        /// <summary>
        /// answerd_duration and duration are separate strings that are copied independently.
        /// Neither is derived from start_datetime and end_datetime, and nothing keeps the two in
        /// step.
        /// </summary>
        public string answerd_duration { get; set; }

        public int cat_setting_id { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public int total_score { get; set; }

        public string username { get; set; }

        public string person_fullname { get; set; }

        public string employee_code { get; set; }

        public string duration { get; set; }

        /// <summary>
        /// AutoMapper skips State because of the IgnoreMap attribute. State is not set by the
        /// constructor below.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public CATAnswerDetails()
        { }

        public CATAnswerDetails(CATAnswerDetails_Detail data)
        {
            this.id = data.id;
            this.answer = data.answer;
            this.person_id = data.person_id;
            this.start_datetime = data.start_datetime;
            this.end_datetime = data.end_datetime;
            this.score = data.score;
            // For example, an entity with score 7 and total_score_virtual 12 becomes a detail with
            // score 7, and converting that back gives total_score_virtual 7.
            this.total_score_virtual = data.score;
            this.person_name = data.person_name;
            this.answered_date = data.answered_date;
            this.answerd_duration = data.answerd_duration;
            this.cat_setting_id = data.cat_setting_id;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.total_score = data.total_score;
            this.username = data.username;
            this.person_fullname = data.person_fullname;
            this.employee_code = data.employee_code;
            this.duration = data.duration;
        }

    }

    /// <summary>
    /// Same fields as CATAnswerDetails without State or total_score_virtual.
    /// </summary>
    public class CATAnswerDetails_Detail
    {
        public int id { get; set; }

        public int answer { get; set; }

        public int person_id { get; set; }

        public DateTime start_datetime { get; set; }

        public DateTime end_datetime { get; set; }

        public int score { get; set; }

        public string person_name { get; set; }

        public DateTime answered_date { get; set; }

        public string answerd_duration { get; set; }

        public int cat_setting_id { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public int total_score { get; set; }

        public string username { get; set; }

        public string person_fullname { get; set; }

        public string employee_code { get; set; }

        public string duration { get; set; }

        public CATAnswerDetails_Detail()
        { }

        /// <summary>
        /// Copies every field that exists on both classes. total_score_virtual and State have no
        /// counterpart here.
        /// </summary>
        public CATAnswerDetails_Detail(CATAnswerDetails data)
        {
            this.id = data.id;
            this.answer = data.answer;
            this.person_id = data.person_id;
            this.start_datetime = data.start_datetime;
            this.end_datetime = data.end_datetime;
            this.score = data.score;
            this.person_name = data.person_name;
            this.answered_date = data.answered_date;
            this.answerd_duration = data.answerd_duration;
            this.cat_setting_id = data.cat_setting_id;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.total_score = data.total_score;
            this.username = data.username;
            this.person_fullname = data.person_fullname;
            this.employee_code = data.employee_code;
            this.duration = data.duration;
        }
    }
}
