/*
 * Plain data carriers for CAT questions: a question with its image, level placement, timing and
 * library links; its answer choices with checked state and points; the points and weight used when
 * scoring a question; and a final score result. None of the types hold logic or reference each
 * other. Callers fill and read them, and relate them only through shared ids such as
 * cat_question_id, cat_level_question_id and cat_setting_level_id.
 */
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.CAT
{
    public class CATQuestionDto
    {
        /// <summary>
        /// The image is held both as raw bytes and as the imageData string, and nothing here keeps
        /// the two in step, so a caller that changes one must update the other itself.
        /// </summary>
        public byte[] image { get; set; }
        public string imageData { get; set; }
        public int cat_question_id { get; set; }
        public string cat_question_title { get; set; }
        public string cat_question_hint { get; set; }
        public string que_comment { get; set; }
        public int cat_question_type { get; set; }
        public string cat_question_type_name { get; set; }
        public int total_time { get; set; }
        public int cat_level_question_id { get; set; }
        public int weight { get; set; }
        public int cat_setting_level_id { get; set; }
        public bool is_time_elapsed { get; set; }
        public bool is_entire_library { get; set; }
        public int library_id { get; set; }
        public int cat_question_add_library_id { get; set; }
        public string reference_code { get; set; }
    }

    public class CATQuestionChoicesDto
    {
        public int choice_id { get; set; }
        public string choice_title { get; set; }
        public bool is_checked { get; set; }
        public bool correct_flag { get; set; }
        public int cat_level_question_choice_id { get; set; }
        public int cat_question_choice_id { get; set; }
        public int point { get; set; }
    }

    public class CATQuestionPointDTO
    {
        public int cat_level_question_id { get; set; }
        public int cat_question_id { get; set; }
        public int cat_setting_level_id { get; set; }
        /// <summary>
        /// total_point and weight are decimal here but int in CATQuestionDto, so copying weight
        /// from there widens without loss, while copying back to an int needs a cast that drops any
        /// fraction.
        /// </summary>
        public decimal total_point { get; set; }
        public decimal weight { get; set; }
        public bool is_entire_library { get; set; }
        public int cat_question_add_library_id { get; set; }
        public int library_id { get; set; }
    }
    public class scoredata
    {
        public decimal finalScore { get; set; }
        public decimal finalpoint { get; set; }
        public decimal Virtualfinalpoint { get; set; }
    }
}
