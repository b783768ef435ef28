/*
 * Holds one dashboard group description with an int active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_dashboard_group
    {
        public int group_id { get; set; }
        public string description { get; set; }
        public int active { get; set; }
    }
}
