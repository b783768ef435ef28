/*
 * Reports errors in two ways. ErrorLog writes the error through a PostgreSQL function and then
 * mails it. SendNotification builds an HTML mail and sends it over SMTP, using the server and port
 * from app settings. ErrorLog first filters out two provider names and thread-abort messages,
 * which are neither stored nor mailed. No exception from either path reaches the caller: a failed
 * database write is itself mailed, and a failed mail is dropped.
 */
using System;
using System.Web;
using System.Net.Mail;
using System.Configuration;
using Npgsql;
using System.Data.SqlClient;
using System.Data;


namespace SELMELIN.Data
{
    public class ErrorHandler
    {
        /// <summary>
        /// Builds the body as lines ending in &lt;Br&gt; plus CRLF so it renders as HTML, stamped
        /// with local date and time, and puts ErrorProvider in the subject. A missing Location or
        /// MailServer setting, or any SMTP failure, ends in the empty catch, so the call returns
        /// without sending mail.
        /// </summary>
        public static void SendNotification(string ErrorText, string ErrorProvider, string ErrorExtras)
        {
            try
            {
               
                string _MESSAGE_TO_SEND = "";
                _MESSAGE_TO_SEND = "SITE LOCATION : " + System.Configuration.ConfigurationManager.AppSettings["Location"].ToString() + "<Br>\r\n";
                _MESSAGE_TO_SEND = _MESSAGE_TO_SEND + "ErrorText : " + ErrorText + "<Br>\r\n";
                _MESSAGE_TO_SEND = _MESSAGE_TO_SEND + "ErrorProvider : " + ErrorProvider + "<Br>\r\n";
                _MESSAGE_TO_SEND = _MESSAGE_TO_SEND + "ErrorExtras : " + ErrorExtras + "<Br>\r\n";
                _MESSAGE_TO_SEND = _MESSAGE_TO_SEND + "Time : " + DateTime.Now.ToLongDateString() + "-" + DateTime.Now.ToLongTimeString() + "<Br>\r\n";


                var message = new MailMessage();
                message.From = new MailAddress("it_services@mailhost.example", "Error Logger - SELMELIN");

                message.To.Add("developer1@mailhost.example");
                message.To.Add("developer2@mailhost.example");
                message.To.Add("developer3@mailhost.example");

                message.Subject = "SELMELIN WEBSITE Error at : " + ErrorProvider;
                message.Body = _MESSAGE_TO_SEND;
                message.IsBodyHtml = true;

                SmtpClient smtp = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["MailServer"].ToString());
                smtp.Port = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["MailPort"]);
                smtp.Send(message);
                
            }
            catch (Exception)
            {
            }
        }

        public static void ErrorLog(string ErrorText, string ErrorProvider, string ErrorExtras = "")
        {

            try
            {
                // Errors from the two translator providers, and texts containing "Thread was being
                // aborted.", are skipped entirely. Otherwise a null ErrorText makes IndexOf throw,
                // which lands in the outer catch and is mailed from there.
                if (ErrorProvider != "Data:Translator:New" && ErrorProvider != "SELMELIN.Data:Translator:Translate" && ErrorText.IndexOf("Thread was being aborted.") < 0)
                {
                    using (NpgsqlConnection cnn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString()))
                    {
                        NpgsqlCommand oCommand = new NpgsqlCommand();
                        try
                        {
                            oCommand.CommandType = CommandType.Text;
                            // Calls the database function log_error_bucket with the three values
                            // passed as parameters, not inserted into the text.
                            oCommand.CommandText = "select * from log_error_bucket(@ErrorText,@ErrorProvider,@ErrorExtras)";
                            oCommand.Parameters.AddWithValue("@ErrorText", ErrorText);
                            oCommand.Parameters.AddWithValue("@ErrorProvider", ErrorProvider);
                            oCommand.Parameters.AddWithValue("@ErrorExtras", ErrorExtras);
                            oCommand.Connection = cnn;
                            cnn.Open();
                            oCommand.ExecuteNonQuery();
                            cnn.Close();
                        }
                        catch (Exception x1)
                        {
                            // A failed store is mailed with the database message and the command
                            // text. The original error is still mailed by the line after this
                            // block.
                            cnn.Close();
                            SendNotification(x1.Message, "SELMELIN.Data:ErrorHandler:ErrorLog", oCommand.CommandText);

                        }
                    }
                    // Runs whether or not the store succeeded, so each error that passes the
                    // filter produces a mail.
                    SendNotification(ErrorText, ErrorProvider, ErrorExtras);
                }
            }
            catch (Exception z)
            {
                // Fallback for failures outside the database block; the three inputs are joined
                // with " _ " into the extras.
                SendNotification(z.Message, "SELMELIN.Data:ErrorHandler:ErrorLog", ErrorText + " _ " + ErrorProvider + " _ " + ErrorExtras);
            }

        }
    }
}
