/*
 * Writes login, failed-login and logout audit rows on the ThreadPool, so each method returns as
 * soon as the work is queued and the caller does not wait on the database. Values the background
 * work needs, such as the client address and session person id, are taken before queuing. Errors
 * are caught both around the queuing and inside each work item, and each catch logs only the
 * message with a tag naming the step.
 */
using System;
using System.Threading;
using System.Web;
using SELMELIN.Data;
using SELMELIN.Utilities;

namespace SELMELIN.Data
{
    public static class LoggerRepo
    {
        public static void Login_Success(string username, HttpRequestBase req)
        {
            try
            {
                // Single quotes are doubled because the address is written into a quoted literal
                // below.
                string ip = req.UserHostAddress.ToString().Replace("'", "''");
                // SessionInfo.person_id is evaluated now and passed as the work-item state,
                // arriving in the lambda as the object parameter person_id.
                ThreadPool.QueueUserWorkItem((person_id) =>
                {
                    try
                    {
                        // This runs after the request may have ended, so the client address was
                        // read on the request thread beforehand.
                        DataManager.SQLExecute.NonQuery(@" Insert into log_logins
                              ( username
                                , person_id
                                , ip
                                )
                                Values
                                (
                                 '" + username.Replace("'", "''") + @"'
                                 ,'" + person_id + @"'
                                 ,'" + ip + @"' )");
                    }
                    catch (Exception ex)
                    {
                        // Errors inside the work item are logged under a separate tag from queuing
                        // errors, so the two can be told apart in the log.
                        ErrorHandler.ErrorLog(ex.Message, "Data:LoggerRepo:SaveLoginSuccess", "");
                    }
                }, SessionInfo.person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:LoggerRepo:Login_Success", "");
            }
        }
        public static void Login_Failure(string username, HttpRequestBase req)
        {
            try
            {
                string ip = req.UserHostAddress.ToString().Replace("'", "''");
                // The state parameter is unused; a failed attempt is stored with username and ip
                // only, with no person id.
                ThreadPool.QueueUserWorkItem((log) =>
                {
                    try
                    {
                        DataManager.SQLExecute.NonQuery(@" Insert into log_fail_logins
                              ( username
                                , ip
                                )
                                Values
                                (
                                 '" + username.Replace("'", "''") + @"'
                                 ,'" + ip + @"' )");
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorLog(ex.Message, "Data:LoggerRepo:SaveLoginFailure", "");
                    }
                });
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:LoggerRepo:Login_Failure", "");
            }
        }
        public static void Logout(LoginInfo loginUser)
        {
            try
            {
                // loginUser is captured by the closure and read when the work runs, so its values
                // at that moment are what get written.
                ThreadPool.QueueUserWorkItem((log) =>
                {
                    try
                    {
                        // Records the logout with auto_detect false and detection_interval 0.
                        string query = @"
                            INSERT INTO log_logouts
                            (
                                username,
                                person_id,
                                company_id,
                                auto_detect,
                                detection_interval
                            )
                            VALUES
                            (
                                '" + loginUser.username.Replace("'", "''") + @"' ,
                                '" + loginUser.person_id + @"',
                                '" + loginUser.company + @"',
                                false,
                                0
                            )
                        ";
                        // Marks every still-active session row for this person and company as
                        // inactive.
                        string q = @"
                             UPDATE log_session_alive
                            SET currently_active = false
                            WHERE person_id = " + loginUser.person_id + @" AND company_id = " + loginUser.company + @" AND currently_active = true ;
                        ";
                        // The two statements run one after the other; if the insert throws, the
                        // session update is skipped and only the error is logged.
                        DataManager.SQLExecute.NonQuery(query);
                        DataManager.SQLExecute.NonQuery(q);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorLog(ex.Message, "Data:LoggerRepo:SaveLogout", "");
                    }
                });
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:LoggerRepo:Logout", "");
            }
        }
    }
}
