/*
 * Models a member segment. An entity holds date ranges and numeric bounds on user activity
 * (registration, comments, login, visits, comment counts) plus single status, age and country
 * values and auto activate and archive settings. A detail class adds a status label, attached
 * custom attributes, a member list and a member count. There is also a compact DTO for listings
 * and view models for custom attribute values. The two constructors copy the shared fields in both
 * directions, so a new column has to be added to the entity, the detail class and both
 * constructors. Fields that exist only on the detail class are never filled by these constructors.
 */
using BTInfra.Data;
using AutoMapper;
using System;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Magazine
{
    public class MyProductMemberSegment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        /// <summary>
        /// status is a bare int. Its text form exists only in
        /// MyProductMemberSegmentDetail.status_label, which no constructor here fills.
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// Each auto flag and its date are stored independently, and nothing in this class requires
        /// a non-null date when the flag is true.
        /// </summary>
        public bool is_auto_active { get; set; }
        public DateTime? auto_active_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public DateTime? last_calculation_date { get; set; }
        /// <summary>
        /// Each criterion is a nullable from/to pair, so either bound can be absent on its own.
        /// Nothing here checks that from is not later than to.
        /// </summary>
        public DateTime? user_registered_from { get; set; }
        public DateTime? user_registered_to { get; set; }
        public DateTime? user_last_comment_from { get; set; }
        public DateTime? user_last_comment_to { get; set; }
        public DateTime? user_last_login_from { get; set; }
        public DateTime? user_last_login_to { get; set; }
        public DateTime? user_last_visit_from { get; set; }
        public DateTime? user_last_visit_to { get; set; }
        /// <summary>
        /// The comment-count limits are separate nullable ints, so min and max can each be set
        /// without the other.
        /// </summary>
        public int? user_article_total_comment_min { get; set; }
        public int? user_article_total_comment_max { get; set; }
        public int? user_status { get; set; }
        /// <summary>
        /// Unlike the ranges above, user_age, user_country and user_status each hold a single
        /// nullable value.
        /// </summary>
        public int? user_age { get; set; }
        public int? user_country { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// AutoMapper skips State, so mapping a detail or DTO onto this entity leaves State
        /// unchanged.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public MyProductMemberSegment() { }

        /// <summary>
        /// Copies all 28 shared fields, from id through is_deleted. The detail-only members
        /// (status_label, CustomAttributes, Members, current_member_count) are dropped, and a null
        /// data throws NullReferenceException.
        /// </summary>
        public MyProductMemberSegment(MyProductMemberSegmentDetail data)
        {
            this.id = data.id;
            this.name = data.name;
            this.description = data.description;
            this.status = data.status;
            this.is_auto_active = data.is_auto_active;
            this.auto_active_date = data.auto_active_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.last_calculation_date = data.last_calculation_date;
            this.user_registered_from = data.user_registered_from;
            this.user_registered_to = data.user_registered_to;
            this.user_last_comment_from = data.user_last_comment_from;
            this.user_last_comment_to = data.user_last_comment_to;
            this.user_last_login_from = data.user_last_login_from;
            this.user_last_login_to = data.user_last_login_to;
            this.user_last_visit_from = data.user_last_visit_from;
            this.user_last_visit_to = data.user_last_visit_to;
            this.user_article_total_comment_min = data.user_article_total_comment_min;
            this.user_article_total_comment_max = data.user_article_total_comment_max;
            this.user_status = data.user_status;
            this.user_age = data.user_age;
            this.user_country = data.user_country;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    #region "DetailObject"

    public class MyProductMemberSegmentDetail
    {
        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int status { get; set; }
        /// <summary>
        /// Present only on the detail class, with no entity counterpart, so it stays null unless a
        /// caller assigns it.
        /// </summary>
        public string status_label { get; set; }
        public bool is_auto_active { get; set; }
        public DateTime? auto_active_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public DateTime? last_calculation_date { get; set; }
        public DateTime? user_registered_from { get; set; }
        public DateTime? user_registered_to { get; set; }
        public DateTime? user_last_comment_from { get; set; }
        public DateTime? user_last_comment_to { get; set; }
        public DateTime? user_last_login_from { get; set; }
        public DateTime? user_last_login_to { get; set; }
        public DateTime? user_last_visit_from { get; set; }
        public DateTime? user_last_visit_to { get; set; }
        public int? user_article_total_comment_min { get; set; }
        public int? user_article_total_comment_max { get; set; }
        public int? user_status { get; set; }
        public int? user_age { get; set; }
        public int? user_country { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// Neither list is initialized here, so both are null until a caller assigns them, and code
        /// that iterates them must check for null first.
        /// </summary>
        public List<MyProductMemberSegmentCustomAttributeVM> CustomAttributes { get; set; }
        public List<MyProductMemberSegmentMemberDetail> Members { get; set; }
        /// <summary>
        /// Set independently of Members and defaults to 0; nothing here keeps it equal to
        /// Members.Count.
        /// </summary>
        public int current_member_count { get; set; }

        public MyProductMemberSegmentDetail() { }
        /// <summary>
        /// Mirrors the entity constructor by copying the same 28 fields. status_label and both
        /// lists stay null and current_member_count stays 0, and a null data throws.
        /// </summary>
        public MyProductMemberSegmentDetail(MyProductMemberSegment data)
        {
            this.id = data.id;
            this.name = data.name;
            this.description = data.description;
            this.status = data.status;
            this.is_auto_active = data.is_auto_active;
            this.auto_active_date = data.auto_active_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.last_calculation_date = data.last_calculation_date;
            this.user_registered_from = data.user_registered_from;
            this.user_registered_to = data.user_registered_to;
            this.user_last_comment_from = data.user_last_comment_from;
            this.user_last_comment_to = data.user_last_comment_to;
            this.user_last_login_from = data.user_last_login_from;
            this.user_last_login_to = data.user_last_login_to;
            this.user_last_visit_from = data.user_last_visit_from;
            this.user_last_visit_to = data.user_last_visit_to;
            this.user_article_total_comment_min = data.user_article_total_comment_min;
            this.user_article_total_comment_max = data.user_article_total_comment_max;
            this.user_status = data.user_status;
            this.user_age = data.user_age;
            this.user_country = data.user_country;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    #endregion

    #region "Primitive Object"

    /// <summary>
    /// A listing shape that uses title, member_count and run dates instead of the entity's names.
    /// No constructor here maps to or from it, and its run dates are non-nullable while the
    /// entity's auto dates are nullable.
    /// </summary>
    public class MyProductMemberSegmentDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public int member_count { get; set; }
        public DateTime create_date { get; set; }
        public DateTime start_run_date { get; set; }
        public DateTime end_run_date { get; set; }
        public int status { get; set; }
    }

    #endregion

    /// <summary>
    /// Groups one custom attribute parameter with its list values. items is null until assigned.
    /// </summary>
    public class MyProductMemberSegmentCustomAttributeVM
    {
        public int param_id { get; set; }
        public string param_name { get; set; }
        public int master_list_id { get; set; }
        public int custom_field_setting_id { get; set; }
        public List<MyProductMemberSegmentCustomAttributeListValue> items { get; set; }
    }

    /// <summary>
    /// One list value under a custom attribute. It repeats master_list_id and
    /// custom_field_setting_id from its parent view model and carries its own is_deleted flag.
    /// </summary>
    public class MyProductMemberSegmentCustomAttributeListValue
    {
        public int id { get; set; }
        public int attribute_id { get; set; }
        public string attribute_title { get; set; }
        public int master_list_id { get; set; }
        public int custom_field_setting_id { get; set; }
        public bool is_deleted { get; set; }
    }

}
