/*
 * Maps Campaign to the campaign entity, keyed on the read-only campaign_id. company_id and the
 * four audit fields come from SelmelinBaseEntity. Unlike CATQuestionMap, no AutoMap() call
 * follows, so only the listed properties are configured.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Campaign
{
    public class CampaignMap : EntityMap<Campaign>
    {
        public CampaignMap()
        {
            this.EntityName = "campaign";
            this.Map(f => f.campaign_id).Key().ReadOnly();
            this.Map(f => f.company_id);
            this.Map(f => f.start_date);
            this.Map(f => f.end_date);
            this.Map(f => f.code);
            this.Map(f => f.title);
            this.Map(f => f.description);
            this.Map(f => f.create_user);
            this.Map(f => f.create_date);
            this.Map(f => f.last_user);
            this.Map(f => f.last_update);
            this.Map(f => f.status);
            this.Map(f => f.is_deleted);
        }
    }
}
