/*
 * Sends email by posting form fields to an HTTP messages endpoint through RestSharp, reading the
 * base Url and the API key from application settings on each call. Each static method builds its
 * own client with basic authentication under the user name "api", fills the {domain} segment of
 * the resource, and returns the raw response without checking its status. SendSimpleMessage finds
 * one recipient by user name and sends plain text. SendInvitationMessage joins a list of
 * addresses, sends an HTML body, and logs and rethrows any exception it catches.
 */
using System.Collections.Generic;
using RestSharp;
using RestSharp.Authenticators;
using System.Configuration;
using System.Net.Mail;
using System;

namespace SELMELIN.Data.EmailServices
{
    /// <summary>
    /// Holds only static senders and keeps no state, so each send builds a new client and rereads
    /// configuration.
    /// </summary>
    public class SendEmailService 
    {
        /// <summary>
        /// companyId and BaseURL are not read; only usrPass goes into the body, and the recipient
        /// is the email of the person with the user name uname.
        /// </summary>
        public static IRestResponse SendSimpleMessage(string uname, int companyId,string BaseURL, string usrPass)
        {
            RestClient client = new RestClient();
            // A missing setting throws from ToString here; this method has no catch, so the
            // exception reaches the caller without being logged.
            client.BaseUrl = new System.Uri(ConfigurationManager.AppSettings["Url"].ToString());
            client.Authenticator =
                    new HttpBasicAuthenticator("api",
                                               ConfigurationManager.AppSettings["mailgunapikey"].ToString());
            RestRequest request = new RestRequest();
            request.AddParameter("domain", "MAILGUN_SANDBOX_DOMAIN_PLACEHOLDER", ParameterType.UrlSegment);
            // The domain parameter replaces {domain} in this resource, so the request goes to the
            // configured Url followed by domain/messages.
            request.Resource = "{domain}/messages";
            request.AddParameter("from", "Excited User <sender@mail.example>");
            // The password goes only to the user's own address; an unknown user leaves it empty.
            request.AddParameter("to", new PersonManager(new SELMELIN.Data.Entity.ApplicationDbContext()).GetPersonByUsername(uname)?.email);
            request.AddParameter("subject", "Hello");
            request.AddParameter("text", usrPass);
            request.Method = Method.POST;
            return client.Execute(request);
        }
        public static IRestResponse SendInvitationMessage(string subject,
            string mailBody,
            List<String> receipients,
            List<string> bcc,
            AlternateView htmlView = null, EmailSettings settings = null)
        {

            try
            {
                // The addresses go comma-separated in one to; an empty list leaves the empty string.
                string receivers = "";
                foreach (var receive in receipients)
                {
                    // An empty accumulator starts the list, so ["a@x", "b@y"] becomes "a@x,b@y"; a
                    // leading empty entry is absorbed, but a later one leaves a trailing comma, as
                    // ["a@x", ""] gives "a@x,".
                    receivers = receivers == "" ? receive : receivers + "," + receive;
                }
                string path = ConfigurationManager.AppSettings["imagePath"].ToString() + "selmelin.png";
                RestClient client = new RestClient();
                client.BaseUrl = new Uri(ConfigurationManager.AppSettings["Url"].ToString());
                client.Authenticator =
                        new HttpBasicAuthenticator("api",
                                                   ConfigurationManager.AppSettings["mailgunapikey"].ToString());
                RestRequest request = new RestRequest();
                request.AddParameter("domain", "mailer.example", ParameterType.UrlSegment);
                request.Resource = "{domain}/messages";
                request.AddParameter("from", "SELMELIN Test User <sender@mail.example>");
                request.AddParameter("to", receivers);
                request.AddParameter("subject", subject);
                request.AddParameter("html", mailBody);
                request.Method = Method.POST;
                return client.Execute(request);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data:sendEmailService:SendInvitationMessage", "");
                // A bare throw keeps the original stack trace after the message is logged under
                // this method's tag.
                throw;
            }

        }
        /// <summary>
        /// Carries server, credential and attachment values as settable properties;
        /// SendInvitationMessage accepts one but does not read it.
        /// </summary>
        public class EmailSettings
        {
            public string MailFrom { get; set; }
            public string MailFromDescr { get; set; }
            public string MailServer { get; set; }
            public int MailPort { get; set; }
            public bool UseEmailCredentials { get; set; }
            public string MailUser { get; set; }
            public string MailPass { get; set; }
            public string SelmelinHost { get; set; }
            public byte[] Attachment { get; set; }
            public string AttachmentName { get; set; }
            public string AttachmentType { get; set; }
        }
    }
}
