/*
 * Describes a reward type lookup row and maps it to spf_sys_reward_type. The row holds a code, a
 * description, a display order, a show-comment flag, and a small icon path and colour. Only id is
 * configured by hand, as a read-only ordering key; AutoMap covers the rest and skips State.
 */
using System.Linq;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPFRewardType : BTInfra.Data.IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public int code { get; set; }
        public string description { get; set; }

        public int order { get; set; }
        public bool show_comment { get; set; }
        public string icon_small_path { get; set; }
        public string icon_small_color { get; set; }

        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State { get; set; }
    }

    public class SPFRewardTypeMap : Binarytree.Data.Mapping.EntityMap<SPFRewardType>
    {
        public SPFRewardTypeMap()
        {
            EntityName = "spf_sys_reward_type";
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();

            AutoMap();
        }
    }
}
