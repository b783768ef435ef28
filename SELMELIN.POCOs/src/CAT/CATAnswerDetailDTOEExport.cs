/*
 * A flat row with no logic that has the same fields as CATAnswerDetailDTOEE, except
 * cat_answer_detail_id, is_entire_library, total_score_virtual and the first and last names.
 */
namespace SELMELIN.POCOs.CAT
{
    public class CATAnswerDetailDTOEExport
    {
        public int Sr_No { get; set; }
        public int Id_Answer_Code { get; set; }
        public string Question { get; set; }
        public string Result { get; set; }
        public string choice { get; set; }
        public string point { get; set; }
        public string Level { get; set; }
        public string Store_id { get; set; }
        public string Store { get; set; }
        public string Role { get; set; }
        public string Area { get; set; }
        public int score { get; set; }
    }
}
