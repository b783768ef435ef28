/*
 * Holds the facts about a logged-in person: identity, current company and store, language,
 * permission and license codes, region, time zone data, and role and permission lists. The full
 * constructor fills the core identity fields from its arguments, with defaults for the trailing
 * ones, and creates empty permission lists; the parameterless constructor leaves every member at
 * its default.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.PersonCompanyRole;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class LoginInfo
    {
        public int person_id {get; set;}
        public string username { get; set; }
        public string name { get; set; }
        public int company { get; set; }
        public int store { get; set; }
        public string storecode { get; set; }
        public string language { get; set; }
        public string companydescription { get; set; }
        public int permission { get; set; }
        public int license { get; set; }
        public int companycount { get; set; }
        public string Region { get; set; }
        public System.DateTime LastLogin { get; set; }
        public int timezone_id { get; set; }
        public int timediff { get; set; }
        public string timezonecode { get; set; }
        public string timezonename { get; set; }
        public List<CompanyRoleModulePermissions> PersonRolePermissions { get; set; }
        public List<CompanyRoleModulePermissions> PersonStoreRolePermissions { get; set; }
        public List<PersonCompanyRole> PersonCompanyRoles { get; set; }
        public List<CompanyStoreUsers> PersonStoreRoles { get; set; }


        public LoginInfo()
        {

        }

        /// <summary>
        /// The second argument is the username and the third is the display name. Omitted arguments
        /// fall back to defaults, e.g. new LoginInfo(5, "u", "User", 3) gives store 0, storecode
        /// "", language "en", permission 0 and timezone_id 0.
        /// </summary>
        public LoginInfo(int personID,    string usrName,    string
nameDesc,    int compID,    int storeID =    0,    string storeCode =    "",    string
lang = "en",    int perm =    0,    string companydescription =    "",    int cmpCount = 0,    string rgn =    "", int timezone_id = 0)
        {
            //initialize login information.
            this.person_id          = personID;
            this.name               = nameDesc;
            this.username           = usrName;
            this.company            = compID;
            this.store              = storeID;
            this.storecode          = storeCode;
            this.language           = lang;
            this.permission         = perm;
            this.companydescription = companydescription;
            this.companycount       = cmpCount;
            this.Region             = rgn;

            // Only these two lists start out empty; PersonCompanyRoles and PersonStoreRoles stay
            // null, and license, LastLogin, timediff, timezonecode and timezonename keep their
            // defaults until set.
            this.PersonRolePermissions = new List<CompanyRoleModulePermissions>();
            this.PersonStoreRolePermissions = new List<CompanyRoleModulePermissions>();
            this.timezone_id = timezone_id;
        }
    }
}
