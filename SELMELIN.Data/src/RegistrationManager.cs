/*
 * Turns a signup into database rows in two ways. Registration checks the username and email
 * against existing people, clears earlier pending signups for the email, stores a
 * registration_profiles row and a linked registration_company row, and returns a GUID kept as the
 * activation code. CompleteCompanyRegistration later takes such a profile, calls a database
 * function on its registration id, then creates the person, the Administrator and SimpleUser roles
 * with module permissions, a default store, store group and store user, and saves the introductory
 * questionnaire. RegistrationHPON does a full setup in one call: profile, company, membership
 * login, person, store, both roles and a store profile, with a POI when an address is given. All
 * three share the injected ApplicationDbContext, open their own SQLExecute connection for raw SQL,
 * and catch every exception, log it and report failure through their return value.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Newtonsoft.Json;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Authentication;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.PersonCompanyRole;
using SELMELIN.Utilities;
using SELMELIN.Data.EntityModels;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using Microsoft.AspNet.Identity.Owin;

namespace SELMELIN.Data
{
    /// <summary>
    /// Keeps no state beyond the context passed in; every manager it builds (PersonManager,
    /// CompanyManager, QuestionnaireManager) is given that same context.
    /// </summary>
    public class RegistrationManager
    {
        /// <summary>
        /// Entity Framework context used for the LINQ lookups and SaveChanges calls; the raw SQL
        /// steps go through SQLExecute connections opened inside each method instead.
        /// </summary>
        ApplicationDbContext db { get; set; }

        public RegistrationManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        /// <summary>
        /// Returns true once every step has run, and false when AddUpdatePerson returns null or any
        /// step throws. The order matters because later rows need ids from earlier ones: the person
        /// and company ids from AddUpdatePerson, role ids read back after each role insert, and
        /// store and store group ids from the objects Insert returns.
        /// </summary>
        public bool CompleteCompanyRegistration(SELMELIN.Data.EntityModels.registration_profiles profile, bool IsHPON = false)
        {


            try
            {
                // One connection serves the whole method and is disposed on every exit, including
                // the early return false.
                using (var se = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Calls the database function with the registration id before anything else,
                    // so whatever it writes exists before the person and role rows that follow.
                    se.NonQuery("select Transfer_From_Company_Registration_To_Company(" + profile.registration_id + ")");
                    PersonManager pm = new PersonManager(db);
                    CompanyManager cm = new CompanyManager(db);
                    CompanyUser cu = new CompanyUser();
                    List<RegistrationCompanyTeam> rct = se.Select<RegistrationCompanyTeam>(new QueryExtender()
                    {
                        Where = "registration_id = " + profile.registration_id
                    }, false);
                    // Registration stores the login username in the profile's email column and the
                    // contact address in send_email_to, so username and email are read from
                    // different columns here.
                    cu.username = profile.email;
                    cu.email = profile.send_email_to;
                    // The registration id doubles as the company id; Registration also writes the
                    // same value into registration_company.company_id.
                    cu.company_id = profile.registration_id;
                    cu.mobile = profile.mobile;
                    cu.active = true;
                    cu.birthdate = profile.birthdate;
                    cu.name = profile.first_name;
                    // person_id starts at 0; the id used for every later row is the one on the
                    // object AddUpdatePerson returns.
                    cu.person_id = 0;
                    cu.surname = profile.last_name;
                    cu.title = profile.title_id;
                    cu.employee_code = "";
                    // AddUpdatePerson returns the saved user or null; on null the method returns
                    // false, after the transfer function above has already run.
                    cu = pm.AddUpdatePerson(cu, true, profile.password, "el", profile.registration_id);
                    if (cu != null)
                    {
                        // The role row takes active as 't', the date as yyyy-MM-dd text and the
                        // time of day as a separate string; the insert supplies no role_id, so the
                        // next statement reads it back by company id and code.
                        se.NonQuery("insert into company_role(company_id,code,description,active,create_date,create_time) values ('" + cu.company_id + "','Administrator','Administrator','t','" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "','" + DateTime.Now.TimeOfDay.ToString() + "')");
                        // The role_id read here is the key that ties the permission rows, the
                        // person's role and the store user to the Administrator role.
                        CompanyRoleDap crd = se.Select<CompanyRoleDap>(new QueryExtender()
                        {
                            Where = " company_id = " + cu.company_id + " and code='Administrator' "
                        }, true);
                        // One permission row per value of ModulePermissionForNewCompanies, with
                        // the enum's integer value as pcode and '2000' as the permission value;
                        // adding a value to that enum widens what every new Administrator role
                        // receives.
                        foreach (ModulePermissionForNewCompanies mp in Enum.GetValues(typeof(ModulePermissionForNewCompanies)))
                        {
                            se.NonQuery("insert into company_role_module_permissions(company_id,role_id,pcode,permission_value_pcode) values ('" + cu.company_id + "','" + crd.role_id + "'," + (int)mp + ",'2000')");
                        }
                        se.NonQuery("insert into company_role(company_id,code,description,active,create_date,create_time) values ('" + cu.company_id + "','SimpleUser','Simple User','t','" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "','" + DateTime.Now.TimeOfDay.ToString() + "')");
                        CompanyRoleDap crd2 = se.Select<CompanyRoleDap>(new QueryExtender()
                        {
                            Where = " company_id = " + cu.company_id + " and code='SimpleUser' "
                        }, true);
                        // The SimpleUser role gets the values of
                        // ModulePermissionForDefaultUserRole instead, with the same permission
                        // value.
                        foreach (ModulePermissionForDefaultUserRole mp in Enum.GetValues(typeof(ModulePermissionForDefaultUserRole)))
                        {
                            se.NonQuery("insert into company_role_module_permissions(company_id,role_id,pcode,permission_value_pcode) values ('" + cu.company_id + "','" + crd2.role_id + "'," + (int)mp + ",'2000')");
                        }
                        // Only the Administrator role is assigned to the registering person; the
                        // SimpleUser role is created here but not assigned to anyone.
                        se.NonQuery("insert into person_company_role(company_id,person_id,role_id) values ('" + cu.company_id + "','" + cu.person_id + "','" + crd.role_id + "')");



                        // Every company completed this way gets a first store with code "001".
                        CompanyStore cs = new CompanyStore()
                        {
                            company_id = cu.company_id,
                            store_code = "001",
                            description = "Generic Team",
                            active = true,
                            create_user = cu.username,
                            create_date = DateTime.Now
                        };
                        // The result is assigned back because its store_id is read from the
                        // returned object for the group link and the store user.
                        cs = se.Insert<CompanyStore>(cs);
                        // store_group_id is 0 before the insert; the real id comes from the object
                        // Insert returns on the next line.
                        CompanyStoreGroup csg = new CompanyStoreGroup()
                        {
                            company_id = cu.company_id,
                            comment = String.Empty,
                            create_datetime = DateTime.Now,
                            create_user = cu.person_id,
                            group_code = "001",
                            last_updatetime = DateTime.Now,
                            last_user = cu.person_id,
                            store_group_id = 0,
                            description = "Generic Group"
                        };
                        csg = se.Insert<CompanyStoreGroup>(csg);

                        // Links the new store to the new group, so it can only run after both
                        // inserts above.
                        CompanyStoreGroupStores csgs = new CompanyStoreGroupStores()
                        {
                            last_user = cu.person_id,
                            create_datetime = DateTime.Now,
                            create_user = cu.person_id,
                            last_updatetime = DateTime.Now,
                            store_group_id = csg.store_group_id,
                            store_id = cs.store_id
                        };
                        csgs = se.Insert<CompanyStoreGroupStores>(csgs);

                        // Uses the Administrator role id, so the person holds that role at the
                        // default store too, not only at company level.
                        CompanyStoreUsers csu = new CompanyStoreUsers()
                        {
                            company_id = cu.company_id,
                            create_date = DateTime.Now,
                            create_time = DateTime.Now.TimeOfDay,
                            create_user = cu.username,
                            last_user = cu.username,
                            last_time = DateTime.Now.TimeOfDay,
                            last_update = DateTime.Now,
                            store_id = cs.store_id,
                            user_id = cu.person_id,
                            role_id = crd.role_id
                        };
                        csu = se.Insert<CompanyStoreUsers>(csu);


                        // Role filters are "r_" plus each role id; with role ids 15 and 16 the
                        // list is "r_15" and "r_16".
                        QuestionnaireManager qm_c = new QuestionnaireManager(db);
                        var q_c = qm_c.GetIntroductoryQuestionnaire(cu.person_id, cu.company_id, new List<string>() { "r_" + crd.role_id, "r_" + crd2.role_id },
                            new List<string>());
                        if (q_c != null)
                        {
                            // Saving is skipped whenever the fetch returns null.
                            qm_c.SaveQuestionnaire(q_c, 20, cu.company_id, cu.person_id, "el", "");
                        }
                        // Fetched a second time after the first save with the same filters, then
                        // saved with 10 instead of 20; this save is also skipped on null.
                        q_c = qm_c.GetIntroductoryQuestionnaire(cu.person_id, cu.company_id, new List<string>() { "r_" + crd.role_id, "r_" + crd2.role_id },
                           new List<string>());
                        if (q_c != null)
                        {
                            qm_c.SaveQuestionnaire(q_c, 10, cu.company_id, cu.person_id, "el", "");
                        }




                    }
                    else
                    {
                        return false;
                    }
                }
                // Reached only when AddUpdatePerson returned a user and no step threw.
                return true;
            }
            catch (Exception ex)
            {
                // Logged with the profile's email as context; the exception is not rethrown, so
                // callers see only false.
                ErrorHandler.ErrorLog(ex.Message, "Data:RegistrationManager:CompleteCompanyRegistration", profile.email);
                return false;
            }

        }

        /// <summary>
        /// Returns a string code: "1" when the username is taken, "0" when the email is taken,
        /// "passwordinvalidformat" when the password fails the Membership rules, null on any
        /// exception, and otherwise the new activation token.
        /// </summary>
        public string Registration(RegistrationCompany Company, RegistrationProfile Profile, string Language)
        {
            try
            {
                PersonManager pm = new PersonManager(db);
                CompanyManager cm = new CompanyManager(db);
                // The username check runs first, so input whose username and email are both taken
                // gets "1".
                if (pm.GetIDfromUsername(Profile.username) > 0)
                {
                    return "1";
                }
                if (pm.GetIDfromEmail(Profile.email) > 0)
                {
                    return "0";
                }
                // Removes every earlier registration_profiles row whose email column equals
                // Profile.email, with the registration_company rows of the same registration id,
                // before the new rows are added; SaveChanges runs after each removal.
                foreach (var row in db.registration_profiles.Where(u => u.email == Profile.email).ToList())
                {

                    // Company rows go before their profile row, each saved on its own.
                    foreach (var r in db.registration_company.Where(u => u.registration_id == row.registration_id).ToList())
                    {
                        db.registration_company.Remove(r);
                        db.SaveChanges();
                    }
                    db.registration_profiles.Remove(row);
                    db.SaveChanges();
                }

                // A fresh GUID in its hyphenated 36-character form, stored as activation_code and
                // returned to the caller on success.
                string ctoken = Guid.NewGuid().ToString();
                SELMELIN.Data.EntityModels.registration_profiles rp = new SELMELIN.Data.EntityModels.registration_profiles();
                rp.activated = false;
                rp.activation_code = ctoken;
                rp.activation_date = System.DateTime.Now;
                rp.activation_time = System.DateTime.Now.TimeOfDay;
                rp.birthdate = Profile.birthdate;
                rp.create_date = System.DateTime.Now;
                rp.create_time = System.DateTime.Now.TimeOfDay;
                // email takes Profile.username and send_email_to takes Profile.email;
                // CompleteCompanyRegistration reads them back in that pairing.
                rp.email = Profile.username;
                // Person names come from the company object, not from Profile.
                rp.first_name = Company.first_name;
                rp.last_name = Company.last_name;
                rp.mobile = Profile.mobile;
                rp.cookieaccept = Profile.cookiesaccept;
                rp.phone = Profile.phone;
                rp.termaccept = Profile.termsaccept;
                rp.send_email_to = Profile.email;
                // The password check runs after the duplicate cleanup above, so a rejected
                // password still leaves earlier pending rows removed.
                string password = Profile.keyword;
                bool passwordValid = true;
                // Both limits come from the configured Membership provider; with a minimum length
                // of 7 and one non-alphanumeric character, "abc123!" passes (7 characters, 1
                // symbol) and "abcdefgh" fails (0 symbols).
                if (password.Length < Membership.MinRequiredPasswordLength)
                {
                    passwordValid = false;
                }
                // char.IsLetterOrDigit accepts any Unicode letter, so Greek letters count as
                // letters, not as symbols.
                int nonAlphanumeric = password.Count(ch => !char.IsLetterOrDigit(ch));
                if (nonAlphanumeric < Membership.MinRequiredNonAlphanumericCharacters)
                {
                    passwordValid = false;
                }
                if (!passwordValid)
                {
                    return "passwordinvalidformat";
                }
                // Stored exactly as entered.
                rp.password = password;
                db.registration_profiles.Add(rp);
                // Saving here gives rp its registration_id, which the company row below uses for
                // both company_id and registration_id.
                db.SaveChanges();
                SELMELIN.Data.EntityModels.registration_company rc = new SELMELIN.Data.EntityModels.registration_company();
                rc.cancel_username = "";
                rc.canceldate = System.DateTime.Now;
                rc.canceled = 0;
                rc.canceltime = System.DateTime.Now.TimeOfDay;
                rc.canceluser = 0;
                rc.city = Company.city;
                rc.closed = 0;
                rc.comments = Company.Comments;
                rc.create_date = System.DateTime.Now;
                rc.create_time = System.DateTime.Now.TimeOfDay;
                rc.create_user = 0;
                rc.description = Company.description;
                rc.person_id = 0;
                rc.primeaddress = Company.address;
                rc.primepost = Company.postcode;
                // Same value in both columns, which is why CompleteCompanyRegistration can use the
                // registration id as the company id.
                rc.company_id = rp.registration_id;
                rc.registration_id = rp.registration_id;
                rc.primepost = Company.postcode;
                rc.state = Company.state;
                rc.submitdate = System.DateTime.Now;
                rc.submittime = System.DateTime.Now.TimeOfDay;
                rc.submituser = 0;
                rc.title = Company.comptitle;
                rc.uid = Company.uid;
                rc.username = Profile.email;
                rc.verified = 0;
                rc.verified_date = System.DateTime.Now;
                rc.verified_state = 0;
                rc.verified_time = System.DateTime.Now.TimeOfDay;
                rc.verified_username = "";
                db.registration_company.Add(rc);
                db.SaveChanges();

                // Phone is written by a separate SQL update matched on uid, so every
                // registration_company row with that uid receives it; both values go through
                // EscapeSqlLiteral.
                using (var se = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // update phone
                    se.NonQuery("update registration_company set phone = '" + EscapeSqlLiteral(Company.phone) + "' where uid = '" + EscapeSqlLiteral(Company.uid) + "'");
                }

                // Reached only after the profile, company row and phone update have all succeeded.
                return ctoken;
            }
            catch (Exception ex)
            {
                // Returns null on failure, so callers must tell null apart from the "0", "1" and
                // "passwordinvalidformat" codes.
                ErrorHandler.ErrorLog(ex.Message, "Data:RegistrationManager:Registration", Profile.email);
                return null;
            }
        }

        /// <summary>
        /// Returns "0" when the email is already a username, "passwordinvalidformat" when the
        /// password fails the Membership rules, "success" when the method finishes, or the
        /// exception's message text when any step throws.
        /// </summary>
        public string RegistrationHPON(RegistrationCompanyHPON Company, RegistrationProfileHPON Profile, string Language)
        {

            try
            {
                PersonManager pm = new PersonManager(db);
                // check if user already exist
                if (pm.GetIDfromUsername(Profile.email) > 0)
                {
                    // Unlike Registration, this checks the email against usernames only and gives
                    // that case the code "0".
                    return "0";
                }

                // insert registration profile with 'invalid' name, surname etc - they will get a chance to update them after the first login

                SELMELIN.Data.EntityModels.registration_profiles rp = new SELMELIN.Data.EntityModels.registration_profiles();
                // No activation token is created; activation_code stays empty and nothing of the
                // profile is returned.
                rp.activated = false;
                rp.activation_code = string.Empty;
                rp.activation_date = System.DateTime.Now;
                rp.activation_time = System.DateTime.Now.TimeOfDay;
                rp.birthdate = String.Empty;
                rp.create_date = System.DateTime.Now;
                rp.create_time = System.DateTime.Now.TimeOfDay;
                rp.email = Profile.email;
                rp.first_name = String.Empty;
                rp.last_name = String.Empty;
                rp.mobile = String.Empty;
                rp.cookieaccept = Profile.cookiesaccept;
                rp.phone = String.Empty;
                rp.termaccept = Profile.termsaccept;
                rp.send_email_to = Profile.email;
                // Same length and non-alphanumeric rules as Registration.
                string password = Profile.keyword;
                bool passwordValid = true;
                if (password.Length < Membership.MinRequiredPasswordLength)
                {
                    passwordValid = false;
                }
                int nonAlphanumeric = password.Count(ch => !char.IsLetterOrDigit(ch));
                if (nonAlphanumeric < Membership.MinRequiredNonAlphanumericCharacters)
                {
                    passwordValid = false;
                }
                if (!passwordValid)
                {
                    return "passwordinvalidformat";
                }
                rp.password = password;
                db.registration_profiles.Add(rp);
                // Saving gives rp the registration_id that becomes the company id below.
                db.SaveChanges();

                // insert invalid entry in company - this is okay for the HPON registration because the name of the 
                // company (actually team name) is not required on the registration page - team name needs to be entered
                // as part of the "initialization" - first time user login after registration

                SELMELIN.Data.EntityModels.company c = new SELMELIN.Data.EntityModels.company();
                {
                    // The company row is written directly with the registration id as its key;
                    // code is that id padded to eight digits, so 42 becomes "00000042".
                    c.company_id = rp.registration_id;
                    c.active = 1;
                    c.country_id = 0;
                    c.code = rp.registration_id.ToString("D8");
                    c.description = String.Empty;
                    c.uid = String.Empty;
                    c.comments = String.Empty;
                    c.name = Profile.storeName;
                    c.linkedin_link = String.Empty;
                    c.facebook_link = String.Empty;
                    c.twitter_link = String.Empty;
                    c.parent_id = 0;
                    c.website_url = string.Empty;
                    c.uid = string.Empty;
                    c.primary_contact = 0;
                    c.industry = 0;
                    c.default_expense_title = string.Empty;
                    c.branch = string.Empty;
                    c.create_user = 0;
                    c.last_user = 0;
                    c.preferred_lang = String.Empty;
                    c.primeaddress = 0;
                    c.is_public = true;
                    c.verified = 1;
                    c.verified_date = DateTime.Now;
                    c.verified_time = DateTime.Now.TimeOfDay;
                    c.verified_username = "developer@vendor.example";
                }
                db.company.Add(c);
                db.SaveChanges();

                // Create membership user for system login
                string commandTxt = null;
                // Email serves as both username and address; creation failure throws
                // MembershipCreateUserException, which lands in the catch and is returned as its
                // message after the profile and company rows have been saved.
                MembershipUser membershipUser = Membership.CreateUser(Profile.email, Profile.keyword, Profile.email);
                // Overwrites the password the provider just stored with EncFunctions.encrypt of
                // the password and email, matched on the user's ProviderUserKey.
                commandTxt = " UPDATE aspnet_membership SET password = N'" +
                  SELMELIN.Utilities.EncFunctions.encrypt(Profile.keyword, Profile.email)
                  + "' WHERE userid = '" + membershipUser.ProviderUserKey.ToString() + "' ";

                // ExecuteSqlCommand runs on the context's connection, outside the SQLExecute
                // connection used below.
                db.Database.ExecuteSqlCommand(commandTxt);

                db.Database.ExecuteSqlCommand(commandTxt);

                // Create a user for company
                CompanyUser cu = new CompanyUser();
                {
                    cu.username = Profile.email;
                    cu.email = Profile.email;
                    // Same value as the registration id, as in CompleteCompanyRegistration.
                    cu.company_id = c.company_id;
                    cu.mobile = String.Empty;
                    cu.active = true;
                    cu.birthdate = String.Empty;
                    cu.name = string.Empty;
                    cu.surname = string.Empty;
                    cu.title = 0;
                    cu.phone = string.Empty;
                    cu.employee_code = "";
                }
                // When AddUpdatePerson returns null, the store, role and store profile steps are
                // skipped and the method still reaches the "success" return.
                cu = pm.AddUpdatePerson(cu, true, Profile.keyword, "el", c.company_id);

                if (cu != null)
                {
                    using (var se = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {

                        // Create store without code - this is done because the user created from the HPON registration is not forced
                        // to give the team name. They will create the team on their first login

                        CompanyStore cs = new CompanyStore()
                        {
                            company_id = cu.company_id,
                            store_code = "",
                            description = Profile.storeName,
                            active = true,
                            create_user = cu.username,
                            create_date = DateTime.Now
                        };
                        // The store starts with an empty code; both branches below then set
                        // store_code to its store_id padded to eight digits, so store 7 becomes
                        // "00000007".
                        cs = se.Insert<CompanyStore>(cs);

                        // Create Admin role
                        se.NonQuery("insert into company_role(company_id,code,description,active,create_date,create_time) values ('" + cu.company_id + "','Administrator','Administrator','t','" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "','" + DateTime.Now.TimeOfDay.ToString() + "')");
                        // Reads the new role back by company and code to get the role_id for its
                        // permission rows and the person's role.
                        CompanyRoleDap crd = se.Select<CompanyRoleDap>(new QueryExtender()
                        {
                            Where = " company_id = " + cu.company_id + " and code='Administrator' "
                        }, true);
                        // One permission row per ModulePermissionForNewCompanies value, as in
                        // CompleteCompanyRegistration.
                        foreach (ModulePermissionForNewCompanies mp in Enum.GetValues(typeof(ModulePermissionForNewCompanies)))
                        {
                            se.NonQuery("insert into company_role_module_permissions(company_id,role_id,pcode,permission_value_pcode) values ('" + cu.company_id + "','" + crd.role_id + "'," + (int)mp + ",'2000')");
                        }

                        // Create User role
                        se.NonQuery("insert into company_role(company_id,code,description,active,create_date,create_time) values ('" + cu.company_id + "','SimpleUser','Simple User','t','" + DateTime.Now.Date.ToString("yyyy-MM-dd") + "','" + DateTime.Now.TimeOfDay.ToString() + "')");
                        // Reads the SimpleUser role back for its own permission rows; it is not
                        // assigned to the person.
                        CompanyRoleDap crd2 = se.Select<CompanyRoleDap>(new QueryExtender()
                        {
                            Where = " company_id = " + cu.company_id + " and code='SimpleUser' "
                        }, true);
                        // The SimpleUser role gets the ModulePermissionForDefaultUserRole values
                        // instead.
                        foreach (ModulePermissionForDefaultUserRole mp in Enum.GetValues(typeof(ModulePermissionForDefaultUserRole)))
                        {
                            se.NonQuery("insert into company_role_module_permissions(company_id,role_id,pcode,permission_value_pcode) values ('" + cu.company_id + "','" + crd2.role_id + "'," + (int)mp + ",'2000')");
                        }


                        // Assign Admin role to user
                        se.NonQuery("insert into person_company_role(company_id,person_id,role_id) values ('" + cu.company_id + "','" + cu.person_id + "','" + crd.role_id + "')");

                        // if address is empty then do not insert a POI record
                        if (!String.IsNullOrWhiteSpace(Company.address))
                        {
                            // create POI
                            POCOs.Poi poi = new POCOs.Poi()
                            {
                                company_id = cu.company_id,
                                address = Company.address,
                                name = Profile.storeName,
                                description = Profile.storeName + ", " + Company.address,
                                create_date = DateTime.Now,
                                last_date = DateTime.Now,
                                create_user = cu.person_id,
                                last_user = cu.person_id,
                                latitude = decimal.Parse(Company.latitude, System.Globalization.CultureInfo.InvariantCulture),
                                longitude = decimal.Parse(Company.longitude, System.Globalization.CultureInfo.InvariantCulture)
                            };

                            // Latitude and longitude were parsed with the invariant culture, so
                            // "37.98" works on any server culture, while a comma-decimal or empty
                            // string throws and lands in the catch after the company, login,
                            // person, store and roles already exist.
                            poi = se.Insert<POCOs.Poi>(poi);


                            // add POI ID to store
                            se.NonQuery(string.Format("UPDATE company_stores SET poi_id = {0}, store_code = '{1}' WHERE store_id = {2};",
                                        poi.id, cs.store_id.ToString("D8"), cs.store_id));

                            // insert store profile
                            CompanyStoreProfile profileStore = new CompanyStoreProfile()
                            {
                                store_id = cs.store_id,
                                store_code = cs.store_id.ToString("D8"),
                                address = Company.address,
                                latitude = float.Parse(Company.latitude, CultureInfo.InvariantCulture),
                                longitude = float.Parse(Company.longitude, CultureInfo.InvariantCulture),
                                description = Profile.storeName + ", " + Company.address,
                                email = Profile.email
                            };
                            // The store profile repeats the padded store code and parses the same
                            // coordinate strings again, this time as float.
                            profileStore = se.Insert<CompanyStoreProfile>(profileStore);
                        }
                        else
                        {
                            // add store code
                            se.NonQuery(string.Format("UPDATE company_stores SET store_code = '{0}' WHERE store_id = {1};",
                                        cs.store_id.ToString("D8"), cs.store_id));

                            // insert store profile
                            CompanyStoreProfile profileStore = new CompanyStoreProfile()
                            {
                                store_id = cs.store_id,
                                store_code = cs.store_id.ToString("D8"),
                                address = String.Empty,
                                latitude = 0,
                                longitude = 0,
                                description = Profile.storeName + ", " + Company.address,
                                email = Profile.email
                            };
                            // With no address the coordinates are 0, and the description still
                            // ends in a comma: a store named "Team A" with a null address gets
                            // "Team A, ".
                            profileStore = se.Insert<CompanyStoreProfile>(profileStore);
                        }




                    }
                }
                // Also returned when AddUpdatePerson gave null and no store or role was created.
                return "success";
            }
            catch (Exception ex)
            {
                // Logged under the same tag as Registration, so entries from both methods share
                // it.
                ErrorHandler.ErrorLog(ex.Message, "Data:RegistrationManager:Registration", Profile.email);
                // Returns the exception text, so any result other than "0",
                // "passwordinvalidformat" and "success" means failure.
                return ex.Message;
            }
        }

        /// <summary>
        /// Doubles every single quote so a value can sit between quotes in SQL: "O'Brien" becomes
        /// "O''Brien"; null stays null, and concatenating null into the statement adds nothing,
        /// leaving an empty '' literal.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
