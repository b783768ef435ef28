/*
 * Identifies one conversation participant by email, person id, role id and name.
 */
namespace SELMELIN.Data
{
    public class ConvParticipant
    {
        public string email { get; set; }
        public int person_id { get; set; }
        public int role_id { get; set; }
        public string name { get; set; }
    }
}
