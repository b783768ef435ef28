/*
 * Carries one scorecard list row: entity id and name as strings, plus the scorecard's id, title,
 * target type, watcher type and template id. Note that entity_id is a string here but an int in
 * ScorecardTotalPoints.
 */
namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardListDTO
    {
        public string entity_id { get; set; }
        public string entity_name { get; set; }
        public int scorecard_id { get; set; }
        public string scorecard_title { get; set; }
        public int target_type_id { get; set; }
        public int target_watcher_type { get; set; }
        public int scorecard_template_id { get; set; }


    }
}
