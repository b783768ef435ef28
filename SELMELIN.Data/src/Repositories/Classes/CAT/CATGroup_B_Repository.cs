/*
 * Gives database access to the cat_group_b table. It overrides the base repository's select,
 * count, insert, update and delete SQL, and adds three helpers. UpsertquestionGroup stamps the
 * audit fields and picks insert or update from the id. DeletequestionGroup flags a group as
 * deleted only when no active cat row points at it. GetCATGroupList returns the company's active
 * groups as dropdown pairs.
 */
#region HEADER
using System;
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.CAT;
using SELMELIN.POCOs;

#endregion
namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// Repository over CATGroup_B records. The name of the key column comes from the caller through
    /// either constructor.
    /// </summary>
    public class CATGroup_B_Repository : DapperRepository<POCOs.CAT.CATGroup_B>
    {
        #region Constructors
        /// <summary>
        /// One constructor takes connection settings and the other reuses an existing
        /// DapperContext; both pass keyColumn to the base unchanged.
        /// </summary>
        public CATGroup_B_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public CATGroup_B_Repository(DapperContext ctx, string keyColumn) :base(ctx, keyColumn) { }
        #endregion

        #region SQL Statements

        /// <summary>
        /// SQL Query for cat_group_b select statement. To allow paging specify {page_offset} {page_limit}
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM cat_group_b {where} {orderby} {page_offset} {page_limit};";
            }
        }

        /// <summary>
        /// SQL Query for cat_group_b select statement with supplied filter and paging parameter.
        /// Specify {where} for filtering condition and {page_offset} {page_limit} for paging
        /// </summary>
        public override string countSql
        {
            get { return @"SELECT count(id) FROM cat_group_b {where};"; }
        }


        /// <summary>
        /// SQL Query for cat_group_b to insert statement
        /// </summary>
        /// <returns></returns>
        public override string insertSql
        {
            get
            {
                // The :name tokens are parameters filled from the record's properties. create_date
                // and last_update take the database's now(), not the DateTime.Now values set in
                // UpsertquestionGroup. RETURNING hands back the stored row with its generated id.
                return @"INSERT INTO cat_group_b(title,type,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:type,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,type,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// SQL Query for cat_group_b to update statement
        /// </summary>
        public override string updateSql
        {
            get
            {
                // Only title and type are written here. RETURNING yields the row as stored, so the
                // audit columns keep their earlier values.
                return @"UPDATE cat_group_b 
                            SET title=:title, type=:type
                         WHERE id=:id
                            RETURNING id,title,type,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// SQL Query for cat_group_b delete statement
        /// </summary>
        public override string deleteSql
        {
            // Removes the row outright, unlike DeletequestionGroup, which only sets is_deleted.
            get { return @"DELETE FROM cat_group_b WHERE id=:id;"; }
        }
        #endregion

        /// <summary>
        /// An id of 0 means a new group, and any other id means an update. The detail object is
        /// wrapped in a CATGroup_B for the inherited call, and the returned record is wrapped back
        /// into a detail.
        /// </summary>
        public CATGroup_BDetail UpsertquestionGroup(CATGroup_BDetail data, int personID, int companyID)
        {
            var _result = new CATGroup_B();
            if (data.id == 0)
            {
                // A new row gets the caller's company and person as creator and last user, and
                // starts not deleted. companyID has no effect on the update path.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                _result = new CATGroup_B(data);
                _result = Insert(_result);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                _result = new CATGroup_B(data);
                _result = Update(_result);
            }
            return new CATGroup_BDetail(_result);
        }

        /// <summary>
        /// Returns 0 and changes nothing when any cat row with is_deleted false refers to the
        /// group; otherwise returns 1. For example, id 7 with two active cat rows returns 0, and id
        /// 7 with none is flagged deleted and returns 1.
        /// </summary>
        public int DeletequestionGroup(int question_group_id)
        {
            var sqlQueryDropdown = string.Format(@"select id from cat WHERE cat_group_b = {0} and is_deleted = false;", question_group_id);
            var snackdropdownlist = QueryContext<DifficultyLevel>(sqlQueryDropdown).ToList();
            if (snackdropdownlist.Count > 0)
            {
                question_group_id = 0;
                return question_group_id;
            }
            var sqlQuery = string.Empty;
            // question_group_id still holds the argument at this point, so the update is skipped
            // only when 0 was passed in, and that case still returns 1.
            if (question_group_id != 0)
            {
                sqlQuery = string.Format(@"UPDATE cat_group_b SET is_deleted = true WHERE id = {0};", question_group_id);
                ExecuteQuery(sqlQuery);
            }
            question_group_id = 1;
            return question_group_id;
        }

        /// <summary>
        /// value is taken from id and text from title. A company with no active groups gets an
        /// empty list.
        /// </summary>
        public List<Generic_DropdownList> GetCATGroupList(int company_id)
        {
            var _result = new List<Generic_DropdownList>();
            var sqlQuery = string.Format(@"SELECT id,title FROM cat_group_b WHERE company_id = {0} and is_deleted = false;", company_id);
            var DataList = QueryContext<CATLibraryGroup_BDetail>(sqlQuery).ToList();
            foreach (var item in DataList)
            {
                _result.Add(new Generic_DropdownList { value = item.id, text = item.title });
            }
            return _result;
        }
    }
}
