/*
 * Maps CampaignAssignment to campaign_assignment with assignment_id as the read-only key. Each
 * entry names only the property, including company_id and the audit fields inherited from
 * SelmelinBaseEntity.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Campaign
{
    public class CampaignAssignmentMap : EntityMap<CampaignAssignment>
    {
        public CampaignAssignmentMap()
        {
            this.EntityName = "campaign_assignment";
            this.Map(f => f.assignment_id).Key().ReadOnly();
            this.Map(f => f.company_id);
            this.Map(f => f.campaign_id);
            this.Map(f => f.description);
            this.Map(f => f.create_user);
            this.Map(f => f.create_date);
            this.Map(f => f.last_user);
            this.Map(f => f.last_update);
        }
    }
}
