/*
 * Manages event categories and their image attachments on top of EventCategoryRepository and
 * EventCategoryAttachmentRepository. Category calls mostly pass through to the repository.
 * UpsertEventCategory adds one step: when a saved category changes parent, it reorders the old
 * parent's children and places the category last under the new parent. Attachment calls insert,
 * update, look up and delete rows, and turn an attachment's file_data into a stream or a base64
 * data URI. Two scheduled-status methods fetch categories due for publishing or archiving and set
 * their status one by one. Most methods catch exceptions and log them through ErrorHandler; where
 * they return a value, they fall back to null, false, 0 or an empty string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using log4net;
using log4net.Config;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Interfaces;
using BTInfra.Data;
using SELMELIN.POCOs.Magazine.Events;

namespace SELMELIN.Data.Services.Magazine
{
    public class EventCategoryService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private Repositories.Classes.Magazine.EventCategoryRepository eventCategoryRepo { get; set; }
        private Repositories.Classes.Magazine.Event.EventCategoryAttachmentRepository eventCategoryAttachmentRepo { get; set; }

        /// <summary>
        /// Builds both repositories on the main connection and a NotificationService on the files
        /// connection. The two-argument constructor skips the NotificationService.
        /// </summary>
        public EventCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            eventCategoryRepo = new Repositories.Classes.Magazine.EventCategoryRepository(dbconnstr, dbprovider, "id");
            eventCategoryAttachmentRepo = new Repositories.Classes.Magazine.Event.EventCategoryAttachmentRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public EventCategoryService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            eventCategoryRepo = new Repositories.Classes.Magazine.EventCategoryRepository(dbconnstr, dbprovider, "id");
            eventCategoryAttachmentRepo = new Repositories.Classes.Magazine.Event.EventCategoryAttachmentRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repositories as they are, so the connection fields and notificationsSrv
        /// stay unset.
        /// </summary>
        public EventCategoryService(Repositories.Classes.Magazine.EventCategoryRepository eventCategoryRepo, Repositories.Classes.Magazine.Event.EventCategoryAttachmentRepository eventCategoryAttachmentRepo)
        {
            this.eventCategoryRepo = eventCategoryRepo;
            this.eventCategoryAttachmentRepo = eventCategoryAttachmentRepo;
        }

        /// <summary>
        /// isPublishedOnly defaults to false, and excludeEventCategoryId is handed to the
        /// repository unchanged.
        /// </summary>
        public List<Generic_DropdownList> GetEventCategoriesBreadcrumb(int companyID, int excludeEventCategoryId, bool isPublishedOnly = false)
        {
            return eventCategoryRepo.GetEventCategoriesBreadcrumb(companyID, excludeEventCategoryId, isPublishedOnly);
        }


        /// <summary>
        /// Always passes false as the repository's second argument; callers cannot change it
        /// through this method.
        /// </summary>
        public List<Generic_DropdownList> GetEventCategoriesLastChild(int companyID)
        {
            return eventCategoryRepo.GetEventCategoriesLastChild(companyID,false);
        }

        /// <summary>
        /// The repository takes depth before loginInfo, the reverse of this method's parameter
        /// order.
        /// </summary>
        public POCOs.Magazine.Events.EventCategoryTree GetEventCategoryTree(int companyID, LoginInfo loginInfo,  int depth = 0)
        {
            return this.eventCategoryRepo.GetEventCategoryTree(companyID, depth, loginInfo);
        }

        /// <summary>
        /// For a new category (id 0 or less) the data goes straight to the repository. For an
        /// existing one the stored row is read first. If no row matches, reading parent_id throws
        /// and the catch returns null.
        /// </summary>
        public POCOs.Magazine.EventCategoryDetail UpsertEventCategory(POCOs.Magazine.EventCategoryDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                if (data.id > 0)
                {
                    //When existing, We check if it has been moved as to a new parent folder
                    var existingEventCategory = eventCategoryRepo.GetData("company_id = " + companyID + " AND id = " + data.id, null).FirstOrDefault();
                    // Only a changed parent triggers reordering. A save under the same parent
                    // keeps the order sent in data.
                    if (existingEventCategory.parent_id != data.parent_id)
                    {
                        //We need to re-order the existing folders before moving to new parent folder
                        ReOrderCategoryByParentId(existingEventCategory.parent_id, data.id);
                        //Move folder to the last of the new parent folder
                        data.order = GetTotalEventCategoryCountByParentId(data.parent_id);
                    }
                }

                return eventCategoryRepo.UpsertEventCategory(data, personID, companyID, loginInfo);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:UpsertEventCategory", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// An id of 0 selects Insert; any other id selects Update. The passed object is returned
        /// either way, not Insert's result. Exceptions are not caught here.
        /// </summary>
        public POCOs.Magazine.Events.EventCategoryAttachment UpsertEventCategoryAttachment(POCOs.Magazine.Events.EventCategoryAttachment attachment, int personID, int companyID)
        {
            if (attachment.id==0)
            {
                eventCategoryAttachmentRepo.Insert(attachment);
              
            }
            else
            {
                eventCategoryAttachmentRepo.Update(attachment);
            }
            return attachment;
        }

        /// <summary>
        /// Returns the repository's inserted attachment, or null after logging a failure.
        /// </summary>
        public POCOs.Magazine.Events.EventCategoryAttachment InsertPendingEventCategoryAttachment(POCOs.Magazine.Events.EventCategoryAttachment attachment, int personID, int companyID)
        {
            try
            {
                return eventCategoryAttachmentRepo.Insert(attachment);
                
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:EventCategoryService:InsertPendingEventCategoryAttachment", string.Format("Event Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }
        /// <summary>
        /// The row must match both id and company before deleteEventCategoryAttachments runs with
        /// the id as text; is_deleted is not checked here. SingleOrDefault throws if more than one
        /// row matches, which ends in false.
        /// </summary>
        public bool DeletePendingEventCategoryAttachment(int id, int companyID)
        {
            try
            {
                if (eventCategoryAttachmentRepo.GetData(string.Format("id = {0} AND company_id = {1}", id, companyID), null).SingleOrDefault() != null)
                {
                    eventCategoryAttachmentRepo.deleteEventCategoryAttachments(id.ToString());
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:DeletePendingEventCategoryAttachment", "companyID |" + companyID);
                return false;
            }
        }
        /// <summary>
        /// Goes through GetEventCategoryAttachmentByID, so only a row that is not marked deleted
        /// and belongs to the company is found. last_user is set to personID before Delete receives
        /// the entity.
        /// </summary>
        public bool DeleteEventCategoryAttachment(int id, int personID, int companyID)
        {
            try
            {
                var attachment = this.GetEventCategoryAttachmentByID(id, companyID);
                if (attachment != null)
                {
                    attachment.last_user = personID;
                    eventCategoryAttachmentRepo.Delete(attachment);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:DeleteEventCategoryAttachment", "companyID |" + companyID);
                return false;
            }
        }

        public POCOs.Magazine.Events.EventCategoryAttachment GetEventCategoryAttachmentByID(int id, int companyID)
        {
            try
            {
                // Returns the first match, or null when nothing matches or the query fails.
                return eventCategoryAttachmentRepo.GetData("is_deleted = false and id="+ id+ " and company_id="+ companyID, null).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:GetEventCategoryAttachmentByID", "companyID |" + companyID);
                return null;
            }
        }

        public POCOs.Magazine.Events.EventCategoryAttachment GetEventCategoryAttachmentByEventCategoryID(int event_category_id, int companyID)
        {
            // Unlike the lookup by id, this one has no catch, so a failed query reaches the
            // caller.
            return eventCategoryAttachmentRepo.GetData("is_deleted = false and event_category_id=" + event_category_id + " and company_id=" + companyID, null).FirstOrDefault();
        }

        /// <summary>
        /// The returned stream belongs to the caller, who must dispose it. With no attachment row,
        /// a default image file is opened from the application's base directory. A missing file or
        /// null file_data throws, and the catch returns null.
        /// </summary>
        public Stream GetEventCategoryImage(int event_category_id)
        {
            try
            {

                var model = eventCategoryAttachmentRepo.GetData("event_category_id=" + event_category_id, null).FirstOrDefault();
                if (model != null)
                {
                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    ms.Write(model.file_data, 0, model.file_data.Length);
                    // Writing leaves the position at the end; resetting it lets the caller read
                    // from the first byte.
                    ms.Position = 0;

                    return ms;


                }
                else
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_avatar.jpg", FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:EventCategoryService:GetEventCategoryImage", "Event Category ID : " + event_category_id);
                return null;
            }
        }
        /// <summary>
        /// Returns an empty string when no row exists, when file_data is null or when the query
        /// fails, so callers test for empty rather than null.
        /// </summary>
        public string GetEventCategoryImageByEventCategoryId(int event_category_id)
        {
            try
            {

                var model = eventCategoryAttachmentRepo.GetData("event_category_id=" + event_category_id, null).FirstOrDefault();
                if (model != null)
                {
                    if (model.file_data != null)
                    {
                        string imageBase64 = Convert.ToBase64String(model.file_data);
                        // The URI always uses the image/png type. For example, bytes 0x01 0x02
                        // give "data:image/png;base64,AQI=".
                        return String.Format("data:image/png;base64," + imageBase64);
                    }
                    else
                        return "";

                }
                else
                    return "";
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:EventCategoryService:GetEventCategoryImageByEventCategoryId", "Event Category ID : " + event_category_id);
                return "";
            }
        }
        /// <summary>
        /// Looks up the attachment by id only and stores the new event_category_id. The object
        /// result is true after the update, false when no row matches, and null when an exception
        /// is caught.
        /// </summary>
        public object UpdateEventCategoryIdInEventCategoryAttachment(int eventCategoryId, int attachmentId)
        {
            try
            {
                var attachment = eventCategoryAttachmentRepo.GetData("id=" + attachmentId, null).FirstOrDefault();

                if (attachment != null)
                {
                    attachment.event_category_id = eventCategoryId;
                    eventCategoryAttachmentRepo.Update(attachment);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:EventCategoryService:UpdateEventCategoryImage", "Event Category ID : " + eventCategoryId);
                return null;
            }
        }

        /// <summary>
        /// Passes the repository's result through, or returns null after logging a failure.
        /// </summary>
        public object UpdateEventCategoryOrder(POCOs.Magazine.EventCategoryOrder categoryOrder)
        {
            try
            {
                return eventCategoryRepo.UpdateCategoryOrder(categoryOrder);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:EventCategoryService:UpdateEventCategoryOrder", "");
                return null;
            }
        }
        public string GetEventCategoryBreadcrumb(int category_id)
        {
            return eventCategoryRepo.GetEventCategoryBreadcrumb(category_id);
        }
        /// <summary>
        /// The filter counts rows by parent_id alone. On failure it returns 0, which
        /// UpsertEventCategory then uses as the order.
        /// </summary>
        public int GetTotalEventCategoryCountByParentId(int parent_id)
        {
            try{
                return eventCategoryRepo.GetTotalCount("parent_id = "+parent_id, null);
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:GetTotalEventCategoryCountByParentId", "Parent Id:"+parent_id);
                return 0;
            }
        }
        /// <summary>
        /// Returns the repository's result, or false after logging a failure.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            try
            {
                return eventCategoryRepo.ReOrderCategoryByParentId(parent_id, category_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:ReOrderCategoryByParentId", "Parent Id:" + parent_id);
                return false;
            }
        }
        public POCOs.Magazine.Events.EventCategoryDTO GetTopLevelCategories(int companyID, int status, int person_id, string timezone_code)
        {
            return eventCategoryRepo.getTopLevelCategories(companyID, status, person_id, timezone_code);
        }
        /// <summary>
        /// Each status change runs inside its own try, so a failure is logged with that category's
        /// id and the loop moves on. A null or empty list from the repository does nothing.
        /// </summary>
        public void Update_Scheduled_Category_Status_To_Published()
        {
            try
            {
                var categories = eventCategoryRepo.Get_Event_Categories_To_Publish();
                if(categories!=null && categories.Count() > 0)
                {
                    // The enum is cast to int once, outside the loop, and the same value is used
                    // for every category.
                    var status = (int)Enums.EventCategoryStatus.Published;
                    foreach (var category in categories)
                    {
                        try
                        {
                            eventCategoryRepo.Update_Scheduled_Category_Status(category, status);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:Update_Scheduled_Category_Status_To_Published", "Event Category Id : " + category.id);
                        }
                    }
                    
                }

                
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:Update_Scheduled_Category_Status_To_Published", "");
            }
        }


        /// <summary>
        /// Mirrors the publishing job, using Get_Event_Categories_To_Archive and the Archived
        /// status. Failures for single categories are logged and skipped.
        /// </summary>
        public void Update_Scheduled_Category_Status_To_Archived()
        {
            try
            {
                var categories = eventCategoryRepo.Get_Event_Categories_To_Archive();
                if (categories != null && categories.Count() > 0)
                {
                    var status = (int)Enums.EventCategoryStatus.Archived;
                    foreach (var category in categories)
                    {
                        try
                        {
                            eventCategoryRepo.Update_Scheduled_Category_Status(category, status);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:Update_Scheduled_Category_Status_To_Archived", "Event Category Id : " + category.id);
                        }
                    }

                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:EventCategoryService:Update_Scheduled_Category_Status_To_Archived", "");
            }
        }

    }
}
