/*
 * Pairs a reward type id with its small icon path and colour.
 */
namespace SELMELIN.POCOs.SpifNew
{
    public class SpifRewardTypeDto
    {
        public int reward_type_id { get; set; }
        public string icon_small_path { get; set; }
        public string icon_small_color { get; set; }
    }
}
