/*
 * Reads, counts, creates, moves and deletes per-person notification rows, where folder_id 1 is the
 * inbox, 2 is the archive and read 0 marks an unread row. The static Count runs its own Dapper SQL
 * query on a fresh connection. Every other member works through the ApplicationDbContext given to
 * the constructor, which also backs the PersonManager used to turn usernames into person ids.
 * Listing methods map rows to notification DTOs with dates formatted for the client, and the
 * Mobile region returns NotificationInfo, NotificationVM and TranslationItem shapes. Write methods
 * call SaveChanges straight away, and most methods catch any exception and return 0, false or
 * null, several after logging it.
 */
using SynoTo.Data;
using Microsoft.Win32.TaskScheduler;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Mobile.Objects;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;

namespace SELMELIN.Data
{
    public class notificationManager
    {
        public static int Count<T>(int person_id,int company_id, string Where = "")
        {
            try {
                // The Trim means a whitespace-only Where counts as empty and adds no extra
                // condition.
                if (Where.Trim().Length > 0)
                {
                    Where = " and " + Where;
                }
                // The connection belongs to this call alone and is disposed by the using block,
                // separate from the db context the instance methods share.
                using (var conn = Data_Helpers.ConnectionHelpers.GetConnectionInfo().Connection)
                {
                    // company_id is bound from the anonymous object as @company_id, while
                    // person_id and Where become part of the SQL text.
                    return Dapper.SqlMapper.QueryFirstOrDefault<int>(conn, " select count(*) from notifications where read=0 and person_id=" + person_id + " and company_id=@company_id " + Where + " ;", new { company_id });
                }
            }
            catch (Exception e)
            {
                ErrorLogger.ErrorLog(e, "");
                return 0;

             }


        }

       /// <summary>
       /// Shared by every instance method, so entities loaded by one call stay tracked and are
       /// saved by the next SaveChanges on this instance.
       /// </summary>
       private  SELMELIN.Data.Entity.ApplicationDbContext db { get; set; }  
        /// <summary>
        /// The helper managers are built on the same context, so their reads see the same tracked
        /// state.
        /// </summary>
        public notificationManager(SELMELIN.Data.Entity.ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            personmanager = new PersonManager(db);

            profGenSettingsMng = new ProfileSettingsManager(db);
        }

        private PersonManager personmanager { get; set; }

        private ProfileSettingsManager profGenSettingsMng { get; set; }

        /// <summary>
        /// Marks one notification as read and returns true only when it actually changed the flag.
        /// An already-read row, a missing id or an exception all give false. The row is found by
        /// notification_id alone; Username only appears in the error log.
        /// </summary>
        public bool GetNotification(string Username, int Notificationid)
        {
            try
            {
                int persionid = personmanager.GetIDfromUsername(Username);
                var item = db.notifications.Where(o => o.notification_id == Notificationid).FirstOrDefault();
                if (item != null)
                {
                    // Saving only when read is 0 makes a second call on the same id return false
                    // without touching the database.
                    if (item.read == 0)
                    {
                        item.read = 1;
                        db.SaveChanges();
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    return false;
                }


            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:GetNotification", Username + " Notificationid:" + Notificationid.ToString());
                return false;

            }
        }

        /// <summary>
        /// Returns the tracked entity, or null when the id is missing or the query throws.
        /// </summary>
        public notifications GetNotificationById(int notification_id)
        {
            try
            {
                return db.notifications
                           .Where(n => n.notification_id == notification_id)  
                           .FirstOrDefault();

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ApprovalsManager:GetNotificationById", "notification_id:" + notification_id);
                return null;

            }
        }


        /// <summary>
        /// Reads CurrentProfile.LoginUser rather than Username, which only goes into the error log.
        /// Both an empty list and a null from GetnotificationsByPerson come back as null, so
        /// callers must test for null rather than for Count == 0.
        /// </summary>
        public List<notification> GetInbox(string Username)
        {
            try
            {
                List<notification> FB_notifications = new List<notification>();

                FB_notifications = GetnotificationsByPerson(CurrentProfile.LoginUser, "1"); // "1" folder inbox.



                if (FB_notifications != null)
                {

                    // An empty list is turned into null here so "no messages" has a single
                    // representation.
                    if (FB_notifications.Count > 0)
                        return FB_notifications;
                    else
                        return null;

                }
                else
                {

                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:GetInbox", Username);
                return null;

            }
        }

        /// <summary>
        /// Same flow as GetInbox, but asks GetnotificationsByPerson for folder "2".
        /// </summary>
        public List<notification> GetArchives(string Username)
        {
            try
            {
                List<notification> FB_notifications = new List<notification>();

                FB_notifications = GetnotificationsByPerson(CurrentProfile.LoginUser, "2"); // "2" folder Archives.



                if (FB_notifications != null)
                {

                    if (FB_notifications.Count > 0)
                        return FB_notifications;
                    else
                        return null;

                }
                else
                {

                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:GetArchives", Username);
                return null;

            }
        }

        


        /// <summary>
        /// Counts unread rows in every folder for the person and company, the same rows the static
        /// Count matches when Where is empty, but through the EF context. Returns 0 on error.
        /// </summary>
        public int GetPending_Count(int person_id, int company_id)
        {
            try
            {
                return db.notifications.Where(c => c.person_id == person_id && c.company_id == company_id).Where(p => p.read == 0).Count();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:GetPending_Count", person_id.ToString());
                return 0;

            }
        }



        /// <summary>
        /// Counts folder 1 rows whatever their read state, so it can be larger than
        /// GetPending_Count.
        /// </summary>
        public int GetInbox_Count(int person_id, int company_id)
        {
            try
            {
                return db.notifications.Where(c => c.person_id == person_id && c.company_id == company_id).Where(p => p.folder_id == 1).Count();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:GetInbox_Count", person_id.ToString());
                return 0;

            }
        }

               

        /// <summary>
        /// Counts folder 2 rows for the person and company, read or not.
        /// </summary>
        public int GetArchive_Count(int person_id, int company_id)
        {
            try
            {

                return db.notifications.Where(c => c.person_id == person_id && c.company_id == company_id).Where(p => p.folder_id == 2).Count();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:GetArchive_Count", person_id.ToString());
                return 0;

            }
        }






        /// <summary>
        /// Builds display DTOs for one folder of the login user's company, newest first by
        /// create_date and then create_time. folder must parse as an integer; "x" makes
        /// Convert.ToInt32 throw, which ends in the catch and a null result. All ids and flags are
        /// turned into strings for the DTO.
        /// </summary>
        public List<notification> GetnotificationsByPerson(LoginInfo loginUser, string folder)
        {
            try
            {
                int personID = loginUser.person_id;
                var companyManager = new CompanyManager(db);

                var FormatDate = "";
                // The fixed client pattern "dd/MM/yyyy" is converted once and reused for both the
                // last date and the create date of every row.
                FormatDate = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");

                int FolderID = Convert.ToInt32(folder);
                var results = db.notifications
                            .Where(o => o.person_id == personID && o.folder_id == FolderID && o.company_id == loginUser.company)
                            .OrderByDescending(o => o.create_date).ThenByDescending(o => o.create_time);

                List<notification> codes = new List<notification>();

                // Enumerating runs the ordered query, and each row is copied into a new DTO whose
                // username comes from loginUser, not from the row.
                foreach (var item in results)
                {
                    notification code = new notification();
                    code.notification_id = item.notification_id.ToString();
                    code.folder_id = item.folder_id.ToString();
                    code.lastdate = languagefunctions.formatDate(item.last_date, FormatDate);
                    code.lasttime = languagefunctions.renderTime(item.last_time);
                    code.messagecontent = item.message;
                    code.subject = item.subject;
                    code.notifdate = languagefunctions.formatDate(item.create_date, FormatDate);
                    code.notiftime = languagefunctions.renderTime(item.create_time);

                    code.read = item.read.ToString();
                    code.sticky = item.sticky.ToString();
                    code.type = item.type;
                    code.username = loginUser.username;
                    code.personID = item.person_id;
                    code.source = item.source;

                    codes.Add(code);
                }
                // Count() sends its own query. When no rows match, null is returned instead of the
                // empty list.
                if (results.Count() > 0)
                    return codes;
                else
                    return null;


            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:GetnotificationsByPerson", loginUser.username);
                return null;

            }


        }

        /// <summary>
        /// Sets read to 1 whatever its current value, so it returns true even for a row that was
        /// already read, unlike GetNotification. Any exception is swallowed without logging and
        /// gives false.
        /// </summary>
        public bool MarkAsRead(int notification_id)
        {
            try
            {
                var existingItem = db.notifications
                                        .Where(c => c.notification_id == notification_id)
                                        .FirstOrDefault();

                if (existingItem == null)
                {
                    return false;
                }
                existingItem.read = 1;
                db.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes by notification_id alone, while DeleteMessage also requires the row to belong to
        /// the user. Returns false for a missing id or on any exception, without logging.
        /// </summary>
        public bool DeleteNotification(int notification_id)
        {
            try
            {
                var existingItem = db.notifications
                                        .Where(c => c.notification_id == notification_id)
                                        .FirstOrDefault();

                if (existingItem == null)
                {
                    return false;
                }
                db.notifications.Remove(existingItem);
                db.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Moves one of the user's inbox rows to the archive. A new entity copies every column of
        /// the old row, sets folder_id to 2 and stamps last_date and last_time with now. It is
        /// added while the old row is removed, and one SaveChanges applies both.
        /// </summary>
        public bool FlagArchive(int id, string username)
        {
            try
            {
                int prs_id = personmanager.GetIDfromUsername(username);
                // All three conditions must match. When the row is already archived or belongs to
                // another person, nothing changes and the method still returns true.
                var existingItem = db.notifications.Where(c => c.notification_id == id & c.folder_id == 1 & c.person_id == prs_id).FirstOrDefault();
                if (existingItem != null)
                {
                    notifications moditem = new notifications();
                    moditem.notification_id = existingItem.notification_id;
                    moditem.folder_id = 2;
                    moditem.last_date = DateTime.Now;
                    moditem.last_time = DateTime.Now.TimeOfDay;
                    moditem.message = existingItem.message;
                    moditem.subject = existingItem.subject;
                    moditem.create_date = existingItem.create_date;
                    moditem.create_time = existingItem.create_time;
                    moditem.read = existingItem.read;
                    moditem.sticky = existingItem.sticky;
                    moditem.type = existingItem.type;
                    moditem.person_id = existingItem.person_id;
                    moditem.company_id = existingItem.company_id;
                    moditem.source = existingItem.source;

                    db.notifications.Add(moditem);
                    db.notifications.Remove(existingItem);
                    db.SaveChanges();
                }

                // true means no exception was raised, not that a row was moved.
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:FlagRead", username);
                return false;
            }
        }


        /// <summary>
        /// Mirror of FlagArchive: only a folder 2 row of this user is copied back with folder_id 1
        /// and a fresh last date and time, and the old row is removed. It also returns true when
        /// nothing matched.
        /// </summary>
        public bool FlagInbox(int id, string username)
        {
            try
            {
                int prs_id = personmanager.GetIDfromUsername(username);
                var existingItem = db.notifications.Where(c => c.notification_id == id && c.folder_id == 2 & c.person_id == prs_id).FirstOrDefault();
                if (existingItem != null)
                {
                    notifications moditem = new notifications();
                    moditem.notification_id = existingItem.notification_id;
                    moditem.folder_id = 1;
                    moditem.last_date = DateTime.Now;
                    moditem.last_time = DateTime.Now.TimeOfDay;
                    moditem.message = existingItem.message;
                    moditem.subject = existingItem.subject;
                    moditem.create_date = existingItem.create_date;
                    moditem.create_time = existingItem.create_time;
                    moditem.read = existingItem.read;
                    moditem.sticky = existingItem.sticky;
                    moditem.type = existingItem.type;
                    moditem.person_id = existingItem.person_id;
                    moditem.company_id = existingItem.company_id;
                    moditem.source = existingItem.source;

                    db.notifications.Add(moditem);
                    db.notifications.Remove(existingItem);
                    db.SaveChanges();
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:FlagInbox", username);
                return false;
            }
        }

        /// <summary>
        /// Removes the row only when both the id and the user's person id match. Returns true only
        /// when a row was deleted, and false when none matched or on error.
        /// </summary>
        public bool DeleteMessage(int notification_id, string username)
        {
            try
            {
                int prs_id = personmanager.GetIDfromUsername(username);
                var existingItem = db.notifications.Where(c => c.notification_id == notification_id & c.person_id == prs_id).FirstOrDefault();
                if (existingItem != null)
                {
                    db.notifications.Remove(existingItem);
                    db.SaveChanges();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:DeleteMessage", username + " message:" + notification_id);
                return false;
            }
        }

        /// <summary>
        /// Inserts a new unread notification into the inbox (folder 1). The create and last
        /// timestamps are both set to now, each split into a date part and a TimeOfDay part.
        /// Returns false after logging if the insert fails.
        /// </summary>
        public bool CreateNewNotification(int targetPersonId, string source, string message, string subject, string notifType, int notifSticky, int targerCompanyId)
        {
            try {
                notifications notif = new notifications();
                notif.person_id = targetPersonId;
                notif.company_id = targerCompanyId;
                notif.source = source;
                notif.message = message;
                notif.subject = subject;
                notif.read = 0;  //new
                notif.sticky = notifSticky;
                notif.type = notifType;
                notif.create_date = DateTime.Now;
                notif.create_time = DateTime.Now.TimeOfDay;
                notif.last_date = DateTime.Now;
                notif.last_time = DateTime.Now.TimeOfDay;
                notif.folder_id = 1;

                db.notifications.Add(notif);
                db.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:notificationManager:CreateNewNotification", targetPersonId.ToString());
                return false;
            }
        }

        #region Mobile

        /// <summary>
        /// Loads all of the person's rows in the company into memory, newest create_date first,
        /// then filters by folder name. "Pending" keeps unread rows from any folder, "Inbox" keeps
        /// folder 1 and "Archive" keeps folder 2. Any other string, including null or a different
        /// casing such as "inbox", returns every row unfiltered.
        /// </summary>
        public List<NotificationInfo> Mobile_GetNotificationsInfo(int person_id, int company_id, string folder)
        {
            try
            {
                var res = db.notifications
                            .Where(c => (c.person_id == person_id && c.company_id == company_id))
                            .OrderByDescending(c => c.create_date)
                            .ToList();

                
                // The string comparisons are ordinal and case-sensitive, so only the exact names
                // choose a filter.
                if (folder == "Pending")
                {
                    
                    res = res.Where(p => p.read == 0).ToList();
                }
                else if (folder == "Inbox")
                {
                    
                    res = res.Where(p => p.folder_id == 1).ToList();
                }
                else if (folder == "Archive")
                {
                    
                    res = res.Where(p => p.folder_id == 2).ToList();
                }

                
                // ID is always 0. The folder label comes from folder_id: 1 gives "Inbox", 2 gives
                // "Archive" and any other value, such as 3, gives "Unsorted".
                var nots = res.Select(n => new NotificationInfo()
                {
                    ID = 0,
                    create_date = n.create_date,
                    notification_id = n.notification_id,
                    subject = n.subject,
                    read = n.read,
                    folder_id = n.folder_id,
                    folder = (n.folder_id == 1 ? "Inbox" : (n.folder_id == 2 ? "Archive" : "Unsorted"))
                }).ToList();

                return nots;
                
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ApprovalsManager:Mobile_GetNotificationsInfo", "");
                return null;

            }

        }
        /// <summary>
        /// Projects the detail fields of one notification. The message is sent as Base64 of its
        /// UTF-8 bytes, so "Hi" becomes "SGk=". A missing id or a null message makes the conversion
        /// throw, and the catch returns null.
        /// </summary>
        public NotificationVM GetNotificationDetails(int notification_id)
        {
            try
            {
                var Notif = db.notifications
                            .Where(n => n.notification_id == notification_id)
                            .Select(n => new NotificationVM
                            {
                                last_date = n.last_date,
                                message = n.message,
                                person_id = n.person_id,
                                source = n.source,
                                sticky = n.sticky,
                                type = n.type
                            }).FirstOrDefault();
                Notif.message = Convert.ToBase64String(Encoding.UTF8.GetBytes(Notif.message));

                
               
                return Notif;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ApprovalsManager:GetNotificationDetails", "");
                return null;

            }
        }


        /// <summary>
        /// Moves the row to folder 2 through the shared helper.
        /// </summary>
        public bool Mobile_FlagNotification_Archive(int notification_id)
        {
            return Mobile_FlagNotification(notification_id, 2);
        }

        /// <summary>
        /// Moves the row to folder 1 through the shared helper.
        /// </summary>
        public bool Mobile_FlagNotification_Inbox(int notification_id)
        {
            return Mobile_FlagNotification(notification_id, 1);
        }
        /// <summary>
        /// Changes folder_id in place on the row found by id, with no person check. Unlike
        /// FlagArchive and FlagInbox, it leaves last_date and last_time unchanged and does not
        /// replace the row. Returns false when the id is missing or on error.
        /// </summary>
        private bool Mobile_FlagNotification(int notification_id, int flag_id)
        {
            try
            {
                var notif = db.notifications
                                        .Where(c => c.notification_id == notification_id)
                                        .FirstOrDefault();
                if (notif == null)
                {
                    return false;
                }
                notif.folder_id = flag_id;
                db.SaveChanges();
                return true;
            }
            catch (Exception e)
            {

                ErrorHandler.ErrorLog(e.Message, "Data:ApprovalsManager:Mobile_FlagNotification", "");
                return false;
            }
        }

        /// <summary>
        /// Inner-joins folders to their translations on folder_id, giving one item per translation
        /// row, and drops folders that have no translation. ID and item_translation_code are always
        /// 0. There is no try block, so database errors reach the caller.
        /// </summary>
        public List<TranslationItem> Mobile_GetNotificationsFoldersTranslations()
        {
            return db.notification_folder
                       .Join(db.notification_folder_translation_,
                                f => f.folder_id,
                                tr => tr.folder_id,
                                (f, tr) => new TranslationItem
                                {
                                    ID = 0,
                                    item_id = tr.folder_id,
                                    item_translation_code = 0,
                                    langugage = tr.language,
                                    translation = tr.folder_name
                                })
                        .ToList();
        }
        #endregion

    }


}
