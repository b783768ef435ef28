/*
 * Links a person to a conversation within a company and gives that person a role id there.
 */
namespace SELMELIN.Data.EntityModels
{
    public class conv_participant
    {
        public int participant_id { get; set; }
        public int conv_id { get; set; }
        public int person_id { get; set; }
        public int company_id { get; set; }
        public int role_id { get; set; }
    }
}
