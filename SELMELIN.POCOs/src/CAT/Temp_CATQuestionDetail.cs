/*
 * Holds one question with its codes, groups, difficulty, library, audit fields and some
 * choice-related fields such as choice_id and correct_flag, plus lists of choices and of library
 * visibility entries. The converting constructor copies the scalar fields from a Temp_CATQuestion.
 * It then rebuilds the choice list by wrapping each source choice in a new
 * Temp_CATQuestionChoiceDetail. After that constructor Choices is never null, but
 * LibraryVisibleToUser is not touched and stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.POCOs.CAT
{
    public class Temp_CATQuestionDetail
    {
        public int id { get; set; }
        public string que_description { get; set; }
        public string code { get; set; }
        public string reference_code { get; set; }
        public string que_hint_text { get; set; }
        public int que_type { get; set; }
        public int que_group_a { get; set; }
        public int que_group_b { get; set; }
        public int que_group_c { get; set; }
        public int difficulty_level { get; set; }
        public string library { get; set; }
        public int library_id { get; set; }
        public bool is_active { get; set; }
        public bool is_randomize { get; set; }
        public string groupname_a { get; set; }
        public string groupname_b { get; set; }
        public string groupname_c { get; set; }
        public string difficultylevel_name { get; set; }
        public string question_code_prefix { get; set; }
        public string question_last_seq_no { get; set; }
        public string last_seq { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public int default_point { get; set; }
        public bool correct_flag { get; set; }
        public int question_id { get; set; }
        public int choice_id { get; set; }
        public string auto_generate_code { get; set; }
        public string choices_flag { get; set; }
        /// <summary>
        /// Not null after the converting constructor, though it may be empty; null after the
        /// parameterless one.
        /// </summary>
        public List<Temp_CATQuestionChoiceDetail> Choices { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it is null until a caller assigns it.
        /// </summary>
        public List<Temp_CATQuestionLibraryVisibleTo> LibraryVisibleToUser { get; set; }
        public Temp_CATQuestionDetail() { }

        /// <summary>
        /// Copies each scalar field from data by hand, so a property added to both classes must
        /// also be added here. A null data throws NullReferenceException.
        /// </summary>
        public Temp_CATQuestionDetail(Temp_CATQuestion data)
        {
            this.id = data.id;
            this.que_description = data.que_description;
            this.code = data.code;
            this.reference_code = data.reference_code;
            this.que_hint_text = data.que_hint_text;
            this.que_type = data.que_type;
            this.que_group_a = data.que_group_a;
            this.que_group_b = data.que_group_b;
            this.que_group_c = data.que_group_c;
            this.difficulty_level = data.difficulty_level;
            this.library_id = data.library_id;
            this.library = data.library;
            this.is_active = data.is_active;
            this.is_randomize = data.is_randomize;
            this.groupname_a = data.groupname_a;
            this.groupname_b = data.groupname_b;
            this.groupname_c = data.groupname_c;
            this.difficultylevel_name = data.difficultylevel_name;
            this.question_code_prefix = data.question_code_prefix;
            this.question_last_seq_no = data.question_last_seq_no;
            this.last_seq = data.last_seq;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.description = data.description;
            this.comment = data.comment;
            this.auto_generate_code = data.auto_generate_code;
            this.default_point = data.default_point;
            this.correct_flag = data.correct_flag;
            this.question_id = data.question_id;
            this.choice_id = data.choice_id;
            this.choices_flag = data.choices_flag;

            // A new list is always created, so the result never shares its Choices list with data,
            // and adding to or removing from one list does not change the other.
            Choices = new List<Temp_CATQuestionChoiceDetail>();

            // A null source and an empty source both end with an empty list. Example: a source
            // with 3 choices yields 3 new Temp_CATQuestionChoiceDetail objects in the same order,
            // because Select keeps order; a source whose Choices is null yields a list with Count
            // 0.
            if (data.Choices != null && data.Choices.Count > 0)
            {
                Choices.AddRange(data.Choices.Select(c => new Temp_CATQuestionChoiceDetail(c)));
            }
        }       
    }
}
