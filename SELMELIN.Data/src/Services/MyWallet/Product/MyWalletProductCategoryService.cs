/*
 * Manages product categories and their image attachments, mostly by passing calls to a category
 * repository and an attachment repository. When an edited category moves to a new parent, its old
 * siblings are reordered first. The category is then placed after the new parent's existing
 * children before it is saved. An attachment can be inserted before it is linked to a category and
 * linked later. Images are served as a stream or as a base64 data URI, taken from the newest
 * attachment not deleted. Two batch methods move due categories to Published or Archived, logging
 * each failure and going on. Most methods log exceptions and return null, false, 0 or an empty
 * string.
 */
using SynoTo.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using SELMELIN.POCOs.MyWallet.Product;
using System.Dynamic;
using SELMELIN.Data.Services.CAT;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using log4net;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    public class MyWalletProductCategoryService
    {
         private string dbconnstr { get; set; }

         private string dbprovider { get; set; }

         private NotificationService notificationsSrv { get; set; }

         private MyWalletProductCategoryRepository productCategoryRepo { get; set; }

         private MyWalletProductCategoryAttachmentRepository productCategoryAttachmentRepo { get; set; }

         /// <summary>
         /// Both repositories share the first connection string and provider; the second pair feeds
         /// only the notification service.
         /// </summary>
         public MyWalletProductCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
         {
             this.dbconnstr = dbConnString;
             this.dbprovider = DbProvider;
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
         /// Takes both repositories ready-made, and the connection fields stay unset.
         /// </summary>
         public MyWalletProductCategoryService(MyWalletProductCategoryRepository productCategoryRepo, MyWalletProductCategoryAttachmentRepository productCategoryAttachmentRepo)
         {
             this.productCategoryRepo = productCategoryRepo;
             this.productCategoryAttachmentRepo = productCategoryAttachmentRepo;
         }

         /// <summary>
         /// These tree and breadcrumb reads have no try, so repository exceptions reach the caller.
         /// </summary>
         public List<Generic_DropdownList> GetProductCategoriesBreadcrumb(int companyID,int excludeProductCategoryId)
         {
            return productCategoryRepo.GetProductCategoriesBreadcrumb(companyID,excludeProductCategoryId);
         }

         public List<Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
         {
             return productCategoryRepo.GetProductCategoriesLastChild(companyID);
         }

         /// <summary>
         /// depth defaults to 0 and is passed unchanged to the repository.
         /// </summary>
         public MyWalletProductCategoryTree GetProductCategoryTree(int companyID, int depth = 0)
         {
             return productCategoryRepo.GetProductCategoryTree(companyID, depth);
         }

         public MyWalletProductCategoryDetail UpsertProductCategory(MyWalletProductCategoryDetail data, int personID, int companyID)
         {
             try
             {
                 if (data.id > 0) //if editing product category (existing) then update its curr order w.r.t the new parent id if parent id changed
                 {
                     // The stored row is read before saving in order to compare parent ids. If no
                     // row matches this id and company, FirstOrDefault gives null, reading
                     // parent_id throws, and the catch returns null without saving anything.
                     var productCategory = productCategoryRepo.GetData("company_id = " + companyID + " AND id = " + data.id).FirstOrDefault();
                     if (productCategory.parent_id != data.parent_id)
                     {
                         // The old siblings are reordered first, with the moving category's id,
                         // and only then is the new parent counted. The stored row still has the
                         // old parent at that point, so the count leaves the category itself out:
                         // if the new parent already has 3 children, order becomes 3.
                         ReOrderCategoryByParentId(productCategory.parent_id, data.id);
                         data.order = GetTotalProductCategoryCountByParentId(data.parent_id);
                     }
                 }

                // New categories (id 0 or less) skip the parent check and reach the repository
                // with whatever order the caller set.
                return productCategoryRepo.UpsertProductCategory(data, personID, companyID);
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:UpsertProductCategory", "Company ID |" + companyID);
                 return null;
             }
         }

         public MyWalletProductCategoryAttachment UpsertProductCategoryAttachment(MyWalletProductCategoryAttachment attachment, int personID, int companyID)
         {
             // An id of 0 inserts and any other id updates. There is no try, so failures reach the
             // caller, and the passed object is returned rather than the one Insert gives back.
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

         public MyWalletProductCategoryAttachment InsertPendingProductCategoryAttachment(MyWalletProductCategoryAttachment attachment, int personID, int companyID)
         {
             try
             {
                 // Unlike UpsertProductCategoryAttachment, this returns the object Insert gives
                 // back, or null after a logged exception.
                 return productCategoryAttachmentRepo.Insert(attachment);
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:MyWalletProductCategoryService:InsertPendingProductCategoryAttachment", String.Format("Product Company ID: {0} | Person ID: {1}", companyID, personID));
                 return null;
             }
         }
         /// <summary>
         /// Returns true only when the id exists for this company, whatever its deleted flag.
         /// </summary>
         public bool DeletePendingProductCategoryAttachment(int id, int companyID)
         {
             try
             {
                 // The company check happens before deletion, so an id belonging to another
                 // company is not found and yields false. SingleOrDefault throws if more than one
                 // row matched, and the catch turns that into false.
                 MyWalletProductCategoryAttachment attachment = productCategoryAttachmentRepo.GetData(String.Format("id = {0} AND company_id = {1}", id, companyID)).SingleOrDefault();

                 if (attachment != null)
                 {
                     productCategoryAttachmentRepo.deleteProductCategoryAttachments(id.ToString());
                     return true;
                 }
                 else
                 {
                     return false;
                 }
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:DeletePendingProductCategoryAttachment", "companyID |" + companyID);
                 return false;
             }
         }

         public bool DeleteProductCategoryAttachment(int id, int personID, int companyID)
         {
             try
             {
                 // The lookup skips deleted rows and returns null on its own exception, so an
                 // already deleted attachment and a failed lookup both return false here.
                 var attachment = GetProductCategoryAttachmentByID(id, companyID);

                 if (attachment != null)
                 {
                     // last_user is set before Delete so the repository receives the acting person
                     // together with the row.
                     attachment.last_user = personID;
                     productCategoryAttachmentRepo.Delete(attachment);
                     return true;
                 }
                 else
                 {
                     return false;
                 }
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:DeleteProductCategoryAttachment", "companyID |" + companyID);
                 return false;
             }
         }

         /// <summary>
         /// Matches only rows not deleted and of the given company; null means either not found or
         /// a logged exception.
         /// </summary>
         public MyWalletProductCategoryAttachment GetProductCategoryAttachmentByID(int id, int companyID)
         {
             try
             {
                 return productCategoryAttachmentRepo.GetData("is_deleted = false and id=" + id + " and company_id=" + companyID).FirstOrDefault();
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:GetProductCategoryAttachmentByID", "companyID |" + companyID);
                 return null;
             }
         }

         /// <summary>
         /// There is no try, so exceptions reach the caller. FirstOrDefault takes whichever
         /// matching row the repository returns first.
         /// </summary>
         public MyWalletProductCategoryAttachment GetProductCategoryAttachmentByProductCategoryID(int product_category_id, int companyID)
         {
             return productCategoryAttachmentRepo.GetData("is_deleted = false and product_category_id=" + product_category_id + " and company_id=" + companyID).FirstOrDefault();
         }

         /// <summary>
         /// Filters by category only, with no company check, and returns the latest upload not
         /// deleted; the caller owns the returned stream and must dispose it.
         /// </summary>
         public System.IO.Stream GetProductCategoryImage(int product_category_id)
         {
             try
             {
                 // The subquery picks the highest id among the category's attachments. 'is not
                 // true' also counts a NULL is_deleted as not deleted, whereas 'is_deleted =
                 // false' would skip such rows.
                 var attachment = productCategoryAttachmentRepo.GetData("id = (select max(id) from mywallet_product_category_attachment where is_deleted is not true and product_category_id=" + product_category_id + ")").FirstOrDefault();

                 if (attachment != null)
                 {
                     System.IO.MemoryStream imageStream = new System.IO.MemoryStream();
                     imageStream.Write(attachment.file_data, 0, attachment.file_data.Length);
                     // Rewinding to 0 lets the caller read from the first byte; after Write the
                     // position sits at the end and a read would return nothing.
                     imageStream.Position = 0;
                     return imageStream;
                 }
                 else
                 {
                     // Without an attachment, a default image is opened from the application's
                     // base directory. If that file is missing, the FileStream throws and the
                     // catch returns null.
                     return new System.IO.FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_avatar.jpg", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                 }

             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:GetProductCategoryImage", "Product Category ID : " + product_category_id);
                 return null;
             }
         }

         public string GetProductCategoryImageByProductCategoryId(int product_category_id)
         {
             try
             {
                 // Uses the same newest-attachment query as GetProductCategoryImage, again with no
                 // company filter.
                 var attachment = productCategoryAttachmentRepo.GetData("id = (select max(id) from mywallet_product_category_attachment where is_deleted is not true and product_category_id=" + product_category_id + ")").FirstOrDefault();

                 if (attachment != null)
                 {
                     // The prefix always says image/png whatever format the bytes hold. Null
                     // file_data, no attachment and a logged exception all give an empty string.
                     return attachment.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(attachment.file_data) : "";
                 }
                 else
                 {
                     return "";
                 }
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:GetProductCategoryImageByProductCategoryId", "Product Category ID : " + product_category_id);
                 return "";
             }
         }

         /// <summary>
         /// Returns true or false for found or not found, and null when an exception is logged, so
         /// callers must check all three. Only an attachment of the category's own company is found.
         /// </summary>
         public Object UpdateProductCategoryIdInProductCategoryAttachment(int productCategoryId, int attachmentId)
         {
             try
             {
                 // When the category id does not exist, the subquery yields NULL, the comparison
                 // matches no row, and the result is false.
                 var attachment = productCategoryAttachmentRepo.GetData("id=" + attachmentId + " AND company_id = (SELECT company_id FROM mywallet_product_category WHERE id = " + productCategoryId + ")").FirstOrDefault();

                 if (attachment != null)
                 {
                     // Only product_category_id is changed on the loaded row before Update writes
                     // it back.
                     attachment.product_category_id = productCategoryId;
                     productCategoryAttachmentRepo.Update(attachment);
                     return true;
                 }
                 else
                 {
                     return false;
                 }
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:UpdateProductCategoryImage", "Product Category ID : " + productCategoryId);
                 return null;
             }
         }

         /// <summary>
         /// Returns the repository's result as an object, or null after a logged exception.
         /// </summary>
         public Object UpdateProductCategoryOrder(MyWalletProductCategoryOrder categoryOrder)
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

         public int GetTotalProductCategoryCountByParentId(int parent_id)
         {
             try
             {
                 // Counts by parent_id alone, with no company or deletion filter. A logged
                 // exception returns 0, which UpsertProductCategory then uses as the new order.
                 return productCategoryRepo.GetTotalCount("parent_id = " + parent_id);
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:GetTotalProductCategoryCountByParentId", "Parent Id:" + parent_id);
                 return 0;
             }
         }
         public bool ReOrderCategoryByParentId(int parent_id, int category_id)
         {
             try
             {
                 // A logged exception returns false; UpsertProductCategory ignores this result and
                 // still saves.
                 return productCategoryRepo.ReOrderCategoryByParentId(parent_id, category_id);
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategoryService:ReOrderCategoryByParentId", "Parent Id:" + parent_id);
                 return false;
             }
         }
         /// <summary>
         /// Returns null, not an empty list, after a logged exception.
         /// </summary>
         public List<MyWalletProductCategory> GetMarketplaceProductCategory(int CompanyID, int ParentID)
         {
             try
             {
                return productCategoryRepo.GetMarketplaceProductCategory(CompanyID,ParentID);
             }
             catch (Exception ex)
             {

                 ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductCategoryService:GetMarketplaceProductCategory", "");
                 return null;
             }
         }

         /// <summary>
         /// Status and parent id are passed straight through with no try, so errors reach the
         /// caller.
         /// </summary>
         public MyWalletProductCategoryDTO GetTopLevelCategories(int companyID,int status)
         {
             return productCategoryRepo.getTopLevelCategories(companyID,status);
         }

         public MyWalletProductCategoryDTO GetCategoriesByParentId(int companyID, int status, int parentId)
         {
             return productCategoryRepo.getCategoriesByParentId(companyID, status, parentId);
         }

         public List<MyWalletProductCategoryNodeDTO> SearchCategory(int companyID , MyWallwtProductSearch model)
         {
             return productCategoryRepo.SearchCategory(companyID, model);
         }

         /// <summary>
         /// Moves every category the repository reports as due to the Published status. It returns
         /// nothing, so outcomes show only in the error log.
         /// </summary>
         public void Update_Scheduled_Category_Status_To_Published()
         {
             try
             {
                 // Fetching the due categories is inside the outer try, so a failure there logs
                 // once and updates nothing.
                 List<SELMELIN.POCOs.MyWallet.Product.MyWalletProductCategory> product_categories = productCategoryRepo.Get_Product_Categories_To_Publish();
                 if (product_categories != null && product_categories.Count() > 0)
                 {
                     int new_product_category_status_id = (int)Enums.ProductCategoryStatus.Published; // 'Published' is 20 in production (refer to Sc.Control Status and Workflow.xlsx)
                     foreach (SELMELIN.POCOs.MyWallet.Product.MyWalletProductCategory product_category in product_categories)
                     {
                         // Each update has its own try, so a failing category is logged with its
                         // id and the loop goes on to the rest.
                         try
                         {
                             productCategoryRepo.Update_Scheduled_Category_Status(product_category, new_product_category_status_id);
                         }
                         catch (Exception e2)
                         {
                             ErrorHandler.ErrorLog(e2.Message, "Data:MyWalletProductCategoryService:Update_Scheduled_Category_Status_To_Published", "Product Category Id : " + product_category.id);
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
         /// Moves every category the repository reports as due to the Archived status, again
         /// returning nothing.
         /// </summary>
         public void Update_Scheduled_Category_Status_To_Archived()
         {
             try
             {
                 List<SELMELIN.POCOs.MyWallet.Product.MyWalletProductCategory> product_categories = productCategoryRepo.Get_Product_Categories_To_Archive();
                 // Same pattern as the Published method: the outer catch covers the fetch, and the
                 // inner one covers each category.
                 if (product_categories != null && product_categories.Count() > 0)
                 {
                     int new_product_category_status_id = (int)Enums.ProductCategoryStatus.Archived; // 'Archived' is 30 in production (refer to Sc.Control Status and Workflow.xlsx)
                     foreach (SELMELIN.POCOs.MyWallet.Product.MyWalletProductCategory product_category in product_categories)
                     {
                         try
                         {
                             productCategoryRepo.Update_Scheduled_Category_Status(product_category, new_product_category_status_id);
                         }
                         catch (Exception e2)
                         {
                             ErrorHandler.ErrorLog(e2.Message, "Data:MyWalletProductCategoryService:Update_Scheduled_Category_Status_To_Archived", "Product Category Id : " + product_category.id);
                         }
                     }
                 }
             }
             catch (Exception e)
             {
                 ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCategoryService:Update_Scheduled_Category_Status_To_Archived", "");
             }
         }

    }
}
