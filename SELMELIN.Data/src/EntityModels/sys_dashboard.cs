/*
 * Places one dashboard tile for a company and group, giving its size, position, background, sort
 * order, grid column and row, and board page; active is an int flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_dashboard
    {
        public int group_id { get; set; }
        public int dashboard_id { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public int top { get; set; }
        public int left { get; set; }
        public string background { get; set; }
        public string description { get; set; }
        public int active { get; set; }
        public int order_by { get; set; }
        public int column { get; set; }
        public int row { get; set; }
        public int board_page { get; set; }
        public int company_id { get; set; }
    }
}
