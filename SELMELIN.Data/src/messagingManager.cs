/*
 * Backs a mailbox, a role organisation chart, supplier invitations and group conversations with
 * Entity Framework tables, all through the one context passed to the constructor. A mailbox
 * message is stored once in messaging_message. Each copy a person sees is a messaging_recipient
 * row whose folder_id places it: 1 Inbox, 2 Archive, 3 Sent and 4 Drafts, as DeleteMessage maps
 * them. Moving, flagging and deleting act on these rows, and saveMessage is the only code here
 * that creates message rows: saveDraft calls it for folder 4, while SendMessage calls it for
 * folders 1 and 3 in turn and then clears folder 4. Conversation unread state compares message ids
 * against a last seen id, which is either stored per person in conv_viewstate or supplied by the
 * mobile caller. Most public methods catch their own exceptions, log them through ErrorHandler and
 * return null, false, 0 or -1, so callers must check results rather than expect exceptions.
 */
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Mobile.Objects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq; 
using System.Web.UI;

namespace SELMELIN.Data
{
    public partial class messagingManager
    {
        /// <summary>
        /// Shared by every query and save in this class. The caller owns its lifetime, and changes
        /// tracked on it are written by whichever method next calls SaveChanges.
        /// </summary>
        private ApplicationDbContext db { get; set; }
        /// <summary>
        /// Receives the same context as this class, and resolves usernames to person ids for most
        /// username-based methods below.
        /// </summary>
        private PersonManager ProfileManager { get; set; }


        public messagingManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            ProfileManager = new PersonManager(db); 
        }

        /// <summary>
        /// Drafts are messages the user wrote, so they are read through the sender-side lookup with
        /// folder 4 rather than through the user's own recipient rows.
        /// </summary>
        public List<message> GetDrafts(string Username)
        {
            try
            {
                var List = new List<message>();

                return GetSentMessagesByPerson(Username, "4");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetDrafts", Username);
                return null;
            }
        }

        /// <summary>
        /// Inbox is read through the recipient-side lookup: the user's rows in messaging_recipient
        /// with folder 1.
        /// </summary>
        public List<message> GetInbox(string Username)
        {
            try
            {
                var List = new List<message>();
                return GetMessagesByPerson(Username, "1");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetInbox", Username);
                return null;
            }
        }
        /// <summary>
        /// Archive uses the same recipient-side lookup with folder 2, so it shows rows carrying the
        /// user's person id, including rows moved there by FlagArchive and DeleteSent.
        /// </summary>
        public List<message> GetArchives(string Username)
        {
            try
            {
                var List = new List<message>();
                return GetMessagesByPerson(Username, "2");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetDrafts", Username);
                return null;
            }
        } 

        /// <summary>
        /// Sent uses the sender-side lookup with folder 3: the user's own messages that still have
        /// at least one folder-3 recipient row.
        /// </summary>
        public List<message> GetSent(string Username)
        {
            try
            {
                var List = new List<message>();
                return GetSentMessagesByPerson(Username, "3");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetDrafts", Username);
                return null;
            }
        } 

        /// <summary>
        /// Turns a comma-separated list of person ids into name and email entries, in input order.
        /// Each piece goes through Convert.ToInt32, so an empty piece such as the trailing one in
        /// "3,7," throws. A failure for any single id makes the whole call log and return null
        /// rather than a partial list.
        /// </summary>
        public List<ProfileEmails> Getrecipients(string username, string ids)
        {
            try
            {
                List<ProfileEmails> items = new List<ProfileEmails>();
                foreach (var item in ids.Split(','))
                {
                    var prs = ProfileManager.getPersonByUserID(Convert.ToInt32(item));
                    ProfileEmails profemail = new ProfileEmails();
                    // The person's username serves as the email address of the entry.
                    profemail.email = prs.username;
                    profemail.name = prs.first_name + " " + prs.last_name;
                    profemail.person_id = prs.person_id.ToString();
                    items.Add(profemail);

                }
                return items;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:Getrecipients", username + " ids:" + ids);
                return null;
            }
        }

        /// <summary>
        /// Resolves the username to a person id and delegates to the integer overload. The folder
        /// stays a string and is parsed there.
        /// </summary>
        public List<message> GetMessagesByPerson(string Username, string folder)
        {
            try
            {
                int person_id = ProfileManager.GetIDfromUsername(Username);
                return GetMessagesByPerson(person_id, folder);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetSenderMessagesByPerson", Username);
                return null;
            }
        }

        /// <summary>
        /// Same resolution as the recipient-side overload above, but delegates to the sender-side
        /// lookup.
        /// </summary>
        public List<message> GetSentMessagesByPerson(string Username, string folder)
        {
            try
            {
                int person_id = ProfileManager.GetIDfromUsername(Username);
                return GetSentMessagesByPerson(person_id, folder);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetSenderMessagesByPerson", Username);
                return null;
            }
        }

        /// <summary>
        /// Recipient-side lookup: takes the person's messaging_recipient rows in the folder, newest
        /// message id first, then loads each message with its own query. A row whose message no
        /// longer exists is skipped, so the result can be shorter than the number of rows. A
        /// non-numeric folder string makes int.Parse throw, and the method then returns null.
        /// </summary>
        public List<message> GetMessagesByPerson(int person_id, string folder)
        {
            try
            {
                int folder_id = int.Parse(folder);
                List<message> List = new List<message>();
                // The rows are materialised before the loop, so each iteration can issue its own
                // query against the same context.
                var recpresult = db.messaging_recipient.Where(c => c.person_id == person_id && c.folder_id == folder_id).OrderByDescending(c => c.message_id).ToList();
                foreach (var recp in recpresult)
                {
                    messaging_message mmessage = db.messaging_message.Where(c => c.message_id == recp.message_id).FirstOrDefault();
                    if (mmessage != null)
                    {
                        // The read flag comes from this person's own row, so each recipient sees
                        // their own read state.
                        List.Add(ToMessage(mmessage, recp.person_id, recp.read, folder));
                    }
                }
                return List;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetMessagesByPerson", "person_id:" + person_id + " folder:" + folder);
                return null;
            }
        }

        /// <summary>
        /// Sender-side lookup: takes every message written by the person, newest first, and keeps
        /// those with at least one recipient row in the folder. One list entry is produced per
        /// message, not per recipient, even when several recipients share the folder.
        /// </summary>
        public List<message> GetSentMessagesByPerson(int person_id, string folder)
        {
            try
            {
                int folder_id = int.Parse(folder);
                List<message> List = new List<message>();
                var msgresult = db.messaging_message.Where(c => c.person_id == person_id).OrderByDescending(c => c.message_id).ToList();
                foreach (var mmessage in msgresult)
                {
                    // Ordering by recipient_order puts first the recipient that saveMessage stored
                    // first, and that recipient becomes the one displayed.
                    var recpresult = db.messaging_recipient.Where(c => c.message_id == mmessage.message_id && c.folder_id == folder_id).OrderBy(c => c.recipient_order).ToList();
                    if (recpresult.Count() > 0)
                    {
                        // The read value is the minimum over all rows in the folder, so it shows 1
                        // only when every recipient has read. For example, rows with read 1, 0 and
                        // 1 give 0.
                        List.Add(ToMessage(mmessage, recpresult[0].person_id, recpresult.Min(c => c.read), folder));
                    }
                }
                return List;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetSentMessagesByPerson", "person_id:" + person_id + " folder:" + folder);
                return null;
            }
        }

        //builds the mailbox message with the names of its sender and of all its recipients
        private message ToMessage(messaging_message mmessage, int recipient_id, int read, string folder)
        {
            // Sender and displayed recipient may both be missing. Each missing one yields empty
            // strings below instead of an exception.
            person sender = db.person.Where(p => p.person_id == mmessage.person_id).FirstOrDefault();
            person recipient = db.person.Where(p => p.person_id == recipient_id).FirstOrDefault();
            List<string> names = new List<string>();
            // The stored recipients field is a comma list of person ids. A null field counts as
            // empty and empty pieces are dropped, so "5,,9" yields ids 5 and 9. Ids with no person
            // row are skipped, so allrecipientsname can list fewer names than allrecipients_id
            // holds ids. A non-numeric piece throws, and there is no try here, so the caller's
            // catch handles it.
            foreach (var id in (mmessage.recipients ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int recpid = Convert.ToInt32(id);
                person prs = db.person.Where(p => p.person_id == recpid).FirstOrDefault();
                if (prs != null)
                {
                    names.Add(prs.first_name + " " + prs.last_name);
                }
            }
            message msg = new message();
            msg.message_id = mmessage.message_id.ToString();
            msg.subject = mmessage.subject;
            msg.messagecontent = mmessage.message;
            msg.sender = sender != null ? sender.username : "";
            msg.sendername = sender != null ? sender.first_name + " " + sender.last_name : "";
            msg.senderid = mmessage.person_id.ToString();
            msg.recipient = recipient != null ? recipient.username : "";
            msg.recipientname = recipient != null ? recipient.first_name + " " + recipient.last_name : "";
            msg.messagedate = mmessage.last_date.ToShortDateString();
            // Hours and minutes are joined without padding, so 9 hours 5 minutes becomes "9:5".
            msg.messagetime = mmessage.last_time.Hours + ":" + mmessage.last_time.Minutes;
            msg.read = read.ToString();
            msg.folder = folder;
            msg.allrecipientsname = string.Join(",", names);
            msg.allrecipients_id = mmessage.recipients;
            return msg;
        }

        /// <summary>
        /// Creates or updates a message owned by person_id, then rewrites its recipient rows in one
        /// folder. msg.message_id must parse as an integer, and a value matching no message of this
        /// owner, such as "0", creates a new message. The returned msg is the same object with its
        /// id, date and time replaced by the stored values. Later calls rely on that id to reach
        /// the same message.
        /// </summary>
        public message saveMessage(message msg, List<ProfileEmails> recipients, int person_id, int folder)
        {
            try
            {
                messaging_message mmessage = null;
                string receipstr = "";
                // Builds the comma list of recipient person ids stored on the message. For
                // example, ids 5 and 9 give "5,9,", and cutting the trailing comma below leaves
                // "5,9". An empty recipient list leaves an empty string.
                foreach (var item in recipients)
                {
                    messaging_recipient recp = new messaging_recipient();
                    receipstr = receipstr + item.person_id + ",";
                }
                if (receipstr.Trim().Length > 0)
                {
                    receipstr = receipstr.Substring(0, receipstr.Length - 1);
                }
                int tmpmsgid = int.Parse(msg.message_id);
                // The lookup matches both id and owner, so an id belonging to another person's
                // message counts as not found and a new message is created instead.
                mmessage = db.messaging_message.Where(c => c.person_id == person_id && c.message_id == tmpmsgid).FirstOrDefault();

                if (mmessage == null)
                {
                    mmessage = new messaging_message();
                    mmessage.person_id = person_id;
                    mmessage.subject = msg.subject;
                    mmessage.message = msg.messagecontent;
                    mmessage.create_date = DateTime.Now;
                    mmessage.create_time = DateTime.Now.TimeOfDay;
                    mmessage.last_date = DateTime.Now; ;
                    mmessage.last_time = DateTime.Now.TimeOfDay;
                    mmessage.delivered = 0;
                    mmessage.message_type = 1;
                    mmessage.recipients = receipstr;
                    db.messaging_message.Add(mmessage);
                }
                else
                {
                    // An existing message gets only a new subject, body and last date and time.
                    // Its recipients field and creation stamps keep their first values.
                    mmessage.subject = msg.subject;
                    mmessage.message = msg.messagecontent;
                    mmessage.last_time = DateTime.Now.TimeOfDay;
                    mmessage.last_date = DateTime.Now;
                }
                // This save gives a new message its database key. The following lines copy that
                // key back into msg before any recipient row references it.
                db.SaveChanges();
                msg.message_id = mmessage.message_id.ToString();
                msg.messagedate = mmessage.last_date.ToShortDateString();
                msg.messagetime = mmessage.last_time.Hours + ":" + mmessage.last_time.Minutes;

                tmpmsgid = int.Parse(msg.message_id);
                //delete the old recipients in this folder
                var recpresult = db.messaging_recipient.Where(c => c.message_id == tmpmsgid && c.folder_id == folder);
                // Only this folder's rows are removed. Calling with folder 1 and then folder 3 for
                // the same message therefore leaves both sets in place.
                foreach (var delit in recpresult)
                {
                    db.messaging_recipient.Remove(delit);
                }
                db.SaveChanges();
                // recipient_order counts from 1 in the order of the recipients list.
                // GetSentMessagesByPerson uses it to pick the first recipient.
                int iter = 0;
                foreach (var item in recipients)
                {
                    iter++;
                    messaging_recipient recp = new messaging_recipient();
                    recp.person_id = Convert.ToInt32(item.person_id);
                    recp.folder_id = folder;
                    recp.message_id = Convert.ToInt32(msg.message_id);
                    // Each save resets read to 0 for every recipient row in this folder, including
                    // rows for recipients who were already listed before.
                    recp.read = 0;
                    recp.create_date = DateTime.Now;
                    recp.create_time = DateTime.Now.TimeOfDay;
                    recp.recipient_order = iter;
                    recp.placement = "";
                    db.messaging_recipient.Add(recp);
                }
                db.SaveChanges();
                return msg;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:saveMessage", " person_id:" + person_id + " folder:" + folder);
                return null;
            }
        }

        /// <summary>
        /// Saves into folder 4 for the sender resolved from the username. Calling again with the
        /// returned msg updates the same draft, because its message_id now holds the stored id.
        /// </summary>
        public message saveDraft(message msg, List<ProfileEmails> recipients, string username)
        {
            try
            {
                int person_id = ProfileManager.GetIDfromUsername(username);
                msg = saveMessage(msg, recipients, person_id, 4);
                return msg;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:saveDraft", username);
                return null;
            }
        }

        /// <summary>
        /// Sending writes the message twice through saveMessage: first the recipients' folder-1
        /// rows, then folder-3 rows for the same persons. The first call returns msg with the
        /// stored id, so the second call finds the existing message rather than creating another.
        /// </summary>
        public message SendMessage(message msg, List<ProfileEmails> recipients, string username)
        {
            try
            {
                int person_id = ProfileManager.GetIDfromUsername(username);
                msg = saveMessage(msg, recipients, person_id, 1);
                msg = saveMessage(msg, recipients, person_id, 3);
                //delete the draft message here
                int tmpmsgid = int.Parse(msg.message_id);
                // Removes every folder-4 row of the message, which takes it out of the sender's
                // Drafts view, since that view needs at least one such row. If either save
                // returned null, the next dereference throws, and the method logs and returns
                // null.
                var msgrec = db.messaging_recipient.Where(c => c.message_id == tmpmsgid && c.folder_id == 4);
                foreach (var item in msgrec)
                {
                    db.messaging_recipient.Remove(item);
                }
                db.SaveChanges();
                return msg;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:SendMessage", username);
                return null;
            }
        }

        /// <summary>
        /// Marks the caller's row for the message as read in Inbox or Archive. Because | binds
        /// tighter than &amp;&amp; in C#, the filter reads as: message id matches, and folder is 1
        /// or 2, and person matches. True is returned whether or not a row was found.
        /// </summary>
        public bool FlagRead(int id, string username)
        {
            try
            {
                int prs_id = ProfileManager.GetIDfromUsername(username);
                messaging_recipient messg = db.messaging_recipient.Where(c => c.message_id == id && c.folder_id == 1 | c.folder_id == 2 && c.person_id == prs_id).FirstOrDefault();
                if (messg != null)
                {
                    messg.read = 1;
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:FlagRead", username);
                return false;
            }
        }

        /// <summary>
        /// Moves the caller's Inbox or Archive row for the message into Archive. It adds a copy
        /// with folder 2 and removes the original in the same SaveChanges. The copy keeps creation
        /// stamps, read state, placement and recipient_order.
        /// </summary>
        public bool FlagArchive(int id, string username)
        {
            try
            {
                int prs_id = ProfileManager.GetIDfromUsername(username);
                // The | operator binds tighter than &&, so this matches folder 1 or 2 for this
                // person. A row already in Archive is replaced by an identical folder-2 copy.
                messaging_recipient messg = db.messaging_recipient.Where(c => c.message_id == id && c.folder_id == 1 | c.folder_id == 2 && c.person_id == prs_id).FirstOrDefault();
                if (messg != null)
                {
                    messaging_recipient msgrec = new messaging_recipient();
                    msgrec.create_date = messg.create_date;
                    msgrec.create_time = messg.create_time;
                    msgrec.folder_id = 2;
                    msgrec.message_id = messg.message_id;
                    msgrec.person_id = messg.person_id;
                    msgrec.placement = messg.placement;
                    msgrec.read = messg.read;
                    msgrec.recipient_order = messg.recipient_order;
                    db.messaging_recipient.Add(msgrec);
                    db.messaging_recipient.Remove(messg);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:FlagRead", username);
                return false;
            }
        }
        /// <summary>
        /// Reverse of FlagArchive: the matched Inbox or Archive row is replaced by a folder-1 copy
        /// carrying the same fields, with the same precedence reading of the filter.
        /// </summary>
        public bool FlagInbox(int id, string username)
        {
            try
            {
                int prs_id = ProfileManager.GetIDfromUsername(username);
                var messg = db.messaging_recipient.Where(c => c.message_id == id && c.folder_id == 1 | c.folder_id == 2 && c.person_id == prs_id).FirstOrDefault();
                if (messg != null)
                {
                    var msgrec = new messaging_recipient();
                    msgrec.create_date = messg.create_date;
                    msgrec.create_time = messg.create_time;
                    msgrec.folder_id = 1;
                    msgrec.message_id = messg.message_id;
                    msgrec.person_id = messg.person_id;
                    msgrec.placement = messg.placement;
                    msgrec.read = messg.read;
                    msgrec.recipient_order = messg.recipient_order;
                    db.messaging_recipient.Add(msgrec);
                    db.messaging_recipient.Remove(messg);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:FlagInbox", username);
                return false;
            }
        }

        /// <summary>
        /// Moves a folder-3 or folder-4 row for the message into folder 2, using the same
        /// copy-and-remove step as FlagArchive. Rows match on the person_id stored on them, which
        /// saveMessage sets to each recipient's id.
        /// </summary>
        public bool DeleteSent(string msg, string username)
        {
            try
            {
                int prs_id = ProfileManager.GetIDfromUsername(username);
                int tmpmsgid = int.Parse(msg);
                // Parsed as: message id matches, and folder is 3 or 4, and person matches, since |
                // binds tighter than &&.
                var messg = db.messaging_recipient.Where(c => c.message_id == (tmpmsgid) && c.folder_id == 3 | c.folder_id == 4 && c.person_id == prs_id).FirstOrDefault();
                if (messg != null)
                {
                    var msgrec = new messaging_recipient();
                    msgrec.create_date = messg.create_date;
                    msgrec.create_time = messg.create_time;
                    msgrec.folder_id = 2;
                    msgrec.message_id = messg.message_id;
                    msgrec.person_id = messg.person_id;
                    msgrec.placement = messg.placement;
                    msgrec.read = messg.read;
                    msgrec.recipient_order = messg.recipient_order;
                    db.messaging_recipient.Add(msgrec);
                    db.messaging_recipient.Remove(messg);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:DeleteSent", username + " message:" + msg);
                return false;
            }
        }

        /// <summary>
        /// Removes one of the caller's recipient rows for the message in the named folder. The
        /// message row itself stays, so other people's rows for it are unaffected.
        /// </summary>
        public bool DeleteMessage(string msg, string folder, string username)
        {
            try
            {
                int prs_id = ProfileManager.GetIDfromUsername(username);
                // Folder names are mapped to their ids and any other text is left as is. A numeric
                // string such as "3" is used directly, while anything else makes int.Parse throw
                // and the method return false.
                switch (folder)
                {
                    case "Inbox": folder = "1"; break;
                    case "Archive": folder = "2"; break;
                    case "Sent": folder = "3"; break;
                    case "Drafts": folder = "4"; break;
                }
                int tmpmsgid = int.Parse(msg);
                int tmpfolderid = int.Parse(folder);
                var messg = db.messaging_recipient.Where(c => c.message_id == tmpmsgid && c.folder_id == tmpfolderid && c.person_id == prs_id).FirstOrDefault();
                if (messg != null)
                {
                    db.messaging_recipient.Remove(messg);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:DeleteMessage", username + " message:" + msg);
                return false;
            }
        }
        /// <summary>
        /// Deletes a message outright: first a recipient row for it, then the message row.
        /// FirstOrDefault picks one recipient row, so with several recipients a single call removes
        /// only one of them.
        /// </summary>
        public bool DeleteMessage(int message_id)
        {
            try
            {
                var messg = db.messaging_recipient.Where(c => c.message_id == message_id).FirstOrDefault();
                if (messg != null)
                {
                    db.messaging_recipient.Remove(messg);
                    db.SaveChanges();
                }

                // The message row's removal is saved separately from the recipient step, so a
                // failure here leaves the recipient removal already stored.
                var msg = db.messaging_message.Where(c => c.message_id == message_id).FirstOrDefault();
                if (msg != null)
                {
                    db.messaging_message.Remove(msg);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:DeleteMessage", " message:" + message_id.ToString());
                return false;
            }
        }

        //save the supplier registration invitation to the database for later communication on the supllier registration process
        public bool SaveSupplierInvitation(Invitation suppInv, LoginInfo loginUser, List<string> emails, List<string> urlcodes, List<bool> successes)
        {
            try
            {
                // The invitation row is saved on its own first, so its generated invitation_id
                // exists before the recipient rows reference it.
                var compinv = new registration_invitation();
                compinv.create_date = DateTime.Now;
                compinv.create_time = DateTime.Now.TimeOfDay;
                compinv.message = suppInv.message;
                compinv.sender_company_id = loginUser.company;
                compinv.sender_person_id = loginUser.person_id;
                db.registration_invitation.Add(compinv);
                db.SaveChanges();
                // emails, urlcodes and successes are parallel lists read at the same index. If
                // urlcodes or successes is shorter than emails, indexing throws; the method then
                // logs and returns false, with the invitation row already saved.
                for (int i = 0; i < emails.Count(); i++)
                {
                    var suppinvrec = new registration_invitation_recipients();
                    suppinvrec.invitation_id = compinv.invitation_id;
                    suppinvrec.recipient_email = emails[i];
                    suppinvrec.urlcode = urlcodes[i];
                    suppinvrec.success = successes[i];
                    db.registration_invitation_recipients.Add(suppinvrec);
                }
                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:SaveSupplierInvitation", loginUser.username);
                return false;
            }
        }

        /// <summary>
        /// Returns the recipient emails of all invitations this person sent, one entry per
        /// recipient row, so an address invited twice appears twice. The invitation ids are fetched
        /// first and then used in Contains, which Entity Framework turns into an IN list.
        /// </summary>
        public string[] GetInvitedSuppliersMailAddresses(LoginInfo loginUser)
        {
            try
            {
                List<int> invitations = db.registration_invitation.Where(r => r.sender_person_id == loginUser.person_id).Select(r => r.invitation_id).ToList();
                return db.registration_invitation_recipients.Where(r => invitations.Contains(r.invitation_id)).Select(r => r.recipient_email).ToArray();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetInvitedSuppliers", loginUser.username);
                return null;
            }
        }


        public int GetPending_Count(int person_id, int company_id)
        {
            try
            {
                // Counts unread Inbox entries by building the full folder-1 list and keeping those
                // whose read string is "0". If the list call returns null after its own error,
                // Where throws; that is caught here and gives 0.
                return GetMessagesByPerson(person_id, "1").Where(m => m.read == "0").Count();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:messagingManager:GetPending_Count", person_id.ToString());
                return 0;
            }
        }

        public int GetInbox_Count(int person_id, int company_id)
        {
            try
            {
                // Counts Inbox entries by running the full list query, including one message query
                // per row, and then counting the result.
                return GetMessagesByPerson(person_id, "1").Count();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:messagingManager:GetInbox_Count", person_id.ToString());
                return 0;
            }

        }

        public int GetArchive_Count(int person_id, int company_id)
        {

            try
            {
                // Count of entries in the recipient-side Archive list, built the same way as the
                // Inbox count.
                return GetMessagesByPerson(person_id, "2").Count();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:messagingManager:GetArchive_Count", person_id.ToString());
                return 0;
            }

        }

        public int GetSent_Count(int person_id, int company_id)
        {

            try
            {
                // Counts messages, not recipient rows: a sent message to three people counts once.
                return GetSentMessagesByPerson(person_id, "3").Count();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:messagingManager:GetSent_Count", person_id.ToString());
                return 0;
            }


        }

        public int GetDrafts_Count(int person_id, int company_id)
        {


            try
            {
                // Count of the user's messages that still have a folder-4 row, taken from the
                // sender-side lookup.
                return GetSentMessagesByPerson(person_id, "4").Count();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:messagingManager:GetDrafts_Count", person_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Sets read on the first recipient row for the message, whatever its person or folder.
        /// Returns false when the message has no recipient rows.
        /// </summary>
        public bool MarkMessageAsRead(int message_id)
        {
            try
            {
                var rec = db.messaging_recipient.Where(c => c.message_id == message_id).FirstOrDefault();
                if (rec == null)
                {
                    return false;
                }
                else
                {
                    rec.read = 1;
                    db.SaveChanges();
                }
                return true;
            }

            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:messagingManager:MarkMessageAsRead", string.Format("message_id:{0}", message_id));
                return false;
            }
        }

        /// <summary>
        /// Adds or updates each role in input order and returns the results in the same order. A
        /// role that fails inside its own add or update comes back as null in that position, and
        /// the rest are still processed.
        /// </summary>
        public List<messaging_roles> AddUpdateMessagesRoles(List<messaging_roles> items, LoginInfo LoginUser)
        {
            try
            {
                List<messaging_roles> itmes = new List<messaging_roles>();
                foreach (var item in items)
                {
                    var itm = AddUpdateMessagesRole(item, LoginUser);
                    itmes.Add(itm);
                }
                return itmes;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:AddUpdateMessagesRoles", LoginUser.person_id.ToString());
                return null;
            }
        }

        public messaging_roles AddUpdateMessagesRole(messaging_roles msgRole, LoginInfo LoginUser)
        {
            try
            {
                // A role_id of 0 marks a new role; any other value updates the existing role with
                // that id.
                if (msgRole.role_id == 0)
                {
                    msgRole = AddMessagesRole(msgRole, LoginUser);
                }
                else
                {
                    msgRole = updateMessagesRole(msgRole, LoginUser);
                }
                return msgRole;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:AddUpdateMessagesRole", msgRole.role_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Copies only the editable fields from msgRole, so any id it carries is ignored and the
        /// database assigns a new one. The company comes from the logged-in user. Creation and
        /// last-update stamps are both set to now, by the same user.
        /// </summary>
        public messaging_roles AddMessagesRole(messaging_roles msgRole, LoginInfo LoginUser)
        {
            try
            {
                messaging_roles item = new messaging_roles();
                item.code = msgRole.code;
                item.description = msgRole.description;
                item.comments = msgRole.comments;
                item.company_id = LoginUser.company;
                item.active = msgRole.active;
                item.create_user = LoginUser.person_id;
                item.create_date = DateTime.Now;
                item.create_time = DateTime.Now.TimeOfDay;
                item.last_user = LoginUser.person_id;
                item.last_update = DateTime.Now;
                item.last_time = DateTime.Now.TimeOfDay;
                db.messaging_roles.Add(item);
                db.SaveChanges();
                return item;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:AddMessagesRole", LoginUser.username);
                return null;
            }
        }

        /// <summary>
        /// Loads the role by id and overwrites its fields, moving it to the logged-in user's
        /// company. When no role has that id, the null item throws on the first assignment, and the
        /// method logs and returns null. Creation stamps are left untouched.
        /// </summary>
        public messaging_roles updateMessagesRole(messaging_roles msgRole, LoginInfo LoginUser)
        {
            try
            {

                messaging_roles item = db.messaging_roles.Where(o => o.role_id == msgRole.role_id).FirstOrDefault(); ;
                item.code = msgRole.code;
                item.description = msgRole.description;
                item.comments = msgRole.comments;
                item.company_id = LoginUser.company;
                item.active = msgRole.active;
                item.last_user = LoginUser.person_id;
                item.last_update = DateTime.Now;
                item.last_time = DateTime.Now.TimeOfDay;
                db.SaveChanges();
                return item;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:updateMessagesRole", msgRole.role_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns -1 when the role is placed in the chart, 1 after deleting it or when no such
        /// role exists, and 0 on error. Deletion also removes the role's person assignments in the
        /// logged-in user's company, all in one SaveChanges.
        /// </summary>
        public int deleteMessagesRole(messaging_roles msgRole, LoginInfo loginUser)
        {
            try
            {
                messaging_roles itemToDelete = itemToDelete = db.messaging_roles.Where(o => o.role_id == msgRole.role_id).FirstOrDefault();
                messaging_roles_chart chartitem = null;

                if (itemToDelete != null)
                {
                    // Any chart row referencing the role blocks deletion, whatever company that
                    // chart row belongs to.
                    chartitem = db.messaging_roles_chart.Where(c => c.role_id == itemToDelete.role_id).FirstOrDefault();
                }

                if (chartitem != null)
                {
                    return -1; // can not delete in use
                }

                if (itemToDelete != null)
                {
                    db.messaging_roles.Remove(itemToDelete);
                    var companyroles = db.messaging_roles_people.Where(p => p.role_id == itemToDelete.role_id && p.company_id == loginUser.company).ToList();
                    for (int i = 0; i < companyroles.Count(); i++)
                    {
                        db.messaging_roles_people.Remove(companyroles[i]);
                    }
                    db.SaveChanges();
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:deleteMessagesRole", msgRole.role_id.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Adds the person to the role in the logged-in user's company when that assignment does
        /// not exist yet. An existing assignment is left as is, and true is returned in both cases.
        /// </summary>
        public Boolean AddUpdateMessagesRolePerson(int ID, person person, LoginInfo Loggeduser)
        {
            try
            {
                if (db.messaging_roles_people.Where(o => o.company_id == Loggeduser.company && o.role_id == ID && o.person_id == person.person_id).Count() == 0)
                {
                    ID = AddNewMessagesRolePerson(person, ID, Loggeduser);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:AddUpdateMessagesRolePerson", ID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Inserts the role assignment and returns its role_id, or logs a failure and returns -1.
        /// </summary>
        public int AddNewMessagesRolePerson(person person, int role_id, LoginInfo Loggeduser)
        {
            try
            {
                messaging_roles_people item = new messaging_roles_people();
                item.company_id = Loggeduser.company;
                item.role_id = role_id;
                item.person_id = person.person_id;
                db.messaging_roles_people.Add(item);
                db.SaveChanges();
                return item.role_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:AddNewMessagesRolePerson", Loggeduser.username);
                return -1;
            }
        }

        /// <summary>
        /// Removes one matching assignment if present. A missing assignment still returns true.
        /// </summary>
        public Boolean DeleteMessagesRolePerson(int ID, int company_ID, person person)
        {
            try
            {
                messaging_roles_people item = db.messaging_roles_people.Where(o => o.role_id == ID && o.person_id == person.person_id && o.company_id == company_ID).FirstOrDefault();
                if (item != null)
                {
                    db.messaging_roles_people.Remove(item);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:DeleteMessagesRolePerson", ID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Replaces the company's whole chart inside a transaction: all its chart rows are deleted
        /// and saved, then the tree is written back node by node. updateNodes rethrows, so an error
        /// skips Commit, and disposing the uncommitted transaction rolls back the deletions as
        /// well.
        /// </summary>
        public Boolean UpdateChartRoles(ChartTitlesNode node, LoginInfo LoginUser)
        {
            try
            {
                using (var tx = db.Database.BeginTransaction())
                {
                    var items = db.messaging_roles_chart.Where(x => x.company_id == LoginUser.company);
                    db.messaging_roles_chart.RemoveRange(items);
                    db.SaveChanges();
                    // After the deletion the company has no chart rows left, so each node is
                    // normally added anew. A role appearing twice in the tree is added on its
                    // first visit and updated on its second.
                    updateNodes(node, LoginUser);
                    tx.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:UpdateChartRoles", LoginUser.username);
                return false;
            }
        }

        /// <summary>
        /// Walks the tree depth first from ParentNode's children, saving after each node; the root
        /// itself is not stored. Each node is found by company and role id, and its parent's role
        /// id is kept in parent_id.
        /// </summary>
        public void updateNodes(ChartTitlesNode ParentNode, LoginInfo LoginUser)
        {
            try
            {
                foreach (var item in ParentNode.children)
                {
                    messaging_roles_chart chartitems = db.messaging_roles_chart.Where(o => o.company_id == LoginUser.company && o.role_id == item.id).FirstOrDefault();
                    if (chartitems == null)
                    {
                        AddChartRole(item, LoginUser);
                    }
                    else
                    {
                        chartitems.max_day = item.max_day;
                        chartitems.max_month = item.max_month;
                        chartitems.max_year = item.max_year;
                        chartitems.parent_id = item.parent;
                        chartitems.canoveride = item.canoveride;
                        chartitems.cantransactover = item.cantransactover;
                        chartitems.mustapproved = item.mustapproved;
                        chartitems.final_approval_notification = item.final_approval_notification;
                        chartitems.simple_approval = item.simple_approval;
                        chartitems.preview_only = item.preview_only;
                        // last_update stores the date as a short date string formatted in the
                        // current culture. chart_id is set to 0 on this write and on each insert.
                        chartitems.last_update = System.DateTime.Now.ToShortDateString();
                        chartitems.last_user = LoginUser.username;
                        chartitems.chart_id = 0;
                    }
                    db.SaveChanges();
                    if (item.children.Count() > 0)
                    {
                        updateNodes(item, LoginUser);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged at each recursion level it passes through, then rethrown so
                // that UpdateChartRoles can roll back.
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:updateNodes", ParentNode.id.ToString());
                throw;
            }
        }


        /// <summary>
        /// Inserts one chart row for the node in the logged-in user's company and saves it at once.
        /// Errors are logged and reported as false.
        /// </summary>
        public Boolean AddChartRole(ChartTitlesNode node, LoginInfo LoginUser)
        {
            try
            {
                messaging_roles_chart chart = new messaging_roles_chart();
                chart.company_id = LoginUser.company;
                chart.parent_id = node.parent;
                chart.canoveride = node.canoveride;
                chart.mustapproved = node.mustapproved;
                chart.cantransactover = node.cantransactover;
                chart.final_approval_notification = node.final_approval_notification;
                chart.simple_approval = node.simple_approval;
                chart.preview_only = node.preview_only;
                chart.max_day = node.max_day;
                chart.max_month = node.max_month;
                chart.max_year = node.max_year;
                chart.role_id = node.id;
                chart.chart_id = 0;
                chart.last_update = System.DateTime.Now.ToShortDateString();
                chart.last_user = LoginUser.username;
                db.messaging_roles_chart.Add(chart);
                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:AddChartRole", LoginUser.username);
                return false;
            }
        }

        /// <summary>
        /// Builds the company chart as a tree under a synthetic root whose id is 0 and whose title
        /// is the company description. Only chart rows whose role exists in the same company are
        /// included. Each node carries the role's code, description and active flag.
        /// </summary>
        public ChartTitlesNode CompanyChartRoles(string query, LoginInfo LoginUser, PagingQuery Paging)
        {
            int CompanyID = LoginUser.company;
            try
            {
                // Joining on company and then filtering on role id makes the pair act as a
                // two-column join.
                var result = from o in db.messaging_roles_chart
                             join t in db.messaging_roles on o.company_id equals t.company_id
                             where o.role_id == t.role_id && CompanyID == o.company_id
                             select new
                             {
                                 code = t.code,
                                 title = t.description,
                                 active = t.active,
                                 parent = o.parent_id,
                                 id = o.role_id,
                                 canoveride = o.canoveride,
                                 max_day = o.max_day,
                                 max_year = o.max_year,
                                 max_month = o.max_month,
                                 mustapproved = o.mustapproved,
                                 cantransactover = o.cantransactover,
                                 final_approval_notification = o.final_approval_notification,
                                 simple_approval = o.simple_approval,
                                 preview_only = o.preview_only
                             };


                // The anonymous rows are materialised and copied into ChartTitlesNode objects, and
                // those same objects become the tree nodes in GetNodes.
                var List = result.ToList().Select(x => new ChartTitlesNode() { code = x.code, title = x.title, active = x.active, parent = x.parent, id = x.id, canoveride = x.canoveride, max_day = x.max_day, max_year = x.max_year, max_month = x.max_month, mustapproved = x.mustapproved, cantransactover = x.cantransactover, final_approval_notification = x.final_approval_notification, simple_approval = x.simple_approval, preview_only = x.preview_only }).ToList();
                ChartTitlesNode ParentNode = null;
                if (List != null)
                {
                    ParentNode = new ChartTitlesNode();
                    ParentNode.id = 0;
                    ParentNode.parent = 0;
                    ParentNode.code = "";
                    ParentNode.title = LoginUser.companydescription;
                    ParentNode.active = true;
                    // Top-level chart rows are those whose parent_id is 0, matching the root id.
                    ParentNode = GetNodes(ParentNode, List);
                }
                return ParentNode;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:CompanyChartRoles", CompanyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Attaches to ParentNode each item whose parent equals its id, recursing into each one so
        /// the flat list becomes a tree. For example, items 5 (parent 0) and 7 (parent 5) give
        /// root, then 5, then 7. Items whose parent chain never reaches the starting id are left
        /// out. Parent links must not loop, since a loop recurses without end. Each call scans the
        /// whole list, so the work grows with the square of the item count.
        /// </summary>
        public ChartTitlesNode GetNodes(ChartTitlesNode ParentNode, List<ChartTitlesNode> Query)
        {
            try
            {
                foreach (var item in Query)
                {
                    if (item.parent == ParentNode.id)
                    {
                        ChartTitlesNode chartnode = new ChartTitlesNode();
                        // The recursion returns the item itself, so children are added onto the
                        // instances in Query, and the node created on the line above is replaced.
                        chartnode = GetNodes(item, Query);
                        ParentNode.children.Add(chartnode);
                    }
                }
                return ParentNode;
            }
            catch (Exception ex)
            {
                // On error this level returns null, and the caller then adds that null as a child.
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:GetNodes", ParentNode.id.ToString());
                ParentNode = null;
                return ParentNode;
            }
        }

        /// <summary>
        /// Pages the company's active roles that have no chart row yet, ordered by code. The
        /// returned approvals_count is the number of pages, not of roles, and pageIndex counts from
        /// 1.
        /// </summary>
        public object SearchUnusedMessagesRolesPaged(string query, LoginInfo LoginUser, PagingQuery Paging)
        {
            int CompanyID = LoginUser.company;
            try
            {
                var query1 = (from o in db.messaging_roles
                              where o.company_id == CompanyID
                                  && ((o.active == true)
                                  && (!db.messaging_roles_chart.Any(x => x.role_id == o.role_id && x.company_id == o.company_id)))
                              orderby o.code
                              select o).ToList();

                int count = 0;
                List<messaging_roles> List = null;
                if (query1 != null)
                {
                    // The page count is a division rounded up. For example, 23 roles with pageSize
                    // 10 give 23 / 10 = 2 with remainder 3, so count becomes 3. A pageSize of 0
                    // throws, and the method returns null.
                    count = query1.Count() / Convert.ToInt32(Paging.pageSize);
                    int intremain = 0;
                    Math.DivRem(query1.Count(), Convert.ToInt32(Paging.pageSize), out intremain);
                    if (intremain > 0)
                    {
                        count++;
                    }
                    // Page 2 of size 10 skips 10 * (2 - 1) = 10 roles and takes the next 10. The
                    // whole list is already in memory, so paging happens there.
                    List = query1.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
                }

                return new { approvals_count = count, approvals = List };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MessagingManager:SearchUnusedMessagesRolesPaged", CompanyID.ToString());
                return null;
            }
        }

        public List<conv_conversation> GetAllConversations(int compID)
        {
            try
            {
                // Returns all conversations of the company, without filtering by participant.
                return db.conv_conversation.Where(c => c.company_id == compID).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetAllConversations", string.Format("compID:{0}", compID));
                return null;
            }
        } 

        /// <summary>
        /// Lists role participants first and person participants second, each group in
        /// participant_id order. Role entries show the role code as email and the description as
        /// name, with person_id 0. Person entries show username and full name. A participant row
        /// matching both a role and a person appears in both groups.
        /// </summary>
        public List<ConvParticipant> GetParticipants(int convID)
        {
            try
            {
                var queryRole = (from p in db.conv_participant
                              join pp in db.messaging_roles on p.role_id equals pp.role_id
                              where p.conv_id == convID
                              orderby p.participant_id
                              select new ConvParticipant
                                  {
                                      email = pp.code,
                                      name = pp.description,
                                      person_id = 0,
                                      role_id = p.role_id
                                  }).ToList();

                var queryPers = (from p in db.conv_participant
                                join pp in db.person on p.person_id equals pp.person_id 
                                where p.conv_id == convID
                                orderby p.participant_id
                                select new ConvParticipant
                                {
                                    email = pp.username,
                                    name = pp.first_name + " " + pp.last_name,
                                    person_id = p.person_id,
                                    role_id = p.role_id
                                }).ToList();

                queryRole.AddRange(queryPers);
                
                return queryRole;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetParticipants", string.Format("convID:{0}", convID));
                return null;
            }
        }

        /// <summary>
        /// Returns this person's view state for the conversation, creating and saving one on the
        /// first call. A new state starts with no message viewed: id 0, and a viewed date twenty
        /// years before now.
        /// </summary>
        public conv_viewstate GetOrCreateConvPersonViewState(int convID, int personID)
        {
            try
            {
                conv_viewstate convVst = db.conv_viewstate.Where(v => v.conv_id == convID && v.person_id == personID).FirstOrDefault();

                if (convVst == null) //create new
                {
                    convVst = new conv_viewstate();
                    convVst.conv_id = convID;
                    convVst.person_id = personID;
                    DateTime now = DateTime.Now;
                    convVst.create_date = now;
                    convVst.create_time = now.TimeOfDay;
                    convVst.last_date = now;
                    convVst.last_time = now.TimeOfDay;

                    convVst.last_viewed_msg_id = 0; 
                    convVst.last_viewed_msg_date = now.AddYears(-20);
                    convVst.last_viewed_msg_time = now.TimeOfDay;
                    db.conv_viewstate.Add(convVst);
                    db.SaveChanges();
                }
                
                return convVst;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:CreateConvPersonViewState", string.Format("convID:{0}, personID:{1}", convID, personID));
                return null;
            }
        }

        /// <summary>
        /// Records that the person has seen the conversation up to the given message. The
        /// conversation is taken from that message, the view state is fetched or created, and the
        /// unread count becomes the number of later messages. For example, with messages 10, 11 and
        /// 12 and last viewed 10, unread is 2. An unknown message id throws and returns 0.
        /// </summary>
        public int UpdateConvPersonViewState(int lastViewedMsgID, int persID)
        {
            try
            {
                conv_message lastViewedMsg = db.conv_message.Where(m => m.msg_id == lastViewedMsgID).FirstOrDefault();
                conv_viewstate convVst = GetOrCreateConvPersonViewState(lastViewedMsg.conv_id, persID);

                //count unread messages
                int unread = db.conv_message.Where(m => m.conv_id == lastViewedMsg.conv_id && m.msg_id > lastViewedMsgID).Count();

                //update  
                convVst.last_viewed_msg_id = lastViewedMsgID;
                convVst.last_viewed_msg_date = lastViewedMsg.send_date;
                convVst.last_viewed_msg_time = lastViewedMsg.send_time;
                // The unread count set here includes the person's own later messages, whereas the
                // unread count queries below leave out the person's messages.
                convVst.unread_message_count = unread;
                db.SaveChanges();

                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:UpdateConvPersonViewState", string.Format("lastViewedMsgID:{0}, persID:{1}", lastViewedMsgID, persID));
                return 0;
            }
        }


        /// <summary>
        /// Adds a message to the conversation and raises unread_message_count on the view state of
        /// each other person who has one. People without a view state are not touched. One
        /// SaveChanges writes both the message and the increments, and after it the new msg_id is
        /// available for the result.
        /// </summary>
        public ConvMessage AddNewConvMessage(string msgText, int convID, int persID, int compID)
        {
            try
            {
                ////create message
                conv_message msg = new conv_message();
                msg.company_id = compID;
                msg.sender_id = persID;
                msg.conv_id = convID;
                msg.message = msgText;

                DateTime now = DateTime.Now;
                msg.send_date = now;
                msg.send_time = now.TimeOfDay;

                msg.create_date = now;
                msg.create_time = now.TimeOfDay;
                msg.last_date = now;
                msg.last_time = now.TimeOfDay;
                db.conv_message.Add(msg);

                //update unread status.
                var convVst = db.conv_viewstate.Where(v => v.conv_id == convID && v.person_id != persID).ToList();
                foreach(conv_viewstate v in convVst)
                    v.unread_message_count++;

                db.SaveChanges();

                // The sender must exist: a missing person throws after the message is already
                // saved, and the method then returns null.
                person pers = db.person.Where(p => p.person_id == persID).FirstOrDefault();
                string persDescr = pers.first_name + " " + pers.last_name;

                string compDescr = db.company.Where(c => c.company_id == compID).Select(c => c.description).FirstOrDefault();

                // unread_status is 0 because the sender has just written the message.
                // dateSentDescr uses a year/month/day pattern with a 24-hour hour:minute time.
                return new ConvMessage 
                { 
                    conv_id = msg.conv_id, 
                    msg_id = msg.msg_id, 
                    text = msg.message, 
                    unread_status = 0, 
                    person_id = persID, 
                    company_id = compID, 
                    person_descr = persDescr, 
                    person_username = pers.username, 
                    company_descr = compDescr, 
                    dateSent = msg.send_date,
                    dateSentDescr = string.Format("{0:yyyy/MM/dd HH:mm}", msg.send_date) 
                };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:CreateConvPersonViewState", string.Format("convID:{0}, persID:{1}, compID:{2}", convID, persID, compID));
                return null;
            }
        }

        /// <summary>
        /// Creates a conversation, its participant rows and its first message, returning the new
        /// conversation id or 0 on failure. Saving happens in three steps, so a failure after the
        /// first leaves the conversation row stored.
        /// </summary>
        public int StartConversation(ConvConversation cnv, int persID, int compID)
        {
            try
            {
                //create conv row
                conv_conversation conv = new conv_conversation();
                conv.company_id = compID;
                conv.create_date = DateTime.Now;
                conv.create_time = DateTime.Now.TimeOfDay;
                conv.title = cnv.subject;
                conv.description =  "";
                db.conv_conversation.Add(conv);
                // This save assigns conv_id, which every participant row below refers to.
                db.SaveChanges();

                ////create participants rows 

                //add fist participant the creator 
                conv_participant part = new conv_participant();
                part.company_id = 0; 
                part.conv_id = conv.conv_id;
                part.company_id = 0;
                // The creator row takes its person from CurrentProfile.LoginUser with role 0, so
                // GetParticipants lists it through the person join.
                part.person_id = CurrentProfile.LoginUser.person_id;
                part.role_id = 0;
                db.conv_participant.Add(part);

                //add rest participants 
                foreach (ConvParticipant p in cnv.participants)
                {
                    // Each supplied participant keeps its own person_id and role_id. No check is
                    // made against the creator or against rows already added.
                    conv_participant part1 = new conv_participant();
                    part1.company_id = 0; 
                    part1.conv_id = conv.conv_id;
                    part1.person_id = p.person_id;
                    part1.role_id = p.role_id;
                    db.conv_participant.Add(part1);
                }

                db.SaveChanges();

                //create first message
                AddNewConvMessage(cnv.msg, conv.conv_id, persID, compID);

                // The id is returned once the participants are saved. Whether the first message
                // was stored shows only in AddNewConvMessage's own log.
                return conv.conv_id;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:StartConversation", string.Format("persID:{0}, compID:{1}", persID, compID));
                return 0;
            }
        }

        /// <summary>
        /// Adds participant rows without checking for rows already in the conversation. Returns 1
        /// after saving, or 0 on any error.
        /// </summary>
        public int AddParticipants(int convID, List<ConvParticipant> parts)
        {
            try
            {
                foreach (ConvParticipant p in parts)
                {
                    conv_participant part = new conv_participant();
                    part.company_id = 0; 
                    part.conv_id = convID;
                    part.person_id = p.person_id;
                    part.role_id = p.role_id;
                    db.conv_participant.Add(part);
                }

                db.SaveChanges();

                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        } 

        /// <summary>
        /// Searches the company's activated people by first name, last name or username, and its
        /// active roles by description, case-insensitively by lowering both sides. People come
        /// first in the result, then roles; people carry a person_id and roles a role_id. A null
        /// search text throws, and the method returns null.
        /// </summary>
        public List<ConvParticipant> SearchPeopleOrRoles(int compID, string Search)
        {
            try
            {
                // The people query is deferred and runs when the loop below enumerates it. The
                // join through company_people limits results to members of compID.
                var queryPers = (from c in db.person
                                 join cp in db.company_people on c.person_id equals cp.person_id
                                 where cp.company_id == compID && c.activated == 1
                                 && (

                                 (c.first_name.ToLower().Contains(Search.ToLower())) ||
        (c.last_name.ToLower().Contains(Search.ToLower())) ||
        (c.username.ToLower().Contains(Search.ToLower()))

                                 )
                                 select new
                                 {
                                     user_email = c.username,
                                     first_name = c.first_name,
                                     person_id = c.person_id,
                                     last_name = c.last_name
                                 });


                var queryRoles = db.messaging_roles.Where(r => r.company_id == compID && r.active == true && r.description.ToLower().Contains(Search.ToLower()));

                List<ConvParticipant> List = new List<ConvParticipant>();
                foreach (var item in queryPers)
                {
                    ConvParticipant row = new ConvParticipant();
                    row.email = item.user_email;
                    row.name = item.first_name + " " + item.last_name;
                    row.person_id = item.person_id;
                    List.Add(row); 
                }

                foreach (var item in queryRoles)
                {
                    ConvParticipant row = new ConvParticipant();
                    row.email = item.code;
                    row.name = item.description;
                    row.role_id = item.role_id;
                    List.Add(row);
                }

                return List;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:profileManager:SearchPersonEmails", Search);
                return null;
            }

        }
        /// <summary>
        /// Builds the summary list for one folder: folders 3 and 4 use the sender-side lookup and
        /// the others the recipient-side one. Each entry is then enriched from GetMessageDetails.
        /// read comes from the folder list and the other fields from the details. A message whose
        /// details come back null makes the whole call return null.
        /// </summary>
        public List<MessageInfo> GetMessagesInfoByPerson(int person_id, int folder)
        {
            try
            {
                List<message> msgs = (folder == 3 || folder == 4) ? GetSentMessagesByPerson(person_id, folder.ToString()) : GetMessagesByPerson(person_id, folder.ToString());
                List<MessageInfo> List = new List<MessageInfo>();
                foreach (var item in msgs)
                {
                    // Each entry costs a details load plus a separate folder-name query, on top of
                    // the queries made to build the list itself.
                    MessageVM msg = GetMessageDetails(int.Parse(item.message_id));
                    List.Add(new MessageInfo
                    {
                        message_id = msg.message_id,
                        subject = msg.subject,
                        create_date = msg.create_date,
                        folder_id = folder,
                        read = int.Parse(item.read),
                        folder = db.messaging_folder.Where(f => f.folder_id == folder).Select(f => f.folder_description).FirstOrDefault(),
                        sender = msg.sender,
                        sender_username = msg.sender_username,
                        receipients = msg.receipients,
                        receipient_usernames = msg.receipient_usernames
                    });
                }
                return List;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetMessagesInfoByPerson", string.Format("person_id:{0}, folder:{1}", person_id, folder));
                return null;
            }
        }

        /// <summary>
        /// Loads one message with its sender, its recipients' names and usernames, and the folder
        /// of its first recipient row. Returns null when the message id is unknown.
        /// </summary>
        public MessageVM GetMessageDetails(int message_id)
        {
            try
            {
                messaging_message mmessage = db.messaging_message.Where(c => c.message_id == message_id).FirstOrDefault();
                if (mmessage == null)
                {
                    return null;
                }
                // The first recipient row of any person supplies read and folder, so for a message
                // with several recipients these values reflect only one of them.
                messaging_recipient recp = db.messaging_recipient.Where(c => c.message_id == message_id).FirstOrDefault();
                person sender = db.person.Where(p => p.person_id == mmessage.person_id).FirstOrDefault();
                List<string> names = new List<string>();
                List<string> usernames = new List<string>();
                // names and usernames are filled together, only for ids with an existing person,
                // so their positions stay aligned. For example, recipients "5,9" with person 9
                // missing give one name and one username.
                foreach (var id in (mmessage.recipients ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int recpid = Convert.ToInt32(id);
                    person prs = db.person.Where(p => p.person_id == recpid).FirstOrDefault();
                    if (prs != null)
                    {
                        names.Add(prs.first_name + " " + prs.last_name);
                        usernames.Add(prs.username);
                    }
                }
                MessageVM msg = new MessageVM();
                msg.message_id = mmessage.message_id;
                msg.person_id = mmessage.person_id;
                msg.message = mmessage.message;
                msg.subject = mmessage.subject;
                msg.delivered = mmessage.delivered;
                msg.message_type = mmessage.message_type;
                // Date and time are stored in separate columns; adding the time-of-day span to the
                // date's midnight rebuilds a single DateTime.
                msg.create_date = mmessage.create_date.Date + mmessage.create_time;
                msg.last_date = mmessage.last_date.Date + mmessage.last_time;
                // Without any recipient row, read, folder_id and folder keep their default values.
                if (recp != null)
                {
                    msg.read = recp.read;
                    msg.folder_id = recp.folder_id;
                    msg.folder = db.messaging_folder.Where(f => f.folder_id == recp.folder_id).Select(f => f.folder_description).FirstOrDefault();
                }
                msg.sender = sender != null ? sender.first_name + " " + sender.last_name : "";
                msg.sender_username = sender != null ? sender.username : "";
                msg.receipients = string.Join(",", names);
                msg.receipient_usernames = string.Join(",", usernames);
                return msg;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetMessageDetails", string.Format("message_id:{0}", message_id));
                return null;
            }
        }

        //all messages of the conversation; those of others after the person's last viewed one are unread
        public List<ConvMessage> GetAllConvMessages(int convID, int persID)
        {
            try
            {
                // With no view state, lastViewedMsgID is 0, and every message from others is
                // flagged unread. The person's own messages are never flagged.
                conv_viewstate convVst = db.conv_viewstate.Where(v => v.conv_id == convID && v.person_id == persID).FirstOrDefault();
                int lastViewedMsgID = convVst != null ? convVst.last_viewed_msg_id : 0;
                var msgs = db.conv_message.Where(m => m.conv_id == convID).OrderBy(m => m.msg_id).ToList();
                // For example, with last viewed 12: message 11 from anyone gives 0, message 13
                // from someone else gives 1, and message 14 from the person gives 0.
                return msgs.Select(m => ToConvMessage(m, (m.sender_id != persID && m.msg_id > lastViewedMsgID) ? 1 : 0)).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetAllConvMessages", string.Format("convID:{0}, persID:{1}", convID, persID));
                return null;
            }
        }

        //messages of others in the conversation after the given last message
        public List<ConvMessage> GetUnreadConvMessages(int convID, int lastMsgID, int persID)
        {
            try
            {
                // The last message id comes from the caller, not from conv_viewstate. Results are
                // in id order and all flagged unread.
                var msgs = db.conv_message.Where(m => m.conv_id == convID && m.msg_id > lastMsgID && m.sender_id != persID).OrderBy(m => m.msg_id).ToList();
                return msgs.Select(m => ToConvMessage(m, 1)).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetUnreadConvMessages", string.Format("convID:{0}, lastMsgID:{1}, persID:{2}", convID, lastMsgID, persID));
                return null;
            }
        }

        /// <summary>
        /// Same filter as GetUnreadConvMessages, but counted in the database without loading rows.
        /// </summary>
        public int GetUnreadConvMessages_Count(int convID, int lastMsgID, int persID)
        {
            try
            {
                return db.conv_message.Where(m => m.conv_id == convID && m.msg_id > lastMsgID && m.sender_id != persID).Count();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:GetUnreadConvMessages_Count", string.Format("convID:{0}, lastMsgID:{1}, persID:{2}", convID, lastMsgID, persID));
                return 0;
            }
        }

        /// <summary>
        /// Resolves the sender's name and the company description with two queries per message. A
        /// missing sender gives empty strings, and a missing company gives a null description.
        /// </summary>
        private ConvMessage ToConvMessage(conv_message msg, int unread_status)
        {
            person pers = db.person.Where(p => p.person_id == msg.sender_id).FirstOrDefault();
            string compDescr = db.company.Where(c => c.company_id == msg.company_id).Select(c => c.description).FirstOrDefault();
            return new ConvMessage
            {
                conv_id = msg.conv_id,
                msg_id = msg.msg_id,
                text = msg.message,
                unread_status = unread_status,
                person_id = msg.sender_id,
                company_id = msg.company_id,
                person_descr = pers != null ? pers.first_name + " " + pers.last_name : "",
                person_username = pers != null ? pers.username : "",
                company_descr = compDescr,
                dateSent = msg.send_date,
                dateSentDescr = string.Format("{0:yyyy/MM/dd HH:mm}", msg.send_date)
            };
        }
    #region mobile app
    
        /// <summary>
        /// Mobile entry point that takes the folder as a string. A non-numeric folder is logged and
        /// returns null.
        /// </summary>
        public List<MessageInfo> Mobile_GetMessagesInfo(int person_id, int company_id, string folder)
        {
            try
            {
                int _folder = int.Parse(folder);
                return GetMessagesInfoByPerson(person_id, _folder);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:Mobile_GetMessagesInfo", "");
                return null; 
            }
        }
        
        /// <summary>
        /// Returns the details with the body replaced by the Base64 of its UTF-8 bytes, so "Hi"
        /// becomes "SGk=". An unknown id makes GetMessageDetails return null, which throws here and
        /// returns null.
        /// </summary>
        public MessageVM Mobile_GetMessageDetails(int message_id)
        {
            try
            {
                MessageVM msg = GetMessageDetails(message_id);
                msg.message = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(msg.message));
                return msg;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:Mobile_GetMessageDetails", "");
                return null;
            }
        }

        /// <summary>
        /// Moves the message's first recipient row to Archive, folder 2.
        /// </summary>
        public bool Mobile_FlagMessage_Archive(int message_id)
        {
            return Mobile_FlagMessage(message_id, 2); 
        }

        public bool Mobile_FlagMessage_Inbox(int message_id)
        {
            return Mobile_FlagMessage(message_id, 1);
        }

        /// <summary>
        /// Unlike FlagArchive, this edits folder_id in place on the first recipient row for the
        /// message, whatever its person or current folder. Returns false when no such row exists.
        /// </summary>
        private bool Mobile_FlagMessage(int message_id, int flag_id)
        {
            try
            {
                var recipID = db.messaging_recipient.Where(c => c.message_id == message_id).FirstOrDefault();
                if (recipID == null)
                {
                    return false; 
                }
                else
                {
                    recipID.folder_id = flag_id;
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:Mobile_FlagMessage", string.Format("message_id:{0}, flag_id:{1}", message_id, flag_id));
                return false;
            }
        }

        /// <summary>
        /// Produces one item per folder translation row, carrying the folder id, language and name.
        /// ID and item_translation_code are fixed at 0. There is no try block, so errors reach the
        /// caller.
        /// </summary>
        public List<TranslationItem> Mobile_GetMessageFoldersTranslations()
        {
            return (from f in db.messaging_folder
                    join tr in db.messaging_folder_translation on f.folder_id equals tr.folder_id 
                    select new TranslationItem
                    {
                        ID = 0,
                        item_id = tr.folder_id,
                        item_translation_code = 0, 
                        langugage = tr.language,
                        translation = tr.folder_name
                    }).ToList();
        }

        /// <summary>
        /// Turns the mobile model into a message plus a recipient list built from comma-separated
        /// usernames, sends it, and rereads the stored message in mobile form. message_id 0, or an
        /// id not owned by the sender, creates a new message; an existing draft id updates and
        /// sends that draft. There is no try block, so a null from SendMessage surfaces as an
        /// exception.
        /// </summary>
        public MessageVM Mobile_SendMessage(MessageVM message, string username)
        {
            message msg = new message { message_id = message.message_id.ToString(), subject = message.subject, messagecontent = message.message };
            var recipients = new List<ProfileEmails>();

            string[] arr = message.receipient_usernames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            PersonManager PersonManager = new PersonManager(db);

            foreach (string item in arr)
            {
                person pp = PersonManager.getPersonByUsername(item);
                // Only the first name goes into name; saveMessage reads only person_id from these
                // entries.
                recipients.Add(new ProfileEmails { person_id = pp.person_id.ToString(), name = pp.first_name, email = pp.username });
            }

            message _message = SendMessage(msg, recipients, username);
            
            return Mobile_GetMessageDetails(int.Parse(_message.message_id));
        }

        /// <summary>
        /// Same conversion as Mobile_SendMessage, but saves to Drafts instead. Passing the returned
        /// message_id on the next call updates the same draft.
        /// </summary>
        public MessageVM Mobile_SaveDraft(MessageVM message, string username)
        {
            message msg = new message { message_id = message.message_id.ToString(), subject = message.subject, messagecontent = message.message };
            var recipients = new List<ProfileEmails>();

            string[] arr = message.receipient_usernames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            PersonManager PersonManager = new PersonManager(db);

            foreach (string item in arr)
            {
                person pp = PersonManager.getPersonByUsername(item);
                recipients.Add(new ProfileEmails { person_id = pp.person_id.ToString(), name = pp.first_name, email = pp.username });
            }

            message _message = saveDraft(msg, recipients, username);

            return Mobile_GetMessageDetails(int.Parse(_message.message_id));
        }





        /// <summary>
        /// Lists the company's conversations, setting read to 0 when someone else has written after
        /// the client-supplied last message id for that conversation. Each tuple pairs a
        /// conversation id with that last id. A conversation missing from the list uses 0, so any
        /// message from others marks it unread.
        /// </summary>
        public List<ChatConversation> Mobile_GetAllConversations(int person_id, int company_id, List<Tuple<int, int>> last_message_ids)
        {
            try
            {
                // Dates are rebuilt by adding the separate time columns to the date columns.
                List<ChatConversation> retl = (from c in GetAllConversations(company_id) select new ChatConversation { ID = 0, company_id = c.company_id, conversation_id = c.conv_id, topic_id = c.topic_id, 
                    description = c.description, title = c.title, create_date = (c.create_date + c.create_time), last_date = (c.last_date + c.last_time), read = 1 }).ToList();
                
                foreach (ChatConversation item in retl)
                {
                    Tuple<int, int> last_message = last_message_ids.Where(m => m.Item1 == item.conversation_id).FirstOrDefault();
                    int last_message_id = last_message != null ? last_message.Item2 : 0;
                 
                    // For example, last id 40 for conversation 7 plus a message 41 from another
                    // person gives a count of 1, so read is 0.
                    item.read = GetUnreadConvMessages_Count(item.conversation_id, last_message_id, person_id) == 0 ? 1 : 0;
                }
                return retl;                                                                                                       
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:messagingManager:Mobile_GetAllConversations", string.Format("company_id:{0},person_id:{1}", company_id, person_id));
                return null; 
            }
        }

        /// <summary>
        /// Full message list in mobile form; the unread flag computed by GetAllConvMessages is not
        /// carried over. A null list from that call throws here, since there is no try block.
        /// </summary>
        public List<ChatConversationMessage> Mobile_GetConversationMessages(int person_id, int conversation_id)
        {
                return (from c in GetAllConvMessages(conversation_id, person_id) select new ChatConversationMessage
                        {
                            company_id = c.company_id,
                            conversation_id = c.conv_id,
                            message_id = c.msg_id,
                            message = c.text,
                            send_date = c.dateSent,                     
                            sender_id = c.person_id,                          
                            sender_name = c.person_descr,
                            sender_username = c.person_username
                        }).ToList(); 
        }

        public List<ChatConversationMessage> Mobile_GetUnreadConversationMessages(int person_id, int conversation_id, int last_message_id)
        {
            // Messages from others after the client's last message id, in mobile form. A null
            // result from the query method throws here.
            return (from c in GetUnreadConvMessages(conversation_id, last_message_id, person_id) select new ChatConversationMessage
            {
                company_id = c.company_id,
                conversation_id = c.conv_id,
                message_id = c.msg_id,
                message = c.text,
                send_date = c.dateSent,
                sender_id = c.person_id,
                sender_name = c.person_descr,
                sender_username = c.person_username
            }).ToList(); 
        }

        /// <summary>
        /// Stores the message through AddNewConvMessage, so other participants' view-state unread
        /// counts rise. A null result from it throws here.
        /// </summary>
        public ChatConversationMessage Mobile_AddConversationMessage(ChatConversationMessage message)
        {
            ConvMessage c = AddNewConvMessage(message.message, message.conversation_id, message.sender_id, message.company_id);
            return new ChatConversationMessage()
                   {
                       company_id = c.company_id,
                       conversation_id = c.conv_id,
                       message = c.text,
                       message_id = c.msg_id,
                       send_date = c.dateSent,
                       sender_id = c.person_id,
                       sender_name = c.person_descr,
                       sender_username = c.person_username
                   };
        }
          
        //returns the number of unRead messages of all conversations of a person
        public int Mobile_GetUnreadMessagesCount(int person_id, int company_id, int last_message_id)
        {
            int count = 0; 
            // One last message id is applied to every conversation of the company. For example,
            // with id 100, conversation 3 holding others' messages 101 and 102, and conversation 4
            // holding none, the result is 2.
            foreach (conv_conversation conv in GetAllConversations(company_id))
            {
                count += GetUnreadConvMessages_Count(conv.conv_id, last_message_id, person_id);
            }
            return count; 
        }

        /// <summary>
        /// Works like Mobile_GetUnreadMessagesCount, but takes a last id per conversation from the
        /// tuples, using 0 where a conversation is not listed. Sums others' later messages over all
        /// the company's conversations.
        /// </summary>
        public int Mobile_GetAllUnreadMessagesCount(int person_id, int company_id, List<Tuple<int, int>> last_message_ids)
        {
            int count = 0; 
            foreach (conv_conversation conv in GetAllConversations(company_id))
            {
                Tuple<int, int> last_message = last_message_ids.Where(m => m.Item1 == conv.conv_id).FirstOrDefault();
                int last_message_id = last_message != null ? last_message.Item2 : 0; 

                count += GetUnreadConvMessages_Count(conv.conv_id, last_message_id, person_id);
            }
            return count; 
        }
    #endregion

    }
}
