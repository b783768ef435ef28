/*
 * Campaign assignment row linking an assignment_id to a campaign_id with a description.
 */
namespace SELMELIN.POCOs.Campaign
{
    public class CampaignAssignment : SelmelinBaseEntity
    {
        public int campaign_id { get; set; }
        public int assignment_id { get; set; }
        public string description { get; set; }
    }
}
