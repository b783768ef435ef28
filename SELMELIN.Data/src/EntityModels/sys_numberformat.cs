/*
 * Holds one number format: an example, a description, the format string, and the decimal and
 * thousands marks as strings.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_numberformat
    {
        public int format_id { get; set; }
        public string format_example { get; set; }
        public string format_description { get; set; }
        public string format { get; set; }
        public string decimalmark { get; set; }
        public string thousandmark { get; set; }
    }
}
