/*
 * Creates and updates people and their links to companies, stores, roles, permissions and tags,
 * and feeds and drains import tables for daily salesman changes. processCreateActionBypass builds
 * one person end to end: the person row, an identity account, and optional company, role, store,
 * permission and attribute rows, with the Entity Framework writes inside a single transaction.
 * Sync_DailySalesman_ImportUsers rewrites pending import_sync_daily_salesman_store rows with
 * action_type_id 1, turns each into an ImportUsersEntry marked "create" or "move", and flags the
 * source row done. Sync_DailySalesman_Inactives takes pending rows with action_type_id 2 and sets
 * the matching person_permissions row inactive. RegisterCompanyUser, AddShopifyCustomers and
 * updateUserProfile write through the class-level db context or SQLExecute.
 */
using BarcodeLib;
using Binarytree.Data;
using log4net;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using NpgsqlTypes;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Generators;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Dynamic;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        /// <summary>
        /// Reports through the two ref arguments: each problem appends a comma-prefixed note to
        /// message and sets succeeded to false. No path sets succeeded to true, so on success it
        /// keeps the value the caller passed in.
        /// </summary>
        public void processCreateActionBypass(ImportUsersEntry userEntry, ref string message, ref bool succeeded)
        {
            // Uses its own context, separate from the class-level db. The identity account below
            // is created through db, so the transaction on entities does not cover it; that is why
            // the catch and the company_id 0 branch delete the account themselves.
            using (ApplicationDbContext entities = new ApplicationDbContext())
            {
                //Start a new transaction
                using (DbContextTransaction tran = entities.Database.BeginTransaction())
                {
                    //Get Role ID
                    int role_id = entities.company_role
                        .Where(cr => cr.code == userEntry.role_code
                            && cr.company_id == userEntry.company_id)
                        .Select(cr => cr.role_id)
                        .FirstOrDefault();
                    // role_id above is 0 when no company_role matches both the role code and the
                    // company, because FirstOrDefault on an int gives 0. That 0 is then used for
                    // the person_company_role and company_store_users rows.
                    person res;
                    //Generate username
                    userEntry.username = SELMELIN.Utilities.UsernameGenerator.New(userEntry.first_name, userEntry.last_name);
                    // count is the next employee_code character to append. Appends add up: with a
                    // generated "jsmith" and employee_code "A7", a first clash gives "jsmithA" and
                    // a second gives "jsmithA7". A third clash makes count equal the length of 2
                    // and throws. An empty employee_code throws on the first clash.
                    int count = 0;

                    //Check if this username was taken
                    while (getPersonByUsername(userEntry.username) != null)
                    {
                        //all variations exhausted
                        if (userEntry.employee_code.Length == count)
                        {
                            // message and succeeded are ref arguments, so the caller sees them
                            // even though the exception raised here is outside the try below and
                            // goes straight to the caller.
                            message += "Person's username already exists";
                            succeeded = false;
                            throw new Exception("Person's username already exists");
                        }
                        else
                        {
                            userEntry.username = userEntry.username + userEntry.employee_code[count];
                            count++;
                        }
                    }

                    // Set only after the identity account exists, so the catch deletes an account
                    // only if one was actually created.
                    ApplicationUser createdUser = null;
                    try
                    {
                        //get registration date
                        DateTime now = DateTime.Now;
                        //register new person
                        person newPerson = new person
                        {
                            username = userEntry.username,
                            email = "",
                            last_name = userEntry.last_name,
                            first_name = userEntry.first_name,
                            activated = 1,
                            activation_code = Guid.NewGuid().ToString(),
                            activation_date = now.Date,
                            activation_time = now.TimeOfDay,
                            birthdate = "",
                            create_date = now.Date,
                            create_time = now.TimeOfDay,
                            facebook_account = string.Empty,
                            gender = 0,
                            google_account = string.Empty,
                            last_time = now.TimeOfDay,
                            last_update = now.Date,
                            mobile = "",
                            msn_account = string.Empty,
                            person_id = 0,
                            personal_description = string.Empty,
                            phone = "",
                            title = 0,
                            preferred_lang = "EN",
                            is_public = false,
                            employee_code = userEntry.employee_code,
                            pin_code = "",
                            preferences = "",
                            receive_password_email = false,
                            receive_password_sms = false,
                            windows_authentication = false,
                            address = "",
                            city = "",
                            country = 0,
                            timezone_id = 0
                        };
                        // SaveChanges fills res.person_id, and the link rows below need that
                        // value.
                        res = entities.person.Add(newPerson);
                        entities.SaveChanges();

                        //create user from person
                        if (res != null)
                        {
                            
                            //Create user for identity framework
                            var userDB = new ApplicationUser()
                            {
                                UserName = userEntry.username,
                                Email = string.IsNullOrEmpty(userEntry.email) ? "" : userEntry.email,
                                EmailConfirmed = false,
                                LockoutEnabled = false
                            };

                            // Built over db, not entities, so the account row is written outside
                            // tran.
                            var manager = new ApplicationUserManager(new UserStore<ApplicationUser>(db));
                            string pass = userEntry.password; ;
                            // Both "basic" and "random" replace the password with a generated one.
                            // Any other value, including null, keeps userEntry.password as given.
                            // Sync_DailySalesman_ImportUsers always queues "basic".
                            switch (userEntry.pwd_gen_method)
                            {
                                case ("basic"):
                                   pass = RandomPasswordGenerator.GenerateRandomPassword();
                                    break;
                                case ("random"):
                                    pass = RandomPasswordGenerator.GenerateRandomPassword();
                                    break;
                                default:
                                    break;
                            };
                            //Create the password for this user
                            if (manager.Create(userDB, pass) != IdentityResult.Success)
                            {
                                // If account creation fails, the person insert is rolled back and
                                // the method returns without throwing. No account exists yet, so
                                // there is nothing to delete.
                                message += ",Failed to create user account";
                                succeeded = false;
                                tran.Rollback();
                                return;
                            }
                            createdUser = userDB;

                            //assign user to a company
                            if (userEntry.company_id != 0)
                            {
                                //Get employee_category_code ID from code
                                var category = search.CompanyEmployeeCategoriesByCompanyID(userEntry.company_id)
                                                    .FirstOrDefault(s =>
                                                    {
                                                        // Both sides go through TrimAllWhitespace and
                                                        // ToLower before comparing. The lambda reads
                                                        // employee_category_code before the blank check on
                                                        // the next line is applied.
                                                        return
                                                            s.code.TrimAllWhitespace().ToLower() ==
                                                            userEntry.employee_category_code.TrimAllWhitespace().ToLower();
                                                    });
                                // A blank category code or no matching category gives 0. Otherwise
                                // the category's person_category_id is used.
                                int category_id = !string.IsNullOrWhiteSpace(userEntry.employee_category_code) && category != null ? category.person_category_id : 0;

                                //create link company people
                                company_people myLink = new company_people
                                {
                                    company_id = userEntry.company_id,
                                    create_user = "service",
                                    person_id = res.person_id,
                                    create_date = now.Date,
                                    create_time = now.TimeOfDay,
                                    employee_category = category_id
                                };
                                // The company link is saved before the role and store rows, though
                                // those rows use res.person_id and the company id rather than this
                                // link.
                                myLink = entities.company_people.Add(myLink);
                                entities.SaveChanges();

                                if (myLink != null)
                                {
                                    // A role row is written only when a role code was supplied.
                                    // Its role_id may still be 0 if the lookup found nothing.
                                    if (!string.IsNullOrEmpty(userEntry.role_code))
                                    {
                                        person_company_role pc_role = new person_company_role()
                                        {
                                            company_id = userEntry.company_id,
                                            create_date = now.Date,
                                            create_time = now.TimeOfDay,
                                            create_user = -1,
                                            last_time = now.TimeOfDay,
                                            last_update = now.Date,
                                            last_user = -1,
                                            person_id = res.person_id,
                                            role_id = role_id,
                                        };
                                        entities.person_company_role.Add(pc_role);
                                        entities.SaveChanges();
                                    }

                                    //assign user to a store
                                    if (!string.IsNullOrWhiteSpace(userEntry.store_code))
                                    {
                                        // The store is resolved by code within the entry's
                                        // company. The row reuses role_id and has "service" as
                                        // both its creating and its last user.
                                        company_store_users  c_store_u = new company_store_users
                                        {
                                            company_id = myLink.company_id,
                                            store_id = cmpManager.GetCompanyStoreByCode(userEntry.store_code, userEntry.company_id).store_id,
                                            user_id = res.person_id,
                                            create_user = "service",
                                            create_date = now.Date,
                                            create_time = now.TimeOfDay,
                                            last_update = now.Date,
                                            last_time = now.TimeOfDay,
                                            last_user = "service",
                                            role_id = role_id
                                        };

                                        c_store_u = entities.company_store_users.Add(c_store_u);
                                        entities.SaveChanges();

                                        if (c_store_u != null)
                                        {
                                            // Looks for any permissions row for the person,
                                            // whatever the company. If one exists it is left
                                            // unchanged and no log row is written.
                                            person_permissions usr_perms = entities.person_permissions
                                                .Where(perm => perm.person_id == res.person_id)
                                                .FirstOrDefault();
                                            if (usr_perms == null)
                                            {
                                                // A new permissions row starts active with
                                                // license_type 2 and user_type 2. The log row below
                                                // copies these values.
                                                usr_perms = new person_permissions()
                                                {
                                                    active = true,
                                                    person_id = res.person_id,
                                                    company_id = c_store_u.company_id,
                                                    last_update = now,
                                                    license_type = 2,
                                                    user_type = 2,
                                                    last_user = -1,
                                                    company_subscription_id = 0
                                                };
                                                usr_perms = entities.person_permissions.Add(usr_perms);
                                                entities.SaveChanges();
                                                if (usr_perms != null)
                                                {
                                                    //logging
                                                    person_permissions_log perm_log = new person_permissions_log
                                                    {
                                                        active = usr_perms.active,
                                                        company_id = usr_perms.company_id,
                                                        company_added = true,
                                                        company_removed = false,
                                                        create_date =
                                                    now.ToString(),
                                                        company_subscription_id = usr_perms.company_subscription_id,
                                                        create_user = "service",
                                                        license_type = usr_perms.license_type,
                                                        person_id = usr_perms.person_id,
                                                        update_id = -1,
                                                        user_type = usr_perms.user_type
                                                    };

                                                    // Each permission change is mirrored in
                                                    // person_permissions_log, with company_added true
                                                    // and update_id -1.
                                                    perm_log = entities.person_permissions_log.Add(perm_log);
                                                    entities.SaveChanges();
                                                    if (perm_log == null)
                                                    {
                                                        // This branch and the two after it roll back and
                                                        // record the failure but do not return. Execution
                                                        // goes on to the attribute step and to Commit.
                                                        tran.Rollback();
                                                        message += ",Person Permissions Log Entry not inserted";
                                                        succeeded = false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                tran.Rollback();
                                                message += ",Person Permissions not created";
                                                succeeded = false;
                                            }
                                        }
                                        else
                                        {
                                            tran.Rollback();
                                            message += ",Person was not assigned to Store";
                                            succeeded = false;
                                        }
                                    }
                                }
                                //add the attribute
                                if (!string.IsNullOrWhiteSpace(userEntry.employee_category_code))
                                {
                                    // The tag and attribute rows are written through SQLExecute,
                                    // not entities, so they are not part of tran.
                                    using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                                    {
                                        // The tag is matched on lower-cased code only, with no
                                        // company or type filter. Single quotes are doubled for
                                        // the SQL literal, so "O'Neil" becomes 'o''neil'.
                                        SELMELIN.POCOs.Profile.CompanyTag Foundtag = exe.Query<SELMELIN.POCOs.Profile.CompanyTag>(string.Format("SELECT * FROM company_tag WHERE LOWER(code) = '{0}';", userEntry.employee_category_code.ToLower().Replace("'", "''"))).ToList().FirstOrDefault();
                                        var store_id = cmpManager.GetCompanyStoreByCode(userEntry.store_code, userEntry.company_id).store_id;
                                        // If no tag has that code, one is created with type 5 in
                                        // the entry's company. Its title, description and code are
                                        // all the category code.
                                        if (Foundtag == null)
                                        {
                                            SELMELIN.POCOs.Profile.CompanyTag nTag = new SELMELIN.POCOs.Profile.CompanyTag()
                                            {
                                                title = userEntry.employee_category_code,
                                                description = userEntry.employee_category_code,
                                                type = 5,
                                                company_id = userEntry.company_id,
                                                code = userEntry.employee_category_code,
                                                comments = string.Empty
                                            };
                                            Foundtag = exe.Insert(nTag);
                                        }

                                        // The attribute links the person to the found or new tag
                                        // through Foundtag.tag_id.
                                        SELMELIN.POCOs.Profile.PersonCompanyAttribute PCA = new SELMELIN.POCOs.Profile.PersonCompanyAttribute()
                                        {
                                            person_id = res.person_id,
                                            company_id = userEntry.company_id,
                                            attribute_id = Foundtag.tag_id,
                                            create_user = 0,
                                            last_user = 0
                                        };

                                        PCA = exe.Insert(PCA);
                                    }
                                }
                            }
                            else
                            {
                                // With company_id 0 no links are made. The person insert is rolled
                                // back and the identity account created above is deleted before
                                // returning.
                                tran.Rollback();
                                message += ",Person was not assigned to Company";
                                succeeded = false;
                                manager.Delete(userDB);
                                return;
                            }
                        }
                        else
                        {
                            // A null res records the failure, but execution still reaches Commit
                            // below.
                            message += ",Person not created";
                            succeeded = false;
                        }
                        // Commit is the only place the person, company, role, store and permission
                        // rows become permanent.
                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the person insert onward deletes the identity account
                        // if one was made, rolls back the transaction, logs the error and appends
                        // it to message.
                        if (createdUser != null)
                            new ApplicationUserManager(new UserStore<ApplicationUser>(db)).Delete(createdUser);
                        tran.Rollback();
                        logger.LogMessage(POCOs.Enums.LogType.Error, POCOs.Enums.LogModule.System, "Data:PersonManager:processCreateActionBypass", ex.Message);
                        message += ",Exception:" + ex.Message;
                        succeeded = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the daily create/move import. It rewrites pending rows in SQL, reads the ones still
        /// pending, queues one ImportUsersEntry per row, flags each row done, and finally marks
        /// queued entries for excluded employee codes. Errors are logged and not thrown.
        /// </summary>
        public void Sync_DailySalesman_ImportUsers()
        {


            // Set again for each entry. "move" also decides where the queued username comes from.
            string action = "";

            ImportUsersEntry insertEntry;

            // Declared outside the try so both catch blocks can tag their log line with the row
            // being processed.
            int table_id = 0;
            try
            {
                //Get daily salesman entries flag: 0 
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Saves the raw salesman_type in source_category before it is translated
                    // below. source_category later becomes employee_category_code.
                    string photos_import_qr1 = string.Format(@"UPDATE import_sync_daily_salesman_store
                                                    SET source_category = salesman_type
                                                    where flag = 0 AND action_type_id = 1;");
                    exe.NonQuery(photos_import_qr1);

                    // A fixed override applied before the general translation, for 'SUPPORT
                    // OFFICE' rows at one particular store code.
                    photos_import_qr1 = @"UPDATE import_sync_daily_salesman_store
                                SET salesman_type = 'CentralOffersSpecialist'
                                WHERE salesman_type='SUPPORT OFFICE' AND store_zap_code = '123' AND flag=0 AND action_type_id = 1;";
                    exe.NonQuery(photos_import_qr1);


                    //Update Import Table with new Salesman_Types
                    string photos_import_qry = string.Format(@"UPDATE import_sync_daily_salesman_store
                                                    SET salesman_type =
                                                    CASE  WHEN ( select selmelin_role
                                                    	    	from import_sync_daily_salesman_role_trans
                                                    	    	where source_category = salesman_type) IS NULL THEN salesman_type
                                                    	  ELSE ( select selmelin_role
                                                    		    from import_sync_daily_salesman_role_trans
                                                    	    	where source_category = salesman_type)
                                            END
                                            WHERE flag = 0 AND action_type_id = 1;");
                    // Replaces salesman_type with its selmelin_role when the translation table has
                    // a row for that source category, and leaves it unchanged otherwise.
                    // PostgreSQL rejects a scalar subquery that returns more than one row, so each
                    // source_category must appear at most once.
                    exe.NonQuery(photos_import_qry);

                    photos_import_qry = string.Format(@"UPDATE import_sync_daily_salesman_store
                                            SET flag  =
                                                	CASE WHEN ( select distinct selmelin_role
                                                                from import_sync_daily_salesman_role_trans
                                                                where selmelin_role = salesman_type) IS NULL THEN 1
                                            	ELSE 0
                                            END
                                            WHERE flag = 0 AND action_type_id = 1;");
                    // Rows whose salesman_type, after translation, is not any known selmelin_role
                    // get flag 1 and are skipped by the select below. For example, an untranslated
                    // "SUPPORT OFFICE" with no such role is dropped at this point.
                    exe.NonQuery(photos_import_qry);

                    //Get unread from Flag for ImportUsers
                    string photos_import_qr = string.Format(@"select * from import_sync_daily_salesman_store where flag = 0 AND action_type_id = 1;");
                    // Only rows that passed the role check are still at flag 0.
                    var salesman_entries = exe.Query<SELMELIN.POCOs.SyncDailySalesmanEntry>(photos_import_qr);

                    if (salesman_entries.Any())
                    {
                        // The materialized view is refreshed only when there is something to
                        // import.
                        string photos_import_qry_refresh = string.Format(@"REFRESH MATERIALIZED VIEW company_store_salesman_today_shifts;");
                        exe.NonQuery(photos_import_qry_refresh);
                    }

                    //Insert data in the applicable table

                    foreach (POCOs.SyncDailySalesmanEntry entry in salesman_entries)
                    {
                        table_id = entry.table_id;
                        try
                        {

                            //set create or move
                            var person = getPersonByEmployeeCode(entry.salesman_code);
                            // An existing person for the employee code means a move, and none
                            // means a create. person is indexed below, so this lookup returns a
                            // collection.
                            if (person == null)
                            {
                                action = "create";
                            }
                            else
                            {
                                action = "move";
                            }


                            // The entry is only queued here, and no person is changed. Names are
                            // trimmed and cut to their first word, so " Anna Maria " becomes
                            // "Anna". A move keeps the existing username; a create leaves it
                            // empty.
                            insertEntry = new ImportUsersEntry
                            {
                                company_id = 1,
                                store_code = entry.store_zap_code,
                                role_code = entry.salesman_type,
                                pwd_gen_method = "basic",
                                last_name = entry.salesman_lastname.Trim().Split(' ')[0],
                                first_name = entry.salesman_firstname.Trim().Split(' ')[0],
                                employee_code = entry.salesman_code,
                                username = action == "move" ? person[0].username : "",
                                source = "service",
                                action = action,
                                comments = "",
                                email = "",
                                employee_category_code = entry.source_category,
                                last_user = "service",
                                old_store_code = "",
                                password = "",
                                result = "",
                                result_comments = "",
                                status = 100,
                                create_date = DateTime.Now
                            };


                            // Status 100 is the value the exclusion update at the end of this
                            // method matches on.
                            exe.Insert(insertEntry);
                        }
                        catch (Exception ex)
                        {
                            // A failing row is logged and the loop goes on to the next row.
                            logger.LogMessage(POCOs.Enums.LogType.Error, POCOs.Enums.LogModule.System, "Data:PersonManager:Sync_DailySalesman_ImportUsers:Inner: SalesmanEntry: " + table_id, ex.Message);
                        }
                        finally
                        {
                            // update flag ( conclude )
                            entry.flag = 1;
                            // Runs even when queuing failed, so a failed row is not picked up
                            // again on the next run.
                            exe.Update(entry);
                        }
                    }

                    // Runs after every row is queued, so entries from this batch whose employee
                    // code appears in bridge_exclusion_with_type are also moved to status 250.
                    photos_import_qr1 = string.Format(@"update import_company_users
									set result = 'User Excluded',
									result_comments = 'User excluded manually from within the Platform',
									status = 250
								where status=100 AND employee_code in ( select distinct(employee_code) from bridge_exclusion_with_type );");
                    exe.NonQuery(photos_import_qr1);
                }
            }
            catch (Exception ex)
            {
                // Catches failures in the SQL steps or the loop setup. Rows not reached keep flag
                // 0 and are read again on the next run.
                logger.LogMessage(POCOs.Enums.LogType.Error, POCOs.Enums.LogModule.System, "Data:PersonManager:Sync_DailySalesman_ImportUsers : SalesmanEntry " + table_id, ex.Message);
            }
        }

        /// <summary>
        /// Deactivates people reported as inactive: rows with action_type_id 2. Each row is flagged
        /// done, its person is found by employee code, and that person's permission in their
        /// company is set inactive. Counts are logged at the end.
        /// </summary>
        public void Sync_DailySalesman_Inactives()
        {
            try
            {

                // Lookups go through a second PersonManager that shares this instance's db
                // context.
                PersonManager pm = new PersonManager(db);

                List<POCOs.Profile.Person> people = new List<POCOs.Profile.Person>();
                POCOs.Profile.Person person;
                POCOs.Profile.PersonPermissions perm;

                int done_count = 0;
                int total = 0;

                // Assigned inside the using below and read after it is disposed, so the list is
                // materialized while the connection is open.
                List<POCOs.SyncDailySalesmanEntry> salesman_entries = null;
                //Get entries with flag = 0
                using (SQLExecute updateExe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    //Mark all with salesmen_code NOT in person table
                    string salesman_entries_qry = string.Format(@"update import_sync_daily_salesman_store
								set flag = -1
								where flag=0 AND action_type_id=2
								AND salesman_code not in (select distinct employee_code from person)");

                    // Rows whose salesman_code matches no person get flag -1. They are left out of
                    // the select below and of the totals.
                    updateExe.NonQuery(salesman_entries_qry);


                    salesman_entries_qry = string.Format(@"select *
								from import_sync_daily_salesman_store
							where flag = 0 AND action_type_id = 2;");

                    salesman_entries = updateExe.Query<POCOs.SyncDailySalesmanEntry>(salesman_entries_qry);

                }

                // Counts only rows that matched a person's employee code when the query ran.
                total = salesman_entries.Count;

                foreach (POCOs.SyncDailySalesmanEntry entry in salesman_entries)
                {
                    // The row is flagged and saved before it is processed, so a person lookup that
                    // finds nothing, or a later exception, does not make it be retried.
                    entry.flag = 1;
                    using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        exe.Update(entry);
                    }

                    // Unlike the lookup in the import method, this one returns a single person or
                    // null.
                    person = pm.GetPersonByEmployeeCode(entry.salesman_code);

                    if (person != null)
                    {

                        int company_id = pm.GetCompanyIDByPersonID(person.person_id);

                        // -1 from GetCompanyIDByPersonID means no company was found for the
                        // person.
                        if (company_id > -1)
                        {

                            perm = pm.getPersonPermission(person.person_id, company_id);

                            if (perm != null)
                            {
                                // Only active, last_update and last_user change, and last_user -1
                                // marks the change as not made by a person.
                                perm.active = false;
                                perm.last_update = DateTime.Now;
                                perm.last_user = -1;

                                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                                {
                                    exe.Update(perm);
                                }

                                // done_count counts actual deactivations. The logged Failed
                                // figure, total minus done, also includes rows skipped for a
                                // missing person, company or permission.
                                done_count++;
                            }
                            else
                            {
                                logger.LogMessage(POCOs.Enums.LogType.Debug,
                                                    POCOs.Enums.LogModule.IncrementalRun,
                                                    "Sync_DailySalesman_Inactives",
                                                    "User's permissions not found in person_permissions, person_id :" + person.person_id.ToString());
                            }
                        }
                        else
                        {
                            logger.LogMessage(POCOs.Enums.LogType.Debug,
                                                 POCOs.Enums.LogModule.IncrementalRun,
                                                 "Sync_DailySalesman_Inactives",
                                                    "User's company not found,person_id :" + person.person_id.ToString());
                        }
                    }
                    else
                    {
                        logger.LogMessage(POCOs.Enums.LogType.Debug,
                                                 POCOs.Enums.LogModule.IncrementalRun,
                                                 "Sync_DailySalesman_Inactives",
                                                    "User not found by EmployeeCode:" + entry.salesman_code.ToString());
                    }
                }

                logger.LogMessage(POCOs.Enums.LogType.Info,
                                     POCOs.Enums.LogModule.IncrementalRun,
                                     "Sync_DailySalesman_Inactives",
                                        "Total: " + total + " ~~Done:" + done_count + " ~~Failed:" + (total - done_count));
            }
            catch (Exception ex)
            {
                // An exception stops the loop. Rows already reached keep flag 1; later rows stay
                // at 0.
                logger.LogMessage(POCOs.Enums.LogType.Error, POCOs.Enums.LogModule.System, "Data:PersonManager:Sync_DailySalesman_ImportUsers", ex.Message);
            }
        }

        #region V2

        /// <summary>
        /// Returns null when the trimmed username already exists in any letter case, when no
        /// company has the given uid (the first line throws), or on any exception. On success,
        /// person_id is written back into Profile. There is no transaction, so rows saved before a
        /// failure remain.
        /// </summary>
        public UserProfile RegisterCompanyUser(UserProfile Profile, bool SkipMailActivation, string password, string language)
        {
            try
            {
                int cmp_id = db.company.Where(a => a.uid == Profile.companyuid).FirstOrDefault().company_id;

                // Compares lower-cased usernames, so "JSmith" and "jsmith " are treated as the
                // same user.
                person persondata = db.person.Where(o => o.username.ToLower() == Profile.username.Trim().ToLower()).FirstOrDefault();

                if (persondata == null)
                {
                    persondata = new person();
                    persondata.username = Profile.username.Trim();
                    persondata.email = Profile.email.Trim();
                    persondata.last_name = Profile.last_name.Trim();
                    persondata.first_name = Profile.first_name.Trim();
                    // The person starts not activated, unlike in processCreateActionBypass. The
                    // activation date is stamped now anyway.
                    persondata.activated = 0;
                    persondata.activation_code = Guid.NewGuid().ToString();
                    persondata.activation_date = DateTime.Now;
                    persondata.activation_time = DateTime.Now.TimeOfDay;
                    persondata.birthdate = Profile.birthdate == null ? "" : Profile.birthdate.Trim();
                    persondata.create_date = DateTime.Now;
                    persondata.create_time = DateTime.Now.TimeOfDay;
                    persondata.facebook_account = "";
                    // The expression yields Profile.gender in both cases.
                    persondata.gender = Profile.gender == 0 ? 0 : Profile.gender;
                    persondata.google_account = "";
                    persondata.last_time = DateTime.Now.TimeOfDay;
                    persondata.last_update = DateTime.Now;
                    // A null or empty mobile is stored as "0", and phone copies whatever mobile
                    // ends up as.
                    persondata.mobile = Profile.mobile == null || Profile.mobile == "" ? "0" : Profile.mobile;
                    persondata.msn_account = "";
                    persondata.person_id = 0;
                    persondata.personal_description = "";
                    persondata.phone = persondata.mobile;
                    persondata.preferred_lang = "EN";
                    persondata.is_public = false;
                    persondata.employee_code = "";
                    persondata.pin_code = "";
                    persondata.receive_password_email = false;
                    persondata.receive_password_sms = false;
                    persondata.windows_authentication = false;
                    persondata.address = "";
                    persondata.age = 0;
                    persondata.country = 0;
                    persondata.city = "";
                    persondata.default_pharmacy_id = Profile.default_pharmacy_id;
                    persondata.min_favorite_pharmacy = Profile.min_favorite_pharmacy;
                    persondata.skin_type = Profile.skin_type;
                    persondata.favorite = Profile.favorite;
                    persondata.preferences = Profile.preferences;
                    persondata.interestedin = Profile.interestedin;
                    db.person.Add(persondata);
                    db.SaveChanges();
                    if (Profile.image != null)
                    {
                        // The image string is stored as its UTF-8 bytes, not decoded from any
                        // encoding, under the trimmed-less Profile.username.
                        UTF8Encoding encoding = new System.Text.UTF8Encoding();
                        byte[] BImage = encoding.GetBytes(Profile.image);
                        SaveProfilePicture(Profile.username, encoding.GetBytes(Profile.image));
                    }
                }
                else
                {
                    // An existing username ends registration before any company link is made.
                    return null;
                }

                //Link to company is done after successful registeration and validation.
                company_people lnk = new company_people();
                // The company link gets default employee category 1 and an empty create_user.
                lnk.company_id = cmp_id;
                lnk.person_id = persondata.person_id;
                lnk.create_date = DateTime.Now;
                lnk.create_time = DateTime.Now.TimeOfDay;
                lnk.create_user = "";
                lnk.employee_category = 1; //default employee category
                db.company_people.Add(lnk);
                db.SaveChanges();

                Profile.person_id = persondata.person_id;

                // Filled by MagAdded2Company but not read afterwards.
                string Message2self = string.Empty;
                //send activation email if the person has an email
                if (!string.IsNullOrWhiteSpace(persondata.email))
                {
                    //Send welcome message
                    SELMELIN.Data.Messaging.OldMessenger.MagAdded2Company(persondata.person_id, cmp_id, true, persondata.preferred_lang, SkipMailActivation, out Message2self);
                }

                //Assign a magazine role
                int role_id = CompanyManager.GetDefaultMagazineMemberRole(cmp_id);
                // The new person is also passed as the acting user for the role assignment.
                CompanyManager.SaveMagazineUserCompanyRole(role_id.ToString(), persondata.person_id, cmp_id, persondata.person_id);

                // Permission starts inactive, with no license or user type set here.
                db.person_permissions.Add(new person_permissions
                {
                    person_id = persondata.person_id,
                    company_id = cmp_id,
                    active = false,
                    last_update = DateTime.Now
                });


                // Saves the permissions row. The person and company link were already saved above.
                db.SaveChanges();
                return Profile;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:RegisterCompanyUser", "");
                return null;
            }
        }

        /// <summary>
        /// Replaces the whole local copy: both tables are emptied, then every customer in
        /// persondata.customers is inserted along with the key/value pairs parsed from its note.
        /// Returns the last customer built, an empty customer if the list is empty, or null on any
        /// exception. Tables that were already emptied stay empty if a later step fails.
        /// </summary>
        public shopify_customer AddShopifyCustomers(Customers persondata)
        {
            try
            {
                using (SQLExecute del_exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // TRUNCATE removes every row, not only those for the incoming customers.
                    string del_qry = string.Format("TRUNCATE TABLE shopify_customer");
                    del_exe.NonQuery(del_qry);

                    del_qry = string.Format("TRUNCATE TABLE shopify_customer_note");
                    del_exe.NonQuery(del_qry);

                }
                    // Initialized so there is still something to return when the customer list is
                    // empty.
                    shopify_customer customer = new shopify_customer();
                    shopify_customer_note noteobj = new shopify_customer_note();
                    foreach (var shopcustomer in persondata.customers)
                {
                    customer = new shopify_customer();
                    customer.id = shopcustomer.id;
                    customer.first_name = (shopcustomer.first_name == null) ? "" : shopcustomer.first_name;
                    customer.last_name = (shopcustomer.last_name == null) ? "" : shopcustomer.last_name;
                    customer.email = shopcustomer.email;
                    customer.accepts_marketing = shopcustomer.accepts_marketing;
                    customer.phone = (shopcustomer.phone == null) ? "" : shopcustomer.phone;
                    customer.currency = (shopcustomer.currency == null) ? "" : shopcustomer.currency;
                    customer.note = (shopcustomer.note == null) ? "" : shopcustomer.note;

                    // Notes are split on "\n" only, so a "\r\n" note keeps "\r" at the end of each
                    // value.
                    string[] notes = customer.note.Split(new string[] { "\n" }, StringSplitOptions.None);

                    // An empty note adds no note rows. A null note was turned into "" above.
                    if (customer.note != "")
                    {
                        foreach (var subs in notes)
                        {

                            noteobj = new shopify_customer_note();

                            // Each line is split on every ":". The key is the text before the
                            // first colon and the value the text up to the second: "size:M" gives
                            // key "size" and value "M", and "a:b:c" gives value "b". A line with
                            // no colon makes notes2[1] throw, which ends the whole import with
                            // null.
                            string[] notes2 = subs.Split(new string[] { ":" }, StringSplitOptions.None);
                            noteobj.key = notes2[0];
                            noteobj.value = notes2[1];
                            noteobj.customer_id = customer.id;
                            noteobj.created_at = DateTime.Now;
                            noteobj.updated_at = DateTime.Now;

                            db.shopify_customer_note.Add(noteobj);
                            // Each note row is saved at once. The customer rows are saved together
                            // after the loop.
                            db.SaveChanges();
                        }
                    }

                    customer.created_at = shopcustomer.created_at;
                    customer.updated_at = shopcustomer.updated_at;

                    // Customers are only added here. The SaveChanges after the loop writes them
                    // all at once.
                    db.shopify_customers.Add(customer);
                }
                db.SaveChanges();
                return customer;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:updateUserProfile", "");
                return null;
            }
        }

        /// <summary>
        /// Copies six fields from the profile into a PersonProfile and writes it with
        /// SQLExecute.Update. Returns the input object unchanged on success and null if anything
        /// throws.
        /// </summary>
        public UserProfile updateUserProfile(UserProfile persondata)
        {
            try
            {
                PersonProfile personData = new PersonProfile();

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    personData.person_id = persondata.person_id;
                    personData.first_name = persondata.first_name;
                    personData.last_name = persondata.last_name;
                    personData.mobile = persondata.mobile;
                    personData.timezone_id = persondata.timezone_id;
                    personData.default_pharmacy_id = persondata.default_pharmacy_id;
                    exe.Update(personData);
                }
                return persondata;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:updateUserProfile", "");
                return null;
            }
        }

        #endregion



    }
}
