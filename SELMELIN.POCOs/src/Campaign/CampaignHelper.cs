/*
 * Plain pair of an index and an id, with no behaviour.
 */
namespace SELMELIN.POCOs.Campaign
{
    public class CampaignHelper
    {
        public int index { get; set; }
        public int id { get; set; }
    }
}
