/*
 * Holds one expense status with code and description.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_expense_status
    {
        public int status_id { get; set; }
        public string status_code { get; set; }
        public string description { get; set; }
    }
}
