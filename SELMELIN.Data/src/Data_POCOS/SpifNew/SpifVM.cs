/*
 * Gathers what a SPIF page needs: header details and rewards, and dropdown lists for scopes,
 * types, groups, families, categories, target types, statuses, reward systems, scale types and
 * reward types. It also holds arrays of the selected target roles, store group areas and areas,
 * the target list, and full reward type records next to the reward type dropdown.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.SpifNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS.SpifNew
{
    /// <summary>Resource for the SPIFVM</summary>
    public class SpifVM : BasePageConfig
    {
        public SPFHeader BasicInfo { get; set; }
        public List<SPFReward> Rewards { get; set; }
        public List<Generic_DropdownList> scopes { get; set; }
        public List<Generic_DropdownList> types { get; set; }
        public List<Generic_DropdownList> groups { get; set; }
        public List<Generic_DropdownList> families { get; set; }
        public List<Generic_DropdownList> categories { get; set; }
        public List<Generic_DropdownList> targetTypes { get; set; }
        public List<Generic_DropdownList> statuses { get; set; }
        public List<Generic_DropdownList> rewardSystems { get; set; }
        public List<Generic_DropdownList> scaleTypes { get; set; }
        public List<Generic_DropdownList> rewardTypes { get; set; }
        public string[] TargetUsersRolesSelected { get; set; }
        public string[] TargetStoreGroupAreaSelected { get; set; }
        public string[] TargetAreaSelected { get; set; }
        public List<SpifTargetDTO> TargetList { get; set; }
        public List<SPFRewardType> rewardTypesList { get; set; }
    }
}
