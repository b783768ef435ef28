/*
 * Describes one reward row of a SPIF: the reward system and type, an optional type comment, the
 * amount, the per-amount settings, a deleted flag, and audit and company columns. The properties
 * that carry both Ignore attributes are skipped by the data mapping and by AutoMapper. They hold
 * the tracking State, the child scales and display text that are not row columns.
 */
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPFReward : BTInfra.Data.IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public int spif_id { get; set; }
        public int reward_system_id { get; set; }
        public int reward_type_id { get; set; }
        public string reward_type_comment { get; set; }
        public decimal reward_amount { get; set; }
        public int for_every_amount { get; set; }
        public bool is_deleted { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public int forevery_limit { get; set; }

        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until code assigns a list; check it before iterating.
        /// </summary>
        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public List< SPFRewardScale> Scales { get; set; }

        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public string RewardSystemDescription { get; set; }

        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public string RewardSystemComments { get; set; }

        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public bool ShowRewardTypeComment { get; set; }
    }
}
