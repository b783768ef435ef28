/*
 * Holds one choice row of an answer, with the flags is_ticked and is_correct and an int point, in
 * two shapes. CATAnswerChoiceDetail implements IObjectWithState and marks id with the
 * DataAnnotations Key attribute. CATAnswerChoiceDetailDetail has the same thirteen data fields
 * without State. Each has a constructor that copies all thirteen fields from the other unchanged,
 * so a round trip returns the same values and State stays at its default.
 */
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.CAT
{
    public class CATAnswerChoiceDetail : IObjectWithState
    {
        [Key]
        public int id { get; set; }

        /// <summary>
        /// cat_answer_detail_id is a plain int. Nothing here checks that it refers to an existing
        /// row.
        /// </summary>
        public int cat_answer_detail_id { get; set; }

        public int cat_level_question_choice_id { get; set; }

        /// <summary>
        /// is_ticked and is_correct are stored independently, and point is not derived from either.
        /// A caller that wants points only for ticked correct choices must set point itself.
        /// </summary>
        public bool is_ticked { get; set; }

        public bool is_correct { get; set; }

        public int point { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }
        /// <summary>
        /// A second choice id sits beside cat_level_question_choice_id. Both constructors copy both
        /// ids, and nothing here requires either one to be set.
        /// </summary>
        public int cat_question_choice_id { get; set; }

        /// <summary>
        /// The IgnoreMap attribute makes AutoMapper skip State. The other class has no State
        /// member.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public CATAnswerChoiceDetail()
        { }

        /// <summary>
        /// Copies all thirteen fields of the detail. State is not assigned.
        /// </summary>
        public CATAnswerChoiceDetail(CATAnswerChoiceDetailDetail model)
        {
            this.id = model.id;
            this.cat_answer_detail_id = model.cat_answer_detail_id;
            this.cat_level_question_choice_id = model.cat_level_question_choice_id;
            this.is_ticked = model.is_ticked;
            this.is_correct = model.is_correct;
            this.point = model.point;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
            this.cat_question_choice_id = model.cat_question_choice_id;
        }

    }

    /// <summary>
    /// Same data fields as CATAnswerChoiceDetail, without Key or State.
    /// </summary>
    public class CATAnswerChoiceDetailDetail
    {
        public int id { get; set; }

        public int cat_answer_detail_id { get; set; }

        public int cat_level_question_choice_id { get; set; }

        public bool is_ticked { get; set; }

        public bool is_correct { get; set; }

        public int point { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }
        public int cat_question_choice_id { get; set; }

        public CATAnswerChoiceDetailDetail()
        { }

        /// <summary>
        /// Copies every field back. The entity's State is dropped.
        /// </summary>
        public CATAnswerChoiceDetailDetail(CATAnswerChoiceDetail model)
        {
            this.id = model.id;
            this.cat_answer_detail_id = model.cat_answer_detail_id;
            this.cat_level_question_choice_id = model.cat_level_question_choice_id;
            this.is_ticked = model.is_ticked;
            this.is_correct = model.is_correct;
            this.point = model.point;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
            this.cat_question_choice_id = model.cat_question_choice_id;
        }
    }
}
