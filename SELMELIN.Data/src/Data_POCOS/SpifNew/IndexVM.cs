/*
 * Page model on BasePageConfig holding SPIF member users, company roles and a set of team role
 * ids, in which duplicate ids collapse.
 */
using System.Collections.Generic;
using SELMELIN.POCOs;
using SELMELIN.POCOs.SpifNew;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data.Data_POCOS.SpifNew
{
    public class IndexVM : BasePageConfig
    {
        public List<SpifMemberInfoDto> Users { get; set; }
        public List<CompanyRole> Roles { get; set; }
        public HashSet<int> availableTeamRoles { get; set; }
    }
}
