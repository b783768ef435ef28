/*
 * Carries one gift image between layers: its attachment and gift ids, the image as a string
 * alongside the raw bytes and file name, and a success flag with a message that report the
 * outcome.
 */
using BTInfra.Data;
using AutoMapper;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    public class GiftImage
    {
        public int attachment_id              { get; set; }
        public int gift_id                    { get; set; }
        public string image                   { get; set; }
        public string file_name               { get; set; }
        public byte[] file_data               { get; set; }
        public string message                 { get; set; }
        public bool success                   { get; set; }
    }
}
