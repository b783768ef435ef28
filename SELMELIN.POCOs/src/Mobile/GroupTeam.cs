/*
 * Represents one link between a store group and a store for mobile clients, with the store id
 * exposed as team_id.
 */
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.Mobile
{
    public class GroupTeam
    {
        public GroupTeam(SELMELIN.POCOs.Company.CompanyStoreGroupStores groupTeam)
        {
            group_id = groupTeam.store_group_id;
            team_id = groupTeam.store_id;
        }

        public int group_id { get; set; }
        public int team_id { get; set; }  
    }      
}
