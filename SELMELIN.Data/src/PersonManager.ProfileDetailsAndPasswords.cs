/*
 * Partial PersonManager members that read and update person data: profile fields, contacts,
 * assets, internal companies, positions, company roles, icons and a store's background images.
 * Some members go through the shared Entity Framework context `db`, and others build SQL text and
 * run it through a SQLExecute opened from ConnectionHelpers. The password-change flag is kept as
 * rows in person_change_password: SetPasswordMustChange adds a pending row (changed = false),
 * GetPasswordMustChange checks whether one exists, and the SetPasswordHasChanged overloads mark
 * rows as changed. Most members catch exceptions, log them through ErrorHandler and return null,
 * false, 0 or an empty string, but SetPasswordMustChange rethrows.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.POCOs.PersonCompanyRole;
using SELMELIN.POCOs.Profile;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Web;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        public Boolean DeleteTeamBackground(string store_id)
        {
            // The company comes from the signed-in profile rather than a parameter, so a store can
            // only be cleared within the current user's company.
            var company = CurrentProfile.LoginUser.company;

            // The zero-length array is Base64-encoded and passed to PostgreSQL decode(...,
            // 'base64'), so both image columns are set to zero-length binary values rather than to
            // NULL.
            byte[] surrey = new byte[0];


            try
            {

                using (SQLExecute useExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Doubling single quotes keeps store_id inside its SQL string literal, and a
                    // null store_id becomes an empty string, so no store row will match.
                    var sqlquery = string.Format("UPDATE company_store_profile SET (image_background, image_thumbnail_background) = (decode('{0}','base64'),decode('{1}','base64')) where company_id = '{2}' and store_id = '{3}'", Convert.ToBase64String(surrey), Convert.ToBase64String(surrey), company, (store_id ?? string.Empty).Replace("'", "''"));
                    useExec.NonQuery(sqlquery);
                    // This returns true once the statement runs, even if no row matched the
                    // company and store.
                    return true;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScopeType", company.ToString());
                return false;
            }

        }

        /// <summary>
        /// The caller owns the returned stream and must dispose of it, whether it is the
        /// MemoryStream or the open FileStream on the default avatar.
        /// </summary>
        public Stream GetProfileIcon(LoginInfo User)
        {
            try
            {
                Stream stream;
                var PersonImage = db.person_image.Where(o => o.person_id == User.person_id).FirstOrDefault();

                if (PersonImage != null)
                {
                    MemoryStream memStream = new MemoryStream();
                    // If the row exists but image_icon is null, Write throws, and the catch below
                    // returns null instead of the default avatar.
                    memStream.Write(PersonImage.image_icon, 0, PersonImage.image_icon.Length);
                    // The position is rewound to 0 after writing; otherwise a reader would start
                    // at the end and get no bytes.
                    memStream.Position = 0;
                    return memStream;
                }
                else
                {
                    // The fallback image is resolved against the application's base directory; if
                    // the file is missing, the open throws and the method returns null.
                    stream = new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/empty_avatar_icon.jpg", FileMode.Open, FileAccess.Read);
                    return stream;
                }



            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetProfileIcon", User.username);
                return null;
            }

        }

        public List<person_contact> GetPersonContacts(int UserID)
        {
            try
            {

                List<person_contact> personContact = db.person_contact.Where(o => o.person_id == UserID).ToList();
                return personContact.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetPersonContact", UserID.ToString());
                return null;
            }
        }

        public List<POCOs.PersonCompanyRole.PersonCompanyRole> getPersonCompanyRolesByPersonID(Int32 Person_ID, Int32 Company_ID)
        {
            try
            {
                // The result is held as object and cast with `as` below, so the method also
                // returns null if Query does not hand back a List of this type.
                object PersonCompanyRoles;

                using (SQLExecute useExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string Query = string.Format(@"SELECT * FROM person_company_role WHERE person_id = {0} AND company_id = {1}", Person_ID, Company_ID);

                    PersonCompanyRoles = useExec.Query<POCOs.PersonCompanyRole.PersonCompanyRole>(Query);

                }

                return PersonCompanyRoles as List<POCOs.PersonCompanyRole.PersonCompanyRole>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:getPersonCompanyRolesByPersonID", Person_ID.ToString());
                return null;
            }
        }

        public List<personAsset> GetPersonAssets(int userID, int companyID)
        {
            try
            {

                // One client date format is converted to its server form once and then used for
                // every asset's start and end dates.
                string cltformat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");


                List<person_asset> pa = db.person_asset.Where(o => o.person_id == userID && o.company_id == companyID).ToList();

                List<personAsset> assets = new List<personAsset>();
                foreach (person_asset p in pa)
                {
                    personAsset newItem = new personAsset();
                    newItem.asset_id = p.asset_id;
                    newItem.title = p.title;
                    newItem.description = p.description;
                    newItem.asset_type = p.asset_type_id;
                    // A null start or end date becomes an empty string, so callers always get a
                    // string and never null.
                    newItem.start_date = p.start_date != null ? languagefunctions.formatDate((DateTime)p.start_date, cltformat) : "";
                    newItem.end_date = p.end_date != null ? languagefunctions.formatDate((DateTime)p.end_date, cltformat) : "";


                    assets.Add(newItem);

                }

                return assets.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetPersonAssets", userID.ToString());
                return null;
            }
        }

        public List<Generic_ListItem> GetPersonInternalCompanies(int userID, int companyID)
        {
            try
            {

                // Anonymous types in a join only compare equal when their member names match, so
                // the supplier key is renamed to internal_supplier_id to pair with the person
                // row's key.
                var results = from o in db.person_internal_company
                              join a in db.company_internal_supplier on new { o.internal_supplier_id, o.company_id } equals new { internal_supplier_id = a.company_internal_supplier_id, a.company_id }
                              where o.person_id == userID && o.company_id == companyID
                              select a;


                List<Generic_ListItem> companies = new List<Generic_ListItem>();
                foreach (company_internal_supplier p in results.ToList())
                {
                    Generic_ListItem newItem = new Generic_ListItem();
                    newItem.id = p.company_internal_supplier_id;
                    newItem.code = p.code;
                    newItem.description = p.description;


                    companies.Add(newItem);

                }

                return companies.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetPersonInternalCompanies", userID.ToString());
                return null;
            }
        }

        public List<company_position> GetPersonPositions(LoginInfo loginUser)
        {
            try
            {
                // Positions are filtered to the user's company on both sides, and each matching
                // person_position row yields one company_position; a position linked twice appears
                // twice.
                return db.company_position.Where(p => p.company_id == loginUser.company).Join(db.person_position
                    .Where(perpos => perpos.person_id == loginUser.person_id && perpos.company_id == loginUser.company), p => p.position_id, pp => pp.position_id, (p, pp) => p).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetCompanyPositions", loginUser.username);
                return null;
            }
        }

        public void SetPasswordMustChange(string username)
        {
            try
            {
                person selUser = db.person.Where(p => p.username == username).FirstOrDefault();

                if (selUser == null)
                    throw new ApplicationException("UserNotFound.SELMELIN.Data.PersonManager:SetPasswordMustChange");

                // Any still-pending rows are marked changed before a new pending row is added, so
                // at most one pending row remains per person after this call.
                var person_change_passwords = db.person_change_password.Where(p => p.person_id == selUser.person_id && p.changed == false).ToList();

                person_change_passwords.ForEach(i => i.changed = true);

                // Date and time come from two separate DateTime.Now reads, so across midnight they
                // can disagree by a day.
                db.person_change_password.Add(new person_change_password
                {
                    changed = false,
                    person_id = selUser.person_id,
                    create_date = DateTime.Now,
                    create_time = DateTime.Now.TimeOfDay
                });

                // A single SaveChanges writes the closed rows and the new pending row together.
                db.SaveChanges();

            }
            catch (Exception)
            {
                throw;
            }


        }

        public bool GetPasswordMustChange(string username)
        {
            // The username is matched as given here, while SetPasswordHasChanged(string) compares
            // both sides in lower case.
            person selUser = db.person.Where(p => p.username == username).FirstOrDefault();

            if (selUser != null)
            {
                // Any row with changed == false means a change is still required, and an unknown
                // username returns false.
                var x = db.person_change_password.Where(p => p.person_id == selUser.person_id && p.changed == false).FirstOrDefault();
                if (x != null)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetPasswordHasChanged(string username)
        {

            // The lower-case comparison lets the username match regardless of how its letters were
            // cased when typed.
            person selUser = db.person.Where(p => p.username.ToLower() == username.ToLower()).FirstOrDefault();

            if (selUser != null)
            {

                var x = db.person_change_password.Where(p => p.person_id == selUser.person_id && p.changed == false).ToList();



                if (x != null)
                {
                    // Every pending row is closed, and SaveChanges runs even when the list is
                    // empty.
                    x.ForEach(e => e.changed = true);

                    db.SaveChanges();
                }

            }

        }

        public void SetPasswordHasChanged(int person_id, Boolean rslt)
        {

            try
            {
                using (SQLExecute useExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // This update sets changed=true on all of the person's rows, not just pending
                    // ones, and the statement goes through Query rather than NonQuery.
                    var Query = string.Format(@"update person_change_password set changed=true where person_id={0};", person_id);

                    useExec.Query<PersonChangePassword>(Query);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:SetPasswordHasChanged", person_id.ToString());
            }

        }

        public string ChangePin(string oldpin, string newpin, string username, LoginInfo LoginUser)
        {
            try
            {
                string results = string.Empty;

                try
                {
                    // The WHERE clause requires the stored pin to equal oldpin, so a wrong old pin
                    // updates nothing. The N prefix marks the new pin as a national-character
                    // literal, and quotes in both pins are doubled to stay inside their literals.
                    var Query = " UPDATE person SET pin_code = N'" + (newpin ?? string.Empty).Replace("'", "''") + "' WHERE person_id = '" + LoginUser.person_id + "' AND pin_code = '" + (oldpin ?? string.Empty).Replace("'", "''") + "'";

                    using (SQLExecute useExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // Zero affected rows means the old pin did not match or the person was not
                        // found, and both cases report "fail".
                        if (useExec.NonQuery(Query) == 0)
                            return "fail";
                    }
                    // On success an empty string is returned, so callers must treat "" as success
                    // and "fail" or any other text as failure.
                    return results;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "ChangePassword:MembershipPinException", "username:" + username.Trim());
                    return "fail";

                }
                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ChangePassword:ChangePassword", username);
                // Errors that reach this outer handler return the exception text itself rather
                // than "fail".
                return ex.Message.ToString();
            }
        }

        public void logLoginAttempt(string username, Boolean success, HttpRequestBase req)
        {
            try
            {
                person_login_attempt loginAttempt = new person_login_attempt();

                var selUser = db.person.Where(p => p.username == username).FirstOrDefault();

                // An unknown username still gets an attempt row, but person_id keeps its default
                // value.
                if (selUser != null)
                    loginAttempt.person_id = selUser.person_id;

                loginAttempt.username = username;
                loginAttempt.success = success;
                // The client address is read from the request, so req must be non-null or the
                // attempt is only logged as an error.
                loginAttempt.ip_address = req.UserHostAddress.ToString();
                loginAttempt.create_date = DateTime.Now;
                loginAttempt.create_time = DateTime.Now.TimeOfDay;

                db.person_login_attempt.Add(loginAttempt);

                db.SaveChanges();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:logLoginAttempt", username);
            }
        }

        public personProfile GetProfileByUsername(string id)
        {
            try
            {

                // Both an unknown username and a lookup error lead to null, so callers cannot tell
                // them apart.
                person person = getPersonByUsername(id);

                if (person == null)
                {
                    return null;
                }

                personProfile personProfile = new personProfile();
                // The person entity is copied into the new profile through SetPerson.
                personProfile.SetPerson(ref person);

                return personProfile;


            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetProfileByid", id);
                return null;
            }
        }

        public bool UpdatePersonByProfile(int id, personProfile personProfile)
        {
            try
            {
                person person;

                //Populate person
                person = db.person.Find(id);

                //Map person from Profile
                personProfile.GetPerson(ref person);

                // Marking the whole entry Modified makes SaveChanges write every mapped column of
                // the person row, not only those GetPerson changed.
                db.Entry(person).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:UpdatePerson", personProfile.username);
                return false;
            }
        }

        public int GetIDfromEmail(string email)
        {
            try
            {

                // FirstOrDefault on an int projection gives 0 when no email matches, the same
                // value returned on error.
                return db.person.Where(p => p.email == email).Select(p => p.person_id).FirstOrDefault();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetIDfromEmail", email);
                return 0;
            }
        }

        public String GetUserEmailfromForm(string email)
        {
            try
            {

                // This returns the email itself when a registration profile sends to it, null when
                // none does, and an empty string on error.
                return db.registration_profiles.Where(p => p.send_email_to == email).Select(p => p.send_email_to).FirstOrDefault();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetIDfromEmail", email);
                return string.Empty;
            }
        }

        public int GetIDfromUsername(string username)
        {
            try
            {

                return db.person.Where(p => p.username == username).Select(p => p.person_id).FirstOrDefault();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetIdfromUsername", username);
                return 0;
            }
        }

        public List<person> GetPeopleByCompany(string companyID)
        {
            try
            {
                // The company id is compared as a string, so "12" matches company 12 but " 12"
                // does not; a person linked to the company more than once appears once per link.
                return db.person.Join(db.company_people, o => o.person_id, c => c.person_id, (o, c) => new { o, c })
                    .Where(h => companyID == h.c.company_id.ToString())
                    .Select(h => h.o).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPeopleByCompany", companyID);
                return null;
            }
        }
    }
}
