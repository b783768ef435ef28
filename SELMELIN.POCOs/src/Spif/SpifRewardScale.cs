using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// SPIF Reward Scale POCO/DTO 
    /// </summary>
    /// <remarks>
    /// Created on March 10 2017 07:10:00 AM
    /// </remarks>
    public class SPIFRewardScale
    {
        /// <summary>
        /// Gets or sets Table Id.
        /// </summary>
        [PrimaryKey]
        public int table_id { get; set; }
        /// <summary>
        /// Gets or sets Spif Reward Id.
        /// </summary>
        public int spif_reward_id { get; set; }
        /// <summary>
        /// Gets or sets Step Id.
        /// </summary>
        public int step_id { get; set; }
        /// <summary>
        /// Gets or sets Min Value.
        /// </summary>
        public decimal min_value { get; set; }
        /// <summary>
        /// Gets or sets Max Value.
        /// </summary>
        public decimal max_value { get; set; }
        /// <summary>
        /// Gets or sets Reward Ammount.
        /// </summary>
        public decimal reward_ammount { get; set; }
        /// <summary>
        /// Gets or sets Reward Multiplier Ammount.
        /// </summary>
        public decimal reward_multiplier { get; set; }
        /// <summary>
        /// Gets or sets Create Date.
        /// </summary>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Gets or sets Create User.
        /// </summary>
        public int create_user { get; set; }
        /// <summary>
        /// Gets or sets Last Update.
        /// </summary>
        public DateTime last_update { get; set; }
        /// <summary>
        /// Gets or sets Last User.
        /// </summary>
        public int last_user { get; set; }
        /// <summary>
        /// Gets or sets Company Id.
        /// </summary>
        public int company_id { get; set; }
        /// <summary>
        /// Determines whether the step is deleted and hidden from the interface, still refered to in the database.
        /// </summary>
        public bool is_deleted { get; set; }
    }

    /// <summary>
    /// SPIF Reward Scale Map 
    /// </summary>
    /// <remarks>
    /// Created on March 10 2017 07:10:00 AM
    /// </remarks>
    public class SPIFRewardScaleMap : EntityMap<SPIFRewardScale>
    {
        /// <summary>
        /// The reward_multiplier mapping is placed after company_id, but order does not matter here
        /// because every column is named.
        /// </summary>
        public SPIFRewardScaleMap()
        {
            // Each row is one step of a reward scale and belongs to the reward named by
            // spif_reward_id.
            EntityName = "spif_reward_scale";

            // table_id is the read-only key, so saving never writes it.
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_reward_id).Column("spif_reward_id");
            Map(f => f.step_id).Column("step_id");
            Map(f => f.min_value).Column("min_value");
            Map(f => f.max_value).Column("max_value");
            // The column name keeps the same spelling as the property; renaming either one breaks
            // the mapping.
            Map(f => f.reward_ammount).Column("reward_ammount");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.reward_multiplier).Column("reward_multiplier");

            // is_deleted is ignored, so a deleted step is not stored through this map and the flag
            // resets to false when the row is loaded.
            Map(f => f.is_deleted).Ignore();
            AutoMap();
        }
    }
}
