/*
 * Maps task comments and records which people have read them. The SQL templates cover comment rows
 * keyed by record_id, with timestamps from the database's utcnow(), and delete only marks a
 * comment as deleted. The two read-marking methods format integers into INSERT statements on
 * company_task_comment_user_read, one method for a single comment and one for a comma-separated
 * list.
 */
using SELMELIN.POCOs.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;

namespace SELMELIN.Data.Repositories
{
    public class TaskCommentRepository : DapperRepository<TaskComment>
    {
        public TaskCommentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskCommentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // No is_deleted filter is built in, so comments removed through deleteSql still
                // come back unless the where clause excludes them.
                return @" SELECT type_id,type_name,record_id,task_id,person_id,comment,create_date,create_user,last_update,last_user,company_id
                        FROM company_task_comment {where} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_comment {where} {orderby} ";
            }
        }
        public override string insertSql
        {
            get
            {
                return @"   INSERT INTO company_task_comment(type_id,type_name,task_id,person_id,comment,create_date,create_user,last_update,last_user,company_id)
                            VALUES (:type_id,:type_name,:task_id,:person_id,:comment,utcnow(),:create_user,utcnow(),:last_user,:company_id)
                            RETURNING type_id,type_name,record_id,task_id,person_id,comment,create_date,create_user,last_update,last_user,company_id
                             ";
            }
        }
        public override string updateSql
        {
            get
            {
                // There is no RETURNING clause, and record_id is assigned its own value, so the
                // update changes no key and returns no row.
                return @"
                        UPDATE company_task_comment
                        SET
                        task_id  =:task_id,
                        person_id  =:person_id,
                        record_id  =:record_id,
                        comment  =:comment,
                        last_update  =utcnow(),
                        last_user  =:last_user,
                        company_id  =:company_id
                        WHERE record_id = :record_id
                        ";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Soft delete: the row stays while is_deleted and the audit columns are set, so
                // the entity needs last_user as well as record_id.
                return @"
                    UPDATE company_task_comment SET is_deleted=true,last_user = :last_user, last_update = utcnow() WHERE record_id = :record_id
                ";
            }
        }
        public TaskCommentReadByUser InsertCommentReadByUser(int commentID, int personID, int companyID)
        {
            // All three values are ints, so the formatted statement holds only numbers; RETURNING
            // * gives back the new read row, and FirstOrDefault yields null if none comes back.
            string strsql = string.Format(@"INSERT INTO company_task_comment_user_read ( person_id, comment_id, company_id)
											VALUES ({0},{1},{2})
											RETURNING * ;", personID,commentID,companyID);

            return QueryContext<TaskCommentReadByUser>(strsql).FirstOrDefault();
        }

        public void InsertMultipleCommentReadByUser (string commentIDs,int personID, int companyID)
        {
            List<int> ids = new List<int>();
            // A null list is treated as empty, and parts that are not integers are skipped; for
            // example, "3, x,7" gives the ids 3 and 7.
            foreach (string part in (commentIDs ?? string.Empty).Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id)) { ids.Add(id); }
            }
            // If no id parses, there is nothing to insert, since "in( )" is a syntax error in
            // PostgreSQL.
            if (ids.Count == 0) { return; }
            // Because the rows are selected from company_task_comment, only ids that exist as
            // comments produce read rows; with ids 3 and 7 the condition becomes in( 3,7 ).
            string strsql = string.Format(@"INSERT INTO company_task_comment_user_read ( person_id, comment_id, company_id)
                                                SELECT {0},record_id,{2} from company_task_comment where company_task_comment.record_id in( {1} );",personID,string.Join(",", ids),companyID);
            // The returned row, if any, is discarded.
            QueryContext<TaskCommentReadByUser>(strsql).FirstOrDefault();
        }
    }
}
