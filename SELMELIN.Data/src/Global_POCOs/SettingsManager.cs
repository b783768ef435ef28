using System;
using System.Configuration;
using System.Linq;
using SELMELIN.Data;
using SELMELIN.Data.Entity;

namespace SELMELIN.POCOs.Global_POCOs.Base_Objects.Managers
{
    public static class SettingsManager
    {
        /// <summary>
        /// The mail settings of a company: the mail server and the templated-mail service from the
        /// application settings (keys named as the EmailSettings members), with the company's name
        /// as sender display name when no senderDisplayName is set.
        /// </summary>
        public static EmailSettings GetEmailSettings(int company_id)
        {
            var app = ConfigurationManager.AppSettings;
            var settings = new EmailSettings()
            {
                MailServer = app["MailServer"],
                MailPort = Convert.ToInt32("0" + app["MailPort"]),
                SelmelinHost = app["Url"],
                senderEmail = app["senderEmail"],
                senderDisplayName = app["senderDisplayName"],
                serviceToken = app["serviceToken"],
                baseUrl = app["baseUrl"],
                templateAlias = app["templateAlias"],
                approvalUrl = app["approvalUrl"]
            };
            if (string.IsNullOrEmpty(settings.senderDisplayName))
            {
                using (var db = new ApplicationDbContext())
                {
                    settings.senderDisplayName = db.company.Where(c => c.company_id == company_id).Select(c => c.name).FirstOrDefault();
                }
            }
            return settings;
        }
    }
}
