/*
 * Carries a reward item ID and the new image as a Base64 string.
 */
using AutoMapper;
using BTInfra.Data;


namespace SELMELIN.POCOs.Loyalty
{
    public class RewardItemImageUpdateRequest
    {
        public int reward_item_id { get; set; }
        public string new_image_data_b64 { get; set; }
    }
}
