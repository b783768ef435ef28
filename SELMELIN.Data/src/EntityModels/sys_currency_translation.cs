/*
 * Holds one currency's name in one language, matched by currency_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_currency_translation
    {
        public int currency_id { get; set; }
        public string language { get; set; }
        public string currency_name { get; set; }
    }
}
