/*
 * Holds one state's name in one language, matched by state_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_state_translation
    {
        public int state_id { get; set; }
        public string language { get; set; }
        public string state_name { get; set; }
    }
}
