/*
 * A level question record comes in two shapes that convert both ways through constructors copying
 * eleven fields one to one, with State on the first shape only. Three further plain types carry no
 * logic. The first is a save request that bundles a list of detail records, a list of Int32 values
 * and one cat_setting_level_id. The second is a search request of filter and sort fields. The
 * third is a flat row joining a question's ids, selection flag, description, type, scoring type,
 * group names and display order.
 */
namespace SELMELIN.POCOs.CAT
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    using AutoMapper;
    using DataAnnotationsExtensions;
    using BTInfra.Data;
    using SELMELIN.POCOs.Helpers;

    public class CATLevelQuestion : IObjectWithState
    {
        [PrimaryKey]
        public Int32 id { get; set; }

        public Int32 cat_setting_level_id { get; set; }

        public Int32 cat_question_id { get; set; }

        public Int32 scoring_type { get; set; }

        public Int32 display_order { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }


        public CATLevelQuestion() { }


        /// <summary>
        /// Copies the eleven fields with no checks, so display_order and scoring_type pass through
        /// as given. A null model throws NullReferenceException, and State keeps its default.
        /// </summary>
        public CATLevelQuestion(CATLevelQuestionDetail model)
        {
            id = model.id;
            cat_setting_level_id = model.cat_setting_level_id;
            cat_question_id = model.cat_question_id;
            scoring_type = model.scoring_type;
            display_order = model.display_order;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;

        }

      
    }


    public class CATLevelQuestionDetail
    {
        public Int32 id { get; set; }

        public Int32 cat_setting_level_id { get; set; }

        public Int32 cat_question_id { get; set; }

        public Int32 scoring_type { get; set; }

        public Int32 display_order { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public CATLevelQuestionDetail() { }


        /// <summary>
        /// Reverse copy of the same fields; a round trip keeps all of them and loses State.
        /// </summary>
        public CATLevelQuestionDetail(CATLevelQuestion model)
        {
            id = model.id;
            cat_setting_level_id = model.cat_setting_level_id;
            cat_question_id = model.cat_question_id;
            scoring_type = model.scoring_type;
            display_order = model.display_order;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;
        }
    }

    /// <summary>
    /// Both lists are null on a new instance and nothing here creates them, so a reader of this
    /// request has to allow for null as well as empty.
    /// </summary>
    public class CATLevelQuestionSaveDTO
    {
        public List<CATLevelQuestionDetail> catLevelQuestionList { get; set; }
        public List<Int32> deletedList { get; set; } 
        public Int32 cat_setting_level_id { get; set; }
    }

    /// <summary>
    /// Every field is independent, and unset values fall to zero or null. sort_by and order are
    /// free text and are not checked here against any set of allowed values.
    /// </summary>
    public class CATLevelQuestionSearch
    {
        public Int32 cat_setting_level_id { get; set; }
        public string question_description { get; set; }
        public string code { get; set; }
        public string reference_code { get; set; }
        public int difficulty_level { get; set; }
        public int question_type { get; set; }
        public int library { get; set; }
        public Int32 question_group_a { get; set; }
        public Int32 question_group_b { get; set; }
        public Int32 question_group_c { get; set; }
        public string sort_by { get; set; }
        public string order { get; set; }
        public Int32 status { get; set; }
        public Int32 assign { get; set; }
    }

    /// <summary>
    /// Flat result row with no constructor. library_names and the three group name fields are
    /// already strings, and is_selected defaults to false.
    /// </summary>
    public class DTOLevlQuestionDTO
    {
        public Int32 id { get; set; }

        public Int32 cat_question_id { get; set; }

        public bool is_selected { get; set; }

        public String que_description { get; set; }

        public String library_names { get; set; }

        public Int32 que_type { get; set; }

        public Int32 scoring_type { get; set; }

        public String que_group_a_name { get; set; }

        public String que_group_b_name { get; set; }

        public String que_group_c_name { get; set; }

        public Int32 display_order { get; set; }
    }
}
