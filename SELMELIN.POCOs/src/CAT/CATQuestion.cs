/*
 * Question entity stored in the cat_question table through CATQuestionMap, with its state tracked
 * through IObjectWithState. The constructor taking a CATQuestionDetail is the way back from the
 * detail shape. It copies every scalar field by plain assignment, while the reverse constructor in
 * CATQuestionDetail also converts Choices. So a detail-to-question-to-detail round trip keeps the
 * scalars, but only the question-to-detail direction carries choices.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data.Mapping;
using System.Web;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using Newtonsoft.Json;
using System.Web.Configuration;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs.CAT
{
    public class CATQuestion :  IObjectWithState
    {
        /// <summary>
        /// CATQuestionMap also declares id as the key and read-only, so the attribute and the map
        /// agree on which column identifies a row.
        /// </summary>
        [PrimaryKey]
        public int id { get; set; }
        public string que_description { get; set; }
        public string code { get; set; }
        public string reference_code { get; set; }
        public string que_hint_text { get; set; }
        public string que_comment { get; set; }
        public int que_type { get; set; }
        public int que_group_a { get; set; }
        public int que_group_b { get; set; }
        public int que_group_c { get; set; }
        public int difficulty_level { get; set; }
        public int library_id { get; set; }
        public string library { get; set; }
        public bool is_active { get; set; }
        public bool is_randomize { get; set; }
        public bool combination_score { get; set; }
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
        /// CATQuestionMap ignores Choices, so it is never read from or written to a cat_question
        /// column. It stays null unless a caller assigns it.
        /// </summary>
        public List<CATQuestionChoice> Choices { get; set; }
        public bool store_item { get; set; }

        /// <summary>
        /// Not copied by the constructor below and has no explicit entry in CATQuestionMap, which
        /// leaves it to that map's AutoMap() call.
        /// </summary>
        public List<CATQuestionLibraryVisibleTo> LibraryVisibleToUser { get; set; }

        /// <summary>
        /// IgnoreMap keeps AutoMapper from mapping State between objects. Neither constructor sets
        /// it, so a new instance holds its default value.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public CATQuestion() { }
        /// <summary>
        /// Copies the scalar fields of a CATQuestionDetail one to one. Choices,
        /// LibraryVisibleToUser and the detail-only fields such as display_order, order_by and
        /// deletedList are dropped. Example: a detail with three entries in Choices yields a
        /// question whose Choices is null. A null data argument throws NullReferenceException.
        /// </summary>
        public CATQuestion(CATQuestionDetail data)
        {
            this.id = data.id;
            this.que_description = data.que_description;
            this.code = data.code;
            this.reference_code = data.reference_code;
            this.que_hint_text = data.que_hint_text;
            this.que_comment = data.que_comment;
            this.que_type = data.que_type;
            this.que_group_a = data.que_group_a;
            this.que_group_b = data.que_group_b;
            this.que_group_c = data.que_group_c;
            this.difficulty_level = data.difficulty_level;
            this.library_id = data.library_id;
            this.library = data.library;
            this.is_active = data.is_active;
            this.is_randomize = data.is_randomize;
            this.combination_score = data.combination_score;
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
            this.store_item = data.store_item;
        }
    }
}
