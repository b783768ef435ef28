namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one colour code with its description.
    /// </summary>
    public class sys_dashboard_colors
    {
        public int color_id { get; set; }
        public string color_code { get; set; }
        public string color_description { get; set; }
    }
}
