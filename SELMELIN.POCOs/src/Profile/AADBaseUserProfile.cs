/*
 * Holds a user profile as a flat set of camelCase string properties plus a list of business
 * phones. No logic runs here, so every value is whatever the filling code supplies, and unset
 * properties stay null.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Profile
{
    public class AADBaseUserProfile
    {
        public string id { get; set; }
        public string displayName { get; set; }
        public string givenName { get; set; }
        public string jobTitle { get; set; }
        public string mail { get; set; }
        public string mobilePhone { get; set; }
        public string officeLocation { get; set; }
        public string preferredLanguage { get; set; }
        public string surname { get; set; }
        public string userPrincipalName { get; set; }
        public List<string> businessPhones { get; set; }
        public string employeeID { get; set; }

    }
}
