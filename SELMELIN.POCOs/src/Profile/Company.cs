namespace SELMELIN.POCOs.Profile
{
    /// <summary>
    /// The name and description of a company, shown next to its image (PersonImage) in magazine mails.
    /// </summary>
    public class Company
    {
        public string name { get; set; }
        public string description { get; set; }
    }
}
