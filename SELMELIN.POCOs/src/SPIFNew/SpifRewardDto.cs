/*
 * Carries one reward row: a spif_id with title, description, code and integer status, four dates,
 * and a decimal value tied to an entity_id and a reward_type_id. It has no key, mapping attributes
 * or State.
 */
using System;

namespace SELMELIN.POCOs.SpifNew
{
    public class SpifRewardDto
    {

        public int spif_id { get; set; } //int
        public string title { get; set; }
        public string description { get; set; }
        public string code { get; set; }
        public int status { get; set; } //int


        public DateTime start_date { get; set; } //DateTime
        public DateTime end_date { get; set; }

        public DateTime finalize_date { get; set; } //DateTime

        public DateTime frontend_visible_end_date { get; set; } //DateTime

        public decimal value { get; set; }   //decimal
        public int entity_id { get; set; } //int


        public int reward_type_id { get; set; } //int


    }
}
