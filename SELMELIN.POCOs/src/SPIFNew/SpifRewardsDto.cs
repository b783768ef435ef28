/*
 * Groups one SPIF's header data, meaning its id, title, description, code, status and four
 * nullable dates, with its list of rewards. Any date may be null, and Rewards stays null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.SpifNew
{
    public class SpifRewardsDto
    {
        public int spif_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string code { get; set; }
        public int status { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }
        public DateTime? finalize_date { get; set; }
        public DateTime? frontend_visible_end_date { get; set; }

        public List<SpifRewardDto> Rewards { get; set; }
    }
}
