/*
 * Manages question library groups in cat_question_library_group_a. It gives the DapperRepository
 * base the SQL it runs for listing, counting, inserting, updating and hard deletion.
 * UpsertLibraryGroup fills audit and company fields and picks Insert or Update by id.
 * DeleteLibraryGroup performs a soft delete guarded by a reference check against
 * cat_question_library. Two list methods turn a company's non-deleted groups, from this table or
 * from tasklist_library_group_a, into id/title dropdown entries.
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
    public class LibraryGroup_A_Repository : DapperRepository<LibraryGroup_A>
    {
        public LibraryGroup_A_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public LibraryGroup_A_Repository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        /// <summary>
        /// The brace tokens mark optional WHERE, ORDER BY, OFFSET and LIMIT parts, which must be
        /// substituted before execution.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM cat_question_library_group_a {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM cat_question_library_group_a {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Both timestamps are set by now() in the database. RETURNING gives back the
                // stored row, so the caller sees the generated id.
                return @"INSERT INTO cat_question_library_group_a(title,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only title changes. The other returned columns keep their stored values.
                return @"UPDATE cat_question_library_group_a 
                            SET title=:title
                         WHERE id=:id
                            RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Deletes physically, whereas DeleteLibraryGroup only flags the row.
                return @"DELETE FROM cat_question_library_group_a WHERE id=:id;";
            }
        }

        /// <summary>
        /// A zero id inserts with company, creator and is_deleted = false set; any other id
        /// updates. The passed-in object is modified, and the returned detail is built from what
        /// the database returned.
        /// </summary>
        public CATLibraryGroup_ADetail UpsertLibraryGroup(CATLibraryGroup_ADetail data, int personID, int companyID)
        {
            LibraryGroup_A libGroup = new LibraryGroup_A();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                libGroup = new LibraryGroup_A(data);
                libGroup = Insert(libGroup);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                libGroup = new LibraryGroup_A(data);
                libGroup = Update(libGroup);
            }

            return new CATLibraryGroup_ADetail(libGroup);
        }


        /// <summary>
        /// Returns 0 and leaves the group untouched if a non-deleted library row has library_group
        /// equal to the id. Otherwise it marks the group deleted and returns 1. For example, id 7
        /// referenced by two live library rows gives 0; unreferenced, it gives 1. DifficultyLevel
        /// only carries the rows here so they can be counted.
        /// </summary>
        public int DeleteLibraryGroup(int library_group_id)
        {
            string query1 = string.Format("select id from cat_question_library WHERE library_group = {0} and is_deleted = false;", library_group_id);
            List<DifficultyLevel> databound1 = QueryContext<DifficultyLevel>(query1).ToList();
            if (databound1.Count > 0)
            {
                library_group_id = 0;
                return library_group_id;
            }
            string q1 = string.Empty;
            // An id of 0 runs no update but still returns 1.
            if (library_group_id != 0)
            {
                q1 = string.Format("UPDATE cat_question_library_group_a SET is_deleted = true WHERE id = {0};", library_group_id);
                ExecuteQuery(q1);
            }
            library_group_id = 1;
            return library_group_id;
        }

        /// <summary>
        /// Lists a company's non-deleted groups as value = id, text = title. No matches gives an
        /// empty list, and the query fixes no order.
        /// </summary>
        public List<Generic_DropdownList> GetLibraryGroupList(int company_id)
        {
            List<Generic_DropdownList> lstresult = new List<Generic_DropdownList>();
            string selectdata = string.Format(@"SELECT id,title FROM cat_question_library_group_a WHERE company_id = {0} and is_deleted = false;", company_id);
            List<CATLibraryGroup_ADetail> databound = QueryContext<CATLibraryGroup_ADetail>(selectdata).ToList();
            foreach (var item in databound)
            {
                lstresult.Add(new Generic_DropdownList() { value = item.id, text = item.title });
            }
            return lstresult;
        }

        /// <summary>
        /// Same shape as GetLibraryGroupList, but reads tasklist_library_group_a and maps its id
        /// and title through CATLibraryGroup_ADetail.
        /// </summary>
        public List<Generic_DropdownList> GetLibraryTasklistGroupList(int company_id)
        {
            List<Generic_DropdownList> lstresult = new List<Generic_DropdownList>();
            string selectdata = string.Format(@"SELECT id,title FROM tasklist_library_group_a  WHERE company_id = {0} and is_deleted = false;", company_id);
            List<CATLibraryGroup_ADetail> databound = QueryContext<CATLibraryGroup_ADetail>(selectdata).ToList();
            foreach (var item in databound)
            {
                lstresult.Add(new Generic_DropdownList() { value = item.id, text = item.title });
            }
            return lstresult;
        }

    }
}
