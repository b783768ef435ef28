/*
 * Holds one question row of an answer, with int weight, point, max_point and score, in two shapes.
 * CATAnswerDetailsTable implements IObjectWithState, and CATAnswerDetailsTableDetail has the same
 * fifteen data fields without State. Each class has a constructor that copies all fifteen fields
 * from the other unchanged. Nothing here computes score from weight and point or keeps point
 * within max_point; all values are stored exactly as given.
 */
using BTInfra.Data;
using System;
using AutoMapper;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.CAT
{
    public class CATAnswerDetailsTable : IObjectWithState
    {
        [Key]
        public int id { get; set; }

        /// <summary>
        /// cat_answer_id is a plain int. No navigation property ties it to a CATAnswer object here.
        /// </summary>
        public int cat_answer_id { get; set; }

        public int cat_level_question_id { get; set; }

        public int weight { get; set; }

        public int point { get; set; }

        public int max_point { get; set; }

        public int score { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        /// <summary>
        /// is_entire_library and cat_question_add_library_id are copied like the other fields.
        /// Nothing here makes one depend on the other, so a library id of 0 is kept whatever the
        /// flag says.
        /// </summary>
        public bool is_entire_library { get; set; }

        public int cat_question_add_library_id { get; set; }

        /// <summary>
        /// The IgnoreMap attribute makes AutoMapper skip State. The detail class has no State
        /// member.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public CATAnswerDetailsTable()
        { }

        /// <summary>
        /// Copies all fifteen fields. State keeps its default.
        /// </summary>
        public CATAnswerDetailsTable(CATAnswerDetailsTableDetail model)
        {
            this.id = model.id;
            this.cat_answer_id = model.cat_answer_id;
            this.cat_level_question_id = model.cat_level_question_id;
            this.weight = model.weight;
            this.point = model.point;
            this.max_point = model.max_point;
            this.score = model.score;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
            this.is_entire_library = model.is_entire_library;
            this.cat_question_add_library_id = model.cat_question_add_library_id;
        }
    }

    /// <summary>
    /// Mirrors CATAnswerDetailsTable without Key or State.
    /// </summary>
    public class CATAnswerDetailsTableDetail
    {
        public int id { get; set; }

        public int cat_answer_id { get; set; }

        public int cat_level_question_id { get; set; }

        public int weight { get; set; }

        public int point { get; set; }

        public int max_point { get; set; }

        public int score { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public bool is_entire_library { get; set; }

        public int cat_question_add_library_id { get; set; }

        public CATAnswerDetailsTableDetail()
        { }

        /// <summary>
        /// Copies every field back. The entity's State is dropped.
        /// </summary>
        public CATAnswerDetailsTableDetail(CATAnswerDetailsTable model)
        {
            this.id = model.id;
            this.cat_answer_id = model.cat_answer_id;
            this.cat_level_question_id = model.cat_level_question_id;
            this.weight = model.weight;
            this.point = model.point;
            this.max_point = model.max_point;
            this.score = model.score;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
            this.is_entire_library = model.is_entire_library;
            this.cat_question_add_library_id = model.cat_question_add_library_id;
        }
    }
}
