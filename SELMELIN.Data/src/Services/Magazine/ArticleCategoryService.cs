/*
 * Serves a company's magazine categories and the image attachments tied to them, on top of an
 * article-category repository and a category-attachment repository. Reads (breadcrumb and child
 * dropdowns, trees, top-level and sub-category DTOs, widget settings) go straight to the category
 * repository. Saving a category that moves to a new parent first closes the gap under the old
 * parent and then appends it under the new one. Attachments are inserted as pending rows, linked
 * to a category later, and read back as a stream or a base64 data URI. Many methods log through
 * ErrorHandler.ErrorLog and return a fallback value instead of throwing, while the plain
 * pass-throughs let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.Data.Messaging;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using SELMELIN.Data;
using BTInfra.Data;
using SELMELIN.POCOs.Magazine;
using Npgsql;
using System.IO;
using Microsoft.AspNet.Identity.EntityFramework;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Services.Magazine
{
    /// <summary>
    /// Both repositories are built with the same connection string and provider, and each gets "id"
    /// as its third constructor argument, so category and attachment rows live in one database.
    /// </summary>
    public class ArticleCategoryService
    {
        #region Objects, Local Variables, Other Initializations
        /// <summary>
        /// Only the string-based constructors set these; the repository-injection constructor
        /// leaves them null, and the methods below reach the database only through the two
        /// repositories.
        /// </summary>
        string dbconnstr { get; set; }
        string dbprovider { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor, from the separate files connection string and
        /// provider; the other two constructors leave it null.
        /// </summary>
        NotificationService notificationsSrv { get; set; }
        ArticleCategoryRepository articleCategoryRepo { get; set; }
        CategoryAttachmentRepository categoryAttachmentRepo { get; set; }
        public ArticleCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            articleCategoryRepo = new ArticleCategoryRepository(dbconnstr, dbprovider, "id");
            categoryAttachmentRepo = new CategoryAttachmentRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public ArticleCategoryService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            articleCategoryRepo = new ArticleCategoryRepository(dbconnstr, dbprovider, "id");
            categoryAttachmentRepo = new CategoryAttachmentRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes ready-made repositories, so dbconnstr, dbprovider and notificationsSrv stay null.
        /// </summary>
        public ArticleCategoryService(ArticleCategoryRepository articleCategoryRepo, CategoryAttachmentRepository categoryAttachmentRepo)
        {
            this.articleCategoryRepo = articleCategoryRepo;
            this.categoryAttachmentRepo = categoryAttachmentRepo;
        }


        #endregion

        public List<Generic_DropdownList> GetArticleCategoriesBreadcrumb(int companyID, int excludeCategoryId, bool isPublishedOnly = false)
        {
            return articleCategoryRepo.GetArticleCategoriesBreadcrumb(companyID, excludeCategoryId, isPublishedOnly);
        }
        /// <summary>
        /// Makes the same repository call with the same arguments as
        /// GetArticleCategoriesBreadcrumb, so both methods return the same list.
        /// </summary>
        public List<Generic_DropdownList> GetArticleCategoriesBreadcrumbbyHomepage(int companyID, int excludeCategoryId, bool isPublishedOnly = false)
        {
            return articleCategoryRepo.GetArticleCategoriesBreadcrumb(companyID, excludeCategoryId, isPublishedOnly);
        }

        public List<Generic_DropdownList> GetArticleCategoriesLastChild(int companyID)
        {
            return articleCategoryRepo.GetArticleCategoriesLastChild(companyID);
        }

        /// <summary>
        /// The repository expects depth before loginInfo, so the arguments are reordered here.
        /// </summary>
        public ArticleCategoryTree GetArticleCategoryTree(int companyID, LoginInfo loginInfo, int depth = 0)
        {
            return articleCategoryRepo.GetArticleCategoryTree(companyID,depth, loginInfo);
        }

        /// <summary>
        /// For an existing category (id &gt; 0), the stored row is loaded within the company to
        /// compare parents. If the parent changed, the old parent's children are reordered around
        /// this category and its order is set to the current child count of the new parent.
        /// Example: moving category 9 from parent 2 to parent 5, where parent 5 has three children,
        /// reorders parent 2 and gives category 9 order 3. New categories (id 0) skip this step and
        /// go straight to the repository upsert.
        /// </summary>
        public ArticleCategoryDetail UpsertCategory(ArticleCategoryDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                if (data.id > 0)
                {
                    var cat = articleCategoryRepo.GetData($"company_id = {companyID} AND id = {data.id}", null).FirstOrDefault();
                    if (cat.parent_id != data.parent_id) {
                        // This must run before the upsert, while the database still holds the old
                        // parent_id.
                        ReOrderCategoryByParentId(cat.parent_id, data.id);
                        // The count is taken before the save, so the moved category is not yet
                        // under the new parent and is not counted.
                        data.order = GetTotalCategoryCountByParentId(data.parent_id);
                    }
                }
                return articleCategoryRepo.UpsertCategory(data, personID, companyID, loginInfo);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleCategoryService:UpsertCategory", "Company ID |" + companyID);
                // Any failure, including in the reorder steps, is logged with the company id and
                // gives null, so callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// An id of 0 means a new row, which is inserted; any other id updates the existing row.
        /// There is no try/catch, so repository errors reach the caller. The object passed in is
        /// returned, not the value returned by Insert.
        /// </summary>
        public CategoryAttachment UpsertCategoryAttachment(CategoryAttachment attachment, int personID, int companyID)
        {
                if (attachment.id == 0)
                {
                    categoryAttachmentRepo.Insert(attachment);
                }
                else
                {
                    categoryAttachmentRepo.Update(attachment);
                }
                return attachment;
        }

        /// <summary>
        /// Returns whatever the repository's Insert returns, or null after logging if it throws.
        /// </summary>
        public CategoryAttachment InsertPendingCategoryAttachment(CategoryAttachment attachment, int personID, int companyID)
        {
            try
            {
                return categoryAttachmentRepo.Insert(attachment);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN:Data:ArticleCategoryService:InsertPendingCategoryAttachment", string.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }

        /// <summary>
        /// The row must match both the id and the company before it is deleted; otherwise false is
        /// returned. SingleOrDefault throws if more than one row matches, and the catch turns that
        /// into false.
        /// </summary>
        public bool DeletePendingCategoryAttachment(int id, int companyID)
        {
            try
            {
                if (categoryAttachmentRepo.GetData(string.Format("id = {0} AND company_id = {1}", id, companyID)).SingleOrDefault() != null)
                {
                    // The delete call takes the id as a string.
                    categoryAttachmentRepo.deleteCategoryAttachments(id.ToString());
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleCategoryService:DeletePendingCategoryAttachment", "companyID |" + companyID);
                return false;
            }
        }

        /// <summary>
        /// The lookup goes through GetCategoryAttachmentByID, so only non-deleted rows of this
        /// company can be removed. Returns false when none is found or on any error.
        /// </summary>
        public bool DeleteCategoryAttachment(int id, int personID, int companyID)
        {
            try
            {
                CategoryAttachment attachment = GetCategoryAttachmentByID(id, companyID);
                if (attachment != null)
                {
                    // last_user is set on the object only; the repository's single-row Delete is
                    // not offered, so the row is removed by its id.
                    attachment.last_user = personID;
                    categoryAttachmentRepo.deleteCategoryAttachments(id.ToString());
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleCategoryService:DeleteCategoryAttachment", "companyID |" + companyID);
                return false;
            }
        }

        /// <summary>
        /// Only rows with is_deleted = false are matched, within the given company. Returns null
        /// when no row matches or the query fails.
        /// </summary>
        public CategoryAttachment GetCategoryAttachmentByID(int id, int companyID)
        {
            try
            {
                return categoryAttachmentRepo.GetData("is_deleted = false and id=" + id + " and company_id=" + companyID).FirstOrDefault();

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleCategoryService:GetCategoryAttachmentByID", "companyID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// No try/catch, so query errors propagate. Returns null when the category has no
        /// non-deleted attachment in that company.
        /// </summary>
        public CategoryAttachment GetCategoryAttachmentByCategoryID(int category_id, int companyID)
        {
            return categoryAttachmentRepo.GetData("is_deleted = false and category_id=" + category_id + " and company_id=" + companyID).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first matching attachment's bytes as an in-memory stream, or an open
        /// read-only stream on the fallback image file when none exists, or null on error. The
        /// caller gets an open stream in either success case.
        /// </summary>
        public Stream GetCategoryImage(int category_id)
        {
            try
            {
                // Deleted images are skipped. This lookup does not filter by company, unlike
                // GetCategoryAttachmentByCategoryID.
                var attachment = categoryAttachmentRepo.GetData("is_deleted is not true and category_id=" + category_id).FirstOrDefault();
                if (attachment != null)
                {
                    MemoryStream ms = new MemoryStream();
                    ms.Write(attachment.file_data, 0, attachment.file_data.Length);
                    // Write leaves the position at the end of the data; without this rewind, a
                    // reader would get zero bytes.
                    ms.Position = 0;
                    return ms;
                }
                else
                {
                    // The fallback path is built from the application base directory, so the file
                    // must exist there or the catch returns null.
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_avatar.jpg", FileMode.Open, FileAccess.Read);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCategoryService:GetCategoryImage", "Article ID : " + category_id);
                return null;
            }
        }

        /// <summary>
        /// The filter "is not true" matches rows whose is_deleted is false or null, unlike the "=
        /// false" filter used by GetCategoryAttachmentByID.
        /// </summary>
        public string GetCategoryImageByCategoryId(int category_id)
        {
            try
            {
                var attachment = categoryAttachmentRepo.GetData("is_deleted is not true and category_id=" + category_id).FirstOrDefault();
                if (attachment != null)
                {
                    // The prefix is always image/png, whatever format the stored bytes are in. A
                    // row with null file_data gives an empty string, the same as no row.
                    return attachment.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(attachment.file_data) : "";
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCategoryService:GetCategoryImageByCategoryId", "Article Category ID : " + category_id);
                return "";
            }
        }

        /// <summary>
        /// Links a pending attachment to a category only while its category_id is still 0. Example:
        /// attachment 7 with category_id 0 and categoryId 12 is updated to 12 and returns true; a
        /// second call returns false because it is already linked. Returns null on error, so the
        /// object result holds either a bool or null.
        /// </summary>
        public object UpdateCategoryIdInCategoryAttachment(int categoryId, int attachmentId)
        {
            try
            {
                CategoryAttachment attach = categoryAttachmentRepo.GetData("id=" + attachmentId).FirstOrDefault();

                if (attach != null && attach.category_id == 0)
                {
                    attach.category_id = categoryId;
                    categoryAttachmentRepo.Update(attach);
                    return true;
                }
                else
                {
                    return false;
                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCategoryService:GetCategoryImage", "Category ID : " + categoryId);
                return null;
            }
        }

        /// <summary>
        /// Passes the repository result through as object, or null after logging a failure.
        /// </summary>
        public object UpdateCategoryOrder(ArticleCategoryOrder categoryOrder)
        {
            try
            {
                return articleCategoryRepo.UpdateCategoryOrder(categoryOrder);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleCategoryService:UpdateCategoryOrder", "");
                return null;
            }
        }

        /// <summary>
        /// Counts category rows by parent id alone. On error it returns 0, which callers cannot
        /// tell apart from a parent with no children; UpsertCategory would then give the moved
        /// category order 0.
        /// </summary>
        public int GetTotalCategoryCountByParentId(int parent_id)
        {
            try
            {
                return articleCategoryRepo.GetTotalCount("parent_id = "+ parent_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleCategoryService:GetTotalCategoryCountByParentId", "Parent Id:" + parent_id);
                return 0;
            }
        }
        /// <summary>
        /// Returns the repository's result, or false if it throws.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            try
            {
                return articleCategoryRepo.ReOrderCategoryByParentId(parent_id, category_id);
                
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleCategoryService:ReOrderCategoryByParentId", "Parent Id:" + parent_id);
                return false;
            }
        }
        /// <summary>
        /// Returns null after logging if the repository throws.
        /// </summary>
        public ArticleCategoryDetail GetArticledetails(int category_id)
        {
            try
            {
                return articleCategoryRepo.GetArticledetails(category_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:ArticleCategoryServices:GetArticledetails", "");
                return null;
            }
        }

        public WidgetSettingDetail getSingleWidgetSettingDetailByID(int id) {
            return articleCategoryRepo.getSingleWidgetSettingDetailByID(id);
        }
        public WidgetSettingDetail GetMagWidgetSettingDetailsByCategoryID(int id) {
            return articleCategoryRepo.GetMagWidgetSettingDetailsByCategoryID(id);
        }

        /// <summary>
        /// Returns the repository's result, or 0 when the delete throws.
        /// </summary>
        public int Deletecategory(int id)
        {
            try
            {
                return articleCategoryRepo.DeleteCategory(id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:ArticleCategoryService:Deletecategory", "ID : " + id);
                return 0;
            }
        }

        public bool CheckArticlecategory(int category_id, int companyID)
        {
            return articleCategoryRepo.GetArticlecategorydata( category_id, companyID);
        }

        

        /// <summary>
        /// By default the top level is loaded (depth 0) and images are included.
        /// </summary>
        public ArticleCategoryDTO GetArticleCategory(int companyID, int depth = 0, bool loadImage = true)
        {
            return articleCategoryRepo.GetArticleCategory(companyID, depth, loadImage);
            
        }

        public ArticleCategoryDTO GetTopLevelCategories(int companyID, int status, bool loadsubcat_article, bool loadImage)
        {
            return articleCategoryRepo.getTopLevelCategories(companyID,status, loadsubcat_article, loadImage);

        }


        public List<ArticleCategoryNodeDTO> GetSubCategoryDetails(int categoryId, int companyID, bool loadImage)
        {
            return articleCategoryRepo.getSubCategoryDetails(categoryId, companyID, loadImage);
        }

        public List<Generic_DropdownList> GetArticleCategoriesChild(int companyID, int excludeCategoryId, List<ArticleCategoryTreeView> categoriesdata, bool isPublishedOnly = false)
        {
            return articleCategoryRepo.GetArticleChildCategoriesBycatid(companyID, excludeCategoryId, isPublishedOnly, categoriesdata);
        }

        public List<ArticleCategoryTreeView> GetArticleCategoriesChildListdata(int companyID, bool isPublishedOnly = false)
        {
            return articleCategoryRepo.GetArticleChildCategoriesdatalist(companyID, isPublishedOnly);
        }

        /// <summary>
        /// Scheduled job that moves every category returned by the repository's to-publish query to
        /// the Published status. Each update has its own try/catch, so one failing category is
        /// logged with its id and the loop goes on. A null or empty list does nothing. Errors in
        /// the query itself are logged without an id.
        /// </summary>
        public void Update_Scheduled_Article_Category_Status_To_Published()
        {
            try
            {
                List<ArticleCategory> Scheduled_Article_Category_To_Publish = articleCategoryRepo.Get_Article_Categories_To_Publish();
                if (Scheduled_Article_Category_To_Publish != null && Scheduled_Article_Category_To_Publish.Count() > 0)
                {
                    int published_status_ID = (int)Enums.ArticleCategoryStatus.Published;
                    foreach (ArticleCategory article_category in Scheduled_Article_Category_To_Publish)
                    {
                        try
                        {
                            articleCategoryRepo.Update_Scheduled_Category_Status(article_category, published_status_ID);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCategoryService:Update_Scheduled_Article_Category_Status_To_Published", "Article Category Id : " + article_category.id);
                        }
                    }
                }
            }
            catch (Exception ex) { ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCategoryService:Update_Scheduled_Article_Category_Status_To_Published", ""); }
        }

        /// <summary>
        /// Same flow as the publish job, but it sets the Archived status on the categories returned
        /// by the to-archive query.
        /// </summary>
        public void Update_Scheduled_Article_Category_Status_To_Archived()
        {
            try
            {
                List<ArticleCategory> Scheduled_Article_Category_To_Archive = articleCategoryRepo.Get_Article_Categories_To_Archive();
                if (Scheduled_Article_Category_To_Archive != null && Scheduled_Article_Category_To_Archive.Count() > 0)
                {
                    int archived_status_ID = (int)Enums.ArticleCategoryStatus.Archived;
                    foreach (ArticleCategory article_category in Scheduled_Article_Category_To_Archive)
                    {
                        try
                        {
                            articleCategoryRepo.Update_Scheduled_Category_Status(article_category, archived_status_ID);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCategoryService:Update_Scheduled_Article_Category_Status_To_Archived", "Article Category Id : " + article_category.id);
                        }
                    }
                }
            }
            catch (Exception ex) { ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCategoryService:Update_Scheduled_Article_Category_Status_To_Archived", ""); }
        }
    }
}
