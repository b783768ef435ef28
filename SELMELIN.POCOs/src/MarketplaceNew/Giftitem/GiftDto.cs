/*
 * Shapes for a gift list screen: the gifts with their point values, the delivery options,
 * poidefalt_name and two loyalty point figures. These classes have no logic, and every value is
 * filled by callers.
 */
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    public class GiftDto
    {
        public List<GiftlistDto> giftlist { get; set; }
        public List<deliveryoptDTO> delivery_options_list { get; set; }
        public string poidefalt_name { get; set; }
        public int loyalty_points { get; set; }
        public int total_loyalty_points { get; set; }
    }
    public class GiftlistDto
    {
        public int id { get; set; }
        public int points { get; set; }
        public string name { get; set; }
    }

    public class deliveryoptDTO
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
