/*
 * Manages product categories and their image attachments through two repositories: one for
 * category rows and one for attachment rows. Most methods pass straight through to one of them.
 * Many wrap the call in try/catch, log through ErrorHandler.ErrorLog and return a fallback value
 * (null, false, 0 or an empty string) instead of throwing. Category upserts check whether the
 * parent changed, reorder the old parent's children and count the new parent's children before
 * saving. Image reads take the newest live attachment of a category and return it as a stream or a
 * base64 data URI. Two batch methods move scheduled categories to published or archived status one
 * row at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.Magazine.Products;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine.Products;

namespace SELMELIN.Data.Services.Magazine.Products
{
    /// <summary>
    /// Product category data and category images, all scoped per company.
    /// </summary>
    public class ProductCategoryService
    {

        /// <summary>
        /// Only the two string-based constructors set this and dbprovider, and both use them to
        /// build the repositories; the repository-based constructor leaves them null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor creates this, and it uses the separate files
        /// connection and provider rather than the main ones.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        /// <summary>
        /// Both repositories are built with "id" as the last constructor argument in the
        /// string-based constructors, or injected directly by the third constructor.
        /// </summary>
        private ProductCategoryRepository productCategoryRepo { get; set; }
        private ProductCategoryAttachmentRepository productCategoryAttachmentRepo { get; set; }

        /// <summary>
        /// Both repositories use the main connection and provider; only the notification service
        /// uses the files pair.
        /// </summary>
        public ProductCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productCategoryRepo = new ProductCategoryRepository(dbconnstr, dbprovider, "id");
            productCategoryAttachmentRepo = new ProductCategoryAttachmentRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        //constructor
        public ProductCategoryService(string dbConnString, string dbProvider)
        {
            // Builds the same two repositories as the four-argument constructor but no
            // notification service, so notificationsSrv stays null.
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productCategoryRepo = new ProductCategoryRepository(dbconnstr, dbprovider, "id");
            productCategoryAttachmentRepo = new ProductCategoryAttachmentRepository(dbconnstr, dbprovider, "id");
        }

        //constructor
        public ProductCategoryService(ProductCategoryRepository productCategoryRepo, ProductCategoryAttachmentRepository productCategoryAttachmentRepo)
        {
            // The connection string and provider fields are not set here, so the repositories
            // passed in are the only data path.
            this.productCategoryRepo = productCategoryRepo;
            this.productCategoryAttachmentRepo = productCategoryAttachmentRepo;
        }

        /// <summary>
        /// The read methods down to GetProductCategoryTree have no try/catch, so repository
        /// exceptions reach the caller. isPublishedOnly defaults to false when omitted.
        /// </summary>
        public List<Generic_DropdownList> GetProductCategoriesBreadcrumb(int companyID, int excludeProductCategoryId, bool isPublishedOnly = false)
        {
            return productCategoryRepo.GetProductCategoriesBreadcrumb(companyID, excludeProductCategoryId, isPublishedOnly);
        }

        public List<Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
        {
            return productCategoryRepo.GetProductCategoriesLastChild(companyID);
        }

        /// <summary>
        /// depth is passed to the repository unchanged, including the default of 0.
        /// </summary>
        public ProductCategoryTree GetProductCategoryTree(int companyID, int depth = 0)
        {
            return productCategoryRepo.GetProductCategoryTree(companyID, depth);
        }

        /// <summary>
        /// Returns the repository's upsert result, or null after logging if any step throws,
        /// including the lookup and reorder below.
        /// </summary>
        public ProductCategoryDetail UpsertProductCategory(ProductCategoryDetail data, int personID, int companyID)
        {
            try
            {
                // On an existing category that moves to another parent, the old parent's siblings
                // are reordered first and the category is put after the new parent's current
                // children.
                if (data.id > 0)
                {
                    // The lookup is filtered by company as well as id. If no row matches,
                    // ctegoryObj is null, the next line throws, and the method ends in the catch
                    // block returning null.
                    var ctegoryObj = productCategoryRepo.GetData("company_id = " + companyID + " AND id = " + data.id, null).FirstOrDefault();
                    // When the parent is unchanged, data.order is saved exactly as the caller
                    // supplied it.
                    if (ctegoryObj.parent_id != data.parent_id)
                    {
                        // Runs before the count so the old parent's children are renumbered with
                        // the category id still known. Its bool result is ignored, and because it
                        // logs and returns false on error, the upsert continues even if reordering
                        // failed.
                        ReOrderCategoryByParentId(ctegoryObj.parent_id, data.id);
                        // For example, with four children under the new parent, the moved category
                        // gets order 4.
                        data.order = GetTotalProductCategoryCountByParentId(data.parent_id);
                    }
                }
                // Categories with id 0 or less skip the move handling entirely and keep the order
                // they were given.
                return productCategoryRepo.UpsertProductCategory(data, personID, companyID);
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:UpsertProductCategory", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Id 0 means insert, anything else means update; not wrapped in try/catch and the same
        /// object is returned.
        /// </summary>
        public ProductCategoryAttachment UpsertProductCategoryAttachment(ProductCategoryAttachment attachment, int personID, int companyID)
        {
            // The object passed in is returned whichever branch runs; Insert's return value is not
            // used here.
            if (attachment.id == 0)
            {
                productCategoryAttachmentRepo.Insert(attachment);
            }
            else
            {
                productCategoryAttachmentRepo.Update(attachment);
            }

            return attachment;
        }

        /// <summary>
        /// personID and companyID are only used in the error log; the attachment is inserted as
        /// given.
        /// </summary>
        public ProductCategoryAttachment InsertPendingProductCategoryAttachment(ProductCategoryAttachment attachment, int personID, int companyID)
        {
            try
            {
                // Returns whatever the repository's Insert returns, or null after logging on
                // error.
                return productCategoryAttachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message,
                    "SELMELIN:Data:ProductCategoryService:InsertPendingProductCategoryAttachment",
                    String.Format("Product Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }

        /// <summary>
        /// Checks that the attachment belongs to the company before the hard delete; returns false
        /// when it is not found.
        /// </summary>
        public bool DeletePendingProductCategoryAttachment(int id, int companyID)
        {
            try
            {
                //get details first
                var res = productCategoryAttachmentRepo.GetData(String.Format("id = {0} AND company_id = {1}", id, companyID), null).SingleOrDefault();

                // SingleOrDefault throws if more than one row matches, which lands in the catch
                // and returns false. An id that belongs to another company also gives false,
                // because the company filter finds nothing and no delete happens.
                if (res != null)
                {
                    //hard delete product category attachment
                    productCategoryAttachmentRepo.deleteProductCategoryAttachments(id.ToString());
                    return true;
                }

                return false;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:DeletePendingProductCategoryAttachment", "companyID |" + companyID);
                return false;
            }
        }

        /// <summary>
        /// The lookup skips rows already marked deleted, so deleting twice returns false the second
        /// time.
        /// </summary>
        public bool DeleteProductCategoryAttachment(int id, int personID, int companyID)
        {
            try
            {
                // This lookup catches its own errors and returns null, so a failed lookup also
                // makes this method return false.
                var res = GetProductCategoryAttachmentByID(id, companyID);
                if (res != null)
                {
                    // The caller's id is set on the object before it is handed to Delete.
                    res.last_user = personID;
                    productCategoryAttachmentRepo.Delete(res);
                    return true;
                }

                return false;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:DeleteProductCategoryAttachment", "companyID |" + companyID );
                return false;
            }
        }

        public ProductCategoryAttachment GetProductCategoryAttachmentByID(int id, int companyID)
        {
            try
            {
                // Skips rows with is_deleted = false not matching, and takes the first of any
                // matches for the id and company.
                return productCategoryAttachmentRepo.GetData("is_deleted = false and id=" + id + " and company_id=" + companyID, null).FirstOrDefault();
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:GetProductCategoryAttachmentByID", "companyID |" + companyID);
                return null;
            }
        }

        public ProductCategoryAttachment GetProductCategoryAttachmentByProductCategoryID(int product_category_id, int companyID)
        {
            // Unlike the by-id lookup, there is no try/catch here. The filter has no ordering, so
            // with several live attachments the repository's first row is returned.
            return productCategoryAttachmentRepo.GetData("is_deleted = false and product_category_id=" + product_category_id + " and company_id=" + companyID, null).FirstOrDefault();
        }

        /// <summary>
        /// Falls back to a default image file under the app base directory when the category has no
        /// attachment.
        /// </summary>
        public System.IO.Stream GetProductCategoryImage(int product_category_id)
        {
            try
            {
                // The subquery selects the highest live attachment id for the category. For
                // example, if attachments 7 and 12 are live and 15 is deleted, attachment 12 is
                // returned. "is not true" also counts rows whose is_deleted is null as live, and
                // there is no company filter.
                var res = productCategoryAttachmentRepo.GetData("id = (select max(id) from mag_product_category_attachment where is_deleted is not true and product_category_id=" + product_category_id + ")", null).FirstOrDefault();

                if (res != null)
                {
                    // The caller receives and must dispose this stream.
                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    ms.Write(res.file_data, 0, res.file_data.Length);
                    // Rewinds after the write so the caller reads from the start.
                    ms.Position = 0;

                    return ms;
                }
                else
                {
                    // Opened read-only; if the default file is missing the open throws and the
                    // catch returns null. The caller must dispose this stream as well.
                    return new System.IO.FileStream(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_avatar.jpg", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                }

            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:GetProductCategoryImage", "Product Category ID : " + product_category_id);
                return null;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no attachment, no file data, or an error.
        /// </summary>
        public string GetProductCategoryImageByProductCategoryId(int product_category_id)
        {
            try
            {
                // Uses the same newest-live-attachment query as GetProductCategoryImage.
                var res = productCategoryAttachmentRepo.GetData("id = (select max(id) from mag_product_category_attachment where is_deleted is not true and product_category_id=" + product_category_id + ")", null).FirstOrDefault();
                if (res != null)
                {
                    // For example, file_data of bytes 1, 2, 3 gives "data:image/png;base64,AQID".
                    return res.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(res.file_data) : "";
                }
                else
                {
                    return "";
                }

            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:GetProductCategoryImageByProductCategoryId", "Product Category ID : " + product_category_id);
                return "";
            }
        }

        /// <summary>
        /// Links only an attachment of the category's own company. Returns true or false, or null
        /// when an error was logged.
        /// </summary>
        public Object UpdateProductCategoryIdInProductCategoryAttachment(int productCategoryId, int attachmentId)
        {
            try
            {
                // The subquery takes the company from the category row. If the category id does
                // not exist, the subquery yields no company, nothing matches, and the method
                // returns false.
                var res = productCategoryAttachmentRepo.GetData("id=" + attachmentId + " AND company_id = (SELECT company_id FROM mag_product_category WHERE id = " + productCategoryId + ")", null).FirstOrDefault();

                if (res != null)
                {
                    // Only the category link is changed; every other field is written back as it
                    // was read.
                    res.product_category_id = productCategoryId;
                    productCategoryAttachmentRepo.Update(res);
                    return true;
                }

                return false;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:UpdateProductCategoryImage", "Product Category ID : " + productCategoryId);
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's result as an object, or null after logging on error.
        /// </summary>
        public Object UpdateProductCategoryOrder(ProductCategoryOrder categoryOrder)
        {
            try
            {
                return productCategoryRepo.UpdateCategoryOrder(categoryOrder);
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:UpdateProductCategoryOrder", "");
                return null;
            }
        }

        /// <summary>
        /// No try/catch, so errors propagate.
        /// </summary>
        public string GetProductCategoryBreadcrumb(int category_id)
        {
            return productCategoryRepo.GetProductCategoryBreadcrumb(category_id);
        }

        /// <summary>
        /// Logs and returns 0 on error, which the parent move above then uses as the order.
        /// </summary>
        public int GetTotalProductCategoryCountByParentId(int parent_id)
        {
            try
            {
                // The filter is only on parent_id. In UpsertProductCategory the moved category is
                // still saved under its old parent when this runs, so it is not included in the
                // count.
                return productCategoryRepo.GetTotalCount("parent_id = " + parent_id, null);
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:GetTotalProductCategoryCountByParentId", "Parent Id:" + parent_id);
                return 0;
            }
        }

        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            try
            {
                // Returns the repository's result, or false after logging on error.
                return productCategoryRepo.ReOrderCategoryByParentId(parent_id, category_id);
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:ReOrderCategoryByParentId", "Parent Id:" + parent_id);
                return false;
            }
        }

        /// <summary>
        /// status is passed through unchanged. Neither this method nor GetCategoriesByParentId
        /// catches errors.
        /// </summary>
        public ProductCategoryDTO GetTopLevelCategories(int companyID, int status)
        {
            return productCategoryRepo.getTopLevelCategories(companyID, status);
        }

        public ProductCategoryDTO GetCategoriesByParentId(int companyID, int status, int parentId)
        {
            return productCategoryRepo.getCategoriesByParentId(companyID, status, parentId);
        }


        /// <summary>
        /// Forwards the search model and company without any checks.
        /// </summary>
        public List<ProductCategoryNodeDTO> SearchCategory(int companyID, ProductSearch model)
        {
            return productCategoryRepo.SearchCategory(companyID, model);
        }

        /// <summary>
        /// Each category is updated inside its own try, so one failure is logged and the rest are
        /// still published.
        /// </summary>
        public void Update_Scheduled_Category_Status_To_Published()
        {
            try
            {
                // A null or empty list means nothing is updated. An exception from this fetch is
                // caught by the outer catch and logged with empty context.
                var product_categories_to_publish_list = productCategoryRepo.Get_Product_Categories_To_Publish();
                if (product_categories_to_publish_list != null && product_categories_to_publish_list.Count() > 0)
                {
                    // The status value is computed once and reused for every row in the loop.
                    int intstatus = (int)Enums.ProductStatus.Published;

                    foreach (var row in product_categories_to_publish_list)
                    {
                        try
                        {
                            //Update published date and status of Product Category
                            productCategoryRepo.Update_Scheduled_Category_Status(row, intstatus);
                        }
                        catch (Exception exc)
                        {
                            ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:Update_Scheduled_Category_Status_To_Published", "Product Category Id : " + row.id);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:Update_Scheduled_Category_Status_To_Published", "");
            }
        }

        /// <summary>
        /// Same per-row error handling as the publish run, with the archived status.
        /// </summary>
        public void Update_Scheduled_Category_Status_To_Archived()
        {
            try
            {
                // Same structure as the publish run: a null or empty list does nothing, and a
                // fetch error is logged by the outer catch.
                var product_categories_to_archive_list = productCategoryRepo.Get_Product_Categories_To_Archive();
                if (product_categories_to_archive_list != null && product_categories_to_archive_list.Count() > 0)
                {
                    // Archived is the only difference from the publish run; rows go through the
                    // same repository update method.
                    int intstatus = (int)Enums.ProductStatus.Archived;

                    foreach (var row in product_categories_to_archive_list)
                    {
                        try
                        {
                            //Update archived date and status of Product Category
                            productCategoryRepo.Update_Scheduled_Category_Status(row, intstatus);
                        }
                        catch (Exception exc)
                        {
                            ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:Update_Scheduled_Category_Status_To_Archived", "Product Category Id : " + row.id);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ProductCategoryService:Update_Scheduled_Category_Status_To_Archived", "");
            }
        }
    }
}
