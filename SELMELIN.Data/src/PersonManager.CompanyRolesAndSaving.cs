/*
 * Manages how a person belongs to a company: role rows, the company_people link, permission rows
 * and permission log entries, location and default-settings lookups, and a few raw SQL reports run
 * through SQLExecute. The create paths insert and save the person first, so that the generated
 * person_id can be used by the company_people, permission and role rows that follow.
 * AddUpdatePerson sends a Profile with person_id 0 to AddPerson and any other Profile to
 * UpdatePerson. Most methods catch every exception, log it through ErrorHandler with a method tag,
 * and return null, false, 0 or an empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using Microsoft.AspNet.Identity.Owin;
using System.Web;
using Microsoft.AspNet.Identity;
using System.DirectoryServices.AccountManagement;
using System.Configuration;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Messaging;
using SELMELIN.POCOs.PersonCompanyRole;
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        /// <summary>
        /// Returns every role row the person has in the company. When there are none, it inserts
        /// and saves a placeholder row with role_id 0, so a successful call returns at least one
        /// entry. With IgnoreCurrentUser set, loginUser is never read and may be null; the audit
        /// user ids then stay 0. Any exception gives null.
        /// </summary>
        public List<person_company_role> GetPersonCompanyRoles(Int32 personID, Int32 companyID, LoginInfo loginUser, bool IgnoreCurrentUser = false)
        {
            try
            {
                var user_id = 0;
                if (!IgnoreCurrentUser)
                {
                    user_id = loginUser.person_id;
                }

                // ToList runs the query at once. The returned rows stay tracked by db, which is
                // what lets AddUpdatePersonCompanyRoles pass them straight to Remove.
                List<person_company_role> roles = db.person_company_role.Where(p => p.person_id == personID && p.company_id == companyID).ToList();
                if (roles == null)
                {
                    roles = new List<person_company_role>();
                    roles.Add(new person_company_role());
                    roles[0].person_id = personID;
                    roles[0].company_id = companyID;
                    roles[0].role_id = 0;
                    roles[0].create_user = user_id;
                    roles[0].create_date = DateTime.Now;
                    roles[0].create_time = DateTime.Now.TimeOfDay;
                    roles[0].last_user = user_id;
                    roles[0].last_update = DateTime.Now;
                    roles[0].last_time = DateTime.Now.TimeOfDay;

                    db.person_company_role.Add(roles[0]);
                    db.SaveChanges();
                }
                // Empty result: build a placeholder with role 0, the current time and the audit
                // user, and save it at once. Example: person 5 in company 2 with no rows yields a
                // one-element list holding person 5, company 2, role 0.
                if (roles.Count == 0)
                {
                    roles.Add(new person_company_role());
                    roles[0].person_id = personID;
                    roles[0].company_id = companyID;
                    roles[0].role_id = 0;
                    roles[0].create_user = user_id;
                    roles[0].create_date = DateTime.Now;
                    roles[0].create_time = DateTime.Now.TimeOfDay;
                    roles[0].last_user = user_id;
                    roles[0].last_update = DateTime.Now;
                    roles[0].last_time = DateTime.Now.TimeOfDay;

                    db.person_company_role.Add(roles[0]);
                    db.SaveChanges();
                }

                return roles;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:GetPersonCompanyRoles", "");
                return null;
            }
        }

        /// <summary>
        /// Looks up a single role row through GetPersonCompanyRole, overwrites its role_id and
        /// saves. Any exception raised in the lookup, the assignment or the save is logged and
        /// turned into false.
        /// </summary>
        public bool AddUpdatePersonCompanyRole(Int32 personID, Int32 companyID, Int32 roleID, LoginInfo loginUser)
        {
            try
            {
                person_company_role role = GetPersonCompanyRole(personID, companyID, loginUser);
                role.role_id = roleID;
                db.SaveChanges();

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:AddUpdatgePersonCompanyRole", "");
                return false;
            }
        }

        /// <summary>
        /// Replaces the person's whole role set in the company. Existing rows are removed and one
        /// row is added per distinct role_id in roles, and a single SaveChanges commits both. A
        /// null roles list returns true before the database is touched. An empty list ends with no
        /// rows, though GetPersonCompanyRoles may first insert and save a role 0 placeholder that
        /// is then removed again. If that lookup returns null, the foreach throws and the method
        /// returns false.
        /// </summary>
        public bool AddUpdatePersonCompanyRoles(Int32 personID, Int32 companyID, List<PersonCompanyRole> roles, LoginInfo loginUser, bool IgnoreCurrentUser = false)
        {
            try
            {
                var user_id = 0;
                if (!IgnoreCurrentUser)
                {
                    user_id = loginUser.person_id;
                }
                if (roles == null)
                {
                    return true;
                }

                // Remove only marks each row for deletion. The deletes run together with the
                // inserts at the final SaveChanges.
                foreach (person_company_role role in GetPersonCompanyRoles(personID, companyID, loginUser, IgnoreCurrentUser))
                {
                    db.person_company_role.Remove(role);
                }

                // Holds the role ids already queued, so duplicates in the input collapse. Example:
                // roles 3, 3 and 7 produce two rows, for role 3 and role 7.
                List<int> existingRole = new List<int>();
                foreach (PersonCompanyRole role in roles)
                {
                    if (!existingRole.Contains(role.role_id))
                    {
                        var new_role = new person_company_role();

                        new_role.company_id = companyID;
                        new_role.person_id = personID;
                        new_role.role_id = role.role_id;
                        new_role.create_date = DateTime.Now;
                        new_role.create_time = DateTime.Now.TimeOfDay;
                        new_role.create_user = user_id;
                        new_role.last_update = DateTime.Now;
                        new_role.last_time = DateTime.Now.TimeOfDay;
                        new_role.last_user = user_id;

                        db.person_company_role.Add(new_role);
                        existingRole.Add(role.role_id);
                    }
                }

                // One commit for both the removals and the additions, so a failure here stores
                // neither.
                db.SaveChanges();

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:AddUpdatgePersonCompanyRole", "");
                return false;
            }
        }

        /// <summary>
        /// Raw SQL that returns the person's role ids in the company, kept only where
        /// company_store_users also links the person to the given store. The three ids are placed
        /// into the statement text by string.Format. Each row produced by the joins yields one
        /// entry, so the same role id can repeat. On error it logs the ids and returns an empty
        /// list, where its sibling queries return null.
        /// </summary>
        public List<int> GetCompanyRoleIDsByCompanyAndPersonID(int companyID, int person_id, int StoreID)
        {
            try
            {
                var sql = string.Format("select company_role.role_id from company_role join person_company_role on company_role.role_id=person_company_role.role_id join company_store_users ON company_store_users.user_id = person_company_role.person_id where person_id= {0} and person_company_role.company_id= {1} and company_store_users.store_id = {2};", person_id, companyID, StoreID);
                List<int> result = null;
                // A new SQLExecute is opened per call from the shared connection info, and the
                // using block disposes it once the query has returned.
                using (var bd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = bd.Query<int>(sql);
                }

                return result.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:GetCompanyRoleIDsByCompanyAndPersonID", $"companyId={companyID}, person_id={person_id}, store_id={StoreID}");
                return new List<int>();
            }
        }

        /// <summary>
        /// Returns the descriptions of the roles the person holds in the company, joining
        /// person_company_role to company_role on role_id. A role 0 placeholder row contributes a
        /// description only if company_role has a row with that id. Errors give null.
        /// </summary>
        public List<string> GetCompanyRoleById(int companyID, int person_id)
        {
            try
            {
                var sql = string.Format("select company_role.description from company_role join person_company_role on company_role.role_id=person_company_role.role_id where person_id= {0} and person_company_role.company_id= {1};", person_id, companyID);
                List<string>  result = null;
                using (var bd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = bd.Query<string>(sql);
                }

                return result.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:GetCompanyRoleById", $"companyId={companyID}, person_id={person_id}");
                return null;
            }
        }

        /// <summary>
        /// Returns the description of the person's employee category in the company, joining
        /// company_people.employee_category to person_category. The creation paths store category
        /// 0, which appears here only if person_category has a row with id 0. Errors give null.
        /// </summary>
        public List<string> GetEmployeeCategoryById(int companyID, int person_id)
        {
            try
            {
                var sql = string.Format("select person_category.description from company_people join person_category on company_people.employee_category=person_category.person_category_id where person_id= {0} and company_people.company_id= {1};", person_id, companyID);
                List<string> result = null;
                using (var bd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = bd.Query<string>(sql);
                }

                return result.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:GetEmployeeCategoryById", $"companyId={companyID}, person_id={person_id}");
                return null;
            }
        }

        /// <summary>
        /// For each company_store_users row of the person in the company, returns the store's
        /// description and the role's description. They are aliased as team_description and
        /// role_description for the PersonRoleByTeam rows. Errors give null.
        /// </summary>
        public List<PersonRoleByTeam> GetRoleForeachTeamByUserId(int companyID, int person_id)
        {
            try
            {
                var sql = string.Format("select company_stores.description as team_description,company_role.description as role_description from company_store_users join company_stores on company_store_users.store_id=company_stores.store_id join company_role on company_store_users.role_id=company_role.role_id where company_store_users.user_id= {0} and company_store_users.company_id= {1};", person_id, companyID);
                List<PersonRoleByTeam> result = null;
                using (var bd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = bd.Query<PersonRoleByTeam>(sql);
                }
                return result.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:GetRoleForeachTeamByUserId", $"companyId={companyID}, person_id={person_id}");
                return null;
            }
        }

        /// <summary>
        /// Overload that takes the person and company ids from the login and delegates to the
        /// id-based version.
        /// </summary>
        public Int32 getPersonLocationId(LoginInfo loginUser)
        {
            try
            {
                return getPersonLocationId(loginUser.person_id, loginUser.company);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:getPersonLocationId", loginUser.person_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Reads the first person_location row for the person and company and returns its
        /// location_id. Both "no row" and "failure" give 0, so callers cannot tell them apart.
        /// </summary>
        public Int32 getPersonLocationId(Int32 personID, Int32 companyID)
        {
            try
            {
                Int32 locationID = 0;
                person_location loc_pers = db.person_location.Where(o => o.person_id == personID && o.company_id == companyID).FirstOrDefault();
                if (loc_pers != null)
                {
                    locationID = loc_pers.location_id;
                }

                return locationID;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:GetPersonLocationID", personID.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Two-step lookup. The person_location row supplies location_id, which must then match a
        /// company_location in the same company. Null when the person has no location row, when the
        /// company has no such location, or on error.
        /// </summary>
        public company_location getPersonCompanyLocation(Int32 personID, Int32 companyID)
        {
            try
            {
                person_location persLoc = db.person_location.Where(o => o.person_id == personID && o.company_id == companyID).FirstOrDefault();
                if (persLoc == null)
                {
                    return null;
                }

                return db.company_location.Where(o => o.location_id == persLoc.location_id && o.company_id == companyID).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:getPersonCompanyLocation", personID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Get-or-create. A missing defaults row is inserted with expense_start_end_init_interval 0
        /// and saved, so later calls find it instead of adding another. Errors give null.
        /// </summary>
        public person_default getPersonDefaults(Int32 personID, Int32 companyID)
        {
            try
            {
                person_default pDef = db.person_default.Where(o => o.person_id == personID && o.company_id == companyID).FirstOrDefault();
                if (pDef == null)
                {
                    pDef = new person_default();
                    pDef.person_id = personID;
                    pDef.company_id = companyID;
                    pDef.expense_start_end_init_interval = 0;

                    db.person_default.Add(pDef);
                    db.SaveChanges();
                }

                return pDef;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:getPersonDefaults", personID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Matches an existing person by email, then by username, both case-insensitive. It links
        /// them to the logged-in user's company taken from CurrentProfile, not to a company passed
        /// in. It copies active and user_type onto their permission row and fills Profile from the
        /// stored person. When no person matches, Profile comes back unchanged. Errors give null.
        /// </summary>
        public CompanyUser AddExistingPerson(CompanyUser Profile, bool SkipMailActivation, string language)
        {
            try
            {
                String pin = string.Empty;
                bool permissionsChanged = false;
                bool isNewCompUser = false;
                person person;

                // The username fallback is tried only when no person has this email.
                person = db.person.Where(o => o.email.ToLower() == Profile.email.ToLower()).FirstOrDefault();

                if (person == null)
                {
                    person = db.person.Where(o => o.username.ToLower() == Profile.username.ToLower()).FirstOrDefault();
                }

                if (person != null)
                {
                    //is user already in the company?
                    company_people companyPeople = db.company_people.Where(cp => cp.person_id == person.person_id && cp.company_id == CurrentProfile.LoginUser.company).FirstOrDefault();
                    person_permissions pPermits = null;
                    // The log entry starts with neutral values and is stored only if the
                    // permissions actually change.
                    person_permissions_log log = new person_permissions_log();
                    log.active = false;
                    log.company_added = false;
                    log.company_id = CurrentProfile.LoginUser.company;
                    log.company_removed = false;
                    // create_date is stored as text: the current short date and short time in the
                    // current culture.
                    log.create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    log.create_user = CurrentProfile.LoginUser.username;
                    log.license_type = 0;
                    log.person_id = person.person_id;
                    log.user_type = 0;
                    log.update_id = 0;

                    //Get current company user
                    pPermits = this.getPersonPermits(person.person_id, CurrentProfile.LoginUser.company);

                    //the person is currenlty in the company  so permission change
                    if (pPermits.active != Profile.active || pPermits.user_type != Profile.user_type)
                    {
                        // The stored values are compared before the assignments below overwrite
                        // them. Once those assignments run, the same comparison could no longer
                        // detect a change.
                        permissionsChanged = true;
                    }

                    // A new company link is inserted and saved, and log.company_added is set.
                    // Added2Company is then called with isNewCompUser false, and its out pin
                    // decides whether membership setup runs at the end. Setting company_added does
                    // not by itself store the log entry.
                    if (companyPeople == null)
                    {
                        companyPeople = new company_people();
                        companyPeople.company_id = CurrentProfile.LoginUser.company;
                        companyPeople.person_id = person.person_id;
                        companyPeople.create_date = DateTime.Now;
                        companyPeople.create_time = DateTime.Now.TimeOfDay;
                        companyPeople.create_user = CurrentProfile.LoginUser.username;

                        log.company_added = true;

                        db.company_people.Add(companyPeople);
                        db.SaveChanges();
                        OldMessenger.Added2Company(person.person_id, CurrentProfile.LoginUser.company, isNewCompUser, CurrentProfile.LoginUser.language, SkipMailActivation, out pin);
                    }

                    //Update permissions
                    pPermits.active = Profile.active;
                    pPermits.user_type = Profile.user_type;

                    // The log records the new active and user_type values. The license type and
                    // subscription are copied from the existing permission row.
                    log.active = Profile.active;
                    log.user_type = Profile.user_type;
                    //Use premade licence type and subscription id to have the same licence type across older records
                    log.license_type = pPermits.license_type;
                    log.company_subscription_id = pPermits.company_subscription_id;

                    // This first save stores the permission changes before the log entry is added.
                    db.SaveChanges();
                    //Add permissions
                    log.person_id = person.person_id;
                    Profile.person_id = person.person_id;

                    // The log entry is added only when active or user_type differed from the
                    // stored values.
                    if (permissionsChanged)
                    {
                        db.person_permissions_log.Add(log);
                    }

                    db.SaveChanges();
                    // Profile is overwritten with the stored title, names, id and email, so the
                    // caller sees the database values rather than what was submitted.
                    Profile.title = person.title;
                    Profile.name = person.first_name;
                    Profile.surname = person.last_name;
                    Profile.person_id = person.person_id;
                    Profile.email = person.email;
                }

                // pin starts empty and can only be filled by Added2Company, which is called only
                // when a new company link was created. Membership setup then runs with an empty
                // password.
                if (!string.IsNullOrEmpty(pin))
                {
                    this.MagAddUserToMembership(pin, "", language);
                }

                return Profile;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:AddExistingPerson", "");
                return null;
            }
        }

        /// <summary>
        /// Passes a null loginUser with IgnoreCurrentUser true, so the audit user ids are 0. The
        /// bool result is discarded, so a failure shows only in the error log.
        /// </summary>
        public void SaveCompanyRoles(int person_id, int company_id, List<PersonCompanyRole> roles)
        {
            AddUpdatePersonCompanyRoles(person_id, company_id, roles, null, true);
        } 

        /// <summary>
        /// Updates an existing person. It returns null when no person has that id or when the
        /// trimmed, lowercased usernames differ, so the username cannot be changed through this
        /// method. After that it writes the profile fields, the permission row for companyID and
        /// the company_people employee_category, saving after each stage. Called through
        /// AddUpdatePerson, employee_category keeps its default 0.
        /// </summary>
        public CompanyUser UpdatePerson(CompanyUser Profile, String language, Int32 companyID = 0, int employee_category = 0)
        {
            try
            {
                person Person = db.person.Where(o => o.person_id == Profile.person_id).FirstOrDefault();
                // Example: a stored username of "JSmith " and a profile username of "jsmith" match
                // once trimmed and lowercased.
                if (Person == null || Person.username.Trim().ToLower() != Profile.username.Trim().ToLower())
                {
                    return null;
                }

                // A null email, surname, name or employee_code throws at its Trim call, and the
                // catch turns that into a null result.
                Person.email = Profile.email.Trim();
                Person.last_name = Profile.surname.Trim();
                Person.first_name = Profile.name.Trim();
                Person.title = Profile.title;
                Person.phone = Profile.phone;
                Person.mobile = Profile.mobile;
                Person.preferred_lang = Profile.preferred_lang;
                Person.timezone_id = Profile.timezone_id;
                Person.default_pharmacy_id = Profile.default_pharmacy_id;
                Person.default_mobile_language_id = Profile.default_mobile_language_id;
                Person.min_favorite_pharmacy = Profile.min_favorite_pharmacy;
                Person.mobile = Profile.mobile;
                Person.skin_type = Profile.skin_type;
                Person.favorite = Profile.favorite;
                Person.employee_code = Profile.employee_code.Trim();

                // Each stage saves separately. A failure in the permission or company_people steps
                // therefore leaves the person's field changes already stored.
                db.SaveChanges();

                person_permissions permits = this.getPersonPermits(Person.person_id, companyID);
                permits.active = Profile.active;
                permits.user_type = Profile.user_type;
                // Setting the state to Modified makes Entity Framework write every column of the
                // row on the next save.
                db.Entry(permits).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();    // 2015-06-26  -added so that entity updates are saved.



                company_people people = db.company_people.Where(cp => cp.person_id == Person.person_id && cp.company_id == companyID).FirstOrDefault();

                // A missing company link is created with the given category, and an existing link
                // has its category overwritten.
                if (people == null)
                {
                    db.company_people.Add(new company_people()
                    {
                        company_id = companyID,
                        person_id = Person.person_id,
                        create_date = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        create_user = Person.username,
                        employee_category = employee_category
                    });
                }
                else
                {
                    people.employee_category = employee_category;
                    db.Entry(people).State = System.Data.Entity.EntityState.Modified;
                }

                db.SaveChanges();

                return Profile;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:AddUpdatePerson", "");
                return null;
            }
        }

        /// <summary>
        /// Creates a brand-new person without checking for an existing username or email. It then
        /// links them to companyID, adds a permission row and one role row taken from
        /// Profile.role_id, audited as creatingUser. The first save produces Person.person_id for
        /// the dependent rows, and the second commits those rows together. Returns Profile with the
        /// new id, or null on error.
        /// </summary>
        public CompanyUser OnAppUserCreated(CompanyUser Profile, string password, int companyID, int creatingUser)
        {
            // A single captured time keeps every timestamp on the new rows identical.
            DateTime now = DateTime.Now;
            try
            {
                person Person = new person()
                {
                    username = Profile.username,
                    email = Profile.email,
                    last_name = Profile.surname,
                    first_name = Profile.name,
                    activated = 1,
                    activation_code = System.Guid.NewGuid().ToString(),
                    activation_date = now,
                    activation_time = now.TimeOfDay,
                    birthdate = "",
                    create_date = now,
                    create_time = now.TimeOfDay,
                    facebook_account = "",
                    gender = 0,
                    google_account = "",
                    last_time = now.TimeOfDay,
                    last_update = now,
                    mobile = "",
                    msn_account = "",
                    person_id = 0,
                    personal_description = "",
                    phone = Profile.phone ?? "",
                    title = Profile.title,
                    address = "Mumbai",
                    city = "Mumbai",
                    country = 0,
                    age = 0,
                    timezone_id = Profile.timezone_id,
                    preferred_lang = Convert.ToString(Profile.preferred_lang),
                    default_pharmacy_id = Profile.default_pharmacy_id,
                    default_mobile_language_id = Profile.default_mobile_language_id,
                    min_favorite_pharmacy = Profile.min_favorite_pharmacy,
                    preferences = Profile.preferences,
                    is_public = false,
                    employee_code = Profile.employee_code.Trim(),

                    // 2015-07-03 - add default missing fields from first time entry
                    pin_code = "",
                    receive_password_email = false,
                    receive_password_sms = false,
                    windows_authentication = false
                };

                // After this save, Person.person_id holds the key the database assigned. The
                // company_people, permission and role rows below depend on it.
                db.person.Add(Person);
                db.SaveChanges();
                db.company_people.Add(new company_people()
                {
                    company_id = companyID,
                    person_id = Person.person_id,
                    create_date = now,
                    create_time = now.TimeOfDay,
                    create_user = Person.username,
                    employee_category = 0

                });

                int licenseType = 0;
                // The license type is 2 only when the app setting OnPremiseInstallation equals
                // "1". A missing setting or any other value leaves it at 0.
                if (ConfigurationManager.AppSettings["OnPremiseInstallation"] != null && ConfigurationManager.AppSettings["OnPremiseInstallation"].ToString() == "1")
                {
                    licenseType = 2; //2 new on premise license
                }

                db.person_permissions.Add(new person_permissions()
                {
                    person_id = Person.person_id,
                    company_id = companyID,
                    active = Profile.active,
                    user_type = Profile.user_type,
                    license_type = licenseType
                });

                // The role comes straight from Profile.role_id, so 0 or a negative value is stored
                // as given.
                db.person_company_role.Add(new person_company_role() { company_id = companyID, create_date = now, create_time = now.TimeOfDay, create_user = creatingUser, last_update = now, last_user = creatingUser, last_time = now.TimeOfDay, person_id = Person.person_id, role_id = Profile.role_id });

                db.SaveChanges();

                Profile.person_id = Person.person_id;

                return Profile;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:OnAppUserCreated", "");
                return null;
            }
        }

        /// <summary>
        /// Creates a person whose username comes from the identity user found by the trimmed email.
        /// It returns null when a person with Profile's username already exists, compared
        /// case-insensitively. It then adds a role row, the company_people link, permissions and a
        /// log entry marking the company as added. Last, it calls MagAddUserToMembership with the
        /// activation code and password. Errors give null.
        /// </summary>
        public CompanyUser AddPerson(CompanyUser Profile, bool SkipMailActivation, string password, string language, Int32 companyID = 0)
        {
            try
            {
                // This needs a current HTTP request with an OWIN context. An identity user must
                // already exist for this email, because its UserName becomes the stored username.
                ApplicationUser User = HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>().FindByEmail(Profile.email.Trim());
                person Person = db.person.Where(o => o.username.ToLower() == Profile.username.Trim().ToLower()).FirstOrDefault();
                if (Person == null)
                {
                    Person = new person()
                    {
                        username = User.UserName,
                        email = Profile.email.Trim(),
                        last_name = Profile.surname.Trim(),
                        first_name = Profile.name.Trim(),
                        activated = 1,
                        activation_code = System.Guid.NewGuid().ToString(),
                        activation_date = DateTime.Now,
                        activation_time = DateTime.Now.TimeOfDay,
                        birthdate = "",
                        create_date = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        facebook_account = "",
                        gender = 0,
                        google_account = "",
                        last_time = DateTime.Now.TimeOfDay,
                        last_update = DateTime.Now,
                        msn_account = "",
                        person_id = 0,
                        personal_description = "",
                        phone = Profile.phone ?? "",
                        title = Profile.title,
                        preferred_lang = "EN",
                        is_public = false,
                        mobile = Profile.mobile,
                        employee_code = Profile.employee_code.Trim(),

                        pin_code = "",
                        receive_password_email = false,
                        receive_password_sms = false,
                        windows_authentication = false,
                        address = "",
                        city = "",
                        country = 0,
                        timezone_id = 0
                    };

                    db.person.Add(Person);
                    db.SaveChanges();
                    // Called right after the first save, using the username now stored on the
                    // person.
                    SetPasswordMustChange(Person.username);
                }
                else
                {
                    return null;
                }

                // The two branches differ only in role_id. A positive value is kept, and anything
                // else is stored as 0; for example, -1 becomes role 0. Audit users are 0 in both.
                if (Profile.role_id > 0)
                {
                    person_company_role role = new person_company_role()
                    {
                        company_id = companyID,
                        create_date = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        create_user = 0,
                        last_update = DateTime.Now,
                        last_user = 0,
                        last_time = DateTime.Now.TimeOfDay,
                        person_id = Person.person_id,
                        role_id = Profile.role_id
                    };
                    db.person_company_role.Add(role);
                    db.SaveChanges();
                }
                else
                {
                    person_company_role role = new person_company_role()
                    {
                        company_id = companyID,
                        create_date = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        create_user = 0,
                        last_update = DateTime.Now,
                        last_user = 0,
                        last_time = DateTime.Now.TimeOfDay,
                        person_id = Person.person_id,
                        role_id = 0
                    };
                    db.person_company_role.Add(role);
                    db.SaveChanges();
                }

                db.company_people.Add(new company_people()
                {
                    company_id = companyID,
                    person_id = Person.person_id,
                    create_date = DateTime.Now,
                    create_time = DateTime.Now.TimeOfDay,
                    create_user = User.UserName,
                    employee_category = 0
                });

                // The company link is committed on its own, before the permission and log rows.
                db.SaveChanges();

                int licenseType = 0;
                if (ConfigurationManager.AppSettings["OnPremiseInstallation"] != null && ConfigurationManager.AppSettings["OnPremiseInstallation"].ToString() == "1")
                {
                    licenseType = 2; //2 new on premise license
                }
                else
                {
                    licenseType = 0;
                }

                db.person_permissions.Add(new person_permissions()
                {
                    person_id = Person.person_id,
                    company_id = companyID,
                    active = Profile.active,
                    user_type = Profile.user_type,
                    license_type = licenseType
                });

                // Unlike AddExistingPerson, this log entry is always written, with company_added
                // true and company_subscription_id 0.
                db.person_permissions_log.Add(new person_permissions_log()
                {
                    company_added = true,
                    company_id = companyID,
                    create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
                    create_user = User.UserName,
                    active = Profile.active,
                    user_type = Profile.user_type,
                    license_type = licenseType,
                    company_subscription_id = 0,
                    person_id = Person.person_id
                });

                db.SaveChanges();

                // The new person's activation code goes in the first argument, the same position
                // that receives the pin in AddExistingPerson.
                this.MagAddUserToMembership(Person.activation_code, password, language);

                Profile.person_id = Person.person_id;

                return Profile;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:AddPerson", "");
                return null;
            }
        }

        /// <summary>
        /// Routes on person_id. A person_id of 0 creates the person, and any other value updates it
        /// with employee_category defaulting to 0. Both callees catch their own errors and return
        /// null, so null here means failure on either path.
        /// </summary>
        public CompanyUser AddUpdatePerson(CompanyUser Profile, bool SkipMailActivation, string password, string language, Int32 companyID = 0)
        {
            try
            {
                if (Profile.person_id == 0)
                {
                    Profile = AddPerson(Profile, SkipMailActivation, password, language, companyID);
                }
                else
                {
                    Profile = UpdatePerson(Profile, language, companyID);
                }

                return Profile;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:AddUpdatePerson", "");
                return null;
            }
        }

        /// <summary>
        /// Searches the domain named by the Domain app setting for a principal matching username,
        /// and returns true when one is found. There is no catch, so exceptions from the directory
        /// lookup reach the caller.
        /// </summary>
        public bool UserExistsInAD(string username)
        {
            return UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, ConfigurationManager.AppSettings["Domain"]), username) == null ? false : true;
        }

        public bool ResetPassword(string username)
        {
            return false;
        }
    }
}
