namespace SELMELIN.POCOs
{
    /// <summary>
    /// An application language (sys_language) with its name in the language asked for.
    /// </summary>
    public class Language
    {
        public int ID { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int active { get; set; }
    }
}
