namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Assigns a person to a messaging role within a company.
    /// </summary>
    public class messaging_roles_people
    {
        public int role_id { get; set; }
        public int company_id { get; set; }
        public int person_id { get; set; }
    }
}
