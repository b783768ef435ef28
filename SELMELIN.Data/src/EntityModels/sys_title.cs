/*
 * Holds one personal title with description, int active flag and sort order.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_title
    {
        public int title_id { get; set; }
        public string title_description { get; set; }
        public int active { get; set; }
        public int order_by { get; set; }
    }
}
