/*
 * Manages the second group level of the question library, stored in cat_question_library_group_b.
 * The SQL properties feed the DapperRepository base for listing, counting, inserting, updating and
 * hard deletion. UpsertLibraryGroup stamps company and audit fields and decides between Insert and
 * Update by id. DeleteLibraryGroup soft-deletes only when no live cat_question_library row refers
 * to the group through library_group_b. The dropdown methods return id/title pairs for one company
 * from this table or from tasklist_library_group_b.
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
    public class LibraryGroup_B_Repository : DapperRepository<LibraryGroup_B>
    {
        public LibraryGroup_B_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public LibraryGroup_B_Repository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        /// <summary>
        /// The brace tokens for filter, ordering and paging must be replaced before this text is
        /// valid SQL.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM cat_question_library_group_b {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM cat_question_library_group_b {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // now() supplies both timestamps. The RETURNING clause sends back the new row with
                // its database-assigned id.
                return @"INSERT INTO cat_question_library_group_b(title,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // The title is the only column this update writes.
                return @"UPDATE cat_question_library_group_b 
                            SET title=:title
                         WHERE id=:id
                            RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Hard delete, in contrast to the soft delete in DeleteLibraryGroup.
                return @"DELETE FROM cat_question_library_group_b WHERE id=:id;";
            }
        }

        /// <summary>
        /// Id 0 selects the insert path, which also sets company_id, creator and is_deleted =
        /// false. Other ids take the update path. The caller's object is mutated, and the result
        /// comes from the row the base method returns.
        /// </summary>
        public CATLibraryGroup_BDetail UpsertLibraryGroup(CATLibraryGroup_BDetail data, int personID, int companyID)
        {
            LibraryGroup_B libGroup = new LibraryGroup_B();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                libGroup = new LibraryGroup_B(data);
                libGroup = Insert(libGroup);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                libGroup = new LibraryGroup_B(data);
                libGroup = Update(libGroup);
            }

            return new CATLibraryGroup_BDetail(libGroup);
        }


        /// <summary>
        /// The guard reads the library_group_b column. Any live match returns 0 with no change;
        /// otherwise the group's is_deleted becomes true and 1 is returned. For example, id 3 used
        /// by one non-deleted library row yields 0.
        /// </summary>
        public int DeleteLibraryGroup(int library_group_id)
        {
            string query1 = string.Format("select id from cat_question_library WHERE library_group_b = {0} and is_deleted = false;", library_group_id);
            List<DifficultyLevel> databound1 = QueryContext<DifficultyLevel>(query1).ToList();
            if (databound1.Count > 0)
            {
                library_group_id = 0;
                return library_group_id;
            }
            string q1 = string.Empty;
            // When the id is 0, no row is updated, yet 1 is still returned below.
            if (library_group_id != 0)
            {
                q1 = string.Format("UPDATE cat_question_library_group_b SET is_deleted = true WHERE id = {0};", library_group_id);
                ExecuteQuery(q1);
            }
            library_group_id = 1;
            return library_group_id;
        }

        /// <summary>
        /// Builds dropdown items from the company's non-deleted groups, mapping id to value and
        /// title to text. An empty result gives an empty list.
        /// </summary>
        public List<Generic_DropdownList> GetLibraryGroupList(int company_id)
        {
            List<Generic_DropdownList> lstresult = new List<Generic_DropdownList>();
            string selectdata = string.Format(@"SELECT id,title FROM cat_question_library_group_b WHERE company_id = {0} and is_deleted = false;", company_id);
            List<CATLibraryGroup_BDetail> databound = QueryContext<CATLibraryGroup_BDetail>(selectdata).ToList();
            foreach (var item in databound)
            {
                lstresult.Add(new Generic_DropdownList() { value = item.id, text = item.title });
            }
            return lstresult;
        }
        /// <summary>
        /// Reads tasklist_library_group_b instead of the library table. Rows are mapped through
        /// CATLibraryGroup_BDetail in the same way.
        /// </summary>
        public List<Generic_DropdownList> GetTasklistLibraryGroupList(int company_id)
        {
            List<Generic_DropdownList> lstresult = new List<Generic_DropdownList>();
            string selectdata = string.Format(@"SELECT id,title FROM tasklist_library_group_b  WHERE company_id = {0} and is_deleted = false;", company_id);
            List<CATLibraryGroup_BDetail> databound = QueryContext<CATLibraryGroup_BDetail>(selectdata).ToList();
            foreach (var item in databound)
            {
                lstresult.Add(new Generic_DropdownList() { value = item.id, text = item.title });
            }
            return lstresult;
        }

    }
}
