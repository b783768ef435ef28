/*
 * Holds one application language by code and title; active is an int flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_language
    {
        public string language_code { get; set; }
        public int active { get; set; }
        public int language_id { get; set; }
        public string language_title { get; set; }
    }
}
