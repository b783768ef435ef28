/*
 * Display shape for an event. The date is already split into month, day and full-date strings, the
 * image is a string, and the viewer's participation status is an int.
 */
namespace SELMELIN.POCOs.Magazine.Events
{
    public class MagEventDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public int event_category_id { get; set; }
        public string image { get; set; }
        public string event_month { get; set; }
        public string event_day { get; set; }
        public string event_date { get; set; }
        public string event_location { get; set; }
        public int participation_status { get; set; }
    }
}
