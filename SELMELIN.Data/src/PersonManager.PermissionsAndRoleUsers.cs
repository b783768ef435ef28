/*
 * Reads per-company data for a person (permissions, role assignments and vehicle links) and
 * creates it when it is missing, and builds lists of users for a store grouped by role. It uses
 * two data paths. LINQ queries run against the Entity Framework context reached through the shared
 * db member and are saved with SaveChanges. Short-lived SQLExecute connections run PostgreSQL text
 * built in code. Several getters find a row or create one: when the person has no row for the
 * company, they insert a default row and return it, so reading can also write. Each public and
 * internal method catches exceptions, logs the message through ErrorHandler.ErrorLog, and returns
 * null or 0 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Security;
using System.Configuration;
using System.Net.Mail;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using System.Data.Entity;
using SELMELIN.POCOs;
using System.Dynamic;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        public List<person> getPersonByEmployeeCode(string id)
        {
            try
            {
                // Lower-cases both sides, so the employee code matches without regard to case.
                // More than one person can share a code, so the result is a list.
                var dbPerson = db.person.Where(p => p.employee_code.ToLower() == id.ToLower());

                // Count runs one query and ToList runs it again. With no match the method returns
                // null rather than an empty list, so callers must check for null.
                if (dbPerson.Count() > 0)
                {
                    return dbPerson.ToList();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPersonByid", id);
                return null;
            }

        }

        /// <summary>
        /// Finds a person's permission row for a company, or creates it. On a first call the
        /// default row is saved, and the same row comes back on later calls.
        /// </summary>
        public person_permissions getPersonPermits(int UserID, int CompanyID)
        {
            try
            {

                var localPersonPermissions = db.person_permissions.Where(p => p.company_id == CompanyID && p.person_id == UserID);

                if (localPersonPermissions.Count() > 0)
                {
                    // Only the first matching row is returned if the person and company have more
                    // than one.
                    return localPersonPermissions.FirstOrDefault();
                }
                else
                {
                    person_permissions newPerms = new person_permissions();
                    newPerms.company_id = CompanyID;
                    newPerms.person_id = UserID;
                    // A created row always starts inactive, whatever license and user type it gets
                    // below.
                    newPerms.active = false;

                    // The setting must be present and equal to the string "1". Any other value, or
                    // no setting at all, takes the else branch with license_type and user_type 0.
                    if (ConfigurationManager.AppSettings["OnPremiseInstallation"] != null && ConfigurationManager.AppSettings["OnPremiseInstallation"].ToString() == "1")
                    {
                        newPerms.license_type = (int)LicenseType.Premium;
                        newPerms.user_type = (int)UserType.Administrator;
                    }
                    else
                    {
                        newPerms.license_type = 0;
                        newPerms.user_type = 0;
                    }

                    db.person_permissions.Add(newPerms);
                    // The row is saved before it is returned, so the returned entity is tracked
                    // and carries the values the database stored. If the save fails, the catch
                    // returns null.
                    db.SaveChanges();
                    return newPerms;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getPersonByID", UserID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Does the same find-or-create as getPersonPermits, but through SQLExecute and the
        /// PersonPermissions POCO instead of the Entity Framework context.
        /// </summary>
        public PersonPermissions getPersonPermission(int person_id, int company_id)
        {
            try
            {
                PersonPermissions personPermission;

                // The paging values are fixed because the filters below narrow the result to a
                // single person and company. Both filter nodes use "equals" and are given the ids
                // as strings.
                var query = new Binarytree.Data.Extenders.PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Binarytree.Data.Extenders.FilterNode>{
                        new Binarytree.Data.Extenders.FilterNode("", "", "", ""){
                            // Rows are filtered on person_id and company_id.
                            key = "person_id",
                            mark = "equals",
                            value = person_id.ToString()
                        },
                        new Binarytree.Data.Extenders.FilterNode("", "", "", ""){
                            key = "company_id",
                            mark = "equals",
                            value = company_id.ToString()
                        }
                    },
                    sort = new List<Binarytree.Data.Extenders.SortNode>(),
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                using (var db = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Select returns a single PersonPermissions or null. A non-null result means a
                    // row exists and is returned as is.
                    personPermission = db.Select<PersonPermissions>(query.GetExtender<PersonPermissions>(Binarytree.Data.Enums.dbType.postgres), true);


                    if (personPermission != null)
                    {
                        return personPermission;
                    }

                    personPermission = new PersonPermissions
                    {
                        active = false,
                        person_id = person_id,
                        company_id = company_id,
                    };

                    // Applies the same on-premise rule as getPersonPermits, so both paths create
                    // rows with the same defaults.
                    if (ConfigurationManager.AppSettings["OnPremiseInstallation"] != null && ConfigurationManager.AppSettings["OnPremiseInstallation"].ToString() == "1")
                    {
                        personPermission.license_type = (int)LicenseType.Premium;
                        personPermission.user_type = (int)UserType.Administrator;
                    }
                    else
                    {
                        personPermission.license_type = 0;
                        personPermission.user_type = 0;
                    }

                    // The object that Insert returns replaces the local one, and that object is
                    // what the caller gets.
                    personPermission = db.Insert<PersonPermissions>(personPermission);
                    return personPermission;

                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getPersonPermission", person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the vehicle id linked to the logged-in person in their company. FirstOrDefault
        /// on an int gives 0 when there is no link, and the catch also returns 0, so 0 means either
        /// no vehicle or a failed query.
        /// </summary>
        public int getPersonVehicleId(LoginInfo loginUser)
        {
            try
            {
                return db.person_vehicle.Where(p => p.company_id == loginUser.company && p.person_id == loginUser.person_id).Select(p => p.vehicle_id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:getPersonVehicleId", loginUser.person_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Joins person_vehicle to company_vehicle on vehicle_id. It filters only on the
        /// person_vehicle side and returns the first company_vehicle found, or null when the person
        /// has none.
        /// </summary>
        public company_vehicle GetPersonsVehicle(int person_id, int company_id)
        {
            try
            {
                return db.person_vehicle
                        .Join(db.company_vehicle, p=> p.vehicle_id, c=> c.vehicle_id, (p, c)=> new{p, c})
                        .Where(h=> h.p.person_id == person_id && h.p.company_id == company_id)
                        .Select(h=> h.c)
                        .FirstOrDefault();
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetPersonsVehicle", "");
                return null;
            }
        }

        public int GetPersonCompanyRoleID(int personID, int companyID)
        {
            try
            {
                int roleID = 0;
                // Both values are ints, so only numbers are placed in the SQL text.
                string query = $@"SELECT role_id FROM person_company_role WHERE person_id = {personID} AND company_id = {companyID};";
                using (var db = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // FirstOrDefault yields 0 when the person has no role row in the company. The
                    // catch also returns 0.
                    roleID = db.Query<int>(query).FirstOrDefault();
                }

                return roleID;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetPersonCompanyRoleID", "");
                return 0;
            }
        }

        public PersonDTO GetPersonDTOByID(int personID, int companyID)
        {
            try
            {
                // Joins the person to their role in the company and the role's details. DISTINCT
                // ON (A.person_id) keeps one row per person. A missing person_image row makes the
                // concatenation NULL, so coalesce returns the default avatar path instead of a
                // base64 PNG data URI.
                string query = string.Format(@"SELECT
                                                                        	DISTINCT ON (A.person_id) A.*,C.role_id,C.description as role_description,C.code AS role_code,B.company_id,
                                                                            coalesce('data:image/png;base64,' || encode(person_image.image_thumbnail,'base64'),'/Images/empty_avatar_icon.jpg') as profile_picture_path
                                                                        FROM person A
                                                                        JOIN person_company_role B ON B.person_id = A.person_id
                                                                        JOIN company_role C ON C.role_id = B.role_id
                                                                        LEFT JOIN person_image ON person_image.person_id = A.person_id
                                                                        WHERE A.person_id = {0} AND B.company_id = {1};", personID, companyID);

                using (var db = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Returns null when the person has no role in the company, because the inner
                    // joins then give no row.
                    return db.Query<PersonDTO>(query).FirstOrDefault();
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetPersonDTOByID", $"Person ID | {personID}, Company ID | {companyID}");
                return null;
            }
        }

        /// <summary>
        /// Finds the person's role link for a company or creates it. loginUser is read only when a
        /// new row is created.
        /// </summary>
        public person_company_role GetPersonCompanyRole(int personID, int companyID, LoginInfo loginUser)
        {
            try
            {
                person_company_role personCompanyRole = db.person_company_role.Where(p => p.person_id == personID && p.company_id == companyID).FirstOrDefault();

                if (personCompanyRole == null)
                {
                    personCompanyRole = new person_company_role();
                    personCompanyRole.person_id = personID;
                    personCompanyRole.company_id = companyID;
                    // A new link is saved with role_id 0, meaning no role has been assigned yet.
                    // Both creation and last-update audit fields take the caller's person id and
                    // the current local time.
                    personCompanyRole.role_id = 0;
                    personCompanyRole.create_user = loginUser.person_id;
                    personCompanyRole.create_date = DateTime.Now;
                    personCompanyRole.create_time = DateTime.Now.TimeOfDay;
                    personCompanyRole.last_user = loginUser.person_id;
                    personCompanyRole.last_update = DateTime.Now;
                    personCompanyRole.last_time = DateTime.Now.TimeOfDay;

                    db.person_company_role.Add(personCompanyRole);
                    db.SaveChanges();

                }

                return personCompanyRole;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetPersonCompanyRole", "");
                return null;
            }
        }

        /// <summary>
        /// Builds two grouped option lists for one store. The first list comes from
        /// eligible_mytasks_targets. The second comes from store users who have a shift row today.
        /// Both lists share the same role and role-and-tag filter, and each list's optgroups are
        /// that list's distinct roles.
        /// </summary>
        public MultipleOptgroupOption GetGroupedUsersFromCompanyRoles(string roles, List<Tuple<int, int>> role_tags, int store_id, int company_id)
        {
            try
            {
                MultipleOptgroupOption usersandrolelist = new MultipleOptgroupOption
                {
                    firstOptGroupOption = new GenericOptgroupOption(),
                    secondOptGroupOption = new GenericOptgroupOption()
                };

                List<Generic_GroupedDropdownList> retList = new List<Generic_GroupedDropdownList>();
                List<Generic_GroupedDropdownList> retList2 = new List<Generic_GroupedDropdownList>();

                string roleQuery = string.Empty;
                string roleTagsQuery = string.Empty;

                // When role_tags is null, the Count call throws, and the method logs the error and
                // returns null.
                if (role_tags.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(roles))
                    {
                        // This AND group opens a parenthesis but leaves it unclosed. The tag
                        // branches close it at the end. For example, roles "1,2" with the tag pair
                        // (3,7) give AND ( emt.role_id IN (1,2) OR ( emt.role_id=3 AND
                        // person_tags.tag_id=7 ) ).
                        roleQuery = string.Format(" AND ( emt.role_id IN ({0})", SafeIdList(roles));
                        
                        role_tags.ForEach(tag =>
                        {
                            roleTagsQuery += " OR ( ";
                            roleTagsQuery += string.Format(" emt.role_id={0} AND person_tags.tag_id={1} ", tag.Item1, tag.Item2);
                            roleTagsQuery += " ) ";
                        });

                        roleTagsQuery += " ) ";
                    }
                    else
                    {
                        // With no plain roles, FALSE gives the OR chain a left operand. A row then
                        // matches only when one of its role and tag pairs matches, for example AND
                        // ( FALSE OR ( emt.role_id=3 AND person_tags.tag_id=7 ) ).
                        roleTagsQuery = " AND ( FALSE ";
                        role_tags.ForEach(tag =>
                        {
                            roleTagsQuery += " OR ( ";
                            roleTagsQuery += string.Format(" emt.role_id={0} AND person_tags.tag_id={1} ", tag.Item1, tag.Item2);
                            roleTagsQuery += " ) ";
                        });
                        roleTagsQuery += " ) ";
                    }


                }
                else if(!string.IsNullOrWhiteSpace(roles))
                {
                    // With no tag pairs, only the role list filters the rows. When roles is also
                    // blank, both fragments stay empty and every eligible row for the store and
                    // company is kept.
                    roleQuery = string.Format(@"AND emt.role_id IN ({0})", SafeIdList(roles));
                }



                // person_tags groups by person and tag_id. A person therefore gets one row per
                // tag, and tags holds that tag's title as "( title ) ", or '' when there is none.
                // DISTINCT ON person keeps a single row per person. The option text is the role
                // description, the employee code when it is set, the name, and the tags.
                string query = string.Format(@"SELECT DISTINCT
	                                                ON (P .person_id) P .person_id AS
                                                     VALUE_OPTION
	                                                ,
	                                                CASE
		                                                WHEN P.employee_code IS NULL OR P.employee_code = '' THEN emt.role_description || ': ' ||  P .first_name || ' ' || P .last_name || ' ' || person_tags.tags
		                                                ELSE emt.role_description || ': ' ||  P .employee_code || ' - ' || P .first_name || ' ' || P .last_name || ' ' || person_tags.tags
	                                                END AS TEXT_OPTION,
	                                                emt.role_id AS VALUE_OPTGROUP,
	                                                emt.role_description AS TEXT_OPTGROUP
                                                FROM
	                                                eligible_mytasks_targets emt
                                                LEFT JOIN person P ON emt.person_id = P.person_id
	                                            LEFT JOIN (SELECT person.person_id,
                                                                cua.tag_id,
						                                        CASE WHEN string_agg ((cua.title) :: TEXT,', ' :: TEXT) IS NULL THEN ''
						                                        ELSE '( ' || string_agg ((cua.title) :: TEXT,', ' :: TEXT) || ' ) ' END AS tags
							                                    FROM person
							                                    LEFT JOIN person_company_attribute ON person_company_attribute.person_id = person.person_id
							                                    LEFT JOIN company_tag cua ON person_company_attribute.attribute_id = cua.tag_id
						                                    GROUP BY person.person_id, cua.tag_id ) AS person_tags ON person_tags.person_id = P.person_id
										                WHERE emt.store_id = {0} {1} {2} AND emt.company_id = {3};", store_id, roleQuery, roleTagsQuery, company_id);

                // The filter fragments were written for the emt alias. They are rewritten for
                // company_role here, after the first query has been built and before the second
                // one is built. Changing this order would put the wrong alias into one of the two
                // queries.
                roleQuery = roleQuery.Replace("emt", "company_role");
                roleTagsQuery = roleTagsQuery.Replace("emt", "company_role");

                // Starts from person and joins to the store through company_store_users. The inner
                // join to company_store_salesman_today_shifts on employee_code keeps only people
                // who have a shift row, so people without an employee code never appear.
                string query2 = string.Format(@"SELECT DISTINCT
	                                                    ON (person.person_id) person.person_id AS
                                                        VALUE_OPTION
	                                                    ,
	                                                    CASE
		                                                    WHEN person.employee_code IS NULL OR person.employee_code = '' THEN company_role.description || ': ' ||  person.first_name || ' ' || person.last_name || ' ' || person_tags.tags
		                                                    ELSE company_role.description || ': ' ||  person.employee_code || ' - ' || person.first_name || ' ' || person.last_name || ' ' || person_tags.tags
	                                                    END AS TEXT_OPTION,
	                                                    company_role.role_id AS VALUE_OPTGROUP,
	                                                    company_role.description AS TEXT_OPTGROUP
                                                    FROM
	                                                    person
                                                    LEFT JOIN company_store_users ON company_store_users.user_id = person.person_id
                                                    LEFT JOIN company_stores ON company_stores.store_id = company_store_users.store_id
                                                    LEFT JOIN company_role ON company_role.role_id = company_store_users.role_id
                                                    INNER JOIN company_store_salesman_today_shifts ON person.employee_code = company_store_salesman_today_shifts.employee
	                                                LEFT JOIN (SELECT person.person_id,
                                                                    cua.tag_id,
						                                            CASE WHEN string_agg ((cua.title) :: TEXT,', ' :: TEXT) IS NULL THEN ''
						                                            ELSE '( ' || string_agg ((cua.title) :: TEXT,', ' :: TEXT) || ' ) ' END AS tags
							                                        FROM person
							                                        LEFT JOIN person_company_attribute ON person_company_attribute.person_id = person.person_id
							                                        LEFT JOIN company_tag cua ON person_company_attribute.attribute_id = cua.tag_id
						                                        GROUP BY person.person_id, cua.tag_id ) AS person_tags ON person_tags.person_id = person.person_id
										                WHERE company_stores.store_id = {0} {1} {2} AND company_stores.company_id = {3};", store_id, roleQuery, roleTagsQuery, company_id);

                using (var db = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    //Get optgroups and option items
                    retList= db.Query<Generic_GroupedDropdownList>(query);
                    // Both queries run on the same connection, one after the other.
                    retList2 = db.Query<Generic_GroupedDropdownList>(query2);
                }

                //select first optgroup option
                usersandrolelist.firstOptGroupOption.option_list = retList == null ? new  List<Generic_GroupedDropdownList>() : retList;
                
                //select second optgroup options
                usersandrolelist.secondOptGroupOption.option_list = retList2 == null? new List<Generic_GroupedDropdownList>() : retList2;

                //filter distinct roles
                List<Generic_ListItem> optgroupItems = retList.Select(x => new Tuple<int, string>(x.value_optgroup, x.text_optgroup)).Distinct().ToList().Select(x => new Generic_ListItem { id = x.Item1, description = x.Item2 }).Distinct().ToList();
                usersandrolelist.firstOptGroupOption.optgroup_list = optgroupItems == null ? new List<Generic_ListItem>() : optgroupItems;

                //filter distinct roles
                List<Generic_ListItem> optgroupItems2 = retList2.Select(x => new Tuple<int, string>(x.value_optgroup, x.text_optgroup)).Distinct().ToList().Select(x => new Generic_ListItem { id = x.Item1, description = x.Item2 }).Distinct().ToList();
                usersandrolelist.secondOptGroupOption.optgroup_list = optgroupItems2 == null ? new List<Generic_ListItem>() : optgroupItems2;

                return usersandrolelist;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetUsersFromCompanyRoles", "");
                return null;
            }
        }

        /// <summary>
        /// Returns every row of company_users_batch_import with no filter.
        /// </summary>
        internal List<Data_POCOS.UserBatchImport> GetImportedValues()
        {
            try
            {
                string query = string.Format(@"SELECT * FROM company_users_batch_import");

                using (var db = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return db.Query<Data_POCOS.UserBatchImport>(query).ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetUsersFromCompanyRoles", "");
                return null;
            }
        }

        /// <summary>
        /// Builds two flat user lists for one store. The first comes from eligible_mytasks_targets
        /// and the second from store users who have a shift row today. When roles is blank, no role
        /// condition is added.
        /// </summary>
        public MultipleDropdownList GetUsersFromCompanyRoles(string roles, int store_id, int company_id)
        {
            try
            {
                MultipleDropdownList usersandrolelist = new MultipleDropdownList();

                // The option text joins the employee code, role description, username and full
                // name. DISTINCT ON keeps one row per person, even when that person holds several
                // eligible roles.
                string query = string.Format(@"SELECT
	                                                DISTINCT ON (P.person_id) P.person_id AS
                                                VALUE
	                                                ,
	                                                (
		                                                P.employee_code || ' ' || emt.role_description || ' ' || P.username || ' - ' || P.first_name || ' ' || P.last_name
	                                                ) AS TEXT
                                                FROM
	                                                eligible_mytasks_targets emt
                                                LEFT JOIN person P ON emt.person_id = P.person_id
										                WHERE emt.store_id = {0} {1} AND emt.company_id = {2};", store_id, string.IsNullOrWhiteSpace(roles) ? string.Empty : string.Format("AND emt.role_id IN ({0})", SafeIdList(roles)), company_id);

                // Has the same shape as the first query, but the roles come from
                // company_store_users through company_role. The inner join to today's shifts keeps
                // only people who have a shift row.
                string query2 = string.Format(@"SELECT
	                                                    DISTINCT ON (person.person_id) person.person_id AS VALUE,
	                                                    (
		                                                    person.employee_code || ' ' || company_role.description || ' ' || person.username || ' - ' || person.first_name || ' ' || person.last_name
	                                                    ) AS TEXT
                                                    FROM
	                                                    person
                                                    LEFT JOIN company_store_users ON company_store_users.user_id = person.person_id
                                                    LEFT JOIN company_stores ON company_stores.store_id = company_store_users.store_id
                                                    LEFT JOIN company_role ON company_role.role_id = company_store_users.role_id
                                                    INNER JOIN company_store_salesman_today_shifts ON person.employee_code = company_store_salesman_today_shifts.employee
										                WHERE company_stores.store_id = {0} {1} AND company_stores.company_id = {2};", store_id, string.IsNullOrWhiteSpace(roles) ? string.Empty : string.Format("AND company_role.role_id IN ({0})", SafeIdList(roles)), company_id);

                using (var db = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    usersandrolelist.firstDropdownList = db.Query<Generic_DropdownList>(query);
                    usersandrolelist.secondDropdownList = db.Query<Generic_DropdownList>(query2);
                }

                return usersandrolelist;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetUsersFromCompanyRoles", "");
                return null;
            }
        }

        /// <summary>
        /// Returns every role id the person holds in the company as a list of ints. The id alias
        /// only renames the selected column.
        /// </summary>
        public List<int> GetUserCompanyRoleBackEnd(int companyID, int person_id)
        {
            try
            {
                // Both arguments are ints, so only numbers enter the SQL text.
                var query = string.Format("select role_id as id from person_company_role where company_id = {0} AND person_id = {1} ", companyID, person_id);
                List<int> roleIDList = null;
                using (var db = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    roleIDList = db.Query<int>(query);
                }
                return roleIDList.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:SearchRemainingUsersInGroupPoi", "");
                return null;
            }
        }

        /// <summary>
        /// Rebuilds a comma-separated id string so that only whole numbers are kept. A null, empty
        /// or whitespace input is returned unchanged.
        /// </summary>
        private static string SafeIdList(string ids)
        {
            if (string.IsNullOrWhiteSpace(ids))
            {
                return ids;
            }

            List<string> validIds = new List<string>();
            // Each part is trimmed and kept only if it parses as an int. For example, "3, x,12 "
            // becomes "3,12" and "+07" becomes "7". An input with no valid part gives an empty
            // string.
            foreach (string part in ids.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    validIds.Add(id.ToString());
                }
            }

            return string.Join(",", validIds);
        }
    }




}
