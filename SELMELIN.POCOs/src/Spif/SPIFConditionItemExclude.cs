/*
 * Records one condition item of a SPIF together with an integer exclusion value, and maps it to
 * spif_condition_item_exclude. The parameterless constructor leaves every field at its default.
 * The other constructor builds a new row from a ConditionItemDTO, copying the item's condition id,
 * id and code. It stamps both the creator and the last user with the same person, and both dates
 * with local time. table_id stays 0 in both cases.
 */
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Spif
{
    public class SPIFConditionItemExclude
    {
        [PrimaryKey]
        public int table_id { get; set; }
        public int spif_id { get; set; }
        public int spif_condition_id { get; set; }
        public int item_id { get; set; }
        public string item_code { get; set; }
        /// <summary>
        /// This is stored as an int rather than a bool. The constructor copies whatever isExcluded
        /// value it is given, without range checks.
        /// </summary>
        public int is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }

        public SPIFConditionItemExclude() { 
        
        }
        /// <summary>
        /// item is dereferenced without a check, so passing null throws NullReferenceException
        /// before any field is set.
        /// </summary>
        public SPIFConditionItemExclude(ConditionItemDTO item, int personID, int spifID, int isExcluded) { 
            this.spif_id = spifID;
            this.spif_condition_id = item.condition_id;
            this.item_id = item.id;
            this.item_code = item.code;
            this.is_excluded = isExcluded;
            // DateTime.Now is read twice, so create_date and last_update can differ by a tick.
            // Both values are local time, not UTC.
            this.create_date = DateTime.Now;
            this.last_update = DateTime.Now;
            this.create_user = personID;
            this.last_user = personID;
        }

    }

    public class SPIFConditionItemExcludeMap : Binarytree.Data.Mapping.EntityMap<SPIFConditionItemExclude>
    {
        public SPIFConditionItemExcludeMap()
        {
            EntityName = "spif_condition_item_exclude";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.item_id).Column("item_id");
            Map(f => f.item_code).Column("item_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }
}
