/*
 * Flat carrier for a question choice, filled from a CATQuestionChoice by its copy constructor. The
 * constructor copies sixteen fields but neither que_flag nor State. After a conversion, que_flag
 * is 0 and State holds its default value. State is also kept out of AutoMapper maps by
 * [IgnoreMap].
 */
using System;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.CAT
{
    public class CATQuestionChoiceDetail
    {
        public CATQuestionChoiceDetail()
        {

        }

        /// <summary>
        /// Copies field by field. que_flag is left out of this list, so it has to be set afterwards
        /// if a caller needs it.
        /// </summary>
        public CATQuestionChoiceDetail(CATQuestionChoice data)
        {
            description = data.description;
            comment = data.comment;
            default_point = data.default_point;
            correct_flag = data.correct_flag;
            question_id = data.question_id;
            choice_id = data.choice_id;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            que_description = data.que_description;
            que_type = data.que_type;
            type = data.type;
            is_used_question = data.is_used_question;
        }

        public string description { get; set; }

        public string comment { get; set; }

        /// <summary>
        /// Nullable, so a choice can carry no default point at all. A null passes through the copy
        /// constructor unchanged.
        /// </summary>
        public int? default_point { get; set; }

        public bool correct_flag { get; set; }

        public int question_id { get; set; }

        /// <summary>
        /// Nullable, unlike question_id, and a null value is copied as it is.
        /// </summary>
        public int? choice_id { get; set; }

        public int que_flag { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public string que_description { get; set; }

        public int que_type { get; set; }

        public int type { get; set; }

        public bool is_used_question { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }
}
