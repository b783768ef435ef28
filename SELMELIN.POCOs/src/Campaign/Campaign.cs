using System;

namespace SELMELIN.POCOs.Campaign
{
    /// <summary>
    /// Campaign row. company_id and the audit fields come from SelmelinBaseEntity, as CampaignMap
    /// shows.
    /// </summary>
    public class Campaign : SelmelinBaseEntity
    {
        public int campaign_id { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int status { get; set; }
        public Boolean is_deleted { get; set; }
    }
}
