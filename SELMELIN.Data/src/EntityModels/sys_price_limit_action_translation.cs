/*
 * Holds one price limit action description in one language, matched by action_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_price_limit_action_translation
    {
        public int action_id { get; set; }
        public string language { get; set; }
        public string action_description { get; set; }
    }
}
