/*
 * Maps CampaignTask to campaign_task with task_id as the read-only key and every other entry named
 * by its property.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Campaign
{
    public class CampaignTaskMap : EntityMap<CampaignTask>
    {
        public CampaignTaskMap()
        {
            this.EntityName = "campaign_task";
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
            // description and poi_group_id are marked Ignore, so they are not columns of
            // campaign_task. CampaignTaskViewMap ignores the same two, so neither map fills them.
            this.Map(f => f.description).Ignore();
            this.Map(f => f.create_user);
            this.Map(f => f.create_date);
            this.Map(f => f.last_user);
            this.Map(f => f.last_update);
            this.Map(f => f.reminder_days);
            this.Map(f => f.poi_group_id).Ignore();
            this.Map(f => f.is_deleted);
        }
    }
}
