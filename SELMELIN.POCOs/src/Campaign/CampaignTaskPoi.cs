using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Campaign
{
    /// <summary>
    /// Campaign Poi pöco class
    /// Poi used in a campaign task
    /// </summary>
    public class CampaignTaskPoi : SelmelinBaseEntity
    {
        /// <summary>
        /// Campaign Poi Id
        /// </summary>
        public int poi_id { get; set; }

        /// <summary>
        /// Campaign Task Id
        /// </summary>
        public int task_id { get; set; }
        /// <summary>
        /// the workload assigned to the pois
        /// </summary>
        public int load { get; set; }
        /// <summary>
        /// query ordering
        /// </summary>
        public int ordering { get; set; }
        /// <summary>
        /// id
        /// </summary>
        public int task_poi_id { get; set; }
        /// <summary>
        /// questionnaire to be filled in
        /// </summary>
        public int questionnaire_id { get; set; }
        /// <summary>
        /// assigned person responsible for the completion of the task
        /// </summary>
        public int person_id { get; set; }
        /// <summary>
        /// soft delete flag
        /// </summary>
        public bool is_deleted { get; set; }

    }

    /// <summary>
    /// Maps CampaignTaskPoi to the campaign_task_poi table; only the properties listed here take
    /// part in persistence.
    /// </summary>
    public class CampaignTaskPoiMap : EntityMap<CampaignTaskPoi>
    {
        public CampaignTaskPoiMap()
        {
            EntityName = "campaign_task_poi";

            // task_poi_id is the key and is read-only on insert, so its value is not written when
            // a row is inserted.
            Map(f => f.task_poi_id).Key().ReadOnly(dbCommandType.Insert, r => r.ToString());
            Map(f => f.company_id);
            Map(f => f.poi_id);
            Map(f => f.ordering);
            Map(f => f.task_id);
            Map(f => f.load);
            Map(f => f.create_user);
            Map(f => f.create_date);
            Map(f => f.last_user);
            Map(f => f.last_update);
            Map(f => f.is_deleted);
            // questionnaire_id and person_id are ignored by the map, so they are never saved to
            // campaign_task_poi and must be filled by other means.
            Map(f => f.questionnaire_id).Ignore();
            Map(f => f.person_id).Ignore();
        }
    }
}
