/*
 * Campaign task row tying person_id to a campaign and assignment, with total_load, shift_id,
 * questionnaire_id, a start and end date and reminder_days. CampaignTaskMap ignores description
 * and poi_group_id, so those have no campaign_task column.
 */
using System;

namespace SELMELIN.POCOs.Campaign
{
    public class CampaignTask : SelmelinBaseEntity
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
    }
}
