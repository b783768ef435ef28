/*
 * Flat data shapes with no constructors or logic. CATAnswerDetailDTO pairs question text with a
 * list of CATAnswerChoiceDetailDTO choices. The EE classes carry wider rows with store, role,
 * area, score and name fields. GetCATAnswers_ReportEE is a per-attempt row whose dates, durations
 * and status are kept as strings. Every field starts null, zero or false until a caller fills it.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.CAT
{
    public class CATAnswerDetailDTO
    {
        public int cat_answer_detail_id { get; set; }
        public string que_description { get; set; }
        public bool is_entire_library { get; set; }
        /// <summary>
        /// choices is never created here, so it stays null until set.
        /// </summary>
        public List<CATAnswerChoiceDetailDTO> choices { get; set; }
    }

    public class CATAnswerChoiceDetailDTO
    {
        public int choice_id { get; set; }
        public string description { get; set; }
        public bool is_ticked { get; set; }
    }

    /// <summary>
    /// Same fields as CATAnswerChoiceDetailDTO plus an int point.
    /// </summary>
    public class CATAnswerChoiceDetailDTOEE
    {
        public int choice_id { get; set; }
        public string description { get; set; }
        public bool is_ticked { get; set; }
        public int point { get; set; }
    }

    public class CATAnswerDetailDTOEE
    {
        public int Sr_No { get; set; }
        public int cat_answer_detail_id { get; set; }
        public int Id_Answer_Code { get; set; }
        public string Question { get; set; }
        public bool is_entire_library { get; set; }
        public string Result { get; set; }
        public string choice { get; set; }
        /// <summary>
        /// point is a string here but an int in CATAnswerChoiceDetailDTOEE, so a number must be
        /// formatted before it is stored.
        /// </summary>
        public string point { get; set; }
        public string Level { get; set; }
        public string Store_id { get; set; }
        public string Store { get; set; }
        public string Role { get; set; }
        public string Area { get; set; }
        public int score { get; set; }
        public int total_score_virtual { get; set; }


        public string first_name { get; set; }
        public string last_name { get; set; }
    }

    public class GetCATAnswers_ReportEE
    {
        public string code { get; set; }
        public string reference_code { get; set; }
        public string title { get; set; }
        /// <summary>
        /// The dates, durations and start time in this row are strings. They are formatted before
        /// being set and compare as text, not as times.
        /// </summary>
        public string start_date { get; set; }
        public string end_date { get; set; }

        public int Answer { get; set; }
        public string User_Role_Store { get; set; }
        public string store_id { get; set; }
        public string store { get; set; }
        public string AnswerDate { get; set; }
        public string Duration { get; set; }

        public int Score { get; set; }

        public string Role { get; set; }
        public string Area { get; set; }

        public string Employee_code { get; set; }
        public string Start_Time { get; set; }
        public string status { get; set; }
    }
}
