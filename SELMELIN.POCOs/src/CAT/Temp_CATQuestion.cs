/*
 * Holds a question with its code, hint, type, three group ids and names, difficulty, library and
 * code-sequence fields. It also carries the flat fields of one choice: description, comment,
 * default_point, correct_flag, question_id and choice_id. Related rows hang off the Choices and
 * LibraryVisibleToUser lists. The constructor builds it from Temp_CATQuestionDetail by copying
 * scalar fields only, and IgnoreMap keeps State out of AutoMapper mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.CAT
{
    public class Temp_CATQuestion : IObjectWithState
    {
        /// <summary>
        /// The key uses [PrimaryKey] rather than the DataAnnotations [Key] that
        /// CATQuestionAttachment and CATResultSlab use.
        /// </summary>
        [PrimaryKey]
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
        public int library_id { get; set; }
        public string library { get; set; }
        public bool is_active { get; set; }
        public bool is_randomize { get; set; }
        public string groupname_a { get; set; }
        public string groupname_b { get; set; }
        public string groupname_c { get; set; }
        public string difficultylevel_name { get; set; }
        public string question_code_prefix { get; set; }
        /// <summary>
        /// question_last_seq_no and last_seq are strings, so any sequence arithmetic on them needs
        /// parsing first.
        /// </summary>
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
        /// <summary>
        /// default_point and choice_id are plain int here but int? on Temp_CATQuestionChoice, so a
        /// null value from a choice has to become some int before it can be stored here.
        /// </summary>
        public int default_point { get; set; }
        public bool correct_flag { get; set; }
        public int question_id { get; set; }
        public int choice_id { get; set; }
        public string auto_generate_code { get; set; }
        public string choices_flag { get; set; }
        /// <summary>
        /// Neither list has an initializer and no constructor assigns one, so both are null until a
        /// caller sets them; code that iterates them must check for null.
        /// </summary>
        public List<Temp_CATQuestionChoice> Choices { get; set; }
        public List<Temp_CATQuestionLibraryVisibleTo> LibraryVisibleToUser { get; set; }
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Copies every scalar field from the detail, including auto_generate_code and
        /// choices_flag. Choices, LibraryVisibleToUser and State are left unset. A null data
        /// argument throws NullReferenceException on the first read.
        /// </summary>
        public Temp_CATQuestion(Temp_CATQuestionDetail data)
        {
            id = data.id;
            que_description = data.que_description;
            code = data.code;
            reference_code = data.reference_code;
            que_hint_text = data.que_hint_text;
            que_type = data.que_type;
            que_group_a = data.que_group_a;
            que_group_b = data.que_group_b;
            que_group_c = data.que_group_c;
            difficulty_level = data.difficulty_level;
            library_id = data.library_id;
            library = data.library;
            is_active = data.is_active;
            is_randomize = data.is_randomize;
            groupname_a = data.groupname_a;
            groupname_b = data.groupname_b;
            groupname_c = data.groupname_c;
            difficultylevel_name = data.difficultylevel_name;
            question_code_prefix = data.question_code_prefix;
            question_last_seq_no = data.question_last_seq_no;
            last_seq = data.last_seq;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            description = data.description;
            comment = data.comment;
            auto_generate_code = data.auto_generate_code;
            default_point = data.default_point;
            correct_flag = data.correct_flag;
            question_id = data.question_id;
            choice_id = data.choice_id;
            choices_flag = data.choices_flag;
        }

        public Temp_CATQuestion()
        {
        }

    }
}
