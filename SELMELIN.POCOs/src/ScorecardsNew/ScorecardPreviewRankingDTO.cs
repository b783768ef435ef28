/*
 * Carries one ranking line of a preview: parameter id, title, mapping name, calculation id,
 * ranking value, total_ranking_no and an excluded flag.
 */
namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardPreviewRankingDTO
    {
        public int ranking_parameter_id { get; set; }
        public string title { get; set; }
        public string mapping_name { get; set; }
        public int calculation_id { get; set; }
        public decimal ranking_value { get; set; }
        public int total_ranking_no { get; set; }
        public bool excluded { get; set; }
    }
}
