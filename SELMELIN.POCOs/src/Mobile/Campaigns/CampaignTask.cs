/*
 * Projects a campaign task record into a read-only mobile shape, renaming fields on the way:
 * task_id becomes data_id, total_load becomes load and reminder_days becomes reminder. Values are
 * set only in the constructor through private setters.
 */
using System;

namespace SELMELIN.POCOs.Mobile.Campaigns
{
    public class CampaignTask
    {
        public CampaignTask(SELMELIN.POCOs.Campaign.CampaignTask task) {
            this.data_id = task.task_id;
            this.campaign_id = task.campaign_id;
            this.shift_id = task.shift_id;
            this.questionnaire_id = task.questionnaire_id;
            // load takes the task's total_load, while each CampaignTaskPoI carries its own load
            // from the task-point record.
            this.load = task.total_load;
            this.description = task.description;
            // reminder holds the day count copied from reminder_days with no conversion.
            this.reminder = task.reminder_days;
            this.start = task.start_date;
            this.end = task.end_date;
        }

        public int data_id {
            get;
            private set;
        }

        public int campaign_id {
            get;
            private set;
        }

        public int person_id {
            get;
            private set;
        }

        public int shift_id {
            get;
            private set;
        }
        
        public int questionnaire_id {
            get;
            private set;
        }

        public int load {
            get;
            private set;
        }

        public string description {
            get;
            private set;
        }

        public int reminder {
                get;
                private set;
        }

        public DateTime start {
            get;
            private set;
        }

        public DateTime end {
            get;
            private set;
        }
    }
}
