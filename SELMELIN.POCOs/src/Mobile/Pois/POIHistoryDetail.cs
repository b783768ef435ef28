/*
 * One answered question in a POI history entry, tied to that entry by header_id.
 */
namespace SELMELIN.POCOs.Mobile.Pois
{
    public class POIHistoryDetail
    {
        public int header_id { get; set; }
        public int section_order { get; set; }
        public int question_order { get; set; }
        public string description { get; set; }
        public string answer { get; set; }
    }
}
