/*
 * Delivers an Identity message as an HTML email over SMTP, using a fixed sender address and
 * reading the server host and port from appSettings on every send.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using System.Net.Mail;
using System.Configuration;

namespace SELMELIN.Data.Messaging
{
    public class EmailService : IIdentityMessageService
    {
        public async Task SendAsync(IdentityMessage message)
        {
            MailAddress para = new MailAddress(message.Destination);
            MailAddress de = new MailAddress("noreply@mailer.example", "(do not reply)");
            MailMessage messageInfo = new MailMessage(de, para);

            messageInfo.Subject = message.Subject;
            messageInfo.Body = message.Body;
            messageInfo.IsBodyHtml = true;

            string server = ConfigurationManager.AppSettings["MailServer"].ToString();
            // Prefixing "0" lets an empty MailPort convert to 0 instead of failing to parse; "587"
            // becomes "0587", which still converts to 587.
            int port = Convert.ToInt32("0" + ConfigurationManager.AppSettings["MailPort"].ToString());

            using (var smtp = new SmtpClient(server, port))
            {
                await smtp.SendMailAsync(messageInfo);
            }
        }
    }
}
