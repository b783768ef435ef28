/*
 * Holds a row number, a code and a description, with no behavior.
 */
namespace SELMELIN.Data
{
    public class CompanyTeam
    {
        public int rownum { get; set; }
        public string code { get; set; }
        public string description { get; set; }
    }
}
