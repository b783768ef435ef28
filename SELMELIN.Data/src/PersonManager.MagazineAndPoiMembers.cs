/*
 * Handles people in the data layer: it edits a user's own profile, returns profile thumbnails,
 * creates and edits company members in two forms, and reads a member's details, groups and
 * segments. Most methods share the class's Entity Framework context `db`; the profile update and
 * the person lookup also send SQL through a short-lived `SQLExecute`. Several methods fall back to
 * the company and id of `CurrentProfile.LoginUser`, so they need a logged-in user. The two
 * AddUpdate methods choose add or update by whether `person_id` is 0. Most methods log exceptions
 * through `ErrorHandler` and return null instead of throwing, so callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Configuration;
using System.Net.Mail;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using System.Security.Claims;
using System.Text;
using System.Web.UI;
using Microsoft.Win32.TaskScheduler;
using System.Data;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using Binarytree.Data;
using SELMELIN.Data.EntityModels;


namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        /// <summary>
        /// Merges a partial profile into the stored person row and returns the merged values. It
        /// first renames the Identity login, then writes the person row through
        /// `SQLExecute.Update`, then stores an optional picture, and finally resets the password if
        /// one was given. A null string or a zero number in `persondata` means "keep the stored
        /// value".
        /// </summary>
        public SELMELIN.POCOs.Profile.UserProfileProperties updateUserProfileProperties(SELMELIN.POCOs.Profile.UserProfileProperties persondata)
        {
            try
            {
                // `currentProfile` holds the merged values that are written to the database.
                // `updatedProfile` is the separate object handed back to the caller.
                SELMELIN.POCOs.Profile.PersonProfile currentProfile = new SELMELIN.POCOs.Profile.PersonProfile();
                SELMELIN.POCOs.Profile.UserProfileProperties updatedProfile = new POCOs.Profile.UserProfileProperties();
                using (SQLExecute sqlExec = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Each AspNetUsers update finds its row through the username still stored in
                    // `person`. Both updates must run before `person` itself changes at
                    // `sqlExec.Update`, or the subquery would return the new name and match no
                    // login. Single quotes are doubled so the value stays inside its SQL string
                    // literal.
                    if (persondata.email != null) {
                        string updatesqlemail = string.Format("UPDATE \"AspNetUsers\" SET \"Email\" = '{0}' WHERE \"UserName\" = (SELECT username FROM person WHERE person_id = {1}); ", persondata.email.Replace("'", "''"), persondata.person_id);
                        sqlExec.NonQuery(updatesqlemail);
                    }
                    // This update runs after the email update because the email update matches on
                    // `"UserName"`. If the rename ran first, the email update would look for the
                    // old name on a row that no longer has it.
                    if (persondata.username != null) {
                        string updatesqlusername = string.Format("UPDATE \"AspNetUsers\" SET \"UserName\" = '{0}' WHERE \"UserName\" = (SELECT username FROM person WHERE person_id = {1}); ", persondata.username.Replace("'", "''"), persondata.person_id);
                        sqlExec.NonQuery(updatesqlusername);
                    }
                    // If no person has this id, `person` is null. The first field that falls back
                    // to a stored value then throws, and the catch returns null. If every field is
                    // supplied, the stored row is never read.
                    SELMELIN.Data.EntityModels.person person = db.person.Where(o=>o.person_id == persondata.person_id).FirstOrDefault<person>();
                    currentProfile.username = persondata.username == null ? person.username : persondata.username;
                    currentProfile.first_name = persondata.first_name == null ? person.first_name : persondata.first_name;
                    currentProfile.last_name = persondata.last_name == null ? person.last_name : persondata.last_name;
                    currentProfile.email = persondata.email == null ? person.email : persondata.email;
                    currentProfile.birthdate = persondata.birthdate == null ? person.birthdate : persondata.birthdate;
                    // For numeric fields, 0 means "not supplied". So a skin_type of 0 keeps the
                    // stored value, 3 replaces it, and no caller can set these fields to 0 through
                    // this method.
                    currentProfile.skin_type = persondata.skin_type == 0 ? person.skin_type : persondata.skin_type;
                    currentProfile.interestedin = persondata.interestedin == 0 ? person.interestedin : persondata.interestedin;
                    currentProfile.preferences = persondata.preferences == null ? person.preferences : persondata.preferences;
                    currentProfile.person_id = persondata.person_id;
                    currentProfile.default_pharmacy_id = persondata.default_pharmacy_id == 0 ? person.default_pharmacy_id : persondata.default_pharmacy_id;
                    currentProfile.default_mobile_language_id = persondata.default_mobile_language_id == 0 ? person.default_mobile_language_id : persondata.default_mobile_language_id;
                    currentProfile.gender = persondata.gender == 0 ? person.gender : persondata.gender;
                    // The row is written with the merged values, so fields the caller left out are
                    // written back unchanged.
                    sqlExec.Update(currentProfile);

                    // The picture is stored only for a non-empty string. Its UTF-8 bytes go to
                    // `UpdateProfilePicture` under the merged username, so a rename in the same
                    // call already applies. The return value of that call becomes the returned
                    // image.
                    if (persondata.image != "" && persondata.image != null)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(persondata.image);
                        updatedProfile.image = UpdateProfilePicture(currentProfile.username, Encoding.UTF8.GetBytes(persondata.image));
                    }
                    else {
                        // When there is no new picture, an empty image is returned; the stored
                        // picture is not cleared.
                        updatedProfile.image = "";
                    }
                    updatedProfile.username = currentProfile.username;
                    updatedProfile.first_name = currentProfile.first_name;
                    updatedProfile.last_name = currentProfile.last_name;
                    updatedProfile.email = currentProfile.email;
                    updatedProfile.birthdate = currentProfile.birthdate;
                    updatedProfile.skin_type = currentProfile.skin_type;
                    updatedProfile.interestedin = currentProfile.interestedin;
                    updatedProfile.preferences = currentProfile.preferences;
                    updatedProfile.person_id = currentProfile.person_id;
                    updatedProfile.default_pharmacy_id = currentProfile.default_pharmacy_id;
                    updatedProfile.default_mobile_language_id = currentProfile.default_mobile_language_id;
                    // These three values are copied from the request, not from the merged profile.
                    // A gender of 0 is therefore returned as 0, even though the stored gender was
                    // kept.
                    updatedProfile.favouritePharmacy = persondata.favouritePharmacy;
                    updatedProfile.gender = persondata.gender;
                    updatedProfile.password = persondata.password;
                    // The lookup uses the merged username, which matches the AspNetUsers row
                    // renamed above. The password is reset only when both the login exists and a
                    // password was sent.
                    var aspuser = UserManager.FindByName(updatedProfile.username.Trim());
                    if (aspuser != null && persondata.password != null)
                    {
                        UserManager.ResetUserPassword(aspuser.Id, persondata.password);
                    }

                }
                return updatedProfile;
            }
            catch (Exception ex)
            {
                // Statements that already ran before a failure stay applied, because nothing here
                // wraps them in a transaction. The caller only gets null.
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:updateUserProfile", "");
                return null;
            }

        }

        /// <summary>
        /// Returns one entry per stored image row of the given people. People with no row are
        /// absent, and an empty id array gives an empty list. `ToList` runs the query first, so the
        /// Base64 conversion happens in memory.
        /// </summary>
        public List<POCOs.Magazine.UserProfileImage> getProfileImageLists(int[] person_ids)
        {
            // Shared across loop passes, but every pass assigns it before use.
            string imagesource = null;
            var userProfileImages = db.person_image.Where(a => (person_ids).Contains(a.person_id)).ToList().Select(o => new POCOs.Magazine.UserProfileImage
            {
                user_id = o.person_id,
                image = o.image_thumbnail != null ? Convert.ToBase64String(o.image_thumbnail) : ""
            }).ToList();
            foreach (POCOs.Magazine.UserProfileImage e in userProfileImages)
            {
                // The choice depends on whether the Base64 text contains '/', which is one of the
                // Base64 characters. With '/', the stored bytes are treated as image data and
                // wrapped in a PNG data URI. Without it, they are decoded back and read as ASCII
                // text that is returned as is. A null thumbnail becomes "", decodes to no bytes
                // and stays "".
                if (e.image.Contains("/") == true)
                {
                    imagesource = "data:image/png;base64," + e.image;
                }
                else
                {
                    byte[] bytes = System.Convert.FromBase64String(e.image);
                    imagesource = Encoding.ASCII.GetString(bytes);
                }
                e.image = imagesource;
            }
            return userProfileImages;
        }

        /// <summary>
        /// Single-person form that always builds a PNG data URI, with no ASCII branch. It returns a
        /// list because a person may have several image rows, and it returns an empty list when
        /// there are none.
        /// </summary>
        public List<POCOs.Magazine.UserProfileImage> getProfileImagedata(int person_ids)
        {
            var userProfileImages = db.person_image.Where(a => person_ids == a.person_id).ToList().Select(o => new POCOs.Magazine.UserProfileImage
            {
                user_id = o.person_id,
                image = o.image_thumbnail != null ? "data:image/png;base64,"+Convert.ToBase64String(o.image_thumbnail) : ""
            }).ToList();
            return userProfileImages;
        }

        /// <summary>
        /// Returns only the person id of the first image row, with no image data, or null when the
        /// person has none. Exceptions pass to the caller unchanged.
        /// </summary>
        public POCOs.Magazine.UserProfileImage getProfileImage(int person_id)
        {
            try
            {
                var userProfileImage = db.person_image.Where(a => a.person_id == person_id).Select(o => new POCOs.Magazine.UserProfileImage
                {
                    user_id = o.person_id,
                }).FirstOrDefault();
                return userProfileImage;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A `person_id` of 0 means a new member. Either branch may return null: add returns null
        /// for a username that already exists, and update returns null for an unknown id or a
        /// changed username. Null is also returned on any exception.
        /// </summary>
        public MagazineCompanyUser AddUpdateMagazinePerson(MagazineCompanyUser Profile, bool SkipMailActivation, string password, string language, int companyID = 0)
        {
            try
            {
                if (Profile.person_id == 0)
                {
                    Profile = AddMagazinePerson(Profile, SkipMailActivation, password, language, companyID);
                }
                else
                {
                    Profile = UpdateMagazinePerson(Profile, SkipMailActivation, password, language, companyID);
                }
                return Profile;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:AddUpdateMagazinePerson", "");
                return null;
            }
        }

        /// <summary>
        /// POI form of the same dispatch. Errors are logged under the same tag as
        /// `AddUpdateMagazinePerson`, so log entries from both look alike. `creatingUser` is passed
        /// on as the person recorded as the creator.
        /// </summary>
        public MagazineCompanyUser AddUpdatePOIMemberPerson(MagazineCompanyUser Profile, string password, int companyID, int creatingUser)
        {
            try
            {
                if (Profile.person_id == 0)
                {
                    Profile = AddPOIMemberPerson(Profile, password, companyID, creatingUser);
                }
                else
                {
                    Profile = UpdatePOIMemberPerson(Profile, password, companyID, creatingUser);
                }
                return Profile;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:AddUpdateMagazinePerson", "");
                return null;
            }
        }

        /// <summary>
        /// Creates a magazine member. It inserts the person, a company role, the company link,
        /// permissions and a permissions log, and then assigns the company's default magazine role.
        /// Each step calls `SaveChanges` on its own, so a failure partway leaves the earlier rows
        /// in place. `Profile.email`, `surname` and `name` must not be null, because they are
        /// trimmed.
        /// </summary>
        public MagazineCompanyUser AddMagazinePerson(MagazineCompanyUser Profile, bool SkipMailActivation, string password, string language, int companyID = 0)
        {
            try
            {
                string createUsername = "";
                // A company of 0 means the logged-in user's company, and only then is the
                // creator's username recorded. When a company is passed, `create_user` stays "" in
                // `company_people` and in the log.
                if (companyID == 0)
                {
                    companyID = CurrentProfile.LoginUser.company;
                    createUsername = CurrentProfile.LoginUser.username;
                }
                    

                //****** Check if username already exists *********/
                var currentPerson = db.person.Where(o => o.username.ToLower() == Profile.username.Trim().ToLower()).FirstOrDefault<person>();
                // The username check ignores case and outer spaces. So "Anna " matches a stored
                // "anna", and the method returns null without writing anything.
                if (currentPerson == null)
                {
                    currentPerson = new person();
                    currentPerson.username = Profile.username.Trim();
                    currentPerson.email = Profile.email.Trim();
                    currentPerson.last_name = Profile.surname.Trim();
                    currentPerson.first_name = Profile.name.Trim();
                    // The person stores the active flag as 1 or 0, while `person_permissions`
                    // below stores it as a bool.
                    currentPerson.activated = Profile.active == true ? 1 : 0;;
                    currentPerson.activation_code = Guid.NewGuid().ToString();
                    currentPerson.activation_date = DateTime.Now;
                    currentPerson.activation_time = DateTime.Now.TimeOfDay;
                    currentPerson.birthdate = "";
                    currentPerson.create_date = DateTime.Now;
                    currentPerson.create_time = DateTime.Now.TimeOfDay;
                    currentPerson.facebook_account = "";
                    currentPerson.gender = Profile.gender;
                    currentPerson.google_account = "";
                    currentPerson.last_time = DateTime.Now.TimeOfDay;
                    currentPerson.last_update = DateTime.Now;
                    currentPerson.mobile = "";
                    currentPerson.msn_account = "";
                    // Left at 0 so the database assigns the id. `SaveChanges` below fills it in.
                    currentPerson.person_id = 0;
                    currentPerson.personal_description = "";
                    currentPerson.phone = Profile.mobile;
                    currentPerson.title = Profile.title;
                    currentPerson.preferred_lang = "EN";
                    currentPerson.is_public = false;
                    // Mobile is set again here to the same value that phone receives. This later
                    // assignment is the one that is stored.
                    currentPerson.mobile = Profile.mobile;
                    currentPerson.employee_code = !String.IsNullOrEmpty(Profile.employee_code) ? Profile.employee_code.Trim() : "";
                    currentPerson.pin_code = "";
                    currentPerson.address = Profile.address;
                    currentPerson.city = Profile.city;
                    currentPerson.country = Profile.country;
                    currentPerson.age = Profile.age;

                    db.person.Add(currentPerson);
                    // Saved at once so that `currentPerson.person_id` holds the new id that every
                    // row below references.
                    db.SaveChanges();

                }
                else
                {
                    return null;
                }

                // A role row is always written. A role_id that is not positive is stored as 0.
                // Both branches record `CurrentProfile.LoginUser.person_id` as the creator, so a
                // logged-in user is needed even when `companyID` is given.
                if (Profile.role_id > 0)
                {
                    person_company_role pcr = new person_company_role
                    {
                        company_id = companyID,
                        create_date = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        create_user = CurrentProfile.LoginUser.person_id,
                        last_update = DateTime.Now,
                        last_user = CurrentProfile.LoginUser.person_id,
                        last_time = DateTime.Now.TimeOfDay,
                        person_id = currentPerson.person_id,
                        role_id = Profile.role_id
                    };
                    db.person_company_role.Add(pcr);
                    db.SaveChanges();
                }
                else { 
                    person_company_role pcr = new person_company_role
                    {
                        company_id = companyID,
                        create_date = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        create_user = CurrentProfile.LoginUser.person_id,
                        last_update = DateTime.Now,
                        last_user = CurrentProfile.LoginUser.person_id,
                        last_time = DateTime.Now.TimeOfDay,
                        person_id = currentPerson.person_id,
                        role_id = 0
                    };
                    db.person_company_role.Add(pcr);
                    db.SaveChanges();
                }

                db.company_people.Add(new company_people
                {
                    company_id = companyID,
                    person_id = currentPerson.person_id,
                    create_date = DateTime.Now,
                    create_time = DateTime.Now.TimeOfDay,
                    create_user = createUsername,
                    employee_category = 0,
                });

                db.SaveChanges();
                var license_type = 0;

                // The license type is 2 only when the `OnPremiseInstallation` setting is exactly
                // "1". A missing setting or any other value gives 0.
                if (System.Configuration.ConfigurationManager.AppSettings["OnPremiseInstallation"] != null && System.Configuration.ConfigurationManager.AppSettings["OnPremiseInstallation"].ToString() == "1")
                {
                    license_type = 2;
                }
                else
                {
                    license_type = 0;
                }

                db.person_permissions.Add(new person_permissions()
                {
                    person_id = currentPerson.person_id,
                    company_id = companyID,
                    active = Profile.active,
                    user_type = Profile.user_type,
                    license_type = license_type
                });
                // The log date is stored as text made from the short date and short time in the
                // current culture's format.
                db.person_permissions_log.Add(new person_permissions_log
                {
                    company_added = true,
                    company_id = companyID,
                    create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
                    create_user = createUsername,
                    active = Profile.active,
                    user_type = Profile.user_type,
                    license_type = license_type,
                    company_subscription_id = 0,
                    person_id = currentPerson.person_id
                });
                db.SaveChanges();
                
                //**********************Save magazine user roles**************

                int UserRole = CompanyManager.GetDefaultMagazineMemberRole(companyID);
                // The default magazine role id is turned into a string for the save call. The new
                // person's id fills both person arguments.
                CompanyManager.SaveMagazineUserCompanyRole(UserRole.ToString(), currentPerson.person_id, companyID, currentPerson.person_id);

                // The new id is written back into the caller's object, which is also the value
                // returned.
                Profile.person_id = currentPerson.person_id;
                return Profile;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:AddPerson", "");
                return null;
            }
        }

        /// <summary>
        /// Updates a magazine member only when the id exists and the stored username matches
        /// `Profile.username`, ignoring case and outer spaces. The username itself is never changed
        /// here. Otherwise it returns null. Roles and the company link are left untouched.
        /// </summary>
        public MagazineCompanyUser UpdateMagazinePerson(MagazineCompanyUser Profile, bool SkipMailActivation, string password, String language, int companyID = 0)
        {
            try
            {
                string targetLanguages = string.Empty;

                if (companyID == 0)
                    companyID = CurrentProfile.LoginUser.company;

                //****** Check that the person exists with the same username *********/
                var currentPerson = db.person.Where(o => o.person_id == Profile.person_id).FirstOrDefault<person>();

                // Example: a stored "Anna " with a requested "anna" passes the check; a requested
                // "anna2" returns null without writing anything.
                if (currentPerson != null && currentPerson.username.Trim().ToLower() == Profile.username.Trim().ToLower())
                {
                    currentPerson.email = Profile.email.Trim();
                    currentPerson.last_name = Profile.surname.Trim();
                    currentPerson.first_name = Profile.name.Trim();
                    currentPerson.title = Profile.title;
                    currentPerson.mobile = Profile.mobile;
                    // Phone is overwritten with the mobile number, so both columns end up holding
                    // the same value.
                    currentPerson.phone = Profile.mobile;
                    currentPerson.employee_code = !String.IsNullOrEmpty(Profile.employee_code) ? Profile.employee_code.Trim() : "";
                    currentPerson.gender = Profile.gender;
                    currentPerson.address = Profile.address;
                    currentPerson.city = Profile.city;
                    currentPerson.country = Profile.country;
                    currentPerson.age = Profile.age;
                    currentPerson.activated = Profile.active == true ? 1 : 0; ;
                    db.SaveChanges();

                    // The active flag is mirrored into the permission row for this company when
                    // one exists. If there is none, only the person row changes.
                    person_permissions pp = getPersonPermits(currentPerson.person_id, companyID);
                    if (pp != null)
                    {
                        pp.active = Profile.active;
                        db.SaveChanges();
                    }

                    return Profile;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:AddUpdatePerson", "");
                return null;
            }

        }

        /// <summary>
        /// Creates a POI member and records `PersonId` as the role's creator. Unlike
        /// `AddMagazinePerson`, it does not look for an existing username, does not trim input, and
        /// uses `companyID` exactly as given. Rows are saved step by step, so a failure keeps the
        /// earlier ones.
        /// </summary>
        public MagazineCompanyUser AddPOIMemberPerson(MagazineCompanyUser Profile, string password, int companyID, int PersonId)
        {
            // One timestamp is taken so the person, company link and role rows all share it. The
            // permissions log reads the clock again.
            var currentDate = DateTime.Now;
            try
            {
                // The person is always stored as activated. `Profile.active` only decides the
                // permission row's flag. Gender and country are fixed to 0, and null phone numbers
                // become "".
                var currentPerson = new SELMELIN.Data.EntityModels.person()
                {
                    username = Profile.username,
                    email = Profile.email,
                    last_name = Profile.surname,
                    first_name = Profile.name,
                    activated = 1,
                    activation_code = Guid.NewGuid().ToString(),
                    activation_date = currentDate,
                    activation_time = currentDate.TimeOfDay,
                    birthdate = "",
                    create_date = currentDate,
                    create_time = currentDate.TimeOfDay,
                    facebook_account = "",
                    gender = 0,
                    google_account = "",
                    last_time = currentDate.TimeOfDay,
                    last_update = currentDate,
                    mobile = Profile.mobile != null ? Profile.mobile : "",
                    msn_account = "",
                    person_id = 0,
                    personal_description = "",
                    phone = Profile.phone != null ? Profile.phone : "",
                    title = Profile.title,
                    address = Profile.address,
                    city = Profile.city,
                    country = 0,
                    age = Profile.age,
                    preferred_lang = "EN",
                    timezone_id = Profile.timezone_id,
                    is_public = false,
                    employee_code = "",
                    pin_code = "",
                    receive_password_email = false,
                    receive_password_sms = false,
                    windows_authentication = false,
                    default_pharmacy_id = Profile.default_pharmacy_id,
                    preferences = ""
                };
                db.person.Add(currentPerson);
                db.SaveChanges();

                // The company link names the new member's own username as its creator.
                db.company_people.Add(new company_people
                {
                    company_id = companyID,
                    person_id = currentPerson.person_id,
                    create_date = currentDate,
                    create_time = currentDate.TimeOfDay,
                    create_user = currentPerson.username,
                    employee_category = 0,
                });

                db.SaveChanges();
                var license_type = 0;

                // There is no else branch here: `license_type` keeps its initial 0 unless the
                // setting is "1".
                if (System.Configuration.ConfigurationManager.AppSettings["OnPremiseInstallation"] != null && System.Configuration.ConfigurationManager.AppSettings["OnPremiseInstallation"].ToString() == "1")
                {
                    license_type = 2;
                }

                db.person_permissions.Add(new person_permissions()
                {
                    person_id = currentPerson.person_id,
                    company_id = companyID,
                    active = Profile.active,
                    user_type = Profile.user_type,
                    license_type = license_type
                });
                db.person_permissions_log.Add(new person_permissions_log
                {
                    company_added = true,
                    company_id = companyID,
                    create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
                    create_user = Profile.name,
                    active = Profile.active,
                    user_type = Profile.user_type,
                    license_type = license_type,
                    company_subscription_id = 0,
                    person_id = currentPerson.person_id
                });
                db.SaveChanges();

                // A positive role_id is stored directly. Otherwise the role id is read from the
                // `RoleAssigned` app setting. If that setting is missing, `Convert.ToInt32` turns
                // the null into 0.
                if (Profile.role_id > 0)
                {
                    person_company_role pcr = new person_company_role
                    {
                        company_id = companyID,
                        create_date = currentDate,
                        create_time = currentDate.TimeOfDay,
                        create_user = PersonId,
                        last_update = currentDate,
                        last_user = PersonId,
                        last_time = currentDate.TimeOfDay,
                        person_id = currentPerson.person_id,
                        role_id = Profile.role_id
                    };
                    db.person_company_role.Add(pcr);
                    db.SaveChanges();
                }
                else
                {
                    CompanyManager.SavePharmacistompanyRole(Convert.ToInt32(ConfigurationManager.AppSettings["RoleAssigned"]), currentPerson.person_id, companyID);
                }

                Profile.person_id = currentPerson.person_id;
                return Profile;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:AddPOIMemberPerson", "");
                return null;
            }
        }

        /// <summary>
        /// Follows the same rules as `UpdateMagazinePerson`. It needs a matching id and a matching
        /// username, ignoring case and outer spaces. It falls back to the logged-in company when
        /// `companyID` is 0 and mirrors the active flag into that company's permissions. It returns
        /// null otherwise.
        /// </summary>
        public MagazineCompanyUser UpdatePOIMemberPerson(MagazineCompanyUser Profile, string password, int companyID, int personID)
        {
            try
            {
                string targetLanguages = string.Empty;

                if (companyID == 0)
                    companyID = CurrentProfile.LoginUser.company;

                //****** Check that the person exists with the same username *********/
                var currentPerson = db.person.Where(o => o.person_id == Profile.person_id).FirstOrDefault<person>();

                if (currentPerson != null && currentPerson.username.Trim().ToLower() == Profile.username.Trim().ToLower())
                {
                    currentPerson.email = Profile.email.Trim();
                    currentPerson.last_name = Profile.surname.Trim();
                    currentPerson.first_name = Profile.name.Trim();
                    currentPerson.title = Profile.title;
                    currentPerson.mobile = Profile.mobile;
                    currentPerson.phone = Profile.mobile;
                    currentPerson.employee_code = !String.IsNullOrEmpty(Profile.employee_code) ? Profile.employee_code.Trim() : "";
                    currentPerson.gender = Profile.gender;
                    currentPerson.address = Profile.address;
                    currentPerson.city = Profile.city;
                    currentPerson.country = Profile.country;
                    currentPerson.age = Profile.age;
                    currentPerson.activated = Profile.active == true ? 1 : 0;
                    db.SaveChanges();

                    person_permissions pp = getPersonPermits(currentPerson.person_id, companyID);
                    if (pp != null)
                    {
                        pp.active = Profile.active;
                        db.SaveChanges();
                    }

                    return Profile;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:UpdatePOIMemberPerson", "");
                return null;
            }

        }

        /// <summary>
        /// Loads the person row as a view model. It then replaces `activated` with the permission
        /// flag for the logged-in user's company: true gives 1, and false or no permission row
        /// gives 0.
        /// </summary>
        public SELMELIN.POCOs.Profile.Person_VM getMagazinePersonVMByUserID(string UserID)
        {
            try
            {
                SELMELIN.POCOs.Profile.Person_VM pvm = null;
                using (SQLExecute sqlExec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // `int.Parse` throws on text that is not a whole number before any query runs,
                    // and the catch then returns null.
                    string sql = @"SELECT p.* FROM person p WHERE person_id = " + int.Parse(UserID);
                    pvm = sqlExec.Query<SELMELIN.POCOs.Profile.Person_VM>(sql).FirstOrDefault();

                    //check if user is not activated
                    string sql2 = "SELECT * FROM person_permissions WHERE person_id = " + int.Parse(UserID) + " AND company_id = " + CurrentProfile.LoginUser.company;
                    var p = sqlExec.Query<SELMELIN.Data.EntityModels.person_permissions>(sql2).FirstOrDefault();
                    // If no person row exists, `pvm` is null. Both branches then throw when
                    // setting `activated`, and the method returns null.
                    if (p != null)
                    {
                        pvm.activated = p.active == true ? 1 : 0;
                    }
                    else
                    {
                        pvm.activated = 0;
                    }

                }

                return pvm;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getPersonByUserID", UserID.ToString());
                return null;
            }

        }

        /// <summary>
        /// Returns the member's group selections within the logged-in user's company. A new
        /// `MemberGroupMemberService` is built on each call from the "PgSqlServices" and "FilesDb"
        /// connection strings, both with the Npgsql provider. Returns null on any error.
        /// </summary>
        public List<POCOs.Magazine.MemberGroupMemberDropdownSelected> getMagazineMemberGroupMemberByUserID(int person_id)
        {
            try
            {
                List<POCOs.Magazine.MemberGroupMemberDropdownSelected> personMemberGroupMember = new List<POCOs.Magazine.MemberGroupMemberDropdownSelected>();
                SELMELIN.Data.Services.Magazine.MemberGroupMemberService MemberGroupMemberService = new SELMELIN.Data.Services.Magazine.MemberGroupMemberService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                personMemberGroupMember = MemberGroupMemberService.getMagazineMemberGroupMemberByUserID(CurrentProfile.LoginUser.company, person_id);
                return personMemberGroupMember;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getMagazineMemberGroupMemberByUserID", person_id.ToString());
                return null;
            }

        }

        /// <summary>
        /// Returns the member's segment details within the logged-in user's company. The service is
        /// built the same way as for member groups. Returns null on any error.
        /// </summary>
        public List<POCOs.Magazine.MyProductMemberSegmentDetail> GetMemberSegmentByMemberId(int person_id)
        {
            try
            {
                List<POCOs.Magazine.MyProductMemberSegmentDetail> personMemberSegment = new List<POCOs.Magazine.MyProductMemberSegmentDetail>();
                SELMELIN.Data.Services.Magazine.MyProductMemberSegmentMemberService myProductMemberSegmentService = new SELMELIN.Data.Services.Magazine.MyProductMemberSegmentMemberService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                personMemberSegment = myProductMemberSegmentService.GetMemberSegmentByMemberId(CurrentProfile.LoginUser.company, person_id);
                return personMemberSegment;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getMagazineMemberSegment", person_id.ToString());
                return null;
            }

        }


    }
}
