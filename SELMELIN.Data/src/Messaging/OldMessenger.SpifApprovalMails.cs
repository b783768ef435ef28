/*
 * Mails each SPIF approver a request that carries approve and reject links built from that
 * approver's guid. The SPIF header is loaded once through the given manager, and each person is
 * looked up in a short-lived ApplicationDbContext. The HTML body then goes to SendTemplatedMail in
 * the other part of OldMessenger, in the person's preferred language. Of mailSetts, only
 * approvalUrl is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Messaging
{
    public static partial class OldMessenger
    {
        /// <summary>
        /// Asks each approver (person id, approval guid) to approve or reject the SPIF, with links
        /// to the approval page for the guid ("/true" approves, "/false" rejects). Returns false,
        /// after logging, when the mails could not be prepared or a mail was not sent.
        /// </summary>
        public static bool SendSPIFApprovalMails(List<Tuple<int, string>> targetPersonsWithGuid, int spif_id, int company_id, EmailSettings mailSetts, SPIFundsManager manager)
        {
            try
            {
                // The header is fetched once, before the loop, and shared by every approver's
                // mail; anything it throws lands in the catch below and yields false.
                SPIFHeader spif = manager.GetSPIFHeader(spif_id, company_id);
                bool sent = true;
                using (var db = new ApplicationDbContext())
                {
                    foreach (var target in targetPersonsWithGuid)
                    {
                        // Item1 is the person id; Item2 is the guid that goes into the links.
                        person prs = db.person.Where(p => p.person_id == target.Item1).FirstOrDefault();
                        if (prs == null)
                        {
                            // An unknown person id is skipped without mail or log, and sent is
                            // left as it was.
                            continue;
                        }
                        string subject = "SELMELIN: SPIF '" + spif.title + "' awaits your approval";
                        // Names, title and description are HTML-encoded because the body is HTML,
                        // while the dates are formatted as yyyy-MM-dd.
                        string message = "Dear " + HttpUtility.HtmlEncode(prs.first_name + " " + prs.last_name) + ",<br/><br/>"
                            + "The SPIF '" + HttpUtility.HtmlEncode(spif.title) + "' (" + spif.start_date.ToString("yyyy-MM-dd") + " - " + spif.end_date.ToString("yyyy-MM-dd") + ") awaits your approval.<br/>"
                            + HttpUtility.HtmlEncode(spif.description) + "<br/><br/>"
                            + "<a href=\"" + HttpUtility.HtmlAttributeEncode(mailSetts.approvalUrl + "/" + target.Item2 + "/true") + "\">Approve</a> &nbsp; "
                            + "<a href=\"" + HttpUtility.HtmlAttributeEncode(mailSetts.approvalUrl + "/" + target.Item2 + "/false") + "\">Reject</a>";
                        // The non-short-circuit &= still mails every remaining approver after a
                        // failure, but the result stays false once any send returns false.
                        sent &= SendTemplatedMail(prs.email, subject, message, null, prs.preferred_lang);
                    }
                }
                // An empty target list sends nothing and returns true.
                return sent;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:OldMessenger:SendSPIFApprovalMails", "SpifID: " + spif_id);
                return false;
            }
        }
    }
}
