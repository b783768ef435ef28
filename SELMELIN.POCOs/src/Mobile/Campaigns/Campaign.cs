/*
 * Builds a read-only mobile view of a campaign from the full campaign record. The constructor
 * copies each field once, and every property has a private setter, so values cannot change after
 * construction.
 */
using System;

namespace SELMELIN.POCOs.Mobile.Campaigns
{
    public class Campaign
    {
        public Campaign(SELMELIN.POCOs.Campaign.Campaign campaign) {
            this.data_id = campaign.campaign_id;
            this.start = campaign.start_date;
            this.end = campaign.end_date;
            this.code = campaign.code;
            this.title = campaign.title;
            this.description = campaign.description;
            this.status = campaign.status;
            // last_time is added to last_update to give one timestamp. For example, a last_update
            // at midnight plus a last_time of 14:30 gives 14:30 on that day.
            this.date_last = campaign.last_update.Add(campaign.last_time);
            this.company_id = campaign.company_id;
        }

        public int data_id {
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

        public string code {
            get;
            private set;
        }

        public string title {
            get;
            private set;
        }

        public string description {
            get;
            private set;
        }

        public int status {
            get;
            private set;
        }

        public DateTime date_last {
            get;
            private set;
        }

        public int company_id {
            get;
            private set;
        }
    }
}
