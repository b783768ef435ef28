/*
 * Links a SPIF header to a target entity, identified by an id plus a free-text type with an
 * optional comment. The class maps to spf_spif_targets, with id as the read-only ordering key and
 * every other property auto-mapped.
 */
using System;
using System.Linq;
using SELMELIN.POCOs.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPIFTarget : BTInfra.Data.IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public int spf_spif_header_id { get; set; }
        public int entity_id { get; set; }
        /// <summary>
        /// The 200-character limit is checked only where DataAnnotations validation runs. Assigning
        /// a longer string to the property does not throw.
        /// </summary>
        [StringLength(200)]
        public string entity_type { get; set; }
        [StringLength(200)]
        public string comment { get; set; }
        public bool is_deleted { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }
    }

    public class SPIFTargetMap : Binarytree.Data.Mapping.EntityMap<SPIFTarget>
    {
        public SPIFTargetMap()
        {
            EntityName = "spf_spif_targets";
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
           
            AutoMap();
        }

    }
}
