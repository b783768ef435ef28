namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one user type with description, int active flag and sort order.
    /// </summary>
    public class sys_user_type
    {
        public int type_id { get; set; }
        public string type_description { get; set; }
        public int active { get; set; }
        public int order_by { get; set; }
    }
}
