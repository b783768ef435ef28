/*
 * Builds and sends the application's HTML notification mails and the credentials SMS. Most senders
 * look up a person or company in a short-lived ApplicationDbContext, compose an HTML-encoded body
 * and pass it to SendTemplatedMail. That method validates the address, wraps the body in Template
 * and, when a logo is given, links it into an alternate view; SendEmail then delivers the message
 * over SMTP using settings read from configuration on each call. Most public senders catch and log
 * their own exceptions, so callers get false or nothing back instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Web;
using Microsoft.AspNet.Identity;
using SELMELIN.Data.Data_POCOS.MyTasks;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data.Messaging
{
    /// <summary>
    /// The templated e-mails and the credentials SMS. Mails go out over SMTP through the MailServer
    /// and MailPort settings from the same no-reply sender as EmailService; the SMS goes through
    /// SmsService. Bodies are HTML; a company logo, when given, is linked in under the content id
    /// "companylogo".
    /// </summary>
    public static partial class OldMessenger
    {
        /// <summary>
        /// Every SMTP message uses this fixed pair as From; the senderEmail from EmailSettings is
        /// not used here.
        /// </summary>
        private const string MailFromAddress = "noreply@mailer.example";
        private const string MailFromName = "(do not reply)";

        #region Senders

        /// <summary>
        /// Keeps the addresses that parse as e-mail addresses, trimmed; blanks and malformed ones are
        /// dropped.
        /// </summary>
        public static List<string> CheckIfEmailsAreValid(List<string> emails)
        {
            List<string> valid = new List<string>();
            foreach (string email in emails)
            {
                // Blanks are filtered out first because only FormatException is caught below, and
                // blank input does not end up in that catch.
                if (string.IsNullOrWhiteSpace(email))
                {
                    continue;
                }
                try
                {
                    // Trimming comes before parsing, and keeping .Address drops any display name,
                    // so " Ann <ann@host> " becomes "ann@host"; addresses that fail to parse are
                    // silently dropped.
                    valid.Add(new MailAddress(email.Trim()).Address);
                }
                catch (FormatException)
                {
                }
            }
            // Input order and duplicates are kept; a null list throws at the foreach.
            return valid;
        }

        /// <summary>
        /// Sends one HTML message to all addresses in to, with cc on the copy line. A view, when
        /// given, carries the body with its linked images. Returns false, after logging, when the
        /// message could not be sent.
        /// </summary>
        public static bool SendEmail(string subject, string body, List<string> to, List<string> cc, AlternateView view = null)
        {
            try
            {
                MailMessage message = new MailMessage();
                message.From = new MailAddress(MailFromAddress, MailFromName);
                // to must not be null. Each address is parsed again by Add, and a malformed one
                // throws into the catch, which returns false.
                foreach (string address in to)
                {
                    message.To.Add(address);
                }
                if (cc != null)
                {
                    foreach (string address in cc)
                    {
                        message.CC.Add(address);
                    }
                }
                message.Subject = subject;
                message.Body = body;
                // The body is set both as the HTML body and, when a view is given, as that view,
                // so a client showing the view can resolve the linked logo.
                message.IsBodyHtml = true;
                if (view != null)
                {
                    message.AlternateViews.Add(view);
                }

                // The settings are read on every call; a missing MailServer key throws at ToString
                // and ends in the catch, which returns false.
                string server = ConfigurationManager.AppSettings["MailServer"].ToString();
                // The leading "0" lets an empty value parse: "" becomes "0" (0) and "25" becomes
                // "025" (25).
                int port = Convert.ToInt32("0" + ConfigurationManager.AppSettings["MailPort"].ToString());

                // The client is disposed right after the send so its connection is not kept.
                using (var smtp = new SmtpClient(server, port))
                {
                    smtp.Send(message);
                }
                // True means only that the SMTP server accepted the message, not that it was
                // delivered.
                return true;
            }
            catch (Exception ex)
            {
                // The subject is logged as the extra detail, so a failed send can be matched to
                // its mail.
                ErrorHandler.ErrorLog(ex.Message, "Data:OldMessenger:SendEmail", subject);
                return false;
            }
        }

        /// <summary>
        /// Sends a templated mail to one address, with the logo linked in when there is one.
        /// </summary>
        private static bool SendTemplatedMail(string email, string subject, string content, Stream logo = null, string language = "en")
        {
            // A blank or malformed address returns false before the layout is built, and nothing
            // is logged.
            List<string> to = CheckIfEmailsAreValid(new List<string> { email });
            if (to.Count == 0)
            {
                return false;
            }

            // withLogo is passed so that the img tag referencing the linked image appears only
            // when a logo is actually attached.
            string body = Template(subject, content, logo != null, language);
            AlternateView view = null;
            if (logo != null)
            {
                // A seekable stream is rewound so that a logo shared across several mails is read
                // from its start each time.
                if (logo.CanSeek)
                {
                    logo.Position = 0;
                }
                view = AlternateView.CreateAlternateViewFromString(body, null, "text/html");
                // The logo is always declared as image/png, whatever its actual format.
                LinkedResource img = new LinkedResource(logo, "image/png");
                // This id must match the "cid:companylogo" source written by Template.
                img.ContentId = "companylogo";
                view.LinkedResources.Add(img);
            }
            return SendEmail(subject, body, to, new List<string>(), view);
        }

        /// <summary>
        /// The layout shared by the mails: the logo (if any), a heading and the content.
        /// </summary>
        private static string Template(string title, string content, bool withLogo, string language)
        {
            // The language is attribute-encoded and defaults to "en" when null or empty, and the
            // title is encoded. The content goes in unencoded because callers pass HTML they have
            // already encoded. The year comes from the server's local clock.
            return "<html lang=\"" + HttpUtility.HtmlAttributeEncode(string.IsNullOrEmpty(language) ? "en" : language) + "\"><body>"
                + (withLogo ? "<p><img src=\"cid:companylogo\" alt=\"\" /></p>" : "")
                + "<h3>" + HttpUtility.HtmlEncode(title) + "</h3>"
                + "<div>" + content + "</div>"
                + "<p>&copy; " + DateTime.Now.Year + " SELMELIN</p>"
                + "</body></html>";
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Mails a notification text (HTML) to one address. Returns whether it was sent.
        /// </summary>
        public static bool SendGeneralNotificationMail(string email, string message, string subject = "", string language = "en")
        {
            // Five arguments with a null logo make this call resolve to the Stream overload below
            // rather than back to itself.
            return SendGeneralNotificationMail(email, message, subject, null, language);
        }

        /// <summary>
        /// Mails a notification text (HTML) to one address, with the company logo above it.
        /// </summary>
        public static bool SendGeneralNotificationMail(string email, string message, string subject, Stream logo, string language = "en")
        {
            try
            {
                // This catch covers failures before SendEmail, such as building the view from the
                // logo, which SendEmail's own catch does not reach.
                return SendTemplatedMail(email, subject, message, logo, language);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:OldMessenger:SendGeneralNotificationMail", email);
                return false;
            }
        }

        #endregion

        #region Accounts

        /// <summary>
        /// Welcomes a person added to a company. A person not yet activated is either sent the
        /// activation code or, with SkipMailActivation, has it handed back in pin so the caller can
        /// activate the account; pin stays empty otherwise.
        /// </summary>
        public static void Added2Company(int person_id, int company_id, bool isNewCompUser, string language, bool SkipMailActivation, out string pin)
        {
            // pin is set before the try so the out value exists even when the lookup throws.
            pin = string.Empty;
            try
            {
                // The mailed text is discarded; only the returned pin matters here.
                pin = SendAdded2CompanyMail(person_id, company_id, isNewCompUser, language, SkipMailActivation, out _);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:OldMessenger:Added2Company", "person: " + person_id + " company: " + company_id);
            }
        }

        /// <summary>
        /// The same welcome for a magazine member; Message2self returns the text that was mailed.
        /// </summary>
        public static void MagAdded2Company(int person_id, int company_id, bool isNewCompUser, string language, bool SkipMailActivation, out string Message2self)
        {
            Message2self = string.Empty;
            try
            {
                // Here the returned pin is ignored. Message2self still gets the body, which
                // includes the activation code unless SkipMailActivation is set.
                SendAdded2CompanyMail(person_id, company_id, isNewCompUser, language, SkipMailActivation, out Message2self);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:OldMessenger:MagAdded2Company", "person: " + person_id + " company: " + company_id);
            }
        }

        /// <summary>
        /// Returns the pin and, through message, the composed body. If the person or company is
        /// missing, both stay empty and no mail is sent.
        /// </summary>
        private static string SendAdded2CompanyMail(int person_id, int company_id, bool isNewCompUser, string language, bool SkipMailActivation, out string message)
        {
            string pin = string.Empty;
            message = string.Empty;
            using (var db = new ApplicationDbContext())
            {
                person prs = db.person.Where(p => p.person_id == person_id).FirstOrDefault();
                company cmp = db.company.Where(c => c.company_id == company_id).FirstOrDefault();
                if (prs == null || cmp == null)
                {
                    return pin;
                }

                // isNewCompUser selects both the subject and the opening sentence.
                string subject = isNewCompUser ? "Welcome to SELMELIN" : "SELMELIN: You have been added to " + cmp.name;
                message = "Dear " + HttpUtility.HtmlEncode(prs.first_name + " " + prs.last_name) + ",<br/><br/>"
                    + (isNewCompUser ? "An account has been created for you in company '" : "You have been added to company '")
                    + HttpUtility.HtmlEncode(cmp.name) + "'.<br/>"
                    + "Username: " + HttpUtility.HtmlEncode(prs.username) + "<br/>";

                // An activated value of 0 means not yet activated. Such a person either gets the
                // code handed back or has it added to the mail; an activated person gets neither.
                if (prs.activated == 0)
                {
                    if (SkipMailActivation)
                    {
                        pin = prs.activation_code;
                    }
                    else
                    {
                        message += "<br/>Your activation code is: <b>" + HttpUtility.HtmlEncode(prs.activation_code) + "</b><br/>";
                    }
                }

                // The send result is ignored, so the pin and message are returned even when the
                // mail was not sent or the person has no address.
                if (!string.IsNullOrWhiteSpace(prs.email))
                {
                    // Unlike the other senders, this one uses the language passed by the caller
                    // rather than prs.preferred_lang.
                    SendTemplatedMail(prs.email, subject, message, null, language);
                }
            }
            return pin;
        }

        /// <summary>
        /// Sends the person's username and password by SMS to the mobile on record.
        /// </summary>
        public static void SendCredentialsViaSMS(int person_id, string password, string language)
        {
            try
            {
                using (var db = new ApplicationDbContext())
                {
                    person prs = db.person.Where(p => p.person_id == person_id).FirstOrDefault();
                    // If the person is unknown or has no mobile, nothing is sent and nothing is
                    // logged.
                    if (prs == null || string.IsNullOrWhiteSpace(prs.mobile))
                    {
                        return;
                    }
                    // Wait blocks until the SMS task finishes, so a failure arrives as an
                    // exception caught below. The text is not HTML-encoded because it is plain
                    // SMS.
                    new SmsService().SendAsync(new IdentityMessage
                    {
                        Destination = prs.mobile,
                        Subject = "SELMELIN",
                        Body = "SELMELIN username: " + prs.username + " password: " + password
                    }).Wait();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:OldMessenger:SendCredentialsViaSMS", "person: " + person_id);
            }
        }

        #endregion

        #region Subscriptions

        public static void SendSubscriptionQueryMail(string username, string companyname)
        {
            // The company name is HTML-encoded because it is placed into the HTML body.
            SendSubscriptionMail(username, "SELMELIN: Subscription request", "Your subscription request for company '" + HttpUtility.HtmlEncode(companyname) + "' has been received. We will contact you shortly.");
        }

        public static void SendSubscriptionBuyMail(string username, string companyname)
        {
            SendSubscriptionMail(username, "SELMELIN: Subscription purchase", "The subscription of company '" + HttpUtility.HtmlEncode(companyname) + "' has been purchased.");
        }

        public static void SendSubscriptionRenewMail(string username, string companyname)
        {
            SendSubscriptionMail(username, "SELMELIN: Subscription renewal", "The subscription of company '" + HttpUtility.HtmlEncode(companyname) + "' has been renewed.");
        }

        /// <summary>
        /// Mails the subscription text to the user who made the request.
        /// </summary>
        private static void SendSubscriptionMail(string username, string subject, string message)
        {
            try
            {
                using (var db = new ApplicationDbContext())
                {
                    // The first person with this username receives the mail; if none matches,
                    // nothing is sent.
                    person prs = db.person.Where(p => p.username == username).FirstOrDefault();
                    if (prs != null)
                    {
                        // A blank email makes SendTemplatedMail return false, which is ignored
                        // here.
                        SendTemplatedMail(prs.email, subject, message, null, prs.preferred_lang);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:OldMessenger:SendSubscriptionMail", username);
            }
        }

        #endregion

        #region Tasks

        /// <summary>
        /// Tells the creator of a task action that an approver approved or rejected it; a
        /// rejection carries its reason.
        /// </summary>
        public static void SendTaskRequestMails(int task_action_id, string title, int approver_id, int creator_id, int approvalResult, string reason)
        {
            try
            {
                using (var db = new ApplicationDbContext())
                {
                    person creator = db.person.Where(p => p.person_id == creator_id).FirstOrDefault();
                    person approver = db.person.Where(p => p.person_id == approver_id).FirstOrDefault();
                    // Without the creator there is no recipient. A missing approver only drops the
                    // "by" part of the text.
                    if (creator == null)
                    {
                        return;
                    }

                    // Only ApprovalResult.Approved counts as approved; any other value, not just a
                    // rejection, gets the rejected wording.
                    bool approved = approvalResult == (int)ApprovalResult.Approved;
                    // D8 pads the id to eight digits, so 42 becomes "00000042".
                    string subject = "SELMELIN: Action #" + task_action_id.ToString("D8") + " " + (approved ? "approved" : "rejected");
                    string message = "Action #" + task_action_id.ToString("D8") + " '" + HttpUtility.HtmlEncode(title) + "' has been "
                        + (approved ? "approved" : "rejected")
                        + (approver != null ? " by " + HttpUtility.HtmlEncode(approver.first_name + " " + approver.last_name) : "") + ".";
                    // A reason is added only to a rejection, and only when it is not blank.
                    if (!approved && !string.IsNullOrWhiteSpace(reason))
                    {
                        message += "<br/>Reason: '" + HttpUtility.HtmlEncode(reason) + "'";
                    }
                    SendTemplatedMail(creator.email, subject, message, null, creator.preferred_lang);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:OldMessenger:SendTaskRequestMails", "task action: " + task_action_id);
            }
        }

        #endregion

        #region Magazine

        public static void ArticleAutoPublishMails(string title, string companyName, string companyDescription, string url, Stream logo, List<Person> persons)
        {
            SendMagazineMails("SELMELIN: Article published", "The article '" + HttpUtility.HtmlEncode(title) + "' has been published automatically.", companyName, companyDescription, url, logo, persons);
        }

        public static void ArticleAutoArchiveMails(string title, string companyName, string companyDescription, string url, Stream logo, List<Person> persons)
        {
            SendMagazineMails("SELMELIN: Article archived", "The article '" + HttpUtility.HtmlEncode(title) + "' has been archived automatically.", companyName, companyDescription, url, logo, persons);
        }

        public static void ProductAutoPublishMails(string name, string companyName, string companyDescription, string url, Stream logo, List<Person> persons)
        {
            SendMagazineMails("SELMELIN: Product published", "The product '" + HttpUtility.HtmlEncode(name) + "' has been published automatically.", companyName, companyDescription, url, logo, persons);
        }

        public static void ProductAutoArchiveMails(string name, string companyName, string companyDescription, string url, Stream logo, List<Person> persons)
        {
            SendMagazineMails("SELMELIN: Product archived", "The product '" + HttpUtility.HtmlEncode(name) + "' has been archived automatically.", companyName, companyDescription, url, logo, persons);
        }

        /// <summary>
        /// One mail per person, naming the company and linking to the site.
        /// </summary>
        private static void SendMagazineMails(string subject, string text, string companyName, string companyDescription, string url, Stream logo, List<Person> persons)
        {
            string message = text + "<br/><br/>"
                + "<b>" + HttpUtility.HtmlEncode(companyName) + "</b><br/>"
                + HttpUtility.HtmlEncode(companyDescription) + "<br/><br/>"
                + "<a href=\"https://" + HttpUtility.HtmlAttributeEncode(url) + "\">" + HttpUtility.HtmlEncode(url) + "</a>";
            // persons must not be null, since this loop runs outside any try.
            foreach (Person prs in persons)
            {
                // Each person gets their own try, so a single failure is logged and the remaining
                // people are still mailed.
                try
                {
                    // The same logo stream is reused for every person; SendTemplatedMail rewinds
                    // it when it can seek, and the language falls back to the "en" default.
                    SendTemplatedMail(prs.email, subject, message, logo);
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:OldMessenger:SendMagazineMails", subject + " person: " + prs.person_id);
                }
            }
        }

        #endregion
    }
}
