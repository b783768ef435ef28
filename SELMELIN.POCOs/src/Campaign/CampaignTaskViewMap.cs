/*
 * Maps CampaignTaskView to campaign_person_view, keyed on the read-only task_id. The entries match
 * CampaignTaskMap one for one, including Ignore on description and poi_group_id, and add image and
 * full_name.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Campaign
{
    public class CampaignTaskViewMap : EntityMap<CampaignTaskView>
    {
         public CampaignTaskViewMap()
        {
            this.EntityName = "campaign_person_view";
            this.Map(f => f.task_id).Key().ReadOnly();
            this.Map(f => f.company_id);
            this.Map(f => f.assignment_id);
            this.Map(f => f.campaign_id);
            this.Map(f => f.person_id);
            this.Map(f => f.total_load);
            this.Map(f => f.shift_id);
            this.Map(f => f.start_date);
            this.Map(f => f.end_date);
            this.Map(f => f.questionnaire_id);
            this.Map(f => f.description).Ignore();
            this.Map(f => f.create_user);
            this.Map(f => f.create_date);
            this.Map(f => f.last_user);
            this.Map(f => f.last_update);
            this.Map(f => f.reminder_days);
            this.Map(f => f.poi_group_id).Ignore();
            this.Map(f => f.is_deleted);
            // image and full_name have no counterpart in CampaignTaskMap, so they are only
            // available when reading through this view.
            this.Map(f => f.image);
            this.Map(f => f.full_name);
        } 
    }
}
