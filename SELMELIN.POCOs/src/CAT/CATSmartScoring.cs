/*
 * Score result shapes: an internal CATSmartScoring class with no members, a per-level tally of
 * correct answers with their weight, points and score, and a per-question simulated score row.
 */
namespace SELMELIN.POCOs.CAT
{
    class CATSmartScoring
    {
    }

    public class LevelWiseScore
    {
        public int cat_setting_level_id { get; set; }
        public int cat_setting_level_order { get; set; }
        public int correct_answer_count { get; set; }
        public int correct_answer_weight { get; set; }
        public int correct_answer_point { get; set; }
        public decimal correct_answer_score { get; set; }
    }

    public class SimulatedScore
    {
        public int question_id { get; set; }
        public int point { get; set; }
        public int weight { get; set; }
        public int score { get; set; }
    }
}
