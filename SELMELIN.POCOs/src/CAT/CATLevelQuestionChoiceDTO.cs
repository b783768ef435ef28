/*
 * Holds a point value against a level question id and a question choice id, in a state-carrying
 * shape and a detail shape that copy ten fields into each other field by field. A third, flat type
 * gathers choice text, comment, default_point and the level's own point and ids in one object. It
 * has no constructor from the other two, so its fields are set only by whoever builds it.
 */
namespace SELMELIN.POCOs.CAT
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using AutoMapper;
    using DataAnnotationsExtensions;
    using BTInfra.Data;
    using SELMELIN.POCOs.Helpers;

    public class CATLevelQuestionChoice : IObjectWithState
    {
        [PrimaryKey]
        public Int32 id { get; set; }

        public Int32 cat_level_question_id { get; set; }

        public Int32 cat_question_choice_id { get; set; }

        public Int32 point { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }


        public CATLevelQuestionChoice() { }


        /// <summary>
        /// A null model throws NullReferenceException. point is copied with no bounds, so zero or
        /// negative values pass through, and State keeps its default.
        /// </summary>
        public CATLevelQuestionChoice(CATLevelQuestionChoiceDetail model)
        {
            id = model.id;
            cat_level_question_id = model.cat_level_question_id;
            cat_question_choice_id = model.cat_question_choice_id;
            point = model.point;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;

        }

      
    }


    public class CATLevelQuestionChoiceDetail
    {
        public Int32 id { get; set; }

        public Int32 cat_level_question_id { get; set; }

        public Int32 cat_question_choice_id { get; set; }

        public Int32 point { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public CATLevelQuestionChoiceDetail() { }


        /// <summary>
        /// Exact inverse of the constructor above; State is not part of the detail and is lost
        /// here.
        /// </summary>
        public CATLevelQuestionChoiceDetail(CATLevelQuestionChoice model)
        {
            id = model.id;
            cat_level_question_id = model.cat_level_question_id;
            cat_question_choice_id = model.cat_question_choice_id;
            point = model.point;
            create_date = model.create_date;
            create_user = model.create_user;
            last_update = model.last_update;
            last_user = model.last_user;
            company_id = model.company_id;
            is_deleted = model.is_deleted;
        }
    }

    /// <summary>
    /// Carries default_point and point as separate Int32 values, plus level_question_choice_id next
    /// to cat_level_question_id. When unset, the numbers default to zero and the strings to null.
    /// </summary>
    public class CATLevelQuestionChoiceDTO
    {
        public Int32 choice_id { get; set; }

        public String description { get; set; }

        public String comment { get; set; }

        public Int32 default_point { get; set; }

        public Int32 level_question_choice_id { get; set; }

        public Int32 point { get; set; }

        public Int32 cat_level_question_id { get; set; }
            
    }
}
