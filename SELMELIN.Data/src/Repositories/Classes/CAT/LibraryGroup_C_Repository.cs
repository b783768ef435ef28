/*
 * Handles the third group level of the question library in cat_question_library_group_c, supplying
 * SQL for the DapperRepository base. Saving goes through UpsertLibraryGroup, which fills company
 * and audit fields and picks Insert for id 0 or Update otherwise. Removal goes through
 * DeleteLibraryGroup, which checks cat_question_library.library_group_c for live references before
 * flagging the group deleted. The list methods return a company's non-deleted groups from this
 * table or from tasklist_library_group_c as value/text pairs.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using Npgsql;
using System.Collections.Generic;
using System.Linq;
using System;
using SELMELIN.Utilities;
using System.Web;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class LibraryGroup_C_Repository : DapperRepository<LibraryGroup_C>
    {
        public LibraryGroup_C_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public LibraryGroup_C_Repository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        /// <summary>
        /// Filter, ordering and paging tokens in braces are substituted before the query runs.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM cat_question_library_group_c {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM cat_question_library_group_c {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // The database sets create_date and last_update with now() and returns the full
                // row, id included.
                return @"INSERT INTO cat_question_library_group_c(title,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Writes title alone; all other columns are returned unchanged.
                return @"UPDATE cat_question_library_group_c 
                            SET title=:title
                         WHERE id=:id
                            RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Physically removes the row, while DeleteLibraryGroup keeps it and sets
                // is_deleted.
                return @"DELETE FROM cat_question_library_group_c WHERE id=:id;";
            }
        }

        /// <summary>
        /// A new record is recognised by id 0 and receives company, creator, timestamps and
        /// is_deleted = false. An existing one only gets its last-update fields refreshed. Both
        /// paths modify the argument and return a detail built from the database's row.
        /// </summary>
        public CATLibraryGroup_CDetail UpsertLibraryGroup(CATLibraryGroup_CDetail data, int personID, int companyID)
        {
            LibraryGroup_C libGroup = new LibraryGroup_C();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                libGroup = new LibraryGroup_C(data);
                libGroup = Insert(libGroup);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                libGroup = new LibraryGroup_C(data);
                libGroup = Update(libGroup);
            }

            return new CATLibraryGroup_CDetail(libGroup);
        }


        /// <summary>
        /// Gives 0 without changing anything when any non-deleted library row has library_group_c
        /// equal to the id. Otherwise it soft-deletes the group and gives 1. For example, id 9 with
        /// no live references is flagged and returns 1.
        /// </summary>
        public int DeleteLibraryGroup(int library_group_id)
        {
            string query1 = string.Format("select id from cat_question_library WHERE library_group_c = {0} and is_deleted = false;", library_group_id);
            List<DifficultyLevel> databound1 = QueryContext<DifficultyLevel>(query1).ToList();
            if (databound1.Count > 0)
            {
                library_group_id = 0;
                return library_group_id;
            }
            string q1 = string.Empty;
            // An id of 0 skips the update but the method still reports 1.
            if (library_group_id != 0)
            {
                q1 = string.Format("UPDATE cat_question_library_group_c SET is_deleted = true WHERE id = {0};", library_group_id);
                ExecuteQuery(q1);
            }
            library_group_id = 1;
            return library_group_id;
        }

        /// <summary>
        /// Turns the company's non-deleted groups into dropdown entries (id as value, title as
        /// text). The list is empty when none match.
        /// </summary>
        public List<Generic_DropdownList> GetLibraryGroupList(int company_id)
        {
            List<Generic_DropdownList> lstresult = new List<Generic_DropdownList>();
            string selectdata = string.Format(@"SELECT id,title FROM cat_question_library_group_c WHERE company_id = {0} and is_deleted = false;", company_id);
            List<CATLibraryGroup_CDetail> databound = QueryContext<CATLibraryGroup_CDetail>(selectdata).ToList();
            foreach (var item in databound)
            {
                lstresult.Add(new Generic_DropdownList() { value = item.id, text = item.title });
            }
            return lstresult;
        }
        /// <summary>
        /// Uses tasklist_library_group_c as the source and maps rows through
        /// CATLibraryGroup_CDetail before building the entries.
        /// </summary>
        public List<Generic_DropdownList> GetTasklistLibraryGroupList(int company_id)
        {
            List<Generic_DropdownList> lstresult = new List<Generic_DropdownList>();
            string selectdata = string.Format(@"SELECT id,title FROM tasklist_library_group_c WHERE company_id = {0} and is_deleted = false;", company_id);
            List<CATLibraryGroup_CDetail> databound = QueryContext<CATLibraryGroup_CDetail>(selectdata).ToList();
            foreach (var item in databound)
            {
                lstresult.Add(new Generic_DropdownList() { value = item.id, text = item.title });
            }
            return lstresult;
        }
    }
}
