/*
 * A plain pair of text fields, a team description and a role description, with no behavior.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.PersonCompanyRole
{
    public class PersonRoleByTeam
    {
        public string team_description { get; set; }
        public string role_description { get; set; }

    }
}
