/*
 * A dashboard's texts in one language: tab title, title, subtitle, image and link, plus a custom
 * layout string and a custom control number.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_dashboard_translation
    {
        public int dashboard_id { get; set; }
        public string language { get; set; }
        public string title { get; set; }
        public string tabtitle { get; set; }
        public string image { get; set; }
        public string subtitle { get; set; }
        public string link { get; set; }
        public string custom_layout { get; set; }
        public int custom_control { get; set; }
    }
}
