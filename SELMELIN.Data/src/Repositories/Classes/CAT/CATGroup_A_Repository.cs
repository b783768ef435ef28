/*
 * Stores and reads rows of the cat_group_a table through a Dapper-based repository, whose base
 * class gets its select, count, insert, update and delete SQL from the properties below.
 * UpsertquestionGroup chooses insert or update by whether the id is 0, stamping audit fields from
 * the given person and company. DeletequestionGroup looks in the cat table for live rows pointing
 * at the group and marks the group deleted only when there are none. GetCATGroupList gives id and
 * title pairs of a company's live groups.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATGroup_A_Repository : DapperRepository<CATGroup_A>
    {
        public CATGroup_A_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public CATGroup_A_Repository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                // The braced tokens stay as literal text because this is not an interpolated
                // string, and the select itself does not filter on is_deleted.
                return "SELECT\t* FROM cat_group_a {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM cat_group_a {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // Timestamps come from the database's now(), not from parameters, and RETURNING
                // hands back the stored row with its generated id.
                return @"INSERT INTO cat_group_a(title,type,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:type,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,type,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                return @"UPDATE cat_group_a 
                            SET title=:title, type=:type
                         WHERE id=:id
                            RETURNING id,title,type,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM cat_group_a WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 means a new row: company, creator, last user and is_deleted false are set on
        /// data before it is copied into a CATGroup_A and inserted. Any other id is copied and
        /// updated. The result is built from the row the repository hands back.
        /// </summary>
        public CATGroup_ADetail UpsertquestionGroup(CATGroup_ADetail data, int personID, int companyID)
        {
            CATGroup_A question_group_datails = new CATGroup_A ();

            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                question_group_datails = new CATGroup_A(data);
                question_group_datails = this.Insert(question_group_datails);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                question_group_datails = new CATGroup_A(data);
                question_group_datails = this.Update(question_group_datails);
            }

            return new CATGroup_ADetail(question_group_datails);
        }

        /// <summary>
        /// Returns 0 and changes nothing while any cat row with is_deleted false still holds this
        /// group id in its cat_group_a column. Otherwise it sets is_deleted on the group and
        /// returns 1, and the group row stays in the table.
        /// </summary>
        public int DeletequestionGroup(int question_group_id)
        {

            string sqlGetquestionID = string.Format("select id from cat WHERE cat_group_a = {0} and is_deleted = false;", question_group_id);
            List<DifficultyLevel> CheckquestionID = this.QueryContext<DifficultyLevel>(sqlGetquestionID).ToList();
            if (CheckquestionID.Count > 0)
            {
               
                return question_group_id = 0;
            }
            string updateQuery = string.Empty;
            if (question_group_id != 0)
            {
                updateQuery = $"UPDATE cat_group_a SET is_deleted = true WHERE id = {question_group_id};";
                this.ExecuteQuery(updateQuery);
            }
            return question_group_id = 1;


        }

        /// <summary>
        /// Each group becomes one entry, with its id as value and its title as text. A company with
        /// no live groups gets an empty list.
        /// </summary>
        public List<Generic_DropdownList> GetCATGroupList(int company_id)
        {
            List<Generic_DropdownList> question_group_dropdown = new List<Generic_DropdownList>();
            string sql = string.Format("SELECT id,title FROM cat_group_a WHERE company_id = {0} and is_deleted = false;", company_id);
            IEnumerable<CATLibraryGroup_BDetail> data = this.QueryContext<CATLibraryGroup_BDetail>(sql).ToList();

            foreach (var list in data)
            {
                Generic_DropdownList  details = new Generic_DropdownList ();
                details.value = list.id;
                details.text = list.title;
                question_group_dropdown.Add(details);
            }
            return question_group_dropdown;
        }
    }
}
