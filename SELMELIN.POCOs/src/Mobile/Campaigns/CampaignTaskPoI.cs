/*
 * Read-only mobile view of one point of interest inside a campaign task. It links task_id to
 * poi_id and carries that point's load and ordering, all copied once in the constructor.
 */
namespace SELMELIN.POCOs.Mobile.Campaigns
{
    public class CampaignTaskPoI
    {
        public CampaignTaskPoI(SELMELIN.POCOs.Campaign.CampaignTaskPoi poi) {
            this.data_id = poi.task_poi_id;
            this.task_id = poi.task_id;
            this.poi_id = poi.poi_id;
            this.load = poi.load;
            // order takes the record's ordering value unchanged.
            this.order = poi.ordering;
        }

        public int data_id {
            get;
            private set;
        }

        public int poi_id {
            get;
            private set;
        }

        public int task_id {
            get;
            private set;
        }

        public int load {
            get;
            private set;
        }

        public int order {
            get;
            private set;
        }
    }
}
