/*
 * Updates a person record for admins and runs read-only lookups of names, order counts, reward
 * balances, people by email or username, and a person's role and teams. UpdatePOIPerson works
 * through the db context and getPersonPermits, saving twice. Each lookup opens an SQLExecute on
 * ConnectionHelpers.GetConnectionInfo(), runs one SQL string built by concatenation or
 * string.Format, and takes its first row. The update and each lookup catch any exception, log it
 * through ErrorHandler.ErrorLog, and return null or 0. An import status enum and a small result
 * holder for import entries close the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Entity;
using SELMELIN.Utilities;
using System.Web;
using DataAnnotationsExtensions;
using SELMELIN.POCOs.Profile;

using SELMELIN.Data.Data_Helpers;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using SELMELIN.POCOs.PersonCompanyRole;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {

        #region *** Admin Functions ***

        #region Update Small POI
        /// <summary>
        /// Loads the person by person_id, copies the profile fields onto it, saves, then mirrors
        /// the active flag onto the person's permit row for the company. It returns the Profile
        /// that was passed in, not the stored entity, or null when the person is missing, the
        /// usernames differ, or anything throws.
        /// </summary>
        public POICompanyUser UpdatePOIPerson(POICompanyUser Profile, bool SkipMailActivation, string password, string language, int companyID = 0)
        {
            try
            {
                #region Set some variables
                string ret = string.Empty;

                // A companyID of 0, the default, falls back to the logged-in user's company.
                if (companyID == 0)
                {
                    companyID = CurrentProfile.LoginUser.company;
                    ret = CurrentProfile.LoginUser.username;
                }

                #endregion

                var person = db.person.Where(o => o.person_id == Profile.person_id).FirstOrDefault();
                // The stored and submitted usernames must match after trimming and lower-casing,
                // so a mismatched person_id updates nothing. A null username on either side throws
                // and is caught, returning null.
                if (person == null || person.username.Trim().ToLower() != Profile.username.Trim().ToLower())
                {
                    return null;
                }

                // Trim throws on a null email, surname or name. No field has been saved yet at
                // this point, so such a profile leaves the row untouched.
                person.email = Profile.email.Trim();
                person.last_name = Profile.surname.Trim();
                person.first_name = Profile.name.Trim();
                person.title = Profile.title;
                person.mobile = Profile.mobile;
                person.phone = Profile.mobile;
                // A missing employee code is stored as an empty string rather than null.
                person.employee_code = !string.IsNullOrEmpty(Profile.employee_code) ? (Profile.employee_code).Trim() : "";
                person.gender = Profile.gender;
                person.address = Profile.address;
                person.city = Profile.city;
                person.country = Profile.country;
                person.age = Profile.age;
                // The boolean active flag is stored as the integer 1 or 0.
                person.activated = Profile.active ? 1 : 0;

                // The person changes are committed here, before the permit lookup. If that lookup
                // or the second save throws, these changes stay saved even though the method
                // returns null.
                db.SaveChanges();

                //get person permissions
                var per = getPersonPermits(person.person_id, companyID);
                // With no permit row for this company, the person update still counts as done and
                // Profile is returned.
                if (per != null)
                {
                    per.active = Profile.active;
                    db.SaveChanges();
                }

                return Profile;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:UpdatePOIPerson", "");
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Reads the name column of mobile_app_poi under the alias first_name so it fills
        /// Person.first_name. An id of 0 returns null without touching the database.
        /// </summary>
        public POCOs.Profile.Person GetPeoplename(int id)
        {

            try
            {
                Person POCO = null;
                if (id != 0)
                {
                    using (SQLExecute query = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        string strQuery = @"select name as first_name from mobile_app_poi where id = " + id;
                        POCO = query.Query<Person>(strQuery).FirstOrDefault();
                    }
                }
                return POCO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPeopleByCompanyID", "Error");
                return null;
            }
        }
        /// <summary>
        /// Counts the market_place_order rows created by the user, aliased as id. Returns 0 for
        /// user 0 or on any error.
        /// </summary>
        public int Getorderbyuser(int user)
        {
            try
            {
                int POCO = 0;
                if (user != 0)
                {
                    using (SQLExecute query = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        string strQuery = @"select count(create_user) as id from market_place_order where create_user = " + user;
                        POCO = query.Query<int>(strQuery).FirstOrDefault();
                    }
                }
                return POCO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPeopleByCompanyID", "Error");
                return 0;
            }
        }
        /// <summary>
        /// Sums balance_value over mywallet_balance rows whose wallet_id equals the given user
        /// value. Returns 0 for user 0 or on any error.
        /// </summary>
        public int Getrewardbyuser(int user)
        {
            try
            {
                int POCO = 0;
                if (user != 0)
                {
                    using (SQLExecute query = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        string strQuery = @"Select sum(balance_value)  as id from mywallet_balance where  wallet_id = " + user;
                        POCO = query.Query<int>(strQuery).FirstOrDefault();
                    }
                }
                return POCO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPeopleByCompanyID", "Error");
                return 0;
            }
            
        }
        
        /// <summary>
        /// Net reward points: the wallet balance sum minus the points of gift orders that are not
        /// deleted. Both sums are read as strings so that a missing sum can be tested for null.
        /// </summary>
        public int Gettotalrewardbyuser(int person_id)
        {
            try
            {
                int POCO = 0;
                var balanceSum = "";
                var giftPointsSum = "";
                if (person_id != 0)
                {
                    using (SQLExecute query = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        string strQuery = @"Select sum(balance_value)  as id from mywallet_balance where  wallet_id = " + person_id;
                        balanceSum = query.Query<string>(strQuery).FirstOrDefault();

                        // In SQL, "is not true" also keeps rows whose is_deleted is NULL, so those
                        // gift orders are subtracted too.
                        string strQueryuser = @"Select sum(points)  as id from market_place_gift_order where is_deleted is not true and create_user = " + person_id;
                        giftPointsSum = query.Query<string>(strQueryuser).FirstOrDefault();
                    
                    }
                    // Both sums present, for example "500" and "120": the result is 500 - 120 =
                    // 380. With no gift points, the result is just the balance, e.g. 500. A null
                    // balance gives 0, because Convert.ToInt32 on a null string returns 0. A sum
                    // that is not a whole-number string throws, and the method returns 0.
                    if(balanceSum != null && giftPointsSum != null)
                    {
                        POCO = Convert.ToInt32(balanceSum) - Convert.ToInt32(giftPointsSum);
                    }
                    else
                    {
                        POCO = Convert.ToInt32(balanceSum);
                    }
                    
                }
                return POCO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPeopleByCompanyID", "Error");
                return 0;
            }
            
        }
        /// <summary>
        /// Finds the first person row whose email matches. Single quotes are doubled so the value
        /// stays inside the SQL string literal. Only an empty string skips the query. A null email
        /// becomes '' and is still queried.
        /// </summary>
        public POCOs.Profile.Person GetEmail(string email , string username )
        {
            try
            {
                POCOs.Profile.Person POCO = null;
                if (email != "")
                {
                   
                    using (SQLExecute query = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        string strQuery = @"Select * from person where  email = '" + (email ?? string.Empty).Replace("'", "''") + "'" ;
                        POCO = query.Query<POCOs.Profile.Person>(strQuery).FirstOrDefault();
                    }
                }
                return POCO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetEmail", "Error");
                return null;
            }
            
        }
        /// <summary>
        /// Finds the first person row by exact username, with quotes doubled as above. A null
        /// username returns null, but an empty one is still queried.
        /// </summary>
        public POCOs.Profile.Person Getusername(string email, string username)
        {
            try
            {
                POCOs.Profile.Person POCO = null;
                if (username != null)
                {

                    using (SQLExecute query = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        string strQuery = @"Select * from person where  username ='" + username.Replace("'", "''") +"'";
                        POCO = query.Query<POCOs.Profile.Person>(strQuery).FirstOrDefault();
                    }
                }
                return POCO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetEmail", "Error");
                return null;
            }

        }
        /// <summary>
        /// Builds one PersonRoleByTeam from the user's first team row. Its team_description is
        /// replaced by every distinct team joined with ", ", and its role description comes from
        /// the first role row. For example, teams North and South give "North, South".
        /// </summary>
        public POCOs.PersonCompanyRole.PersonRoleByTeam GetRoleandStorebyuser(string storeidkey , int person_id , int company_id)
        {
            try
            {
                // The role query filters by person_id only, not company, so with several roles the
                // first row returned wins. The team query compares user_id as a quoted value.
                string gettrole = string.Format(@"select company_role.description as role_description from person_company_role join company_role on person_company_role.role_id=company_role.role_id   where person_id = {0};",person_id);
                string gettteambyuser = string.Format(@"SELECT DISTINCT cs.description AS team_description FROM company_store_users csu Join company_stores cs ON csu.company_id = cs.company_id WHERE csu.company_id = {0} AND csu.user_id = '{1}' AND csu.store_id = cs.store_id", company_id, person_id);
                POCOs.PersonCompanyRole.PersonRoleByTeam POCO = null;
                POCOs.PersonCompanyRole.PersonRoleByTeam POCO2 = null;
                List<POCOs.PersonCompanyRole.PersonRoleByTeam> arrayteam = null;
                List<string> arraystaring = new List<string>();
                using (SQLExecute query = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    POCO = query.Query<POCOs.PersonCompanyRole.PersonRoleByTeam>(gettteambyuser).FirstOrDefault();
                }
                using (SQLExecute query = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    POCO2 = query.Query<POCOs.PersonCompanyRole.PersonRoleByTeam>(gettrole).FirstOrDefault();
                }
                using (SQLExecute query = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    arrayteam = query.Query<POCOs.PersonCompanyRole.PersonRoleByTeam>(gettteambyuser).ToList();
                }
                foreach (var POCO3 in arrayteam)
                {
                    arraystaring.Add(POCO3.team_description);
                }
                        // With no team row or no role row, POCO or POCO2 is null and this throws;
                        // the catch then returns null.
                        POCO.team_description = String.Join(", ", arraystaring);
                        POCO.role_description = POCO2.role_description;
                        return POCO;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:GetRoleandStorebyuser", "");
                return null;
            }
            
        }
        /// <summary>
        /// Looks up the first person by email alone, with the same quoting and empty-string rule as
        /// GetEmail.
        /// </summary>
        public POCOs.Profile.Person GetdatabyEmailandusername(string email , string first_name)
        {
            try
            {
                POCOs.Profile.Person POCO = null;
                if (email != "")
                {

                    using (SQLExecute query = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        string strQuery = @"Select * from person where email = '" + (email ?? string.Empty).Replace("'", "''") + "'";
                        POCO = query.Query<POCOs.Profile.Person>(strQuery).FirstOrDefault();
                    }
                }
                return POCO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetEmail", "Error");
                return null;
            }
        }
        #endregion


        /// <summary>
        /// Status of one import entry. The values are explicit numbers, so anything that stores or
        /// compares them relies on these exact values.
        /// </summary>
        public enum ImportUsersEntryStatus
        {
            New = 100,
            Success = 200,
            Skipped = 250,
            Failed = 300
        }
        #region Utils

        /// <summary>
        /// Ties the message and success flag for one processed import entry to that entry; the
        /// constructor sets all three.
        /// </summary>
        protected class entryProcessResult
        {
            public string message { get; set; }
            public bool sucess { get; set; }

            public POCOs.Profile.ImportUsersEntry Entry;

            public entryProcessResult(string msg, bool sc, POCOs.Profile.ImportUsersEntry user)
            {
                message = msg;
                sucess = sc;
                Entry = user;
            }
        }

        #endregion
    }
}
