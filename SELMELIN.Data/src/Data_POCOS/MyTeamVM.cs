using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS
{
    /// <summary>
    /// View model for the team screen. Logs holds the team member rows, and availableTeamRoles is a
    /// set, so a role ID appears at most once and lookups by ID are cheap.
    /// </summary>
    public class MyTeamVM : BasePageConfig
    {
        /// <summary> Holds list of employees under current user as per hierarchy set </summary>
        public List<TeamMemberInfo> Logs { get; set; }

        /// <summary> List of active roles </summary>
        public List<CompanyRole> Roles { get; set; }

        /// <summary> HashSet of roles available to manage </summary>
        public HashSet<int> availableTeamRoles { get; set; }
    }
}
