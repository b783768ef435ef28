/*
 * Defines one scale band of a reward system and maps it to the spf_spif_reward_system_scales
 * table. A band is a min_value to max_value range with an amount, plus status, audit and company
 * columns. The map names the table and sets id by hand as a read-only key used for ordering.
 * AutoMap then handles the remaining properties and skips those marked Ignore. The ignored ones,
 * such as spif_id, reward_amount, forevery_limit and RewardTypeDescription, repeat names found on
 * SPFReward but are not columns of this table.
 */
using System;
using System.Linq;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPFRewardScale : BTInfra.Data.IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public int spif_reward_system_id { get; set; }
        public decimal min_value { get; set; }
        public decimal max_value { get; set; }
        public decimal amount { get; set; }
        public bool is_deleted { get; set; }
        public int status { get; set; }


        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        public string reward_type_comment { get; set; }
        public int reward_type_id { get; set; }
        public int scale_type_id { get; set; }

        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public int spif_id { get; set; }
        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public int reward_system_id { get; set; }
        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public int reward_amount { get; set; }
        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public int for_every_amount { get; set; }
        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public string scale_comment { get; set; }
        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public int forevery_limit { get; set; }
        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public string RewardTypeDescription { get; set; }
    }

    public class SPFRewardScaleMap : Binarytree.Data.Mapping.EntityMap<SPFRewardScale>
    {
        public SPFRewardScaleMap()
        {
            EntityName = "spf_spif_reward_system_scales";
            // id is configured explicitly, with key, read-only and order-by settings, before
            // AutoMap picks up every other mapped property.
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
            
            AutoMap();
        }
    }
}
