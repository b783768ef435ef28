/*
 * Loads and creates people for the data layer: member dropdowns, login profiles built from the
 * newest company and store links, Azure AD profile snapshots, single-row lookups by id, and POI
 * user creation. Login data flows from SetLoginUserData to GetUserLoginData to
 * GetLoginInfoByUserName, which runs raw SQL, and then gains role and permission lists from
 * cmpManager. The POI methods write person, company_people, person_permissions and
 * person_company_role rows through the shared db context. AddPOIPerson then hands the new
 * activation code to MagAddUserToMembership. Most methods log exceptions through ErrorHandler and
 * return null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.Security;

using System.Configuration;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data;
using Dapper;
using SELMELIN.POCOs.Profile;
using System.Web;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        /// <summary>
        /// Returns every person linked to companyId as a value/text pair, with text built as first
        /// name, a space, then last name. A person with two company_people rows for the same
        /// company appears twice. No match gives an empty list, while an exception gives null.
        /// </summary>
        public List<Generic_DropdownList> GetMemberList(int companyId)
		{
			try
			{
				var members = (from person in db.person
							   join cp in db.company_people
								   on person.person_id equals cp.person_id
							   where companyId == cp.company_id
							   select new Generic_DropdownList()
							   {
								   value = person.person_id,
								   text = person.first_name + " " + person.last_name
							   })
							   .ToList();

				return members;
				
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:personManager:GetMemberList", companyId.ToString());
				return null;
			}
		}

        /// <summary>
        /// Finds the person whose activation_code matches the trimmed key, ignoring case, and
        /// returns true only when exactly one row matches. Membership creation and the SMS step run
        /// only when that person's activated flag is 0, so an already activated match still returns
        /// true but changes nothing. The catch logs and returns true.
        /// </summary>
        public bool MagAddUserToMembership(string ActivationKey, string password, string language)
        {
            try {
                bool IsUser = false;
                
                // A blank or whitespace-only key skips the lookup and returns false. A null key
                // throws on Trim and ends in the catch.
                if (ActivationKey.Trim().Length > 0)
                {
                    var results = db.person.Where(c => c.activation_code.ToLower() == ActivationKey.Trim().ToLower());
                    if (results.Count() == 1)
                    {
                        var user = results.FirstOrDefault();
                        IsUser = true;
                        if (user.activated == 0)
                        {
                            var membership_user = Membership.CreateUser(user.username, password);
                            if (membership_user != null)
                            {
                                // After Membership.CreateUser, the password column of the new
                                // aspnet_membership row is overwritten with EncFunctions.encrypt
                                // of the plain password, keyed by the lowercased username. The row
                                // is found by the ProviderUserKey of the created user.
                                var update_query = " UPDATE aspnet_membership SET password = N'" + Utilities.EncFunctions.encrypt(password, user.username.ToLower()) + "' " +
                                                   " WHERE userid = '" + membership_user.ProviderUserKey.ToString() + "' ";
                              
                                db.Database.ExecuteSqlCommand(update_query);
                            }

                            // The SMS goes out with the plain password only when the person's
                            // receive_password_sms flag is set. It is sent whether or not
                            // CreateUser returned a user.
                            if (user.receive_password_sms)
                            {
                                SELMELIN.Data.Messaging.OldMessenger.SendCredentialsViaSMS(user.person_id, password, language);
                            }
                        }
                    }
                }

                return IsUser;
            }
            catch( Exception ex)
            {
                 ErrorHandler.ErrorLog(ex.Message, "PersonManager:ActivateUser", "activation:" + ActivationKey);
                 return true;
            }
        }

		/// <summary>
		/// Builds one login row for a username. Company is the person's newest company_people row,
		/// chosen by create_date descending. Permission comes from person_permissions for that
		/// company. Store is the newest company_store_users row in that company whose store still
		/// exists in company_stores. Language is fixed to 'en' and companycount to 0.
		/// </summary>
		public LoginInfo GetLoginInfoByUserName(string username)
		{
			try
			{
				// Single quotes are doubled before the value is placed inside the SQL string
				// literal. The WHERE clause lowercases only the stored UserName, so the caller
				// must pass the name already in lowercase, as SetLoginUserData does. A mixed-case
				// name finds no row.
				string safeUserName = username?.Replace("'", "''");
				string Query = $@"
            				    					select p.person_id,
            							auth_base_user.""UserName"" as username,
            							p.last_name || ' ' || first_name as name,
            							user_company_data.company_id as company,
            							'en'::character varying as language,
            							''::character varying as companydescription,
            							person_permissions.user_type as permission,
            							0 as companycount,
            							''::character varying as Region,
            							coalesce(store_data.store_id, 0) as store,
            							coalesce(cs.store_code, ''::character varying) as storecode,
                                                p.timezone_id,
	                                        CASE WHEN stz IS NULL THEN 0 ELSE stz.timediff END AS timediff,
                                            CASE WHEN stz IS NULL THEN 'GMT Standard Time' ELSE stz.code END AS timezonecode,
                                            CASE WHEN stz IS NULL THEN '' ELSE stz.description END AS timezonename
            						from ""AspNetUsers"" auth_base_user
            						join person p on auth_base_user.""UserName"" = p.username
            						left join(
            							select person_id, company_id, row_number() over(partition by person_id order by create_date desc) rn
            							from company_people
            						) user_company_data ON p.person_id = user_company_data.person_id AND user_company_data.rn = 1
            						left join person_permissions ON p.person_id = person_permissions.person_id AND user_company_data.company_id = person_permissions.company_id
            						left join(
            							select user_id, store_id, company_id, row_number() over(partition by user_id order by create_date desc) rn
            							from company_store_users
            							where store_id in ( select store_id from company_stores)
            						) store_data ON p.person_id = store_data.user_id AND user_company_data.company_id = store_data.company_id AND store_data.rn = 1
            						left join company_stores cs ON store_data.store_id = cs.store_id
                                    left join sys_timezones stz ON p.timezone_id = stz.timezone_id
            						where lower(auth_base_user.""UserName"") = '{safeUserName}'";

				using (SQLExecute dbexecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					// FirstOrDefault returns null when no AspNetUsers row matches. It also keeps
					// only the first row if the joins produce several.
					return dbexecute.Query<LoginInfo>(Query).FirstOrDefault();
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetLoginInfoByUserName", string.Format("UserName: {0}", username));
				return null;
			}
		}

		/// <summary>
		/// Trims and lowercases the name before lookup and stores the result in CurrentProfile even
		/// when it is null. The method returns true in every case where it does not throw. A null
		/// username throws here.
		/// </summary>
		public bool SetLoginUserData(string username)
		{
            username = username.Trim().ToLower();

			LoginInfo logging = GetUserLoginData(username);
			CurrentProfile.setLoginUserData(username, logging);
			return true;
		}

		public LoginInfo GetUserLoginData(string username)
		{
			try
			{
				LoginInfo logging = null;
				logging = GetLoginInfoByUserName(username);

				// If GetLoginInfoByUserName returned null, this dereference throws and the catch
				// turns it into a null result. The two permission calls differ only in the last
				// two flags, true/false for company roles and false/true for store roles. Both use
				// -1 for the third argument.
				logging.PersonRolePermissions = cmpManager.GetCompanyRoleModulePermissions(logging.person_id, logging.company, -1, true, false);
				logging.PersonStoreRolePermissions = cmpManager.GetCompanyRoleModulePermissions(logging.person_id, logging.company, -1, false, true);
				logging.PersonCompanyRoles = cmpManager.GetPersonCompanyRoles(logging.company, logging.person_id);
				logging.PersonStoreRoles = cmpManager.GetPersonStoreRoles(logging.company, -1, logging.person_id);
				return logging;
			}
			catch (Exception E)
			{
				ErrorHandler.ErrorLog(E.Message, "Data:personManager:GetUserLoginData", string.Format("UserName: {0}", username));
				return null;
			}
		}

		/// <summary>
		/// Finds an activated person by exact email whose company links include companycode. The rn
		/// column is computed but not filtered here, so any company_people row with that company id
		/// matches, not only the newest. There is no try/catch, so database errors reach the
		/// caller.
		/// </summary>
		public LoginInfo GetUserInfoByUserEmail(string emailid, int companycode)
		{
			string safeEmail = emailid?.Replace("'", "''");
			string Query = $@"
						select p.username,  p.person_id, user_company_data.company_id as company, p.preferred_lang as language from person p 
                        left join( select person_id, company_id, row_number() over(partition by person_id order by create_date desc) rn from company_people ) user_company_data 
                        ON p.person_id = user_company_data.person_id where email = '{safeEmail}' and activated = 1 and	user_company_data.company_id = {companycode}";

			using (SQLExecute dbexecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
			{
				return  dbexecute.Query<LoginInfo>(Query).FirstOrDefault();
			}
		}
		/// <summary>
		/// Replaces the person's stored Azure AD profile for one company by deleting the old row
		/// and inserting a new one on the same connection. Each text field becomes an empty string
		/// when null or empty and otherwise has its single quotes doubled. The insert's CTE returns
		/// the count of inserted rows, so true means exactly one row was written.
		/// </summary>
		public bool UpdateUserAADProfileInfo(AADBaseUserProfile userData, int selmelinUserPersonID, int selmelinUserCompany)
		{
			try
			{
				string deleteQuery = string.Format("DELETE FROM person_azure_basic_profile WHERE person_id = {0} AND company_id = {1};", selmelinUserPersonID, selmelinUserCompany);
				string InsertQuery = string.Format($@"WITH rslt AS (INSERT INTO person_azure_basic_profile( person_id, id, display_name, given_name, job_title, mail, mobile_phone, office_location, preferred_language, surname, user_principal_name, insert_date, company_id, employeeID)
																							VALUES ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', '{9}', '{10}',   utcnow(), {11}, '{12}')
																						    RETURNING 1
																					) SELECT count(*) FROM rslt;",
														selmelinUserPersonID, !string.IsNullOrEmpty(userData.id) ? userData.id.Replace("'", "''") : "", !string.IsNullOrEmpty(userData.displayName) ? userData.displayName.Replace("'", "''") : "",
														!string.IsNullOrEmpty(userData.givenName) ? userData.givenName.Replace("'", "''") : "", !string.IsNullOrEmpty(userData.jobTitle) ? userData.jobTitle.Replace("'", "''") : "",
														!string.IsNullOrEmpty(userData.mail) ? userData.mail.Replace("'", "''") : "",
														!string.IsNullOrEmpty(userData.mobilePhone) ? userData.mobilePhone.Replace("'", "''") : "", !string.IsNullOrEmpty(userData.officeLocation) ? userData.officeLocation.Replace("'", "''") : "",
														!string.IsNullOrEmpty(userData.preferredLanguage) ? userData.preferredLanguage.Replace("'", "''") : "", !string.IsNullOrEmpty(userData.surname) ? userData.surname.Replace("'", "''") : "",
														!string.IsNullOrEmpty(userData.userPrincipalName) ? userData.userPrincipalName.Replace("'", "''") : "",
														selmelinUserCompany, !string.IsNullOrEmpty(userData.employeeID) ? userData.employeeID.Replace("'", "''") : "");

				using (SQLExecute dbexecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					// The delete runs first so that one person/company pair holds at most one
					// profile row. IsUserVerifiedAgainstAAD relies on that, since it tests for a
					// count of exactly one.
					dbexecute.NonQuery(deleteQuery);

					return dbexecute.Query<int>(InsertQuery).FirstOrDefault() == 1;
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorLog(ex.Message, "Data:personManager:UpdateUserAADProfileInfo", string.Format("PersonID:{0}, CompanyID:{1}", selmelinUserPersonID, selmelinUserCompany));
				return false;
			}
		}

		/// <summary>
		/// Returns true only when exactly one profile row exists for the pair. Zero rows or
		/// duplicates give false. This method has no try/catch.
		/// </summary>
		public bool IsUserVerifiedAgainstAAD(int personID, int companyID)
		{

			string Query = string.Format("select count(person_id) from person_azure_basic_profile where person_id = {0} AND company_id = {1};", personID, companyID);
			using (SQLExecute dbexecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
			{
				return dbexecute.Query<int>(Query).FirstOrDefault() == 1;
			}
		}

		/// <summary>
		/// Returns the cat_question_library row with the given id, or null when none matches or the
		/// query fails.
		/// </summary>
		public POCOs.CAT.QuestionLibrary geLibraryByID(int UserID)
		{
			try
			{
				POCOs.CAT.QuestionLibrary user = null;
				using (SQLExecute dbexecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					string Query = "SELECT c.* FROM cat_question_library c WHERE id = " + UserID;
					user = dbexecute.Query<POCOs.CAT.QuestionLibrary>(Query).FirstOrDefault();
				}
				return user;
			}
			catch (Exception E)
			{
				ErrorHandler.ErrorLog(E.Message, "Data:PersonManager:geLibraryByID", UserID.ToString());
				return null;
			}
		}
		/// <summary>
		/// Same id lookup pattern against tasklist_library, with null for no match or an error.
		/// </summary>
		public POCOs.MyTaskList.TasklistLibrary gettasklistLibraryByID(int id)
		{
			try
			{
				POCOs.MyTaskList.TasklistLibrary user = null;
				using (SQLExecute dbexecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					string Query = "SELECT c.* FROM tasklist_library c WHERE id = " + id;
					user = dbexecute.Query<POCOs.MyTaskList.TasklistLibrary>(Query).FirstOrDefault();
				}
				return user;
			}
			catch (Exception E)
			{
				ErrorHandler.ErrorLog(E.Message, "Data:PersonManager:gettasklistLibraryByID", id.ToString());
				return null;
			}
		}

		/// <summary>
		/// Same id lookup pattern against cat_question.
		/// </summary>
		public POCOs.CAT.CATQuestion geQuestionByID(int UserID)
		{
			try
			{
				POCOs.CAT.CATQuestion user = null;
				using (SQLExecute dbexecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					string Query = "SELECT c.* FROM cat_question c WHERE id = " + UserID;
					user = dbexecute.Query<POCOs.CAT.CATQuestion>(Query).FirstOrDefault();
				}
				return user;
			}
			catch (Exception E)
			{
				ErrorHandler.ErrorLog(E.Message, "Data:PersonManager:geQuestionByID", UserID.ToString());
				return null;
			}
		}
		/// <summary>
		/// Same id lookup pattern against cat_question_choice. Errors are logged under the
		/// geQuestionByID label, so log entries from the two methods look alike.
		/// </summary>
		public POCOs.CAT.CATQuestionChoice geQuestionChoiceByID(int UserID)
		{
			try
			{
				POCOs.CAT.CATQuestionChoice user = null;
				using (SQLExecute dbexecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					string Query = "SELECT c.* FROM cat_question_choice c WHERE id = " + UserID;
					user = dbexecute.Query<POCOs.CAT.CATQuestionChoice>(Query).FirstOrDefault();
				}
				return user;
			}
			catch (Exception E)
			{
				ErrorHandler.ErrorLog(E.Message, "Data:PersonManager:geQuestionByID", UserID.ToString());
				return null;
			}
		}

		/// <summary>
		/// Same id lookup pattern against mobile_app_POI.
		/// </summary>
		public POCOs.MobileApp.MobileAppPOI getPOIByID(int UserID)
		{
			try
			{
				POCOs.MobileApp.MobileAppPOI user = null;
				using (SQLExecute dbexecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					string Query = "SELECT c.* FROM mobile_app_POI c WHERE id = " + UserID;
					user = dbexecute.Query<POCOs.MobileApp.MobileAppPOI>(Query).FirstOrDefault();
				}
				return user;
			}
			catch (Exception E)
			{
				ErrorHandler.ErrorLog(E.Message, "Data:PersonManager:getPOIByID", UserID.ToString());
				return null;
			}
		}

		#region POI Specific Functions
		/// <summary>
		/// Creates an activated person with a fresh GUID activation code and links it to companyID
		/// with permissions and a company role. Every timestamp comes from the single Now captured
		/// at the start. On success it returns the same Profile object with person_id filled in.
		/// Any failure is logged and returns null.
		/// </summary>
		public POICompanyUser OnPOIUserCreated(POICompanyUser Profile, string password, int companyID, int creatingUser)
		{
			DateTime Now = DateTime.Now;
			try
			{
				person person = new person
				{
					username = Profile.person_name,
					email = Profile.person_email,
					last_name = "",
					first_name = Profile.person_name,
					activated = 1,
					activation_code = Guid.NewGuid().ToString(),
					activation_date = Now,
					activation_time = Now.TimeOfDay,
					birthdate = "",
					create_date = Now,
					create_time = Now.TimeOfDay,
					facebook_account = "",
					gender = 0,
					google_account = "",
					last_time = Now.TimeOfDay,
					last_update = Now,
					mobile = "",
					msn_account = "",
					person_id = 0,
					personal_description = "",
					phone = (Profile.person_phone == null) ? "" : Profile.person_phone,
					title = Profile.title,
					address = "",
					city = "",
					country = 0,
					age = 0,
					preferred_lang = "EN",
					timezone_id = Profile.timezone_id,
					is_public = false,
					employee_code = "",
					pin_code = "",
					receive_password_email = false,
					receive_password_sms = false,
					windows_authentication = false
				};

				db.person.Add(person);

				// This first save makes the database assign person.person_id. The company_people,
				// permission and role rows below need that id.
				db.SaveChanges();

				db.company_people.Add(new company_people()
				{
					company_id = companyID,
					person_id = person.person_id,
					create_date = Now,
					create_time = Now.TimeOfDay,
					create_user = person.username,
					employee_category = 0
				});

				int trialLicense = 0;
				// The license type is 2 only when the OnPremiseInstallation app setting is exactly
				// "1". A missing setting or any other value leaves it at 0.
				if (ConfigurationManager.AppSettings["OnPremiseInstallation"] != null && ConfigurationManager.AppSettings["OnPremiseInstallation"].ToString() == "1") //OnPremise
                {
                    trialLicense = 2;
                }
				db.person_permissions.Add(new person_permissions()
				{
					person_id = person.person_id,
					company_id = companyID,
					active = Profile.active,
					user_type = Profile.user_type,
                    license_type = trialLicense
				});

				person_company_role person_company_role = new person_company_role()
				{
					company_id = companyID,
					create_date = Now,
					create_time = Now.TimeOfDay,
					create_user = creatingUser,
					last_update = Now,
					last_user = creatingUser,
					last_time = Now.TimeOfDay,
					person_id = person.person_id,
					role_id = Profile.role_id
				};
				db.person_company_role.Add(person_company_role);

				// The second save commits the company link, permissions and role together, after
				// the person row already exists. If this save fails, the person row from the first
				// save stays in the database.
				db.SaveChanges();

				Profile.person_id = person.person_id;

				return Profile;
			}
			catch (Exception E)
			{
				ErrorHandler.ErrorLog(E.Message, "Data:PersonManager:OnPOIUserCreated", "");
				return null;
			}
		}

		/// <summary>
		/// Creates a new person and attaches it to a company, then assigns a magazine member role
		/// and tries membership activation. When companyID is 0, the logged-in user's company and
		/// username are used and recorded as creator. Otherwise created_by stays empty.
		/// CurrentProfile.LoginUser.person_id is read in both cases for the role row.
		/// </summary>
		public POICompanyUser AddPOIPerson(POICompanyUser Profile, bool SkipMailActivation, string password, string language, int companyID = 0)
		{
			try
			{
				string created_by = "";
				if (companyID == 0)
				{
					companyID = CurrentProfile.LoginUser.company;
					created_by = CurrentProfile.LoginUser.username;
				}
				person PersonProfile;
				// The existence check compares Profile.username, trimmed and lowercased, while the
				// new row's username comes from Profile.person_name. A match returns null, the
				// same result an exception gives.
				PersonProfile = db.person.Where(o => o.username.ToLower() == Profile.username.Trim().ToLower()).FirstOrDefault();
				if (PersonProfile == null)
				{
					PersonProfile = new person();
					PersonProfile.username = Profile.person_name.Trim();
					PersonProfile.email = Profile.person_email.Trim();
					// activated mirrors Profile.active. Because MagAddUserToMembership acts only
					// on activated == 0, a membership account is created later only for profiles
					// that are not active.
					PersonProfile.activated = Profile.active ? 1 : 0;
					PersonProfile.activation_code = Guid.NewGuid().ToString();
					PersonProfile.activation_date = DateTime.Now;
					PersonProfile.activation_time = DateTime.Now.TimeOfDay;
					PersonProfile.birthdate = "";
					PersonProfile.create_date = DateTime.Now;
					PersonProfile.create_time = DateTime.Now.TimeOfDay;
					PersonProfile.facebook_account = "";
					PersonProfile.gender = Profile.gender;
					PersonProfile.google_account = "";
					PersonProfile.last_time = DateTime.Now.TimeOfDay;
					PersonProfile.last_update = DateTime.Now;
					PersonProfile.mobile = "";
					PersonProfile.msn_account = "";
					PersonProfile.person_id = 0;
					PersonProfile.personal_description = "";
					PersonProfile.phone = Profile.person_phone;
					PersonProfile.title = Profile.title;
					PersonProfile.preferred_lang = "EN";
					PersonProfile.is_public = false;
					PersonProfile.mobile = "";
					PersonProfile.employee_code = (!String.IsNullOrEmpty(Profile.employee_code)) ? Profile.employee_code.Trim() : "";
					PersonProfile.pin_code = "";
					PersonProfile.address = "";
					PersonProfile.city = "";
					PersonProfile.country = 0;
					PersonProfile.age = Profile.age;
					PersonProfile.first_name = Profile.person_name;
					PersonProfile.last_name = "";
					PersonProfile.mobile = "";
					db.person.Add(PersonProfile);
					// Saving here assigns PersonProfile.person_id, which every later row depends
					// on.
					db.SaveChanges();
				}
				else
				{
					return null;
				}

				person_company_role person_company_role;

				//If User has no assignment                    
				if (Profile.role_id <= 0)
				{
					person_company_role = new person_company_role()
					{
						company_id = companyID,
						create_date = DateTime.Now,
						create_time = DateTime.Now.TimeOfDay,
						create_user = CurrentProfile.LoginUser.person_id,
						last_update = DateTime.Now,
						last_user = CurrentProfile.LoginUser.person_id,
						last_time = DateTime.Now.TimeOfDay,
						person_id = PersonProfile.person_id,
						role_id = 0
					};
					db.person_company_role.Add(person_company_role);
					db.SaveChanges();
				}
				else
				{
					person_company_role = new person_company_role()
					{
						company_id = companyID,
						create_date = DateTime.Now,
						create_time = DateTime.Now.TimeOfDay,
						create_user = CurrentProfile.LoginUser.person_id,
						last_update = DateTime.Now,
						last_user = CurrentProfile.LoginUser.person_id,
						last_time = DateTime.Now.TimeOfDay,
						person_id = PersonProfile.person_id,
						role_id = Profile.role_id
					};
					db.person_company_role.Add(person_company_role);
					db.SaveChanges();
				}

				db.company_people.Add(new company_people()
				{
					company_id = companyID,
					person_id = PersonProfile.person_id,
					create_date = DateTime.Now,
					create_time = DateTime.Now.TimeOfDay,
					create_user = created_by,
					employee_category = 0
				});
				db.SaveChanges();

				// Same license rule as OnPOIUserCreated. The value is written to both the
				// permission row and its log row, so the two stay in step.
				int trialLicense = 0;
				if (ConfigurationManager.AppSettings["OnPremiseInstallation"] != null && ConfigurationManager.AppSettings["OnPremiseInstallation"].ToString() == "1") //OnPremise
                {
                    trialLicense = 2;
                }
                else
                {
                    trialLicense = 0;
                }

				db.person_permissions.Add(new person_permissions()
				{
					person_id = PersonProfile.person_id,
					company_id = companyID,
					active = Profile.active,
					user_type = Profile.user_type,
                    license_type = trialLicense
				});

				// The log's create_date is text joined from the short date and short time strings,
				// so its format follows the server culture.
				db.person_permissions_log.Add(new person_permissions_log()
				{
					company_added = true,
					company_id = companyID,
					create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(),
					create_user = created_by,
					active = Profile.active,
					user_type = Profile.user_type,
					license_type = trialLicense,
					company_subscription_id = 0,
					person_id = PersonProfile.person_id
				});
				db.SaveChanges();

				// The person's own id is passed as the last argument of
				// SaveMagazineUserCompanyRole.
				int magazineRoleID = CompanyManager.GetDefaultMagazineMemberRole(companyID);
				CompanyManager.SaveMagazineUserCompanyRole(magazineRoleID.ToString(), PersonProfile.person_id, companyID, PersonProfile.person_id);

				// The boolean result is ignored. When the person was created activated, this call
				// finds the row but skips CreateUser and the SMS.
				MagAddUserToMembership(PersonProfile.activation_code, password, language);

				Profile.person_id = PersonProfile.person_id;

				return Profile;
			}
			catch (Exception E)
			{
				ErrorHandler.ErrorLog(E.Message, "Data:PersonManager:AddPOIPerson", "");
				return null;
			}
		}

		#endregion

	}
}
