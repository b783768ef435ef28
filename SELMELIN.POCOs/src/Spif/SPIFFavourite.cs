/*
 * Holds one person's favourite flag for a SPIF, with create and last dates, and maps it to
 * spif_favourite keyed by spif_favourite_id. The class also carries five extra SPIF fields that
 * are not table columns.
 */
using SELMELIN.POCOs.Helpers;
using System;
using System.Linq;

namespace SELMELIN.POCOs.Spif
{
    public class SPIFFavourite
    {
        public int spif_favourite_id { get; set; }
        public int spif_id { get; set; }
        public bool is_favourite { get; set; }
        public int person_id { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_date { get; set; }


        /// <summary>
        /// From here down, the map marks each property with Ignore, which keeps it out of the
        /// spif_favourite columns.
        /// </summary>
        public int spif_type { get; set; }
        public int reward_type { get; set; }
        public decimal reward_value { get; set; }
        public bool is_active { get; set; }
        public bool spif_is_locked { get; set; }
    }

    public class SpifFavouriteMap : Binarytree.Data.Mapping.EntityMap<SPIFFavourite>
    {
        public SpifFavouriteMap()
        {
            EntityName = "spif_favourite";
            Map(f => f.spif_favourite_id).Column("spif_favourite_id").Key().ReadOnly().OrderBy();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.is_favourite).Column("is_favourite");
            Map(f => f.person_id).Column("person_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_date).Column("last_date");
            // AutoMap runs after these calls. Any new non-column property needs its own Ignore
            // line here too.
            Map(f => f.spif_type).Ignore();
            Map(f => f.reward_type).Ignore();
            Map(f => f.reward_value).Ignore();
            Map(f => f.is_active).Ignore();
            Map(f => f.spif_is_locked).Ignore();
            AutoMap();
        }
    }
}
