/*
 * Saves and loads assignment records in PostgreSQL through a Dapper-based repository, together
 * with their lists of team targets, user targets and notified users. The overridden SQL properties
 * give the base class its statements for the main assignment table. UpsertEntities turns three
 * lists of labelled selections into prefixed, comma-separated id strings on the main row, saves
 * that row, and then writes one child row per selection into three side tables. GetDATA reverses
 * this by matching those strings back to labelled rows from the person, role, store, store group
 * and tag tables. The dropdown methods build the labelled options whose label prefixes
 * UpsertEntities relies on, and DeleteEntities flags the main row and its child rows as deleted.
 */
#region HEADER
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.CAT;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
#endregion
namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// Works on the single table cat_assign_cat_to_entities through the inherited CRUD members,
    /// reading through assign_cat_to_entities_view, and reaches three child tables with raw SQL run
    /// by ExecuteQuery.
    /// </summary>
    public class Assign_CAT_To_Entities_Repository : DapperRepository<POCOs.CAT.Assign_CAT_To_Entities>
    {
        #region Constructors
        /// <summary>
        /// Both constructors only forward to the base repository; keyColumn names the primary key
        /// column the base class works with.
        /// </summary>
        public Assign_CAT_To_Entities_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public Assign_CAT_To_Entities_Repository(DapperContext ctx, string keyColumn) :base(ctx, keyColumn) { }
        #endregion

        #region SQL Statements

        /// <summary>
        /// SQL Query for assign_cat_to_entities select statement. To allow paging specify {page_offset} {page_limit}
        /// </summary>
        public override string selectSql
        {
            get
            {
                // Reads go through the view rather than the table, so columns the view adds are
                // available to the base class's paged queries.
                return @"SELECT	* FROM assign_cat_to_entities_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        /// <summary>
        /// SQL Query for assign_cat_to_entities select statement with supplied filter and paging parameter.
        /// Specify {where} for filtering condition and {page_offset} {page_limit} for paging
        /// </summary>
        public override string countSql
        {
            // Uses the same view and {where} filter as selectSql, so the count matches the unpaged
            // result of that query.
            get { return @"SELECT count(id) FROM assign_cat_to_entities_view {where};"; }
        }


        /// <summary>
        /// SQL Query for assign_cat_to_entities to insert statement
        /// </summary>
        /// <returns></returns>
        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database's now(), so the entity's own
                // date values are not written; RETURNING gives back the full row, including the
                // generated id that UpsertEntities then uses as the child rows' foreign key.
                return @"INSERT INTO cat_assign_cat_to_entities(assignment_title,cat_to_assign,teams_target, notified_user, users_target, valid_from, valid_to,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:assignment_title, :cat_to_assign, :teams_target, :notified_user, :users_target, :valid_from, :valid_to, now(), :create_user, now(), :last_user, :company_id, :is_deleted)
                        RETURNING id, assignment_title, cat_to_assign, teams_target, notified_user, users_target, valid_from, valid_to, create_date, create_user, last_update, last_user, company_id, is_deleted;";
            }
        }

        /// <summary>
        /// SQL Query for assign_cat_to_entities to update statement
        /// </summary>
        public override string updateSql
        {
            get
            {
                // Only the listed descriptive columns change. The audit, company and deletion
                // columns keep their stored values and are only read back through RETURNING.
                return @"UPDATE cat_assign_cat_to_entities 
                            SET assignment_title=:assignment_title, cat_to_assign=:cat_to_assign, teams_target=:teams_target, notified_user=:notified_user, valid_from=:valid_from, valid_to=:valid_to, users_target=:users_target
                         WHERE id=:id
                            RETURNING id, assignment_title, cat_to_assign, teams_target, notified_user, valid_from, valid_to, create_date, create_user, last_update, last_user, company_id, is_deleted, users_target;";
            }
        }

        /// <summary>
        /// SQL Query for assign_cat_to_entities delete statement
        /// </summary>
        public override string deleteSql
        {
            // Removes the row outright, unlike DeleteEntities, which only sets is_deleted.
            get { return @"DELETE FROM cat_assign_cat_to_entities WHERE id=:id;"; }
        }
        #endregion

        /// <summary>
        /// Creates the assignment when data.id is 0 and updates it otherwise, then rewrites its
        /// child rows; personID and companyID fill the audit and company fields. The three lists
        /// must be non-null because their Count is read without a check, and an empty list leaves
        /// its id string empty.
        /// </summary>
        public Assign_CAT_To_Entities_Detail UpsertEntities(Assign_CAT_To_Entities_Detail data, int personID, int companyID)
        {
            // Accumulators for the three comma-separated id strings; targetTeams, notify_user and
            // users_target each hold the single prefixed id being appended.
            var targetTeams = string.Empty;
            var teams_targets = string.Empty;
            var notify_user = string.Empty;
            var notify_users = string.Empty;
            var users_target = string.Empty;
            var users_targets = string.Empty;
            var notify_type = new CAT_NotifyType();
            var teams_target_type = new CAT_TeamsTargetType();
            var users_target_type = new CAT_UsersTargetType();
            // The label prefix decides both the id prefix and the type code. "s : " becomes "s_"
            // and Store; "d : " becomes "d_" and StoreGroup. Entries with any other label are left
            // out of the string and keep their type field unchanged, but the later loops still
            // insert them as child rows.
            if (data.teams_target_list.Count > 0)
            {
                for (int i = 0; i < data.teams_target_list.Count; i++)
                {
                    if (data.teams_target_list[i].label.StartsWith("s : "))
                    {
                        // Replacing the whole id text with itself plus a prefix simply prepends
                        // the prefix: an id of 42 gives "s_42", and a second store 7 makes
                        // teams_targets "s_42,s_7".
                        targetTeams = data.teams_target_list[i].id.ToString().Replace(data.teams_target_list[i].id.ToString(), "s_" + data.teams_target_list[i].id.ToString());
                        if (teams_targets == string.Empty)
                        {
                            teams_targets = targetTeams;
                        }
                        else
                        {
                            teams_targets = teams_targets + "," + targetTeams;
                        }
                        // The type code is written back onto the list item because the child-row
                        // inserts below read it from there. This loop must therefore run before
                        // those inserts.
                        teams_target_type = CAT_TeamsTargetType.Store;
                        data.teams_target_list[i].teams_target_type = Convert.ToInt32(teams_target_type);
                    }
                    else if (data.teams_target_list[i].label.StartsWith("d : "))
                    {
                        targetTeams = data.teams_target_list[i].id.ToString().Replace(data.teams_target_list[i].id.ToString(), "d_" + data.teams_target_list[i].id.ToString());
                        if (teams_targets == string.Empty)
                        {
                            teams_targets = targetTeams;
                        }
                        else
                        {
                            teams_targets = teams_targets + "," + targetTeams;
                        }
                        teams_target_type = CAT_TeamsTargetType.StoreGroup;
                        data.teams_target_list[i].teams_target_type = Convert.ToInt32(teams_target_type);
                    }
                }
            }
            // The prefixes "User : " and "Role : " match the labels built by
            // Get_Notified_User_List and give "u_" and "r_" ids with the User or Role type code.
            if (data.notified_user_list.Count > 0)
            {
                for (int i = 0; i < data.notified_user_list.Count; i++)
                {
                    // Example: a person 5 followed by a role 3 gives notify_users "u_5,r_3".
                    if (data.notified_user_list[i].label.StartsWith("User : "))
                    {
                        notify_user = data.notified_user_list[i].id.ToString().Replace(data.notified_user_list[i].id.ToString(), "u_" + data.notified_user_list[i].id.ToString());
                        if (notify_users == string.Empty)
                        {
                            notify_users = notify_user;
                        }
                        else
                        {
                            notify_users = notify_users + "," + notify_user;
                        }
                        notify_type = CAT_NotifyType.User;
                        data.notified_user_list[i].target_type = Convert.ToInt32(notify_type);
                    }
                    else if (data.notified_user_list[i].label.StartsWith("Role : "))
                    {
                        notify_user = data.notified_user_list[i].id.ToString().Replace(data.notified_user_list[i].id.ToString(), "r_" + data.notified_user_list[i].id.ToString());
                        if (notify_users == string.Empty)
                        {
                            notify_users = notify_user;
                        }
                        else
                        {
                            notify_users = notify_users + "," + notify_user;
                        }
                        notify_type = CAT_NotifyType.Role;
                        data.notified_user_list[i].target_type = Convert.ToInt32(notify_type);
                    }
                }
            }
            // Three label kinds here: "u : " gives a "u_" Person entry, "r : " gives an "r_"
            // Company_role entry and "t : " gives a "t_" Company_tag entry. These labels match the
            // text built by Get_Users_Targer_List.
            if (data.users_target_list.Count > 0)
            {
                for (int i = 0; i < data.users_target_list.Count; i++)
                {
                    if (data.users_target_list[i].label.StartsWith("u : "))
                    {
                        users_target = data.users_target_list[i].id.ToString().Replace(data.users_target_list[i].id.ToString(), "u_" + data.users_target_list[i].id.ToString());
                        if (users_targets == string.Empty)
                        {
                            users_targets = users_target;
                        }
                        else
                        {
                            users_targets = users_targets + "," + users_target;
                        }
                        users_target_type = CAT_UsersTargetType.Person;
                        data.users_target_list[i].Users_target_type = Convert.ToInt32(users_target_type);
                    }
                    else if (data.users_target_list[i].label.StartsWith("r : "))
                    {
                        users_target = data.users_target_list[i].id.ToString().Replace(data.users_target_list[i].id.ToString(), "r_" + data.users_target_list[i].id.ToString());
                        if (users_targets == string.Empty)
                        {
                            users_targets = users_target;
                        }
                        else
                        {
                            users_targets = users_targets + "," + users_target;
                        }

                        users_target_type = CAT_UsersTargetType.Company_role;
                        data.users_target_list[i].Users_target_type = Convert.ToInt32(users_target_type);
                    }
                    else if (data.users_target_list[i].label.StartsWith("t : "))
                    {
                        users_target = data.users_target_list[i].id.ToString().Replace(data.users_target_list[i].id.ToString(), "t_" + data.users_target_list[i].id.ToString());
                        if (users_targets == string.Empty)
                        {
                            users_targets = users_target;
                        }
                        else
                        {
                            users_targets = users_targets + "," + users_target;
                        }
                        users_target_type = CAT_UsersTargetType.Company_tag;
                        data.users_target_list[i].Users_target_type = Convert.ToInt32(users_target_type);
                    }
                }
            }

            var _result = new Assign_CAT_To_Entities();
            // An id of 0 marks a new record; any other id is treated as an existing row to update.
            if (data.id == 0)
            {
                data.teams_target = teams_targets;
                data.notified_user = notify_users;
                data.users_target = users_targets;
                data.company_id = companyID;
                // These audit values are set on the entity, but insertSql uses now() for both
                // dates, so only the user ids come from here.
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                _result = new Assign_CAT_To_Entities(data);
                // Insert returns the row read back by RETURNING, so _result.id holds the new
                // primary key needed by the child rows.
                _result = Insert(_result);
                // Each notified selection becomes one row. Its id and type are stored in the
                // columns named teams_target_id and teams_target_type of the notified-users table.
                if (data.notified_user_list.Count > 0)
                {
                    for (int i = 0; i < data.notified_user_list.Count; i++)
                    {
                        var sqlQuery2 = string.Empty;
                        // Values are joined into quoted literals. bool.ToString() gives "True" or
                        // "False", which the quoted literal passes into is_deleted.
                        sqlQuery2 = string.Format("INSERT INTO cat_assign_cat_to_entities_notified_users(assign_cat_to_entities_id, teams_target_id, teams_target_type, create_date, create_user, last_update, last_user, company_id, is_deleted) VALUES('" + _result.id + "', '" + data.notified_user_list[i].id + "', '" + data.notified_user_list[i].target_type + "',now(),'" + data.create_user + "',now(),'" + data.last_user + "','" + data.company_id + "','" + data.is_deleted.ToString() + "'); ");
                        ExecuteQuery(sqlQuery2);
                    }
                }

                // One row per team target, linked to the new id and carrying the Store or
                // StoreGroup code set in the first loop.
                if (data.teams_target_list.Count > 0)
                {
                    for (int i = 0; i < data.teams_target_list.Count; i++)
                    {
                        var sqlQuery3 = string.Empty;
                        sqlQuery3 = string.Format("INSERT INTO cat_assign_entities_teams_target(assign_cat_to_entities_id, teams_target_id, teams_target_type, create_date, create_user, last_update, last_user, company_id, is_deleted) VALUES('" + _result.id + "', '" + data.teams_target_list[i].id + "', '" + data.teams_target_list[i].teams_target_type + "',now(),'" + data.create_user + "',now(),'" + data.last_user + "','" + data.company_id + "','" + data.is_deleted.ToString() + "'); ");
                        ExecuteQuery(sqlQuery3);
                    }
                }

                // One row per user target, carrying the Person, Company_role or Company_tag code
                // set earlier.
                if (data.users_target_list.Count > 0)
                    for (int i = 0; i < data.users_target_list.Count; i++)
                    {
                        var sqlQuery4 = string.Empty;
                        sqlQuery4 = string.Format("INSERT INTO cat_assign_entities_users_target(assign_cat_to_entities_id, users_target_id, users_target_type, create_date, create_user, last_update, last_user, company_id, is_deleted) VALUES('" + _result.id + "', '" + data.users_target_list[i].id + "', '" + data.users_target_list[i].Users_target_type + "',now(),'" + data.create_user + "',now(),'" + data.last_user + "','" + data.company_id + "','" + data.is_deleted.ToString() + "'); ");
                        ExecuteQuery(sqlQuery4);
                    }
            }
            else
            {
                // create_user and create_date are not set on this path, so the child rows below
                // take create_user as it arrived in data.
                data.teams_target = teams_targets;
                data.notified_user = notify_users;
                data.users_target = users_targets;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.company_id = companyID;
                _result = new Assign_CAT_To_Entities(data);
                // Update runs updateSql, which writes only the descriptive columns; last_update,
                // last_user and company_id set just above reach the child rows but not the main
                // row.
                _result = Update(_result);

                //delete all record
                var sqlQuery1 = string.Empty;
                // Child rows are replaced rather than compared: every row of this assignment that
                // is not flagged deleted is removed, and the current lists are inserted again.
                // Rows already flagged by DeleteEntities stay in place.
                sqlQuery1 = string.Format("DELETE from cat_assign_cat_to_entities_notified_users where assign_cat_to_entities_id = '" + data.id + "' and is_deleted = false ; ");
                ExecuteQuery(sqlQuery1);

                sqlQuery1 = string.Format("DELETE from cat_assign_entities_teams_target where assign_cat_to_entities_id = '" + data.id + "' and is_deleted = false ; ");
                ExecuteQuery(sqlQuery1);

                sqlQuery1 = string.Format("DELETE from cat_assign_entities_users_target where assign_cat_to_entities_id = '" + data.id + "' and is_deleted = false ; ");
                ExecuteQuery(sqlQuery1);
                //end delete all record

                if (data.notified_user_list.Count > 0)
                {
                    // Re-inserts notified users keyed by data.id; the two loops after this one key
                    // by _result.id, the id returned by Update.
                    for (int i = 0; i < data.notified_user_list.Count; i++)
                    {
                        sqlQuery1 = string.Format("INSERT INTO cat_assign_cat_to_entities_notified_users(assign_cat_to_entities_id, teams_target_id, teams_target_type, create_date, create_user, last_update, last_user, company_id, is_deleted) VALUES('" + data.id + "', '" + data.notified_user_list[i].id + "', '" + data.notified_user_list[i].target_type + "',now(),'" + data.create_user + "',now(),'" + data.last_user + "','" + data.company_id + "','" + data.is_deleted.ToString() + "'); ");
                        ExecuteQuery(sqlQuery1);
                    }
                }

                if (data.teams_target_list.Count > 0)
                {
                    for (int i = 0; i < data.teams_target_list.Count; i++)
                    {
                        // Team and user target rows are rebuilt the same way as on the insert
                        // path, each with the type code set in the first loops.
                        sqlQuery1 = string.Format("INSERT INTO cat_assign_entities_teams_target(assign_cat_to_entities_id, teams_target_id, teams_target_type, create_date, create_user, last_update, last_user, company_id, is_deleted) VALUES('" + _result.id + "', '" + data.teams_target_list[i].id + "', '" + data.teams_target_list[i].teams_target_type + "',now(),'" + data.create_user + "',now(),'" + data.last_user + "','" + data.company_id + "','" + data.is_deleted.ToString() + "'); ");
                        ExecuteQuery(sqlQuery1);
                    }
                }

                if (data.users_target_list.Count > 0)
                {
                    for (int i = 0; i < data.users_target_list.Count; i++)
                    {
                        sqlQuery1 = string.Format("INSERT INTO cat_assign_entities_users_target(assign_cat_to_entities_id, users_target_id, users_target_type, create_date, create_user, last_update, last_user, company_id, is_deleted) VALUES('" + _result.id + "', '" + data.users_target_list[i].id + "', '" + data.users_target_list[i].Users_target_type + "',now(),'" + data.create_user + "',now(),'" + data.last_user + "','" + data.company_id + "','" + data.is_deleted.ToString() + "'); ");
                        ExecuteQuery(sqlQuery1);
                    }
                }
            }
            // The detail is built from the saved main row returned by Insert or Update, not from
            // the incoming data.
            return new Assign_CAT_To_Entities_Detail(_result);
        }

        /// <summary>
        /// Soft-deletes an assignment and its child rows by setting is_deleted, and returns the id
        /// it was given whether or not any row changed.
        /// </summary>
        public int DeleteEntities(int id)
        {
            var sqlQuery = string.Empty;
            // An id of 0 runs no statement and returns 0.
            if (id != 0)
            {
                // The is_deleted = false condition leaves already-deleted rows alone, so repeated
                // calls change nothing further. The main row is flagged first, then each of the
                // three child tables.
                sqlQuery = string.Format(@"UPDATE cat_assign_cat_to_entities SET is_deleted = true WHERE id = {0} and is_deleted = false;", id);
                ExecuteQuery(sqlQuery);

                sqlQuery = string.Format(@"UPDATE cat_assign_cat_to_entities_notified_users SET is_deleted = true WHERE assign_cat_to_entities_id = {0} and is_deleted = false;", id);
                ExecuteQuery(sqlQuery);

                sqlQuery = string.Format(@"UPDATE cat_assign_entities_teams_target SET is_deleted = true WHERE assign_cat_to_entities_id = {0} and is_deleted = false;", id);
                ExecuteQuery(sqlQuery);

                sqlQuery = string.Format(@"UPDATE cat_assign_entities_users_target SET is_deleted = true WHERE assign_cat_to_entities_id = {0} and is_deleted = false;", id);
                ExecuteQuery(sqlQuery);
            }
            return id;
        }

        /// <summary>
        /// Builds dropdown options from the company's cat_group_a rows that are not deleted,
        /// mapping id to value and title to text.
        /// </summary>
        public List<Generic_DropdownList> GetCATGroupList(int company_id)
        {
            var _result = new List<Generic_DropdownList>();
            var sqlQuery = string.Format(@"SELECT id,title FROM cat_group_a WHERE company_id = {0} and is_deleted = false;", company_id);
            var DataList = QueryContext<CATLibraryGroup_BDetail>(sqlQuery).ToList();
            foreach (var item in DataList)
            {
                _result.Add(new Generic_DropdownList { value = item.id, text = item.title });
            }
            return _result;
        }

        /// <summary>
        /// Loads one assignment of the given company with its three lists rebuilt as labelled
        /// entries. Any exception is logged and turned into a null return.
        /// </summary>
        public Assign_CAT_To_Entities_Detail GetDATA(int id, int companyID)
        {
            try
            {
                var question = new Assign_CAT_To_Entities_Detail();

                // An id of 0 or less skips all queries and returns an empty detail object.
                if (id > 0)
                {
                    var sqlQueryQuestion = "SELECT c.* " +
                                            "FROM cat_assign_cat_to_entities c " +
                                           "WHERE id = " + id + " AND c.company_id = " + companyID;
                    // When no row matches both id and company, FirstOrDefault gives null and the
                    // next line throws, which the catch turns into a null return.
                    question = QueryContext<Assign_CAT_To_Entities_Detail>(sqlQueryQuestion).FirstOrDefault();
                    // Both validity bounds are shifted back eight hours on every read.
                    question.valid_from = question.valid_from.AddHours(-8);
                    question.valid_to = question.valid_to.AddHours(-8);


                    var _result = new List<Assign_CAT_To_Entities_Notified_Users>();

                    // Each candidate person or role is kept when the stored notified_user string
                    // ends with its prefixed id or contains it followed by a comma. For "u_5,r_3",
                    // person 5 matches '%u_5,%' and role 3 matches '%r_3'. Labels use the same
                    // "User : " and "Role : " forms that UpsertEntities reads.
                    _result = QueryContext<Assign_CAT_To_Entities_Notified_Users>(
                        "select p.person_id as id, 'User : ' || p.username || ' (' || p.email || ')' AS label " +
                        "from person p " +
                        "where (select notified_user from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%u_' || p.person_id::character varying " +
                        "OR(select notified_user from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%u_' || p.person_id::character varying || ',%' " +
                        "UNION " +
                        "select r.role_id as id, 'Role : ' || r.description AS label " +
                        "from company_role r " +
                        "where (select notified_user from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%r_' || r.role_id::character varying " +
                        "OR(select notified_user from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%r_' || r.role_id::character varying || ',%'").ToList();


                    var teams_target = new List<Assign_CAT_To_Entities_Teams_Target>();
                    // Stores and store groups are matched against teams_target the same way, using
                    // "s_" and "d_" and rebuilding the "s : " and "d : " labels.
                    teams_target = QueryContext<Assign_CAT_To_Entities_Teams_Target>(
                        "select cs.store_id id,'s : '|| cs.description as label " +
                        "from company_stores cs " +
                        "where (select teams_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%s_' || cs.store_id::character varying " +
                        "OR(select teams_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%s_' || cs.store_id::character varying || ',%' " +
                        "UNION " +
                        "select csg.store_group_id id,'d : ' || csg.description as label " +
                        "from company_store_group csg " +
                        "where(select teams_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%d_' || csg.store_group_id::character varying " +
                        "OR(select teams_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%d_' || csg.store_group_id::character varying || ',%'").ToList();

                    var users_target = new List<Assign_CAT_To_Entities_Users_Target>();
                    // Persons, roles and tags are matched against users_target using "u_", "r_"
                    // and "t_". The persons' labels show only last_name after "u : ".
                    users_target = QueryContext<Assign_CAT_To_Entities_Users_Target>(
                        "select p.person_id id ,'u : '|| p.last_name as label " +
                            "from person p " +
                            "where (select users_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%u_' || p.person_id::character varying " +
                            "OR (select  users_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%u_' || p.person_id::character varying || ',%' " +
                            "UNION " +
                            "select r.role_id id,'r : ' || r.description as label " +
                            "from company_role r " +
                            "where (select users_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%r_' || r.role_id::character varying " +
                            "OR (select  users_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%r_' || r.role_id::character varying || ',%' " +
                            "UNION " +
                            "SELECT t.tag_id as id, 't : ' || t.description as label " +
                            "FROM company_tag t " +
                            "WHERE(select  users_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%t_' || t.tag_id::character varying " +
                            "OR (select  users_target from cat_assign_cat_to_entities where id = '" + id + "' AND company_id = '" + companyID + "' limit 1) like '%t_' || t.tag_id::character varying || ',%'").ToList();
                    // The rebuilt lists replace whatever the detail row held, so the result can be
                    // passed straight back into UpsertEntities.
                    question.notified_user_list = _result;
                    question.teams_target_list = teams_target;
                    question.users_target_list = users_target;
                }
                return question;
            }
            catch (Exception ex)
            {
                // Only the message and the requested id are logged; the caller sees null both for
                // a failed query and for a missing row.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestion", "queid: " + id);
                return null;
            }
        }

        /// <summary>
        /// Lists the company's persons that have a non-empty email and its active roles as one set
        /// of options, labelled "User : " or "Role : ". UpsertEntities reads these labels back.
        /// Values are unprefixed ids, so a person and a role can share a value.
        /// </summary>
        public List<Generic_DropdownList> Get_Notified_User_List(int company_id)
        {
            var _result = new List<Generic_DropdownList>();
            // In the format string '%%' stays as written, and LIKE '%%' matches any non-null text.
            // Each bracketed filter therefore only drops rows in which every compared column is
            // null.
            var sqlQuery = string.Format(@"SELECT p.person_id as id, 'User : ' || p.username || ' (' || p.email || ')' AS notified_user
                                               FROM person p
                                               INNER JOIN company_people cp ON cp.person_id = p.person_id
                                               WHERE company_id = {0} AND p.email <> '' AND	(LOWER(p.username) LIKE '%%' OR LOWER(p.email) LIKE '%%' OR LOWER(p.employee_code) LIKE '%%' )
                                               UNION
                                               SELECT r.role_id as id, 'Role : ' || r.description AS notified_user
                                               FROM company_role r
                                               WHERE r.active AND r.company_id = {0} AND (LOWER(r.description) LIKE '%%' OR LOWER(r.code) LIKE '%%' )", company_id);
            // The rows are read into Assign_CAT_To_Entities_Detail so that the label aliased as
            // notified_user lands in that property, which becomes the option text.
            var DataList = QueryContext<Assign_CAT_To_Entities_Detail>(sqlQuery).ToList();
            foreach (var item in DataList)
            {
                _result.Add(new Generic_DropdownList { value = item.id, text = item.notified_user });
            }
            return _result;
        }

        /// <summary>
        /// Lists active stores and all store groups of the company, labelled "s : " or "d : " as
        /// UpsertEntities expects, with the label carried through the teams_target alias.
        /// </summary>
        public List<Generic_DropdownList> Get_Teams_Target_List(int company_id)
        {
            var _result = new List<Generic_DropdownList>();
            // The '%%' patterns match any non-null text, so in effect the filters are active =
            // true and the company id.
            var sqlQuery = string.Format(@"select store_id id,'s : '|| description  teams_target from company_stores
                                                where active=true AND company_id = {0} AND(lower(description) like '%%' or store_code like '%%')
                                            UNION
                                            select store_group_id id, 'd : '|| description  teams_target from company_store_group
                                                where company_id = {0} AND ( lower(group_code) like '%%' OR  lower(description) like '%%')", company_id);
            var DataList = QueryContext<Assign_CAT_To_Entities_Detail>(sqlQuery).ToList();
            foreach (var item in DataList)
            {
                _result.Add(new Generic_DropdownList { value = item.id, text = item.teams_target });
            }
            return _result;
        }

        /// <summary>
        /// Returns person, role and tag options whose values are already prefixed ("u_5", "r_3",
        /// "t_9"), unlike the other dropdowns. This keeps the three kinds distinct within one
        /// string-valued list.
        /// </summary>
        public List<Generic_DropdownListString> Get_Users_Targer_List(int company_id)
        {
            // {1} and {2} are filled with Functions.GetDoubleQuoteString applied to "value" and
            // "text", and those results serve as the column aliases. Person rows are limited to
            // the company through company_people.
            var sqlQuery = string.Format(@"select 'u_' || u.person_id {1}, 'u : '|| u.last_name {2} FROM person u INNER JOIN company_people r ON u.person_id = r.person_id WHERE company_id = {0}
                                              UNION
                                              select 'r_' || role_id {1}, 'r : '|| description as {2} from company_role where company_id = {0}
                                                UNION
                                                    SELECT  't_' || tag_id AS {1} , 't : ' || description AS {2} FROM company_tag WHERE company_id = {0} ",company_id, Functions.GetDoubleQuoteString("value"), Functions.GetDoubleQuoteString("text"));
            // Rows are read straight into Generic_DropdownListString, whose value and text receive
            // the aliased columns.
            return QueryContext<Generic_DropdownListString>(sqlQuery).ToList();
        }
    }
}
