/*
 * Reads person records and fills display fields on task objects. Instance lookups go either
 * through the Entity Framework context passed to the constructor or through raw and filtered SQL
 * run by SQLExecute on the connection from ConnectionHelpers. The task helpers change the tasks
 * they are given in place. They resolve the assignee and creator, write "first last" names, and
 * set an image that is either a base64 data URI of the stored thumbnail or a default avatar path.
 * The static methods use no instance state, though some read the logged-in user from
 * CurrentProfile. Most methods log exceptions and return null, false, 0 or an empty string instead
 * of throwing.
 */
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Tasks;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.DirectoryServices.AccountManagement;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using System.Data.Entity;
using System.Web.Security;
using System.Web;
using SELMELIN.POCOs.PersonCompanyRole;
using SELMELIN.Utilities;
using System.Security.Claims;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using log4net;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        public ILog loggerUtil = log4net.LogManager.GetLogger(typeof(PersonManager));
        CompanyManager cmpManager { get; set; }
        SearchEngine search { get; set; }
        AdministrationService adminService { get; set; }

        /// <summary>
        /// Set in the constructor. Inside a web request this is the per-request manager from the
        /// OWIN context; otherwise it is a new manager over db.
        /// </summary>
        private ApplicationUserManager UserManager { get; set; }
        private ApplicationDbContext db { get; set; }

        Logger logger = new Logger();

        /// <summary>
        /// All helpers built here share dbCtx. The config must contain a PgSqlServices connection
        /// string, because a missing entry makes the indexer return null and this constructor
        /// throw.
        /// </summary>
        public PersonManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            search = new SearchEngine(db);
            cmpManager = new CompanyManager(db);
            // HttpContext.Current is null outside a request, for example in a background job, and
            // then there is no OWIN context to ask.
            if (HttpContext.Current == null)
            {
                UserManager = new ApplicationUserManager(new UserStore<ApplicationUser>(dbCtx));
            }
            else
            {
                UserManager = HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>();
            }

            adminService = new AdministrationService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", dbCtx);
        }

        /// <summary>
        /// Changes each task in place and returns the same list. A task with assignee_person_id
        /// above 0 gets both full names and an image. Any other task gets an empty image and keeps
        /// its names unchanged.
        /// </summary>
        public List<SELMELIN.POCOs.Tasks.Task> GetPersonImagesAndMaterialsOfTasks(List<SELMELIN.POCOs.Tasks.Task> tasks)
        {
            foreach (SELMELIN.POCOs.Tasks.Task task in tasks)
            {
                if (task.assignee_person_id > 0)
                {
                    PersonImage image = null;
                    PersonManager pm = new PersonManager(db);
                    Person assignee = new Person();
                    Person task_creator = new Person();
                    assignee = pm.GetPersonByID(task.assignee_person_id);
                    task_creator = pm.GetPersonByID(task.create_user);
                    // String concatenation treats null as empty. First name "Ana" with last name
                    // "Lee" gives "Ana Lee", and a null last name gives "Ana ".
                    task.full_name_of_assignee = assignee.first_name + " " + assignee.last_name;
                    task.full_name_of_create_user = task_creator.first_name + " " + task_creator.last_name;
                    // The image is looked up by the assignee's username, not by id.
                    image = ProfileRepo.PersonImage(assignee.username);
                    if (image == null)
                    {
                        task.image = "/Images/empty_avatar_icon.jpg";
                    }
                    else
                    {
                        // Only the thumbnail bytes are embedded, as an inline data URI with a PNG
                        // media type, so the page needs no separate image request.
                        task.image = "data:image/png;base64," + Convert.ToBase64String(image.image_thumbnail);
                    }
                }
                else
                {
                    // Unassigned tasks get an empty string here, whereas
                    // GetPersonImageOfNotGroupedTask gives them the default avatar path.
                    task.image = "";
                }
            }
            return tasks;
        }

        /// <summary>
        /// Single-task form of the loop body in GetPersonImagesAndMaterialsOfTasks, with the same
        /// outputs for assigned and unassigned tasks.
        /// </summary>
        public SELMELIN.POCOs.Tasks.Task GetPersonImageOfTask(SELMELIN.POCOs.Tasks.Task task)
        {

            if (task.assignee_person_id > 0)
            {
                PersonImage image = null;

                PersonManager pm = new PersonManager(db);

                Person assignee = new Person();
                Person task_creator = new Person();

                assignee = pm.GetPersonByID(task.assignee_person_id);
                task_creator = pm.GetPersonByID(task.create_user);
                task.full_name_of_assignee = assignee.first_name + " " + assignee.last_name;
                task.full_name_of_create_user = task_creator.first_name + " " + task_creator.last_name;

                image = ProfileRepo.PersonImage(assignee.username);
                if (image == null)
                {
                    task.image = "/Images/empty_avatar_icon.jpg";
                }
                else
                {
                    task.image = "data:image/png;base64," + Convert.ToBase64String(image.image_thumbnail);
                }
            }
            else
            {
                task.image = "";
            }

            return task;
        }

        /// <summary>
        /// Differs from the task versions in three ways: only the creator's name is written, a null
        /// creator gives an empty string, and an unassigned task gets the default avatar path
        /// rather than an empty string.
        /// </summary>
        public TeamTaskGroupedDTO GetPersonImageOfNotGroupedTask(TeamTaskGroupedDTO teamTask)
        {
            if (teamTask.assignee_person_id > 0)
            {
                PersonImage image = null;

                PersonManager pm = new PersonManager(db);

                Person assignee = pm.GetPersonByID(teamTask.assignee_person_id);
                Person task_creator = new Person();

                // The assignee is used without a null check, while the creator below is checked.
                image = ProfileRepo.PersonImage(assignee.username);
                task_creator = pm.GetPersonByID(teamTask.create_user);
                teamTask.full_name_of_create_user = task_creator == null ? string.Empty : task_creator.first_name + " " + task_creator.last_name;

                if (image == null)
                {
                    teamTask.image = "/Images/empty_avatar_icon.jpg";
                }
                else
                {
                    teamTask.image = "data:image/png;base64," + Convert.ToBase64String(image.image_thumbnail);
                }
            }
            else
            {
                teamTask.image = "/Images/empty_avatar_icon.jpg";
            }

            return teamTask;
        }

        /// <summary>
        /// Returns a stream positioned at 0 that holds either the person's full stored image or the
        /// default avatar file. Person id 0 skips the lookup and goes straight to the file. The
        /// caller owns the stream, and null means an exception was logged.
        /// </summary>
        public Stream GetPersonImage(int person_id)
        {
            try
            {
                MemoryStream stream = new MemoryStream();
                if(person_id != 0)
                {
                    // The id overload of PersonImage is used here, unlike the username overload
                    // used by the task helpers.
                    PersonImage image = ProfileRepo.PersonImage(person_id);
                    if (image == null)
                    {
                        // The path is plain concatenation, so the imagePath setting must end with
                        // a separator. For example, "img/" gives "img/empty_avatar_icon.jpg".
                        using (FileStream fsSource = System.IO.File.Open(ConfigurationManager.AppSettings["imagePath"].ToString() + "empty_avatar_icon.jpg", FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            fsSource.CopyTo(stream);
                            // CopyTo leaves the position at the end, so it is reset for the reader
                            // to start at the first byte.
                            stream.Position = 0;
                        }
                    }
                    else
                    {
                        // The full image field is written here, not image_thumbnail.
                        stream.Write(image.image, 0, image.image.Length);
                        stream.Position = 0;
                    }
                }
                else
                {
                    using (FileStream fsSource = System.IO.File.Open(ConfigurationManager.AppSettings["imagePath"].ToString() + "empty_avatar_icon.jpg", FileMode.Open, FileAccess.Read, FileShare.Read))
                    {

                        fsSource.CopyTo(stream);
                        stream.Position = 0;
                    }
                }
                return stream;
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex, string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Writes only the creator's name on each task, using one PersonManager for the whole loop.
        /// Images and assignee names are left as they are.
        /// </summary>
        public List<SELMELIN.POCOs.Tasks.Task> GetTasksCreateUserFullNames(List<SELMELIN.POCOs.Tasks.Task> tasks)
        {
            PersonManager pm = new PersonManager(db);
            Person task_creator = new Person();

            foreach (SELMELIN.POCOs.Tasks.Task task in tasks)
            {
                task_creator = pm.GetPersonByID(task.create_user);
                task.full_name_of_create_user = task_creator.first_name + " " + task_creator.last_name;
            }
            return tasks;
        }

        public string GetFullNameOfTaskCreator(int task_creator_id)
        {
            // Uses this instance directly, and the result of GetPersonByID is used without a null
            // check.
            Person task_creator = GetPersonByID(task_creator_id);
            return task_creator.first_name + " " + task_creator.last_name;
        }

        /// <summary>
        /// Three-valued result: true or false from the Identity lockout state, or null when no user
        /// has that name or the check throws. It builds its own manager over db rather than using
        /// UserManager, so the result does not depend on the request context.
        /// </summary>
        public bool? isPersonLockedOut(string username)
        {
            try
            {
                ApplicationUserManager manager = new ApplicationUserManager(new UserStore<ApplicationUser>(db));
                var user = manager.FindByName(username);
                if (user != null)
                {
                    return manager.IsLockedOut(user.Id);
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "DataPersonmanager:IsPersonLockedOut", string.Empty);
                return null;
            }
        }

        public string GetPersonLastLockouDate(String username)
        {
            try
            {
                // Reads from the System.Web.Security Membership provider, a separate store from
                // the ASP.NET Identity tables used above. An unknown user gives null, the property
                // access then throws, and the catch returns "".
                var user = System.Web.Security.Membership.GetUser(username);
                var last = user.LastLockoutDate;

                // The format is day/month/year with a 24-hour clock and minutes.
                return last.ToString("dd/MM/yyyy HH:mm");
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "DataPersonmanager:GetPersonLockOutDate", string.Empty);
                return "";
            }
        }

        /// <summary>
        /// Entity lookup by person_id. Count runs one query and FirstOrDefault a second one, and
        /// the result is null when nothing matches or on error.
        /// </summary>
        public person getPersonByUserID(int UserID)
        {
            try
            {
                IQueryable<person> results = db.person.Where(p => p.person_id == UserID);

                if (results.Count() > 0)
                    return results.FirstOrDefault();
                else
                    return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getPersonByID", UserID.ToString());
                return null;
            }
        }

        /// <summary>
        /// String overload that returns the POCO Person through a filtered select. With no match,
        /// people[0] throws, and the catch logs it and returns null.
        /// </summary>
        public SELMELIN.POCOs.Profile.Person getPersonByUserID(string UserID)
        {
            try
            {
                PagingExtender pe = new PagingExtender();
                pe.totalPages = 1;
                pe.totalRows = 1;
                pe.pageIndex = 0;
                pe.pageSize = 10;
                // A single equality filter on person_id. With pageIndex 0 and pageSize 10 only the
                // first page is asked for, which is enough for one id.
                pe.filter = new List<FilterNode>() { new FilterNode("", "", "", "") { key = "person_id", mark = "equals", value = UserID.ToString() } };
                pe.sort = new List<SortNode>();
                pe.quickFilter = new List<FilterNode>();

                List<SELMELIN.POCOs.Profile.Person> people = null;
                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    people = se.Select<Person>(pe.GetExtender<Person>(dbType.Postgres), false);
                }
                return people[0];
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getPersonByUserID", UserID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Only persons with an AspNetUsers row of the same username come back, because the join is
        /// inner. A non-numeric UserID makes int.Parse throw, which ends in a logged null.
        /// </summary>
        public SELMELIN.POCOs.Profile.Person_VM getPersonVMByUserID(string UserID)
        {
            try
            {
                SELMELIN.POCOs.Profile.Person_VM people = null;

                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // user_islockedout is 1 only while LockoutEndDateUtc lies in the future, for
                    // example an hour ahead, and 0 when it is null or past. user_lastlockoutdate
                    // is the database's current time at the moment of the query.
                    people = se.Query<SELMELIN.POCOs.Profile.Person_VM>($@"
						SELECT p.*,
							CASE WHEN (au.""LockoutEndDateUtc"" is null) then 0

								   WHEN(au.""LockoutEndDateUtc"" > now()) then 1
								   ELSE 0

								  END as user_islockedout,
							now() as user_lastlockoutdate
						FROM person p
						INNER JOIN ""AspNetUsers"" au ON p.username = au.""UserName""
						WHERE person_id = {int.Parse(UserID)};").FirstOrDefault();
                }

                return people;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:PersonManager:getPersonByUserID", UserID.ToString());
                return null;
            }
        }

        /// <summary>
        /// The name is lowercased before it goes into the equality filter, and the first match or
        /// null is returned.
        /// </summary>
        public SELMELIN.POCOs.Profile.Person getPersonByUname(string uname)
        {
            try
            {
                PagingExtender pe = new PagingExtender();
                pe.totalPages = 1;
                pe.totalRows = 1;
                pe.pageIndex = 0;
                pe.pageSize = 10;
                pe.filter = new List<FilterNode>() { new FilterNode("", "", "", "") { key = "username", mark = "equals", value = uname.ToLower() } };
                pe.sort = new List<SortNode>();
                pe.quickFilter = new List<FilterNode>();

                List<SELMELIN.POCOs.Profile.Person> people = null;

                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    people = se.Select<Person>(pe.GetExtender<Person>(dbType.Postgres), false);
                }

                return people.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getPersonByUname", uname.ToString());
                return null;
            }
        }

        /// <summary>
        /// Prefix match on the lowercased username. Single quotes are doubled, so "o'b" becomes
        /// 'o''b%'. Several rows can match and the query has no ORDER BY, so the database decides
        /// which one comes first.
        /// </summary>
        public SELMELIN.POCOs.Profile.Person getPersonByLikeUname(string uname)
        {
            try
            {
                List<SELMELIN.POCOs.Profile.Person> people = null;
                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    people = se.Query<SELMELIN.POCOs.Profile.Person>("select * from person where LOWER(username) like '" + uname.ToLower().Replace("'", "''") + "%'");
                }
                return people.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getPersonByUname", uname.ToString());
                return null;
            }
        }

        /// <summary>
        /// Wraps the entity from getPersonByUserID(int) in a personProfile, and returns null when
        /// there is no such person.
        /// </summary>
        public personProfile getProfileByUserID(int UserID)
        {
            try
            {
                person model = getPersonByUserID(UserID);
                if (model == null)
                    return null;
                personProfile profile = new personProfile();
                profile.SetPerson(ref model);
                return profile;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getProfileByUserID", UserID.ToString());
                return null;
            }

        }

        public person getPersonByUsername(string username)
        {
            try
            {
                // Both sides are lowercased, so "JDoe" and "jdoe" match.
                IQueryable<person> results = db.person.Where(p => p.username.ToLower() == username.ToLower());
                if (results.Count() > 0)
                    return results.FirstOrDefault();
                else
                    return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:getPersonByUsername", username);
                return null;
            }
        }

        /// <summary>
        /// True when any active role linked to the person has code or description equal to
        /// "gatekeeper" in any letter case. The check looks at the code of the first matching role,
        /// so a role found only by its description with a blank code gives false.
        /// </summary>
        public static bool IsLoggedUserGateKeeper(int person_id)
        {
            bool isGatekeeper = false;
            string query = $@"SELECT * FROM company_role LEFT JOIN person_company_role ON company_role.role_id = person_company_role.role_id WHERE person_company_role.person_id = {person_id} AND company_role.active = true";
            List<CompanyRole> roles = new List<CompanyRole>();
            using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                roles = se.Query<CompanyRole>(query);
            }

            if (!string.IsNullOrWhiteSpace(roles.Where(y => y.code.ToLower().Equals("gatekeeper") || y.description.ToLower().Equals("gatekeeper")).Select(x => x.code).FirstOrDefault()))
            {
                isGatekeeper = true;
            }

            return isGatekeeper;
        }

        /// <summary>
        /// Passes null in place of an extender to Select. The result is the returned list, or null
        /// on error.
        /// </summary>
        public static List<Person> GetPersons()
        {
            try
            {
                string query = $@"SELECT * from person";

                List<Person> user = null;
                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    user = se.Select<Person>(null, false);
                }

                return user;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:GetPersons", "");
                return null;
            }
        }

        /// <summary>
        /// Lists people of the logged-in user's company. With putFullName, the username column
        /// carries "username first last", for example "jdoe John Doe". In PostgreSQL, || with a
        /// NULL name part makes the whole value NULL.
        /// </summary>
        public static List<PersonForSerializingMuchData> GetPersonsUsernameAndPersonIDs(bool putFullName = false)
        {
            try
            {
                string query = $@"SELECT person.username,person.person_id from person join company_people on company_people.person_id = person.person_id join company on company.company_id = company_people.company_id where company.company_id = {CurrentProfile.LoginUser.company}";
                if (putFullName)
                {
                    query = $@"SELECT person.username || ' ' || person.first_name || ' ' || person.last_name as username,person.person_id from person join company_people on company_people.person_id = person.person_id join company on company.company_id = company_people.company_id where company.company_id = {CurrentProfile.LoginUser.company}";
                }

                List<PersonForSerializingMuchData> user = null;
                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    user = se.Query<PersonForSerializingMuchData>(query);
                }

                return user;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:GetPersonsUsernameAndPersonIDs", "");
                return null;
            }
        }

        public Person GetPersonByUsername(string username)
        {
            try
            {
                // Case-insensitive exact match with single quotes doubled. With no row, user[0]
                // throws and the catch returns null.
                string query = $@"SELECT * from person p WHERE lower(username) = lower('{username?.Replace("'", "''")}')";

                dynamic user = null;
                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    user = se.Query<Person>(query);
                }

                return (Person)user[0];
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:GetPersonByUsername", username);
                return null;
            }
        }

        /// <summary>
        /// Sets active on every person_permissions row of the person. C# writes {true} as "True",
        /// which PostgreSQL accepts as a boolean. The result is true even when no row was updated.
        /// </summary>
        public bool ActivateUser(int person_id)
        {
            try
            {
                using (SQLExecute SE = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlCommand = $"UPDATE person_permissions SET active = {true} where person_id = {person_id};";
                    SE.NonQuery(sqlCommand);
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:ActivateUser", person_id.ToString());
                return false;
            }
        }

        public bool IsMobileUser(int person_id)
        {
            try
            {
                // The ORDER BY puts a row with role_id 238 first, so the first row shows whether
                // the person has that role at all.
                string query = $"SELECT role_id from person_company_role  WHERE person_id = {person_id} ORDER BY (role_id = 238) DESC NULLS LAST";
                PersonCompanyRole pcr = new PersonCompanyRole();
                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    pcr = se.Query<PersonCompanyRole>(query).FirstOrDefault();
                }

                // A person with no role rows gives a null pcr. The access then throws, and the
                // catch returns false.
                if (pcr.role_id == 238)
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:IsMobileUser", person_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Joins the distinct role descriptions of the given users at one store and company with ",
        /// ". UserIDs [4, 9] become "IN (4, 9)". An empty list gives "IN ()", which fails and
        /// returns string.Empty. When no roles match, string_agg yields NULL, so the result is
        /// null.
        /// </summary>
        public string GetEligibleAssigneeRoleDescription(List<int> UserIDs, int store_id, int company_id)
        {
            try
            {
                string query = $@"SELECT
	                                    string_agg (roles_data.description, ', ')
                                    FROM
	                                    (
		                                    SELECT DISTINCT
			                                    company_role.role_id,
			                                    company_role.description
		                                    FROM
			                                    company_role
		                                    INNER JOIN company_store_users ON company_store_users.role_id = company_role.role_id
		                                    WHERE
			                                    company_store_users.user_id IN ({string.Join(", ", UserIDs.ToArray())})
		                                    AND company_store_users.store_id = {store_id}
		                                    AND company_store_users.company_id = {company_id}
	                                    ) roles_data;";

                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return se.Query<string>(query).FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:GetEligibleAssigneeRoleDescription", $"Store ID: {store_id} || Company ID: {company_id}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the person_id for a loyalty code. Both no match and an error give 0, because
        /// FirstOrDefault of int is 0.
        /// </summary>
        public int GetPersonIDByLoyaltyCode(string code)
        {
            try
            {
                string sql = $@"select person_id
												from loyalty_person
												where loyalty_code = '{code.Replace("'", "''")}';";

                using (SQLExecute se = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return se.Query<int>(sql).FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:GetPersonIDByLoyaltyCode", "Code: " + code ?? "null");
                return 0;
            }
        }

        /// <summary>
        /// Case-insensitive email lookup. Null or empty input returns null before any query runs.
        /// </summary>
        public person getPersonByEmail(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    return null;
                }
                IQueryable<person> results = db.person.Where(p => p.email.ToLower() == email.ToLower());
                if (results.Count() > 0)
                    return results.FirstOrDefault();
                else
                    return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:getPersonByEmail", email);
                return null;
            }
        }

        /// <summary>
        /// True when a different person already uses this email in any letter case. The person's
        /// own row is excluded, so person 5 saving their unchanged email gets false. Empty input
        /// and errors also give false.
        /// </summary>
        public bool IsEmailInUse(string email, int personID)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    return false;
                }
                return db.person.Where(p => p.email.ToLower() == email.ToLower() && p.person_id != personID).Count() > 0;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:IsEmailInUse", email);
                return false;
            }
        }
    }
}
