/*
 * Holds one expense status name in one language, matched by status_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_expense_status_translation
    {
        public int status_id { get; set; }
        public string language { get; set; }
        public string status_name { get; set; }
    }
}
