/*
 * Saves and reads question groups through a Dapper repository. Its SQL templates serve the base
 * class's generic operations and all target cat_question_group. UpsertquestionGroup and
 * DeletequestionGroup skip those templates: they build SQL text themselves, run it with
 * ExecuteQuery, and pick one of three tables by a numeric selector. GetquestionGroupList reads
 * only cat_question_group, for dropdowns of one company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using Newtonsoft.Json.Converters;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// Handles question groups, but titleoption or title selects the real table: 1 means
    /// cat_question_group, 2 means cat_library_group and 3 means cat_group.
    /// </summary>
    public class QuestionGroupRepository : DapperRepository<QuestionGroup>
    {

        /// <summary>
        /// Both constructors pass their arguments unchanged to DapperRepository and add nothing of
        /// their own.
        /// </summary>
        public QuestionGroupRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public QuestionGroupRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {}

        public override string selectSql
        {
            get
            {
                // selectSql and countSql read only cat_question_group, so the generic base reads
                // never see rows kept in cat_library_group or cat_group.
                return @"SELECT	* FROM cat_question_group {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_question_group {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now() on the database, so any DateTime
                // values on the entity are ignored by this template.
                return @"INSERT INTO cat_question_group(title,type,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:type,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,type,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // RETURNING leaves out type, so after Update the entity's type comes back with its
                // default value.
                return @"UPDATE cat_question_group 
                            SET title=:title, type=:type
                         WHERE id=:id
                            RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // This removes the row outright, while DeletequestionGroup only sets is_deleted.
                return "DELETE FROM cat_question_group WHERE id=:id;";
            }
        }

        /// <summary>
        /// Doubles single quotes so the title can sit inside a quoted SQL literal. null stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Example: O'Brien becomes O''Brien, which a quoted literal reads back as O'Brien.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The insert or update goes through raw SQL on the table chosen by titleoption. Any other
        /// value writes nothing. The returned detail wraps a new, empty entity, not the saved row.
        /// </summary>
        public QuestionGroupDetail UpsertquestionGroup(QuestionGroupDetail data, int personID, int companyID)
        {
            QuestionGroup entity = new QuestionGroup();
            // An id of 0 inserts a new row. Any other id updates the row with that id in the
            // chosen table.
            if (data.id == 0)
            {
                // These assignments change the caller's object. The two timestamps set here are
                // not written, because the SQL below uses now().
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                string strqry = string.Empty;
                // Every value is written as a quoted literal, and the database converts it to the
                // column type. A type outside the Int16 range throws OverflowException before any
                // SQL runs, and is_deleted is written as 'False'. A null title concatenates as an
                // empty string, so '' is stored.
                if (data.titleoption == 1)
                {
                    // The ids are converted with Convert.ToInt32.
                    strqry = string.Format("Insert into cat_question_group (title,type,create_date,create_user,last_update,last_user,company_id,is_deleted) values('" + EscapeSqlText(Convert.ToString(data.title)) + "','" + Convert.ToInt16(data.type) + "','" + "now()" + "','" + Convert.ToInt32(data.create_user) + "', '" + "now()" + "', '" + Convert.ToInt32(data.last_user) + "', '" + Convert.ToInt32(data.company_id) + "', '" + Convert.ToBoolean(data.is_deleted) + "')");
                    base.ExecuteQuery(strqry);
                }
                else
                if (data.titleoption == 2)
                {
                    // This is the same statement as the titleoption 1 branch with only the table
                    // name changed, so a column change must be made in all three branches.
                    strqry = string.Format("Insert into cat_library_group (title,type,create_date,create_user,last_update,last_user,company_id,is_deleted) values('" + EscapeSqlText(Convert.ToString(data.title)) + "','" + Convert.ToInt16(data.type) + "','" + "now()" + "','" + Convert.ToInt32(data.create_user) + "', '" + "now()" + "', '" + Convert.ToInt32(data.last_user) + "', '" + Convert.ToInt32(data.company_id) + "', '" + Convert.ToBoolean(data.is_deleted) + "')");
                    base.ExecuteQuery(strqry);
                }
                else
                if (data.titleoption == 3)
                {
                    strqry = string.Format("Insert into cat_group (title,type,create_date,create_user,last_update,last_user,company_id,is_deleted) values('" + EscapeSqlText(Convert.ToString(data.title)) + "','" + Convert.ToInt16(data.type) + "','" + "now()" + "','" + Convert.ToInt32(data.create_user) + "', '" + "now()" + "', '" + Convert.ToInt32(data.last_user) + "', '" + Convert.ToInt32(data.company_id) + "', '" + Convert.ToBoolean(data.is_deleted) + "')");
                    base.ExecuteQuery(strqry);
                }
            }
            else
            {
                // Only title, type and the last-change audit fields are rewritten, so company_id,
                // creation data and is_deleted stay as stored.
                data.last_update = System.DateTime.Now;
                data.last_user = personID;

                string strqry = string.Empty;
                if (data.titleoption == 1)
                {
                    // 'now()' is passed as a quoted literal, which PostgreSQL accepts as input for
                    // a timestamp.
                    strqry = string.Format("UPDATE cat_question_group SET title='" + EscapeSqlText(data.title) + "',type='" + data.type + "',last_update='" + "now()" + "',last_user='" + data.last_user + "' where id='" + data.id + "'");
                    base.ExecuteQuery(strqry);
                }
                else
                if (data.titleoption == 2)
                {
                    // This repeats the titleoption 1 update against cat_library_group.
                    strqry = string.Format("UPDATE cat_library_group SET title='" + EscapeSqlText(data.title) + "',type='" + data.type + "',last_update='" + "now()" + "',last_user='" + data.last_user + "' where id='" + data.id + "'");
                    base.ExecuteQuery(strqry);
                }
                else
                if (data.titleoption == 3)
                {
                    // This repeats the titleoption 1 update against cat_group.
                    strqry = string.Format("UPDATE cat_group SET title='" + EscapeSqlText(data.title) + "',type='" + data.type + "',last_update='" + "now()" + "',last_user='" + data.last_user + "' where id='" + data.id + "'");
                    base.ExecuteQuery(strqry);
                }
            }
            return new QuestionGroupDetail(entity);
        }

        /// <summary>
        /// title chooses the table with the same 1, 2, 3 mapping as titleoption. This is a soft
        /// delete, and any other value or an id of 0 does nothing.
        /// </summary>
        public int DeletequestionGroup(int question_group_id, int title)
        {
            string cmdtext = string.Empty;
            if (question_group_id != 0)
            {
                if (title == 1)
                {
                    // The int is formatted as plain digits, so id 42 gives WHERE id = 42.
                    cmdtext = string.Format("UPDATE cat_question_group SET is_deleted = true WHERE id = {0};", question_group_id);
                    base.ExecuteQuery(cmdtext);
                }
                else
                if (title == 2)
                {
                    cmdtext = string.Format("UPDATE cat_library_group SET is_deleted = true WHERE id = {0};", question_group_id);
                    base.ExecuteQuery(cmdtext);
                }
                else
                 if (title == 3)
                {
                    cmdtext = string.Format("UPDATE cat_group SET is_deleted = true WHERE id = {0};", question_group_id);
                    base.ExecuteQuery(cmdtext);
                }
            }
            // The id is returned whether or not a row was flagged. For example, title 4 or an id
            // that matches no row still returns the given id.
            return question_group_id;
        }

        public List<POCOs.Generic_DropdownList> GetquestionGroupList(int company_id)
        {
            List<POCOs.Generic_DropdownList> questionGroupDropdownLists = new List<POCOs.Generic_DropdownList>();
            // Deleted groups are filtered out of this list.
            string query = string.Format("SELECT id,title FROM cat_question_group WHERE company_id = {0} AND is_deleted IS NOT TRUE;", company_id);
            // Only id and title are selected, so the other fields of each detail keep their
            // defaults. With no ORDER BY, the rows come in whatever order the database returns
            // them.
            List<POCOs.CAT.QuestionGroupDetail> lstData = QueryContext<QuestionGroupDetail>(query).ToList();
            foreach (var data in lstData)
            {
                // The group id becomes the dropdown value and its title becomes the displayed
                // text.
                questionGroupDropdownLists.Add(new POCOs.Generic_DropdownList() { value = data.id, text = data.title });
            }
            return questionGroupDropdownLists;
        }
    }
}
