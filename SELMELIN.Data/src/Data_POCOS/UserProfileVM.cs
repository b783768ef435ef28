/*
 * Page model for a user profile: the person in two types, role and category text, team roles, the
 * user's shift ids, and dropdown lists of shifts, languages and time zones. P aliases
 * SELMELIN.POCOs, so the P-prefixed member types come from that namespace tree.
 */
using P = SELMELIN.POCOs;
using SELMELIN.POCOs;
using System.Collections.Generic;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.PersonCompanyRole;

namespace SELMELIN.Data.Data_POCOS
{
    public class UserProfileVM : BasePageConfig
    {
 
        public Person prs { get; set; }
        public P.Profile.Person_VM Person { get; set; }
        public string userRole{ get; set; }
        public string employeeCategory { get; set; }
        public List<P.PersonCompanyRole.PersonRoleByTeam> teamsAndRoles { get; set; }
        public List<int> user_shifts { get; set; }
        public List<P.Generic_DropdownList> all_shifts { get; set; }
        public List<P.Generic_DropdownList> all_language { get; set; }
        public List<P.Generic_DropdownList> all_timezone { get; set; }
    }
}
