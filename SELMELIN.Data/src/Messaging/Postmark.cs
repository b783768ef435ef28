using System;
using System.Linq;
using RestSharp;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data
{
    /// <summary>
    /// Client of the templated-mail service (Postmark's HTTP API): sends a stored template, filled
    /// with a model, to the e-mail address of a person.
    /// </summary>
    public class Postmark
    {
        private string senderEmail { get; set; }
        private string senderDisplayName { get; set; }
        private string serviceToken { get; set; }
        private string baseUrl { get; set; }

        public Postmark(string senderEmail, string senderDisplayName, string serviceToken, string baseUrl)
        {
            this.senderEmail = senderEmail;
            this.senderDisplayName = senderDisplayName;
            this.serviceToken = serviceToken;
            this.baseUrl = baseUrl;
        }

        /// <summary>
        /// Sends the template named templateAlias to the person's e-mail address. False, after
        /// logging, when the person has no address or the service did not accept the mail.
        /// </summary>
        public bool SendTemplatedEmail(string templateAlias, int personID, object templateModel)
        {
            try
            {
                string email;
                using (var db = new ApplicationDbContext())
                {
                    email = db.person.Where(p => p.person_id == personID).Select(p => p.email).FirstOrDefault();
                }
                if (string.IsNullOrWhiteSpace(email))
                {
                    throw new Exception("The person has no e-mail address.");
                }

                var client = new RestClient(baseUrl);
                var request = new RestRequest("email/withTemplate", Method.POST);
                request.AddHeader("Accept", "application/json");
                request.AddHeader("X-Postmark-Server-Token", serviceToken);
                request.AddJsonBody(new
                {
                    From = string.IsNullOrEmpty(senderDisplayName) ? senderEmail : senderDisplayName + " <" + senderEmail + ">",
                    To = email,
                    TemplateAlias = templateAlias,
                    TemplateModel = templateModel
                });
                IRestResponse response = client.Execute(request);
                if (!response.IsSuccessful)
                {
                    throw new Exception("The mail service answered " + (int)response.StatusCode + ": " + (response.ErrorMessage ?? response.Content));
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:Postmark:SendTemplatedEmail", "PersonID: " + personID + " |Template: " + templateAlias);
                return false;
            }
        }
    }
}
