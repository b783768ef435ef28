namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Assigns a person to an expense role within a company.
    /// </summary>
    public class expense_roles_people
    {
        public int role_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
    }
}
