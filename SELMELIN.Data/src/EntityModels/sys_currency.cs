/*
 * Holds one currency with title, symbol and code; active is an int flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_currency
    {
        public int currency_id { get; set; }
        public string currency_title { get; set; }
        public string currency_symbol { get; set; }
        public string currency_code { get; set; }
        public int active { get; set; }
    }
}
