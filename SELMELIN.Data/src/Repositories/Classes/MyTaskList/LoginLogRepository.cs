/*
 * Writes login records to app_login_log and reads them back through app_login_log_view, using the
 * DapperRepository base with SQL templates for each operation. UpsertUserLoginLog sets the login
 * time and then chooses insert or update.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using SELMELIN.POCOs.MyTaskList;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyTaskList
{
    public class LoginLogRepository : DapperRepository<UserLoginLog>
    {
        public LoginLogRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public LoginLogRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql =>
                   @"SELECT * from app_login_log_view {where} {orderby} {page_offset} {page_limit};";

        public override string countSql =>
                    @"SELECT count(id) FROM app_login_log_view {where};";

        /// <summary>
        /// Unlike other inserts, login_time is stored as passed from UpsertUserLoginLog rather than
        /// taken from the database clock.
        /// </summary>
        public override string insertSql =>
            @"INSERT INTO app_login_log (person_id,project_name,login_time,ms_response,isMS_Login,company_id)
						VALUES (:person_id,:project_name,:login_time,:ms_response,:isMS_Login,:company_id)
                        RETURNING person_id,project_name,login_time,ms_response,isMS_Login,company_id;";

        /// <summary>
        /// Update rewrites every column except company_id, which stays as first inserted.
        /// </summary>
        public override string updateSql =>
            @"UPDATE app_login_log 
                            SET person_id=:person_id, project_name=:project_name, login_time=:login_time, ms_response=:ms_response, isMS_Login=:isMS_Login
                         WHERE id=:id
                            RETURNING id,person_id,project_name,login_time,ms_response,isMS_Login,company_id;";

        public override string deleteSql =>
            @"DELETE FROM app_login_log WHERE id=:id;";

        /// <summary>
        /// An id of 0 inserts a new record owned by companyID; any other id updates the existing
        /// one. Both paths overwrite login_time with the current local time, so a login_time passed
        /// in is not kept.
        /// </summary>
        public UserLoginLogDetail UpsertUserLoginLog(UserLoginLogDetail data, int personID, int companyID)
        {
            UserLoginLog Entity = new UserLoginLog();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.login_time = DateTime.Now;
                Entity = new UserLoginLog(data);
                Entity = base.Insert(Entity);
            }
            else
            {
                data.login_time = DateTime.Now;
                Entity = new UserLoginLog(data);
                Entity = base.Update(Entity);
            }

            return new UserLoginLogDetail(Entity);
        }        
    }
}
