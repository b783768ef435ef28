/*
 * Holds one spoken language by code, with English and native names, an int active flag and order.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_spoken_language
    {
        public string language_code { get; set; }
        public string language_english { get; set; }
        public string language_native { get; set; }
        public int active { get; set; }
        public int order { get; set; }
    }
}
