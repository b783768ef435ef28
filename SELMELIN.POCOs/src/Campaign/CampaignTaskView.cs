/*
 * Read shape for a campaign task: the same fields as CampaignTask, declared again rather than
 * inherited, plus image and full_name from campaign_person_view. A field added to CampaignTask
 * must be added here too to appear in this view.
 */
using System;

namespace SELMELIN.POCOs.Campaign
{
    public class CampaignTaskView : SelmelinBaseEntity
    {
        public int campaign_id { get; set; }
        public int assignment_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public int total_load { get; set; }
        public int shift_id { get; set; }
        public int questionnaire_id { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public int poi_group_id { get; set; }
        public string description { get; set; }
        public Boolean is_deleted { get; set; }
        public int reminder_days { get; set; }
        public string image { get; set; } 
        public string full_name { get; set; }
    }
}
