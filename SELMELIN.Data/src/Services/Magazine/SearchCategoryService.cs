/*
 * Serves search categories and their image attachments for a company. Read calls for breadcrumbs,
 * dropdown lists, trees, and top-level and sub categories pass straight to the repository. Saving
 * a category that moves to a new parent first reorders its old siblings and then places it last
 * under the new parent. Attachment methods insert, update, delete and return images as a data URI
 * or a stream. Two scheduled-status methods move the categories chosen by the repository to a new
 * status one by one. Most methods catch exceptions, log them and return null, false, 0 or an empty
 * string; the pass-through readers let exceptions propagate.
 */
using SELMELIN.Data.Repositories.Classes.Magazine;
using System;
using System.Linq;
using System.Collections.Generic;
using SynoTo.Data;
using SELMELIN.Data;
using System.IO;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System.Web;
using System.Net.Mail;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.Data.Repositories.Classes;

namespace SELMELIN.Data.Services.Magazine
{
    public class SearchCategoryService
    {
        private string dbconnstr { get; set; }

        private string dbprovider { get; set; }

        /// <summary>
        /// Set only by the four-argument constructor; null with the other two.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private SearchCategoryRepository searchCategoryRepo { get; set; }
        private SearchCategoryAttachmentRepository searchCategoryAttachmentRepo { get; set; }

        //Connection String Constructor
        public SearchCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;

            this.searchCategoryRepo = new SearchCategoryRepository(dbconnstr, dbprovider, "id");
            this.searchCategoryAttachmentRepo = new SearchCategoryAttachmentRepository(dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);

        }

        /// <summary>
        /// Leaves notificationsSrv null.
        /// </summary>
        public SearchCategoryService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;

            this.searchCategoryRepo = new SearchCategoryRepository(dbconnstr, dbprovider, "id");
            this.searchCategoryAttachmentRepo = new SearchCategoryAttachmentRepository(dbconnstr, dbprovider, "id");
        }
        //Used only for Mocking
        public SearchCategoryService(SearchCategoryRepository searchCategoryRepo, SearchCategoryAttachmentRepository searchCategoryAttachmentRepo)
        {
            // Connection fields and notificationsSrv stay null with this constructor.
            this.searchCategoryRepo = searchCategoryRepo;
            this.searchCategoryAttachmentRepo = searchCategoryAttachmentRepo;
        }

        //------------ Service Methods ---------//
        public string GetSingleSearchCategoriesBreadcrumb(int companyID, int searchCategoryId)
        {
            // Pass-through methods like this one have no try/catch, so repository exceptions reach
            // the caller.
            return searchCategoryRepo.GetSingleSearchCategoriesBreadcrumb(companyID, searchCategoryId);
        }

        public List<Generic_DropdownList> GetSearchCategoriesBreadcrumb(int companyID, int excludeSearchCategoryId)
        {
            return searchCategoryRepo.GetSearchCategoriesBreadcrumb(companyID, excludeSearchCategoryId);
        }

        public List<Generic_DropdownList> GetSearchCategoriesLastChild(int companyID)
        {
            
            return searchCategoryRepo.GetSearchCategoriesLastChild(companyID);
        }

        /// <summary>
        /// depth defaults to 0 and is passed on unchanged; its meaning is set by the repository.
        /// </summary>
        public SearchCategoryTree GetSearchCategoryTree(int companyID, int depth = 0)
        {
            return searchCategoryRepo.GetSearchCategoryTree(companyID, depth);
        }

        public SearchCategoryDetail UpsertSearchCategory(SearchCategoryDetail data, int personID, int companyID)
        {
            try
            {
                // Only existing categories (id above 0) are checked for a parent change; new ones
                // go straight to the upsert.
                if (data.id > 0)
                {
                    // If no row matches this company and id, res is null and the next line throws,
                    // which the catch turns into a null result.
                    var res = searchCategoryRepo.GetData("company_id = " + companyID + " AND id = " + data.id, null).FirstOrDefault();
                    if (res.parent_id != data.parent_id)
                    {

                        // The category is reordered out of its old parent before its order is
                        // recomputed. Both helpers catch their own errors and return false or 0,
                        // so a failure there does not stop the upsert.
                        ReOrderCategoryByParentId(res.parent_id, data.id);

                        // The count is taken before the upsert, so it excludes the moving
                        // category. Example: three categories already under the new parent give
                        // order 3.
                        data.order = GetTotalSearchCategoryCountByParentId(data.parent_id);
                    }
                }
                return searchCategoryRepo.UpsertSearchCategory(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:UpsertSearchCategory", "Company ID |" + companyID);
                return null;
            }
        }

        public SearchCategoryAttachment UpsertSearchCategoryAttachment(SearchCategoryAttachment attachment, int personID, int companyID)
        {
            // An id of 0 means a new row and anything else means an update. There is no try/catch,
            // so errors propagate.
            if (attachment.id == 0)
            {

                searchCategoryAttachmentRepo.Insert(attachment);

            }
            else
            {
                searchCategoryAttachmentRepo.Update(attachment);
            }

            // Returns the argument object itself, not the value returned by Insert.
            return attachment;
        }

        public SearchCategoryAttachment InsertPendingSearchCategoryAttachment(SearchCategoryAttachment attachment, int personID, int companyID)
        {
            try
            {
                // Returns whatever Insert returns, or null after a logged exception.
                return searchCategoryAttachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:SearchCategoryService:InsertPendingSearchCategoryAttachment", string.Format("Company ID: {0} | Person ID: {1}", companyID,  personID));
                return null;
            }
        }

        public bool DeletePendingSearchCategoryAttachment(int id, int companyID)
        {
            try
            {
                // The company filter is checked before deleting, because the delete call below
                // takes only the id. SingleOrDefault throws if several rows match, and the catch
                // turns that into false.
                var attachment = searchCategoryAttachmentRepo.GetData(string.Format("id = {0} AND company_id = {1}", id, companyID), null).SingleOrDefault();

                if (attachment != null)
                {
                    searchCategoryAttachmentRepo.deleteSearchCategoryAttachments(id.ToString());
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:DeletePendingSearchCategoryAttachment", "companyID |" + companyID.ToString());
                return false;
            }
        }

        public bool DeleteSearchCategoryAttachment(int id, int personID, int companyID)
        {
            try
            {
                // This lookup skips rows with is_deleted set, so an attachment that was already
                // deleted gives false.
                var attachment = GetSearchCategoryAttachmentByID(id, companyID);

                if (attachment != null)
                {
                    // last_user is set before Delete so the repository receives the deleting
                    // person with the row.
                    attachment.last_user = personID;
                    searchCategoryAttachmentRepo.Delete(attachment);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:DeleteSearchCategoryAttachment", "companyID |" + companyID.ToString());
                return false;
            }
        }

        public string GetSearchCategoryImageBySearchCategoryId(int category_id)
        {
            try
            {
                // Filters by category id only and takes the first match.
                var attachment = searchCategoryAttachmentRepo.GetData("search_category_id=" + category_id, null).FirstOrDefault();

                if (attachment != null)
                {
                    // The prefix is always image/png whatever the stored bytes are. An empty
                    // string is returned when there are no bytes, no attachment or an error.
                    return attachment.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(attachment.file_data) : "";
                }

                return "";
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:GetCategoryImageByCategoryId", "Article Category ID : " + category_id);
                return "";
            }
        }

        public SearchCategoryAttachment GetSearchCategoryAttachmentByID(int id, int companyID)
        {
            try
            {
                // Null means either no live row for this company or a logged error.
                return searchCategoryAttachmentRepo.GetData("is_deleted = false and id=" + id + " and company_id=" + companyID, null).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:GetSearchCategoryAttachmentByID", "companyID |" + companyID.ToString());
                return null;
            }
        }

        public SearchCategoryAttachment GetSearchCategoryAttachmentByCategoryID(int search_category_id, int companyID)
        {
            // No try/catch, so query errors reach the caller.
            return searchCategoryAttachmentRepo.GetData("is_deleted = false and search_category_id=" + search_category_id + " and company_id=" + companyID, null).FirstOrDefault();
        }

        public System.IO.Stream GetSearchCategoryImage(int search_category_id)
        {
            try
            {
                var attachment = searchCategoryAttachmentRepo.GetData("search_category_id=" + search_category_id, null).FirstOrDefault();

                if (attachment != null)
                {
                    // The caller owns the returned stream and should dispose it. If file_data is
                    // null, Write throws and the method returns null.
                    MemoryStream ms = new MemoryStream();
                    ms.Write(attachment.file_data, 0, attachment.file_data.Length);
                    // The position is rewound after writing; without this the reader would start
                    // at the end and read nothing.
                    ms.Position = 0;

                    return ms;
                }

                // With no attachment, a placeholder image is opened read-only from the application
                // base directory.
                return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_avatar.jpg", FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:GetSearchCategoryImage", "Search ID : " + search_category_id);
                return null;
            }
        }

        /// <summary>
        /// The return type is object: true when updated, false when the attachment id is not found,
        /// and null after a logged error.
        /// </summary>
        public object UpdateSearchCategoryIdInSearchCategoryAttachment(int searchCategoryId, int attachmentId)
        {
            try
            {
                // Looked up by attachment id alone, with no company or is_deleted filter.
                var attachment = searchCategoryAttachmentRepo.GetData("id=" + attachmentId, null).FirstOrDefault();

                if (attachment != null)
                {
                    attachment.search_category_id = searchCategoryId;
                    searchCategoryAttachmentRepo.Update(attachment);

                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:GetSearchCategoryImage", "Search Category ID : " + searchCategoryId);
                return null;
            }
        }

        public object UpdateSearchCategoryOrder(SearchCategoryOrder searchCategoryOrder)
        {
            try
            {
                // Returns the repository's result, or null after a logged error.
                return searchCategoryRepo.UpdateSearchCategoryOrder(searchCategoryOrder);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:UpdateSearchCategoryOrder", "");
                return null;
            }
        }

        public int GetTotalSearchCategoryCountByParentId(int parent_id)
        {
            try
            {
                // Returns 0 on error, which looks the same as a parent with no children.
                return searchCategoryRepo.GetTotalCount("parent_id = " + parent_id, null);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:GetTotalSearchCategoryCountByParentId", "Parent Id:" + parent_id);

                return 0;
            }
        }

        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            try
            {
                // Returns false on error; UpsertSearchCategory ignores this value.
                return searchCategoryRepo.ReOrderCategoryByParentId(parent_id, category_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:ReOrderCategoryByParentId", "Parent Id:" + parent_id);

                return false;
            }
        }
        public SearchCategoryDTO GetTopLevelCategories(int companyID)
        {
            return searchCategoryRepo.getTopLevelCategories(companyID);
        }

        public List<SearchCategoryNodeDTO> GetSubCategoryDetails(int categoryId, int companyID)
        {
            return searchCategoryRepo.getSubCategoryDetails(categoryId, companyID);
        }

        public void Update_Scheduled_Search_Category_Status_To_Published()
        {
            try
            {
                // The repository chooses which categories are due; each one is then given status
                // 20.
                List<SearchCategory> search_categories = searchCategoryRepo.Get_Search_Categories_To_Publish();
                int status = 20;

                foreach (var item in search_categories)
                {
                    // Each item has its own try, so one failure is logged with its id and the loop
                    // carries on with the rest.
                    try
                    {
                        searchCategoryRepo.Update_Scheduled_Search_Category_Status(item, status);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:Update_Scheduled_Search_Category_Status_To_Published", "Search Category Id : " + item.id);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when fetching the list fails.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:Update_Scheduled_Search_Category_Status_To_Published", "");
            }
        }

        public void Update_Scheduled_Search_Category_Status_To_Archived()
        {
            try
            {
                // Same flow as the publish method, but with the archive query and status 30.
                List<SearchCategory> search_categories = searchCategoryRepo.Get_Search_Categories_To_Archive();
                int status = 30;

                foreach (var item in search_categories)
                {
                    try
                    {
                        searchCategoryRepo.Update_Scheduled_Search_Category_Status(item, status);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:Update_Scheduled_Search_Category_Status_To_Archived", "Search Category Id : " + item.id);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when fetching the list fails.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchCategoryService:Update_Scheduled_Search_Category_Status_To_Archived", "");
            }
        }
    }
}
