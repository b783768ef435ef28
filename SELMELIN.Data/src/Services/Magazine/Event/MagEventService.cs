/*
 * Reads, saves and deletes magazine events with their image attachments, tags, visibility lists
 * and suggestions, and builds Gantt chart data and Excel exports from them. Each public method
 * hands work to repositories that the constructors create and keep in private properties. Most
 * methods wrap that work in a try/catch that logs through ErrorHandler and returns null, false, 0
 * or an error workbook instead of throwing. Read paths load the event row, convert its stored UTC
 * times to the caller's time zone with TimeZoneConverter, build a display date with
 * getFullDateFormat, and then fill the related collections. Two scheduled methods move due events
 * to Published or Archive status, one event at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.Data.Repositories.Classes.Magazine.Event;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities.Reporting;
namespace SELMELIN.Data.Services.Magazine.Event
{
    public class MagEventService
    {
        /// <summary>
        /// Connection string and provider name that the string-based constructors pass to every
        /// repository they create.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor assigns this, using the separate file-database
        /// connection settings; the other constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private MagEventRepository magEventRepository { get; set; }
        private EventCategoryRepository eventCategoryRepo { get; set; }
        private MagEventAttachmentRepository magEventAttachmentRepository { get; set; }
        private MagEventTagRepository magEventTagRepo { get; set; }
        private MagEventVisibleToUserRepository magEventVisibleToUserRepo { get; set; }
        private MagEventSuggestedRepository magEventSuggestedRepo { get; set; }
         /// <summary>
         /// Builds every repository from the main connection settings, each with the same third
         /// argument "id". The file connection settings go only to the notification service.
         /// </summary>
         public MagEventService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            magEventRepository = new MagEventRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
            magEventAttachmentRepository = new MagEventAttachmentRepository(dbconnstr, dbprovider, "id");
            magEventTagRepo = new MagEventTagRepository(dbconnstr, dbprovider, "id");
            magEventVisibleToUserRepo = new MagEventVisibleToUserRepository(dbconnstr, dbprovider, "id");
            magEventSuggestedRepo = new MagEventSuggestedRepository(dbconnstr, dbprovider, "id");
            eventCategoryRepo = new EventCategoryRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Creates the same repositories as the four-argument constructor but no notification
        /// service.
        /// </summary>
        public MagEventService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            magEventRepository = new MagEventRepository(dbconnstr, dbprovider, "id");
            magEventAttachmentRepository = new MagEventAttachmentRepository(dbconnstr, dbprovider, "id");
            eventCategoryRepo = new EventCategoryRepository(dbconnstr, dbprovider, "id");
            magEventTagRepo = new MagEventTagRepository(dbconnstr, dbprovider, "id");
            magEventVisibleToUserRepo = new MagEventVisibleToUserRepository(dbconnstr, dbprovider, "id");
            magEventSuggestedRepo = new MagEventSuggestedRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Takes ready-made repositories, for example shared instances or test doubles. dbconnstr,
        /// dbprovider and notificationsSrv stay null here.
        /// </summary>
        public MagEventService(MagEventRepository magEventRepository, MagEventAttachmentRepository magEventAttachmentRepo, EventCategoryRepository eventCategoryRepo, MagEventTagRepository magEventTagRepo, MagEventVisibleToUserRepository magEventVisibleToUserRepo, MagEventSuggestedRepository magEventSuggestedRepo)
        {
            this.magEventRepository = magEventRepository;
            this.magEventAttachmentRepository = magEventAttachmentRepo;
            this.eventCategoryRepo = eventCategoryRepo;
            this.magEventTagRepo = magEventTagRepo;
            this.magEventVisibleToUserRepo = magEventVisibleToUserRepo;
            this.magEventSuggestedRepo = magEventSuggestedRepo;
        }
        public SELMELIN.POCOs.Magazine.Events.MagEventDetail GetEvent(int eventID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                // When eventID is 0 or negative this empty detail is returned unchanged, so
                // callers get a blank object rather than null.
                SELMELIN.POCOs.Magazine.Events.MagEventDetail objMagEvent = new SELMELIN.POCOs.Magazine.Events.MagEventDetail();

                if (eventID > 0)
                {
                    // If the repository returns null, the property access on the next line throws;
                    // the catch below then logs it and returns null.
                    objMagEvent = magEventRepository.GetMagEventDetail(eventID, companyID);

                    // The auto-publish date is converted only when the flag is set and a date is
                    // stored; otherwise it keeps its stored value.
                    if (objMagEvent.is_auto_publish)
                    {
                        if (objMagEvent.auto_publish_date != null)
                        {
                            objMagEvent.auto_publish_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, objMagEvent.auto_publish_date);

                        }
                    }
                    if (objMagEvent.is_auto_archive)
                    {
                        if (objMagEvent.auto_archive_date != null)
                        {
                            objMagEvent.auto_archive_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, objMagEvent.auto_archive_date);
                        }
                    }
                    if (objMagEvent.date_time != null)
                    {
                        // date_time is converted to the user's zone before event_date is formatted
                        // from it on the next line, so the display text shows local time.
                        objMagEvent.date_time = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, objMagEvent.date_time);

                    }
                    // The display text is built only when the repository filled event_date;
                    // otherwise it becomes an empty string.
                    objMagEvent.event_date = (objMagEvent.event_date!=null) ? getFullDateFormat(objMagEvent.date_time.Value) : "" ;
                    // Casting the stored int to EventStatus never fails. A value with no matching
                    // enum member makes ToString return the number as text.
                    SELMELIN.POCOs.Enums.EventStatus enumstatus = (SELMELIN.POCOs.Enums.EventStatus)objMagEvent.status;
                    objMagEvent.status_label = enumstatus.ToString();
                    // The Detail image is fetched only to copy its id into attachmentId.
                    // Attachments is then cleared, so the returned object carries the id but not
                    // the attachment record with its file_data.
                    objMagEvent.Attachments = GetMagEventAttachmentByMagEventID(eventID,companyID, Convert.ToInt16(EventImageType.Detail));
                    objMagEvent.category_description = eventCategoryRepo.GetEventCategoryBreadcrumb(objMagEvent.event_category_id);
                    if(objMagEvent.Attachments != null)
                    {
                        objMagEvent.attachmentId = objMagEvent.Attachments.id;
                    }
                    objMagEvent.Attachments = null;
                    //--- Tags , Visibility and suggestion
                    objMagEvent.Tags = magEventTagRepo.GetExistingTagsByEvent(companyID, eventID);
                    objMagEvent.MagEventVisibleToUser = magEventVisibleToUserRepo.GetExistingVisibleTo(companyID, eventID);
                    // The four status-filtered visibility lists each use the status code passed
                    // here: 10, 20, 40 and 30 in turn.
                    objMagEvent.MagEventVisibleToParticipentUser = magEventVisibleToUserRepo.GetExistingVisibleToStatus(companyID, eventID, 10);
                    objMagEvent.MagEventVisibleToNonParticipentUser = magEventVisibleToUserRepo.GetExistingVisibleToStatus(companyID, eventID, 20);
                    objMagEvent.MagEventVisibleToPendingUser = magEventVisibleToUserRepo.GetExistingVisibleToStatus(companyID, eventID, 40);
                    objMagEvent.MagEventVisibleToMaybeUser = magEventVisibleToUserRepo.GetExistingVisibleToStatus(companyID, eventID, 30);
                    objMagEvent.MagEventSuggested = magEventSuggestedRepo.GetExistingMagEventSuggested(companyID, eventID);
                }

                return objMagEvent;
            }
            catch (Exception ex)
            {
                // Any failure in loading, converting or enriching the event ends here. It is
                // logged with the event id, and the caller receives null.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MagEventService:GetEvent", "eventID: " + eventID);
                return null;

            }
        }

        public object GetPushQueueStatausByNotificationId(PagingQuery paging, int eventID, int company_id, int status)
        {
            // Plain pass-through with no error handling, so repository exceptions reach the
            // caller.
            return magEventVisibleToUserRepo.GetPushQueueStatausByNotificationId(paging, eventID, company_id, status);
        }
        public SELMELIN.POCOs.Magazine.Events.MagEventDetail UpsertMagEvent(SELMELIN.POCOs.Magazine.Events.MagEventDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                // Returns whatever detail the repository returns after the insert or update. Any
                // exception is logged with the company id and turned into null.
                return magEventRepository.UpsertEvent(data, personID, companyID, loginInfo);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:UpsertMagEvent", "Company ID |" + companyID.ToString());
                return null;
            }
        }

        public int DeleteMagEvent(int eventId)
        {
            try
            {
                // Returns the repository's result. The catch below returns 0 on failure, so
                // callers cannot tell a failure from a zero result.
                return magEventRepository.DeleteMagEvent(eventId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MagEventService:DeleteMagEvent", "Event ID : " + eventId);
                return 0;
            }
        }

        //Attachment Related

        public SELMELIN.POCOs.Magazine.Events.MagEventAttachment UpsertMagEventAttachment(SELMELIN.POCOs.Magazine.Events.MagEventAttachment attachment, int personID, int companyID)
        {
            // An id of 0 means the attachment is new and is inserted; any other id updates the
            // existing row. The same instance is returned in both cases, and exceptions are not
            // caught here.
            if (attachment.id == 0)
            {

                magEventAttachmentRepository.Insert(attachment);

            }
            else
            {
                magEventAttachmentRepository.Update(attachment);

            }
            return attachment;
        }

        public SELMELIN.POCOs.Magazine.Events.MagEventAttachment InsertPendingMagEventAttachment(SELMELIN.POCOs.Magazine.Events.MagEventAttachment attachment, int personID, int companyID)
        {
            try
            {
                // Always inserts, whatever the id, and returns the repository's returned
                // attachment rather than the argument. Returns null after logging if the insert
                // throws.
                return magEventAttachmentRepository.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:MagEventService:InsertPendingMagEventAttachment", "Company ID: " + companyID + " | " + "Person ID: " + personID);
                return null;
            }
        }

        public bool DeleteMagEventAttachment(int id, int personID, int companyID)
        {
            try
            {
                // The lookup skips deleted rows and rows of other companies. Asking for such an id
                // therefore returns false without deleting anything.
                var objAttachment = GetMagEventAttachmentByID(id, companyID);
                if (objAttachment != null)
                {
                    // last_user is set before Delete so the repository receives the id of the
                    // person removing the attachment.
                    objAttachment.last_user = personID;
                    magEventAttachmentRepository.Delete(objAttachment);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:DeleteMagEventAttachment", "companyID |" + companyID.ToString());
                return false;
            }

        }

        public SELMELIN.POCOs.Magazine.Events.MagEventAttachment GetMagEventAttachmentByID(int id, int companyID)
        {
            try
            {
                // The filter is built as text from the integer arguments. FirstOrDefault yields
                // null when no non-deleted row of that company matches.
                return magEventAttachmentRepository.GetData("is_deleted = false and id=" + id + " and company_id=" + companyID, null).FirstOrDefault();
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:GetMagEventAttachmentByID", "companyID |" + companyID.ToString());
                return null;
            }

        }

        public SELMELIN.POCOs.Magazine.Events.MagEventAttachment GetMagEventAttachmentByMagEventID(int mag_event_id, int companyID, int flag)
        {
            // flag picks the image kind; the callers in this class pass EventImageType.Detail or
            // EventImageType.List. There is no try/catch here, so query errors reach the caller.
            return magEventAttachmentRepository.GetData("is_deleted = false and mag_event_id="+ mag_event_id + " and company_id=" + companyID + " and flag=" +flag , null).FirstOrDefault();
        }
        public Stream GetMagEventImage(int mag_event_id, int flag)
        {
            try
            {
                // This lookup filters only by event id and flag. It checks neither company nor
                // is_deleted.
                var magEventAttachment = magEventAttachmentRepository.GetData("mag_event_id=" + mag_event_id + " and flag = " + flag, null).FirstOrDefault();
                // A missing attachment or an event id of 0 or below falls through to a placeholder
                // image file under the application base directory. Either way, the caller owns the
                // returned stream and must dispose it.
                if (magEventAttachment != null && mag_event_id > 0)
                {

                    MemoryStream magEventImage = new MemoryStream();
                    magEventImage.Write(magEventAttachment.file_data, 0, magEventAttachment.file_data.Length);
                    // Rewinds the stream after writing. Without this, a reader would start at the
                    // end and see no bytes.
                    magEventImage.Position = 0;
                    return magEventImage;

                }
                else
                {
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_article_image.jpg", FileMode.Open, FileAccess.Read);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:GetMagEventImage", "Event ID : " + mag_event_id);
                // Null is returned when the stored file_data is null, when the placeholder file
                // cannot be opened, or when the query fails.
                return null;
            }
        }
        /// <summary>
        /// Links an already saved attachment to an event by rewriting its mag_event_id. The object
        /// result is true on success, false when no attachment has that id, and null after a logged
        /// exception.
        /// </summary>
        public object UpdateEventIdInEventAttachment(int eventId, int attachmentId)
        {
            try
            {
                var magEventAttachment = magEventAttachmentRepository.GetData("id="+ attachmentId, null).FirstOrDefault();
                if (magEventAttachment != null )
                {
                    magEventAttachment.mag_event_id = eventId;
                    magEventAttachmentRepository.Update(magEventAttachment);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:GetEventImage", "Event ID : " + eventId);
                return null;
            }
        }

        public List<SELMELIN.POCOs.Generic_DropdownList> GetEventCategoriesLastChild(int companyID, bool excludeArchive = false)
        {
            // Pass-through to the category repository; excludeArchive is forwarded unchanged.
            return eventCategoryRepo.GetEventCategoriesLastChild(companyID,excludeArchive);
        }

        public List<SELMELIN.POCOs.Generic_DropdownList> GetEventsByCategoryId(int categoryId, int companyID, bool isPublishedOnly = false)
        {
            // Pass-through. Note that the repository takes the company id first and the category
            // id second, the reverse of this method's parameters.
            return magEventRepository.GetMagEventByCategoryId(companyID, categoryId, isPublishedOnly);
        }
        public string getFullDateFormat(DateTime date)
        {

            // Builds the weekday name, then the abbreviated month, two-digit day and four-digit
            // year, then "at" and a 12-hour time with AM/PM. Names and designator follow the
            // current culture.
            return date.ToString("dddd") + " " + String.Format("{0:MMM dd, yyyy}", date) + " at " + String.Format("{0:hh:mm tt}", date);
        }
        public SELMELIN.POCOs.Magazine.Events.EventGanttChart getGannChartData(SELMELIN.POCOs.Magazine.Events.EventChartViewModel planFilter, int companyId,LoginInfo loginInfo)
        {
            try
            {

                // The chart range is copied straight from the filter, without time-zone
                // conversion.
                SELMELIN.POCOs.Magazine.Events.EventGanttChart _res = new SELMELIN.POCOs.Magazine.Events.EventGanttChart()
                {
                    StartDate = planFilter.filter_start_date,
                    EndDate = planFilter.filter_end_date
                };
                // Each last-level category (text as name, value as id) becomes one chart row. Each
                // row runs its own event query, passing DateTime.Now for both of the trailing
                // arguments.
                _res.ganntChartItems = this.eventCategoryRepo.GetEventCategoriesLastChildChart(planFilter, companyId).Select(g => new SELMELIN.POCOs.Magazine.Events.EventGanttChartItem()
                {
                    name = g.text,

                    series = this.magEventRepository.GetMagEventByCategoryId(planFilter, companyId, g.value, DateTime.Now, DateTime.Now).
                    Select(e => new SELMELIN.POCOs.Magazine.Events.EventItemSeriesDetails()
                    {
                        id = e.id,
                        task_action_id = e.id,
                        task_id = e.id,
                        name = e.title,
                        start = (new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, e.date_time)).Value.ToShortDateString(),
                        end = (new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, e.date_time)).Value.ToShortDateString(),
                        color = (e.status == 30 ? "#c03733" : (e.status == 10 ? "#7cb342" : "#0277bd")),
                        sub_series = new List<POCOs.Magazine.Events.EventItemSeriesDetails>() {
                            new POCOs.Magazine.Events.EventItemSeriesDetails{
                        id = e.id, task_action_id = e.id, task_id = e.id, name = e.title,
                        start = (new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, e.date_time)).Value.ToShortDateString(),end = (new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, e.date_time)).Value.ToShortDateString(),
                         color = (e.status == 30 ? "#c03733" : (e.status == 10 ? "#7cb342" : "#0277bd"))
                            }
                        }
                    }).ToList()
                }).Where(x => x.series.Count > 0).ToList();
                return _res;
            }
            catch (Exception ex)
            {
                // A null converted date on any event makes .Value throw. The whole chart is then
                // logged and returned as null.
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:getGannChartData", "Company ID : " + companyId);
                return null;

            }
        }

        public SELMELIN.POCOs.Magazine.Events.MagEventDetail GetEventForChart(int eventID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                SELMELIN.POCOs.Magazine.Events.MagEventDetail objMagEvent = new SELMELIN.POCOs.Magazine.Events.MagEventDetail();

                // Returns a blank detail for ids of 0 or below, like GetEvent.
                if (eventID > 0)
                {
                    objMagEvent = magEventRepository.GetMagEventDetail(eventID, companyID);
                    // event_date is built from a freshly converted copy of date_time; date_time
                    // itself is converted further down. .Value throws when the conversion yields
                    // null, which lands in the catch.
                    objMagEvent.event_date = getFullDateFormat(new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, objMagEvent.date_time).Value);
                    SELMELIN.POCOs.Enums.EventStatus enumstatus = (SELMELIN.POCOs.Enums.EventStatus)objMagEvent.status;
                    objMagEvent.status_label = enumstatus.ToString();
                    objMagEvent.category_description = eventCategoryRepo.GetEventCategoryBreadcrumb(objMagEvent.event_category_id);
                    objMagEvent.Attachments = GetMagEventAttachmentByMagEventID(eventID, companyID, Convert.ToInt16(EventImageType.Detail));
                    if (objMagEvent.Attachments != null)
                    {
                        // The Detail image becomes attachmentImage1 as a base64 data URI with a
                        // fixed image/png prefix. An attachment without file_data gives an empty
                        // string.
                        objMagEvent.attachmentImage1 = objMagEvent.Attachments.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(objMagEvent.Attachments.file_data) : "";
                    }
                    objMagEvent.Attachments = null;
                    // Attachments is reused for the List image, which becomes attachmentImage2 in
                    // the same way. It is cleared again afterwards, so no attachment record is
                    // returned.
                    objMagEvent.Attachments = GetMagEventAttachmentByMagEventID(eventID, companyID, Convert.ToInt16(EventImageType.List));
                    if (objMagEvent.Attachments != null)
                    {
                        objMagEvent.attachmentImage2 = objMagEvent.Attachments.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(objMagEvent.Attachments.file_data) : "";
                    }
                    objMagEvent.Attachments = null;
                    objMagEvent.Tags = magEventTagRepo.GetExistingTagsByEvent(companyID, eventID);
                    objMagEvent.MagEventVisibleToUser = magEventVisibleToUserRepo.GetExistingVisibleTo(companyID, eventID);
                    objMagEvent.MagEventSuggested = magEventSuggestedRepo.GetExistingMagEventSuggested(companyID, eventID);
                    // The three time conversions happen after the related lists are loaded. The
                    // result matches GetEvent's converted fields, but event_date was formatted
                    // independently above.
                    if (objMagEvent.is_auto_publish)
                    {
                        if (objMagEvent.auto_publish_date != null)
                        {
                            objMagEvent.auto_publish_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, objMagEvent.auto_publish_date);

                        }
                    }
                    if (objMagEvent.is_auto_archive)
                    {
                        if (objMagEvent.auto_archive_date != null)
                        {
                            objMagEvent.auto_archive_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, objMagEvent.auto_archive_date);
                        }
                    }
                    if (objMagEvent.date_time != null)
                    {
                        objMagEvent.date_time = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, objMagEvent.date_time);

                    }
                }

                return objMagEvent;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MagEventService:GetEvent", "eventID: " + eventID);
                return null;
            }
        }

        public bool UpdateEventDates(SELMELIN.POCOs.Magazine.Events.EventUpdateDatesRequest data, int personID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                // Loads the raw event row by the chart item's task_action_id and copies it into a
                // MagEventDetail. SingleOrDefault throws if several rows match; a missing row
                // makes the copy constructor receive null.
                SELMELIN.POCOs.Magazine.Events.MagEventDetail objMagEventDetail = new POCOs.Magazine.Events.MagEventDetail(magEventRepository.GetData("id = " + data.task_action_id, null).SingleOrDefault());
                // Only start_date is applied, and it is passed to the upsert without time-zone
                // conversion here. loginInfo is handed to the repository along with the detail.
                objMagEventDetail.date_time = data.start_date;
                magEventRepository.UpsertEvent(objMagEventDetail, personID, companyID, loginInfo);
                // true means the upsert returned without throwing. Any failure, including the
                // lookup, is logged and gives false.
                return true;
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:UpdateEventDates", "Event ID : " + data.task_action_id);
                return false;
            }
        }
        public byte[] GetExportFileFromSpecificActionFP(LoginInfo LoginUser, int TaskActionID, int storeID = 0)
        {
            try
            {
                // Exports one event, looked up by TaskActionID only, into a single workbook sheet.
                var result = magEventRepository.GetEventForExport(TaskActionID);

                Dictionary<string, Tuple<object, List<string>, Type>> dic = new Dictionary<string, Tuple<object, List<string>, Type>>();
                // Each dictionary entry is one sheet: sheet name mapped to the data, an empty
                // string list and the row type used for the columns.
                dic.Add("Event Details", new Tuple<object, List<string>, Type>(result, new List<string>() { }, typeof(POCOs.Magazine.Events.MagEventExcel)));

                return new ExcelReport<POCOs.Magazine.Events.EventFullExcel>().ExportExcelWithMultipleSheets(dic, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyTasksActionService:exportXLs", "");
                // On failure the caller still receives a workbook. It is built from an empty int
                // list with the sheet name "Error", so callers always get bytes rather than null.
                return new ExcelReport<int>().ExportExcel(new List<int>(), "Error", false);
            }
        }
        public byte[] GetExportForFlightPlanActions(LoginInfo LoginUser, SELMELIN.POCOs.Magazine.Events.EventChartViewModel filterObject)
        {
            try
            {
                // Same export as above, but the rows come from the chart filter, with the company
                // taken from the logged-in user.
                var result = magEventRepository.GetEventsForExport(filterObject, LoginUser.company);


                Dictionary<string, Tuple<object, List<string>, Type>> dic = new Dictionary<string, Tuple<object, List<string>, Type>>();
                dic.Add("Events", new Tuple<object, List<string>, Type>(result, new List<string>() { }, typeof(POCOs.Magazine.Events.MagEventExcel)));

                return new ExcelReport<POCOs.Magazine.Events.EventFullExcel>().ExportExcelWithMultipleSheets(dic, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyTasksActionService:GetExportForFlightPlanActions", "");
                return new ExcelReport<int>().ExportExcel(new List<int>(), "Error", false);
            }
        }

        public SELMELIN.POCOs.Magazine.Events.MagEventDetail GetTempEvent(int PersonID, int companyID)
        {
            try
            {
                SELMELIN.POCOs.Magazine.Events.MagEventDetail returnData = new SELMELIN.POCOs.Magazine.Events.MagEventDetail();
                // With PersonID 0 or below, no temp event is loaded, and the blank detail with its
                // default id is used for the attachment lookups.
                if (PersonID > 0)
                {
                    returnData = magEventRepository.GetTempEventDetail(PersonID, companyID);
                }

                if (returnData != null)
                {
                    // The Detail and List image ids go to attachmentId and attachmentId2, each 0
                    // when no image exists. Attachments is cleared afterwards so only the ids are
                    // returned.
                    returnData.Attachments = GetMagEventAttachmentByMagEventID(returnData.id, companyID, Convert.ToInt32(EventImageType.Detail));
                    returnData.attachmentId = (returnData != null && returnData.Attachments != null) ? returnData.Attachments.id : 0;

                    returnData.Attachments = GetMagEventAttachmentByMagEventID(returnData.id, companyID, Convert.ToInt32(EventImageType.List));
                    returnData.attachmentId2 = (returnData != null && returnData.Attachments != null) ? returnData.Attachments.id : 0;

                    returnData.Attachments = null;
                    return returnData;
                }
                else
                {
                    // When the temp-event lookup returns null, the same PersonID is passed as the
                    // request id to GetTempEventDetail_ByReqID, and that result is returned as is.
                    return magEventRepository.GetTempEventDetail_ByReqID(PersonID, companyID);
                }
                
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MagEventService:GetTempEvent", "PersonID: " + PersonID);
                return null;
            }
        }

        public SELMELIN.POCOs.Magazine.Events.MagEventDetail GetTempEventDetail_ByReqID(int req_id, int companyid)
        {
            // Pass-through with no error handling.
            return magEventRepository.GetTempEventDetail_ByReqID(req_id, companyid);
        }

        public void Removepermission(int person_id, int no, int companyID)
        {
            // Pass-through with no error handling; the meaning of no is decided by the repository.
            magEventRepository.Removepermission(person_id, no, companyID);
        }

        public List<SELMELIN.POCOs.Magazine.Events.MagEventDTO> GetEventsByCategory(int company_id, int category_id, int person_id)
        {
            // The initial empty list is always replaced by the repository result or by null from
            // the catch.
            List<SELMELIN.POCOs.Magazine.Events.MagEventDTO> returnData = new List<SELMELIN.POCOs.Magazine.Events.MagEventDTO>();
            try
            {
                returnData = magEventRepository.GetEventsByCategory(company_id, category_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductService:GetEventsByCategory", "Category ID : " + category_id);
                return null;
            }

            return returnData;
        }
        /// <summary>
        /// Builds the event for a given person through GetMagEventDetailById. Unlike GetEvent, it
        /// converts date_time without a null check and formats event_date from it unconditionally.
        /// A null date therefore throws, and the catch turns that into null.
        /// </summary>
        public SELMELIN.POCOs.Magazine.Events.MagEventDetail GetEventById(int eventID, int companyID, int person_id, string timezone_code)
        {
            try
            {
                SELMELIN.POCOs.Magazine.Events.MagEventDetail objMagEvent = new SELMELIN.POCOs.Magazine.Events.MagEventDetail();
                if (eventID > 0)
                {                    
                    objMagEvent = magEventRepository.GetMagEventDetailById(eventID, companyID, person_id);
                    objMagEvent.date_time = new TimeZoneConverter().ConvertTimeFromUtc(timezone_code, objMagEvent.date_time);
                    objMagEvent.event_date = getFullDateFormat(objMagEvent.date_time.Value);
                    SELMELIN.POCOs.Enums.EventStatus enumstatus = (SELMELIN.POCOs.Enums.EventStatus)objMagEvent.status;
                    objMagEvent.status_label = enumstatus.ToString();
                    // Prefers the List image and falls back to the Detail image. Unlike GetEvent,
                    // the attachment record is left on the result, including its file_data.
                    objMagEvent.Attachments = GetMagEventAttachmentByMagEventID(eventID, companyID, Convert.ToInt16(EventImageType.List));
                    objMagEvent.category_description = eventCategoryRepo.GetEventCategoryBreadcrumb(objMagEvent.event_category_id);
                    if (objMagEvent.Attachments == null)
                    {
                        objMagEvent.Attachments = GetMagEventAttachmentByMagEventID(eventID, companyID, Convert.ToInt16(EventImageType.Detail));
                    }
                    objMagEvent.Tags = magEventTagRepo.GetExistingTagsByEvent(companyID, eventID);
                    objMagEvent.MagEventVisibleToUser = magEventVisibleToUserRepo.GetExistingVisibleTo(companyID, eventID);
                    objMagEvent.MagEventSuggested = magEventSuggestedRepo.GetExistingMagEventSuggested(companyID, eventID);
                }
                return objMagEvent;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MagEventService:GetEvent", "eventID: " + eventID);
                return null;
            }
        }
        public void Update_Scheduled_Event_Status_To_Published()
        {
            try
            {
                // The repository decides which events are due. This method only applies the
                // Published status to each event it returns.
                List<SELMELIN.POCOs.Magazine.Events.MagEvent> EventDetails = magEventRepository.Get_Event_To_Publish();

                // A null or empty list means nothing is due, and the method returns without
                // changes.
                if (EventDetails != null && EventDetails.Count() > 0)
                {
                    int status = (int)Enums.EventStatus.Published;
                    foreach (var eventDetail in EventDetails)
                    {
                        // Each update has its own try, so a failing event is logged with its id
                        // and the loop moves on to the rest. The outer catch covers only the
                        // lookup.
                        try
                        {
                            magEventRepository.Update_Scheduled_Event_Status(eventDetail, status);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:Update_Scheduled_Event_Status_To_Published", "Event Id : " + eventDetail.id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:Update_Scheduled_Event_Status_To_Published", "");
            }
        }


        public void Update_Scheduled_Event_Status_To_Archived()
        {
            try
            {
                // Mirrors the publish job, using Get_Event_To_Archive and the Archive status.
                List<SELMELIN.POCOs.Magazine.Events.MagEvent> EventDetails = magEventRepository.Get_Event_To_Archive();

                if (EventDetails != null && EventDetails.Count() > 0)
                {
                    int status = (int)Enums.EventStatus.Archive;
                    foreach (var eventDetail in EventDetails)
                    {
                        // One failed archive update is logged with its event id and does not stop
                        // the remaining events.
                        try
                        {
                            magEventRepository.Update_Scheduled_Event_Status(eventDetail, status);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:Update_Scheduled_Event_Status_To_Archived", "Event Id : " + eventDetail.id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventService:Update_Scheduled_Event_Status_To_Archived", "");
            }
        }
    }
}
