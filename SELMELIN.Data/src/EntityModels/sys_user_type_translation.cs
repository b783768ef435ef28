namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one user type description in one language, matched by type_id.
    /// </summary>
    public class sys_user_type_translation
    {
        public int type_id { get; set; }
        public string language { get; set; }
        public string type_description { get; set; }
    }
}
