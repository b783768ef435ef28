/*
 * Two mirror-image types carry the same answer record: one has a state slot and a key attribute,
 * and the other has neither. Each has a constructor that takes the other and copies every shared
 * field one by one, so callers can convert in either direction. Three pairs of names differ
 * between the two sides and are matched by hand: Start_Date with start_date, End_Date with
 * end_date, and total_question_answered with answered. The State value exists only on the first
 * type and neither constructor copies it, so a round trip drops it.
 */
namespace SELMELIN.POCOs.CAT
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using AutoMapper;
    using DataAnnotationsExtensions;
    using BTInfra.Data;

    /// <summary>
    /// Keyed by id. The IgnoreMap attribute on State makes AutoMapper skip that property, so mapped
    /// copies leave it at its default.
    /// </summary>
    public class CATAnswers : IObjectWithState
    {
        [Key]
        public Int32 id { get; set; }

        public Int32 cat_id { get; set; }

        public Int32 cat_title { get; set; }

        public DateTime Start_Date { get; set; }

        public DateTime End_Date { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public String title { get; set; }

        public String code { get; set; }

        public String reference_code { get; set; }

        public String description { get; set; }

        public Int32 cat_group_a { get; set; }

        public Int32 cat_group_b { get; set; }

        public Int32 cat_group_c { get; set; }

        public String groupname_a { get; set; }

        public String groupname_b { get; set; }

        public String groupname_c { get; set; }

        public Int32 total_question_answered { get; set; }

        public String que_description { get; set; }

        public String choice_description { get; set; }

        public bool is_ticked { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }


        public CATAnswers() { }


        /// <summary>
        /// Copies fields straight across with no checks, and a null argument throws
        /// NullReferenceException on the first read. State is not touched, so it keeps its default
        /// after construction.
        /// </summary>
        public CATAnswers(CATAnswers_Detail data)
        {
            id = data.id;
            cat_id = data.cat_id;
            cat_title = data.cat_title;
            Start_Date = data.start_date;
            End_Date = data.end_date;
            title = data.title;
            code = data.code;
            reference_code = data.reference_code;
            description = data.description;
            cat_group_a = data.cat_group_a;
            cat_group_b = data.cat_group_b;
            cat_group_c = data.cat_group_c;
            groupname_a = data.groupname_a;
            groupname_b = data.groupname_b;
            groupname_c = data.groupname_c;
            // The name differs on this side: the source's answered count lands in
            // total_question_answered, and the reverse constructor maps it back.
            total_question_answered = data.answered;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            que_description = data.que_description;
            choice_description = data.choice_description;
            is_ticked = data.is_ticked;

        }

      
    }


    /// <summary>
    /// Holds the same fields as CATAnswers under partly lower-case names, but with no State, no key
    /// attribute and no interface, so it can be filled and passed around without any state value.
    /// </summary>
    public class CATAnswers_Detail
    {
        public Int32 id { get; set; }

        public Int32 cat_id { get; set; }

        public Int32 cat_title { get; set; }

        public DateTime start_date { get; set; }

        public DateTime end_date { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public String title { get; set; }

        public String code { get; set; }

        public String reference_code { get; set; }

        public String description { get; set; }

        public Int32 cat_group_a { get; set; }

        public Int32 cat_group_b { get; set; }

        public Int32 cat_group_c { get; set; }

        public String groupname_a { get; set; }

        public String groupname_b { get; set; }

        public String groupname_c { get; set; }

        public Int32 answered { get; set; }

        public String que_description { get; set; }

        public String choice_description { get; set; }

        public bool is_ticked { get; set; }


        public CATAnswers_Detail() { }


        /// <summary>
        /// Inverse of the CATAnswers constructor. For example, a CATAnswers with
        /// total_question_answered 7 and a given Start_Date yields answered 7 and the same
        /// start_date, while State has no field to go to and is lost.
        /// </summary>
        public CATAnswers_Detail(CATAnswers data)
        {
            id = data.id;
            cat_id = data.cat_id;
            cat_title = data.cat_title;
            start_date = data.Start_Date;
            end_date = data.End_Date;
            title = data.title;
            code = data.code;
            reference_code = data.reference_code;
            description = data.description;
            cat_group_a = data.cat_group_a;
            cat_group_b = data.cat_group_b;
            cat_group_c = data.cat_group_c;
            groupname_a = data.groupname_a;
            groupname_b = data.groupname_b;
            groupname_c = data.groupname_c;
            answered = data.total_question_answered;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            que_description = data.que_description;
            choice_description = data.choice_description;
            is_ticked = data.is_ticked;
        }
    }
}
