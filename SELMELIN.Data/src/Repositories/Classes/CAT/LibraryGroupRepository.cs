/*
 * Stores library groups in cat_library_group on top of the Dapper base repository, which runs the
 * SQL templates below. UpsertLibraryGroup chooses insert or update from the id and stamps the
 * audit fields first. DeleteLibraryGroup soft-deletes by setting is_deleted, while deleteSql
 * removes the row outright. GetLibraryGroupList turns the company's live groups into value and
 * text pairs for a dropdown.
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
    /// Repository for library groups in cat_library_group.
    /// </summary>
    public class LibraryGroupRepository : DapperRepository<LibraryGroup>
    {
        public LibraryGroupRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public LibraryGroupRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {}

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM cat_library_group {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_library_group {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), so the values set in C# are
                // ignored.
                return @"INSERT INTO cat_library_group(title,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only the title changes on update. last_update and last_user are set in C# but
                // never written.
                return @"UPDATE cat_library_group 
                            SET title=:title
                         WHERE id=:id
                            RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// This removes the row for good, unlike DeleteLibraryGroup, which only sets is_deleted.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return "DELETE FROM cat_library_group WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 inserts a new group owned by companyID. Any other id runs updateSql, which
        /// writes only the title, so companyID has no effect on that path.
        /// </summary>
        public LibraryGroupDetail UpsertLibraryGroup(LibraryGroupDetail data, int personID, int companyID)
        {
            LibraryGroup entity = new LibraryGroup();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                // A new group starts with is_deleted false, so it shows up in GetLibraryGroupList
                // right away.
                data.is_deleted = false;
                entity = new LibraryGroup(data);
                entity = Insert(entity);
            }
            else
            {
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                entity = new LibraryGroup(data);
                entity = Update(entity);
            }
            // The detail is built from the entity that Insert or Update returns, not from the
            // object passed in, so its fields come from the RETURNING columns.
            return new LibraryGroupDetail(entity);
        }

        /// <summary>
        /// This is a soft delete. An id of 0 does nothing.
        /// </summary>
        public int DeleteLibraryGroup(int library_group_id)
        {
            string cmdtext = string.Empty;
            if (library_group_id != 0)
            {
                // There is no is_deleted = false guard, so deleting the same group twice just sets
                // the flag again. An id that matches no row changes nothing and is still returned.
                cmdtext = string.Format("UPDATE cat_library_group SET is_deleted = true WHERE id = {0};", library_group_id);
                base.ExecuteQuery(cmdtext);
            }
            return library_group_id;
        }

        public List<POCOs.Generic_DropdownList> GetLibraryGroupList(int company_id)
        {
            List<POCOs.Generic_DropdownList> libraryGroupDropdownLists = new List<POCOs.Generic_DropdownList>();
            // Deleted groups are filtered out of this list.
            string query = string.Format("SELECT id,title FROM cat_library_group WHERE company_id = {0} AND is_deleted IS NOT TRUE;", company_id);
            // The IS NOT TRUE filter keeps rows whose is_deleted is null as well as false.
            List<POCOs.CAT.LibraryGroupDetail> lstData = QueryContext<LibraryGroupDetail>(query).ToList();
            foreach (var data in lstData)
            {
                // The query has no ORDER BY, so entries come back in whatever order the database
                // gives.
                libraryGroupDropdownLists.Add(new POCOs.Generic_DropdownList() { value = data.id, text = data.title });
            }
            return libraryGroupDropdownLists;
        }
    }
}
