/*
 * Holds one expense folder with code, description and an ordering number.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_expense_folder
    {
        public int folder_id { get; set; }
        public string folder_code { get; set; }
        public string description { get; set; }
        public int order { get; set; }
    }
}
