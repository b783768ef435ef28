/*
 * Stores cat_group rows through the inherited Dapper repository. The SQL properties drive Insert
 * and Update, UpsertquestionGroup chooses between them by id, and DeletequestionGroup soft-deletes
 * with hand-built SQL.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATGroupRepository : DapperRepository<CATGroup>
    {
        public CATGroupRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public CATGroupRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }


        public override string selectSql
        {
            get
            {
                // Does not exclude soft-deleted rows by itself; the braced tokens must be filled
                // before it runs.
                return @"SELECT	* FROM cat_group {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_group {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database clock via now(), so the C#
                // timestamps set before Insert are not stored.
                return @"INSERT INTO cat_group(title,type,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:type,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,type,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        /// <summary>
        /// Only title and type are changed.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE cat_group 
                            SET title=:title, type=:type
                         WHERE id=:id
                            RETURNING id,title,type,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM cat_group WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 inserts with the caller's company and person as creator and last user; any
        /// other id updates. The returned detail is built from whatever Insert or Update hands
        /// back.
        /// </summary>
        public CATGroupDetail UpsertquestionGroup(CATGroupDetail data, int personID, int companyID)
        {
            CATGroup poco = new CATGroup();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                poco = new CATGroup(data);
                poco = this.Insert(poco);
            }
            else
            {
                // Because updateSql writes only title and type, these two values are not saved to
                // the row.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                poco = new CATGroup(data);
                poco = this.Update(poco);
            }
            return new CATGroupDetail(poco);
        }

        /// <summary>
        /// Soft-deletes a row in cat_group and returns the given id
        /// unchanged. An id of 0 skips the update.
        /// </summary>
        public int DeletequestionGroup(int question_group_id)
        {
            string sqlUpdate = string.Empty;


            if (question_group_id != 0)
            {

                sqlUpdate = string.Format("UPDATE cat_group SET is_deleted = true WHERE id = {0};", question_group_id);

                ExecuteQuery(sqlUpdate);

            }

            return question_group_id;
        }
    }
}
