/*
 * Serves product categories and their attachments for one company at a time by delegating to two
 * repositories. Most methods wrap one repository call, pass any exception to ErrorHandler.ErrorLog
 * and return a fallback such as null, false, 0 or an empty string. Saving a category that moved to
 * a new parent first reorders the old parent's children, then places the category after the new
 * parent's existing children. The image lookups both choose the attachment with the highest id
 * that is not deleted for a category. The scheduled status methods fetch the categories that are
 * due and update each one in its own try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;

namespace SELMELIN.Data.Services.MyWallet.Product.ProductVersion
{
    /// <summary>
    /// Every public method reads only the two repository properties, so any of the three
    /// constructors gives a usable service.
    /// </summary>
    public class MyWalletProductCategoryService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MyWalletProductCategoryRepository productCategoryRepo { get; set; }
        private MyWalletProductCategoryAttachmentRepository productCategoryAttachmentRepo { get; set; }

        /// <summary>
        /// Builds both repositories over the same connection, with the literal "id" as the third
        /// argument, and also creates a NotificationService on the separate files connection; the
        /// two-argument constructor leaves notificationsSrv null.
        /// </summary>
        public MyWalletProductCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            productCategoryRepo = new MyWalletProductCategoryRepository(dbconnstr, dbprovider, "id");
            productCategoryAttachmentRepo = new MyWalletProductCategoryAttachmentRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public MyWalletProductCategoryService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            productCategoryRepo = new MyWalletProductCategoryRepository(dbconnstr, dbprovider, "id");
            productCategoryAttachmentRepo = new MyWalletProductCategoryAttachmentRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Takes repositories built by the caller; dbconnstr, dbprovider and notificationsSrv stay
        /// unset in this case.
        /// </summary>
        public MyWalletProductCategoryService(MyWalletProductCategoryRepository productCategoryRepo, MyWalletProductCategoryAttachmentRepository productCategoryAttachmentRepo)
        {
            this.productCategoryRepo = productCategoryRepo;
            this.productCategoryAttachmentRepo = productCategoryAttachmentRepo;
        }

        #region MyWalletProductCategory

        public List<Generic_DropdownList> GetProductCategoriesBreadcrumb(int companyID, int excludeProductCategoryId)
        {
            return productCategoryRepo.GetProductCategoriesBreadcrumb(companyID, excludeProductCategoryId);
        }

        public List<Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
        {
            return productCategoryRepo.GetProductCategoriesLastChild(companyID);
        }

        public MyWalletProductCategoryTree GetProductCategoryTree(int companyID, int depth = 0)
        {
            return productCategoryRepo.GetProductCategoryTree(companyID, depth);
        }

        /// <summary>
        /// An id above zero marks an existing category; zero or less goes straight to the
        /// repository upsert with the order the caller supplied. Any failure, including a failed
        /// reorder lookup, is logged and yields null.
        /// </summary>
        public MyWalletProductCategoryDetail UpsertProductCategory(MyWalletProductCategoryDetail data, int personID, int companyID)
        {
            try
            {
                //UPDATING PARENT INFORMATION
                if (data.id > 0)
                {
                    // If no row matches this company and id, FirstOrDefault gives null, the next
                    // line throws, and the catch returns null.
                    MyWalletProductCategory tempProductCategory = productCategoryRepo.GetData(string.Concat("company_id = ", companyID, " AND id = ", data.id)).FirstOrDefault();
                    if (tempProductCategory.parent_id != data.parent_id)
                    {
                        // The old parent's children are reordered before the count is taken, so
                        // the category is treated as already gone from its old position.
                        ReOrderCategoryByParentId(tempProductCategory.parent_id, data.id);
                        // The count is taken before the upsert saves the new parent_id, so the
                        // moved category is not yet counted: with 4 existing children under the
                        // new parent, order becomes 4. The count filters only on parent_id, not on
                        // company.
                        data.order = GetTotalProductCategoryCountByParentId(data.parent_id);
                    }
                }

                return productCategoryRepo.UpsertProductCategory(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:UpsertProductCategory", string.Concat("Company ID |", companyID));
                return null;
            }
        }

        /// <summary>
        /// An id of 0 means insert; any other value updates. The object passed in is returned, not
        /// a repository result, and exceptions are not caught here.
        /// </summary>
        public MyWalletProductCategoryAttachment UpsertProductCategoryAttachment(MyWalletProductCategoryAttachment attachment, int personID, int companyID)
        {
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
        /// Returns whatever the repository Insert returns, or null after logging a failure.
        /// </summary>
        public MyWalletProductCategoryAttachment InsertPendingProductCategoryAttachment(MyWalletProductCategoryAttachment attachment, int personID, int companyID)
        {
            try
            {
                return productCategoryAttachmentRepo.Insert(attachment);
            }catch(Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:MyWalletProductCategoryService:InsertPendingProductCategoryAttachment", string.Format("Product Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
            
        }

        /// <summary>
        /// Checks that the attachment exists in this company before deleting it by id as a string.
        /// The lookup has no is_deleted filter, so a row already marked deleted still passes.
        /// </summary>
        public bool DeletePendingProductCategoryAttachment(int id, int companyID)
        {
            try
            {
                // SingleOrDefault throws if the filter matches more than one row, which the catch
                // turns into false.
                MyWalletProductCategoryAttachment productCategoryAttachment = productCategoryAttachmentRepo.GetData(string.Format("id = {0} AND company_id = {1}", id, companyID)).SingleOrDefault();
                if (productCategoryAttachment != null)
                {
                    productCategoryAttachmentRepo.deleteProductCategoryAttachments(id.ToString());
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:DeletePendingProductCategoryAttachment", "companyID |" + companyID);
                return false;
            }
        }

        /// <summary>
        /// Uses GetProductCategoryAttachmentByID, so only attachments in this company that are not
        /// deleted are found. That lookup catches its own errors and gives null, which makes this
        /// method return false.
        /// </summary>
        public bool DeleteProductCategoryAttachment(int id, int personID, int companyID)
        {
            try {
                MyWalletProductCategoryAttachment productCategoryAttachment = GetProductCategoryAttachmentByID(id, companyID);

                if (productCategoryAttachment != null)
                {
                    // last_user is set before Delete so the repository receives the person making
                    // the deletion.
                    productCategoryAttachment.last_user = personID;
                    productCategoryAttachmentRepo.Delete(productCategoryAttachment);
                    return true;
                }
                return false;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:DeleteProductCategoryAttachment", "companyID |" + companyID);
                return false;
            }
        }

        /// <summary>
        /// Returns the first match or null; both a missing row and a failed query give null.
        /// </summary>
        public MyWalletProductCategoryAttachment GetProductCategoryAttachmentByID(int id, int companyID)
        {
            try
            {
                return productCategoryAttachmentRepo.GetData(string.Concat("is_deleted = false and id=", id, " and company_id=", companyID)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:GetProductCategoryAttachmentByID", "companyID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch, so query errors reach the caller.
        /// </summary>
        public MyWalletProductCategoryAttachment GetProductCategoryAttachmentByProductCategoryID(int product_category_id, int companyID)
        {
            return productCategoryAttachmentRepo.GetData(string.Concat("is_deleted = false and product_category_id=", product_category_id, " and company_id=", companyID)).FirstOrDefault();
        }

        public Stream GetProductCategoryImage(int product_category_id)
        {
            
            try
            {
                // The filter has no company condition; the latest attachment not deleted is used.
                MyWalletProductCategoryAttachment productCategoryAttachment = productCategoryAttachmentRepo.GetData(string.Concat("id = (select max(id) from mywallet_product_category_attachment where is_deleted is not true and product_category_id=", product_category_id, ")")).FirstOrDefault();
                if (productCategoryAttachment != null)
                {
                    // The bytes are copied into a new MemoryStream and the position is reset to 0
                    // so a reader starts at the first byte; the caller owns the stream and must
                    // dispose it.
                    MemoryStream ms = new MemoryStream();
                    ms.Write(productCategoryAttachment.file_data, 0, productCategoryAttachment.file_data.Length);
                    ms.Position = 0;
                    return ms;
                }
                // With no attachment, the default image is opened from the application base
                // directory. If that file cannot be opened, the exception is logged and null is
                // returned.
                return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_avatar.jpg", FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:GetProductCategoryImage", string.Concat("Product Category ID : ", product_category_id));
                return null;
            }

        }

        /// <summary>
        /// Uses the same query for the newest attachment as GetProductCategoryImage but returns a
        /// data URI. The MIME type is always image/png, whatever the stored bytes are. The result
        /// is an empty string when there is no attachment, no file data, or an error.
        /// </summary>
        public string GetProductCategoryImageByProductCategoryId(int product_category_id)
        {
            try
            {
                MyWalletProductCategoryAttachment productCategoryAttachment = productCategoryAttachmentRepo.GetData(string.Concat("id = (select max(id) from mywallet_product_category_attachment where is_deleted is not true and product_category_id=", product_category_id, ")")).FirstOrDefault();
                if (productCategoryAttachment != null)
                {
                    if (productCategoryAttachment.file_data != null)
                    {
                        return "data:image/png;base64," + Convert.ToBase64String(productCategoryAttachment.file_data);
                    }
                    else
                    {
                        return "";
                    }

                }
                return "";
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:GetProductCategoryImageByProductCategoryId", string.Concat("Product Category ID : ", product_category_id));
                return "";
            }
        }

        /// <summary>
        /// Links an existing attachment to a category. It looks the attachment up by id alone,
        /// without a company condition. It returns true when the attachment is updated, false when
        /// none is found, and null after an exception, which is why the return type is object.
        /// </summary>
        public object UpdateProductCategoryIdInProductCategoryAttachment(int productCategoryId, int attachmentId)
        {
            try
            {
                MyWalletProductCategoryAttachment productCategoryAttachment = productCategoryAttachmentRepo.GetData(string.Concat("id=", attachmentId)).FirstOrDefault();
                if (productCategoryAttachment != null)
                {
                    productCategoryAttachment.product_category_id = productCategoryId;
                    productCategoryAttachmentRepo.Update(productCategoryAttachment);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:UpdateProductCategoryImage", string.Concat("Product Category ID : ", productCategoryId));
                return null;
            }

        }

        /// <summary>
        /// Returns the repository result, or null after logging a failure.
        /// </summary>
        public object UpdateProductCategoryOrder(MyWalletProductCategoryOrder categoryOrder)
        {
            try
            {
                return productCategoryRepo.UpdateCategoryOrder(categoryOrder);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:UpdateProductCategoryOrder", "");
                return null;
            }
        }

        public string GetProductCategoryBreadcrumb(int category_id)
        {
            return productCategoryRepo.GetProductCategoryBreadcrumb(category_id);
        }

        /// <summary>
        /// UpsertProductCategory uses this count as the order of a category moved to a new parent;
        /// any failure gives 0 and places it first.
        /// </summary>
        public int GetTotalProductCategoryCountByParentId(int parent_id)
        {
            try
            {
                return productCategoryRepo.GetTotalCount(string.Concat("parent_id = ", parent_id));
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:GetTotalProductCategoryCountByParentId", string.Concat("Parent Id:", parent_id));
                return 0;
            }
        }

        /// <summary>
        /// Returns false after an exception, but UpsertProductCategory ignores the result and goes
        /// on to count and save.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            try
            {
                return productCategoryRepo.ReOrderCategoryByParentId(parent_id, category_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:ReOrderCategoryByParentId", string.Concat("Parent Id:", parent_id));
                return false;
            }
        }
        #endregion

        #region  [CATEGORY]
        /// <summary>
        /// Returns null, not an empty list, when the repository throws.
        /// </summary>
        public List<MyWalletProductCategory> GetMarketplaceProductCategory(int CompanyID)
        {
            try
            {
                return productCategoryRepo.GetMarketplaceProductCategory(CompanyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:MyWalletProductCategoryService:GetMarketplaceProductCategory", "");
                return null;
            }
        }

        public MyWalletProductCategoryDTO GetTopLevelCategories(int companyID, int status)
        {
            return productCategoryRepo.getTopLevelCategories(companyID, status);
        }

        public MyWalletProductCategoryDTO GetCategoriesByParentId(int companyID, int status, int parentId)
        {
            return productCategoryRepo.getCategoriesByParentId(companyID, status, parentId);
        }

        public List<MyWalletProductCategoryNodeDTO> SearchCategory(int companyID, MyWallwtProductSearch model)
        {
            return productCategoryRepo.SearchCategory(companyID, model);
        }

        /// <summary>
        /// Does nothing when the repository returns null or an empty list. Each category is updated
        /// in its own try block, so one failing category is logged with its id and the loop goes on
        /// to the rest.
        /// </summary>
        public void Update_Scheduled_Category_Status_To_Published()
        {
            try
            {
                List<MyWalletProductCategory> ProdCategory = productCategoryRepo.Get_Product_Categories_To_Publish();
                if (ProdCategory != null && ProdCategory.Count() > 0)
                {
                    int status = (int)Enums.ProductCategoryStatus.Published; //[20 - Published] 
                    foreach (MyWalletProductCategory category in ProdCategory)
                    {
                        try
                        {
                            productCategoryRepo.Update_Scheduled_Category_Status(category, status);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCategoryService:Update_Scheduled_Category_Status_To_Published", string.Concat("Product Category Id : ", category.id));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCategoryService:Update_Scheduled_Category_Status_To_Published", "");
            }
        }

        /// <summary>
        /// Follows the same pattern as the publish method but uses the categories due for archiving
        /// and the Archived status.
        /// </summary>
        public void Update_Scheduled_Category_Status_To_Archived()
        {
            try
            {
                List<MyWalletProductCategory> ProdCategory = productCategoryRepo.Get_Product_Categories_To_Archive();
                if (ProdCategory != null && ProdCategory.Count() > 0)
                {
                    int status = (int)Enums.ProductCategoryStatus.Archived; //[30 - Archived] 
                    foreach (MyWalletProductCategory category in ProdCategory)
                    {
                        try
                        {
                            productCategoryRepo.Update_Scheduled_Category_Status(category, status);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCategoryService:Update_Scheduled_Category_Status_To_Archived", string.Concat("Product Category Id : ", category.id));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCategoryService:Update_Scheduled_Category_Status_To_Archived", "");
            }
        }
        #endregion
    }
}
