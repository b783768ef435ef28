/*
 * Serves marketplace item categories and their image attachments over two repositories. Tree,
 * breadcrumb and dropdown reads are passed straight through to the category repository, and those
 * methods have no try, so their exceptions reach the caller. Saving a category that moves to
 * another parent first reorders its old siblings, then places it after the new parent's existing
 * children. Attachment methods insert, update and delete image rows, link an attachment to a
 * category, and return the image either as a stream or as a data URI. Most other methods catch
 * exceptions, log them through ErrorHandler and return null, false, 0 or "".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SynoTo.Data;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.MarketPlaceItem;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;
using System.IO;
using System.Web;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class ItemCategoryServices
    {
        private string dbconnstr { get; set; }

        /// <summary>
        /// The database provider for the connection string.
        /// </summary>
        private string dbprovider { get; set; }

        /// <summary>
        /// Notifications Service instance.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        /// <summary>
        /// Holds the category rows; the upsert also uses it for sibling counts and reordering.
        /// </summary>
        private ItemCategoryRepository itemCategoryRepo { get; set; }
        /// <summary>
        /// Holds the image rows, linked to a category through cat_id.
        /// </summary>
        private CategoryAttachmentRepository productCategoryAttachmentRepo { get; set; }

        /// <summary>
        /// Only this form also creates a NotificationService; the other constructors leave
        /// notificationsSrv null.
        /// </summary>
        public ItemCategoryServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            itemCategoryRepo = new SELMELIN.Data.Repositories.Classes.Marketplacenew.ItemCategoryRepository(dbconnstr, dbprovider, "id");
            productCategoryAttachmentRepo = new CategoryAttachmentRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        

        public ItemCategoryServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            itemCategoryRepo = new ItemCategoryRepository(dbconnstr, dbprovider, "id");
            productCategoryAttachmentRepo = new CategoryAttachmentRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Both repositories are used as given, so dbconnstr and dbprovider stay null.
        /// </summary>
        public ItemCategoryServices(ItemCategoryRepository productCategoryRepo, CategoryAttachmentRepository productCategoryAttachmentRepo)
        {
            this.itemCategoryRepo = productCategoryRepo;
            this.productCategoryAttachmentRepo = productCategoryAttachmentRepo;
        }

        /// <summary>
        /// Pass-through with no try, so repository exceptions reach the caller.
        /// </summary>
        public List<Generic_DropdownList> GetitemCategoriesBreadcrumb(int companyID, int excludeProductCategoryId, bool isPublishedOnly = false)
        {
            return itemCategoryRepo.GetItemCategoriesBreadcrumb(companyID, excludeProductCategoryId, isPublishedOnly);
        }

        public ItemCategoryTreeNode GetItemCategoryView(int companyID, int excludeProductCategoryId, bool isPublishedOnly = false)
        {
            return itemCategoryRepo.GetItemCategoryView(companyID, excludeProductCategoryId, isPublishedOnly);
        }


        public List<Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
        {
            return itemCategoryRepo.GetItemCategoriesLastChild(companyID);
        }

        public ItemCategoryTree GetItemCategoryTree(int companyID, int depth = 0)
        {
            return itemCategoryRepo.GetItemCategoryTree(companyID, depth);
        }

        /// <summary>
        /// For an existing category (id &gt; 0) the stored row is loaded within the company. If the
        /// parent changed, the old parent's children are reordered without this category, and
        /// data.order is set to the new parent's child count before the save; with 3 children
        /// already there the order becomes 3, because the moved row still has its old parent when
        /// counted. New categories skip this and keep the order they were given.
        /// </summary>
        public ItemCategoryDetail UpsertItemCategory(ItemCategoryDetail data, int personID, int companyID)
        {
            try
            {
                if (data.id > 0)
                {
                    var productCategoryInDb = itemCategoryRepo.GetData("company_id = " + companyID + " AND id = " + data.id).FirstOrDefault();
                    // If no row matches this company and id, FirstOrDefault gives null, the
                    // property access throws, and the catch returns null.
                    if (productCategoryInDb.parent_id != data.parent_id)
                    {
                        // The old parent is reordered before the count and the save, while the
                        // stored row still points to it.
                        ReOrderCategoryByParentId(productCategoryInDb.parent_id, data.id);
                        data.order = GetTotalItemCategoryCountByParentId(data.parent_id);
                    }
                }
                return itemCategoryRepo.UpsertItemCategory(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:UpsertProductCategory", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// An id of 0 inserts and any other id updates. The object passed in is returned, not
        /// Insert's result, and there is no try, so repository exceptions reach the caller.
        /// </summary>
        public CategoryAttachment UpsertItemCategoryAttachment(CategoryAttachment attachment, int personID, int companyID)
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
        /// Returns Insert's result, or null after logging the company and person.
        /// </summary>
        public CategoryAttachment InsertPendingItemCategoryAttachment(CategoryAttachment attachment, int personID, int companyID)
        {
            try
            {
                return productCategoryAttachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ItemCategoryServices:InsertPendingProductCategoryAttachment", string.Format("Product Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }

        /// <summary>
        /// The row must match both id and company before deletecategoryAttachments runs with the id
        /// as a string. is_deleted is not checked, and SingleOrDefault throws on several matches,
        /// which the catch turns into false.
        /// </summary>
        public bool DeletePendingProductCategoryAttachment(int id, int companyID)
        {
            try
            {
                var attachment = productCategoryAttachmentRepo.GetData(string.Format("id = {0} AND company_id = {1}", id, companyID)).SingleOrDefault();

                if (attachment != null)
                {
                    productCategoryAttachmentRepo.deletecategoryAttachments(id.ToString());
                    return true;
                }
                return false;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:DeletePendingProductCategoryAttachment", "companyID |" + companyID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Goes through GetItemCategoryAttachmentByID, so deleted rows and rows of other companies
        /// return false. last_user is set to personID before Delete receives the object.
        /// </summary>
        public bool DeleteProductCategoryAttachment(int id, int personID, int companyID)
        {
            try
            {
                var attachment = GetItemCategoryAttachmentByID(id, companyID);

                if (attachment != null)
                {
                    attachment.last_user = personID;
                    productCategoryAttachmentRepo.Delete(attachment);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:DeleteProductCategoryAttachment", "companyID |" + companyID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Matches only non-deleted rows of the given company; null when none is found or the query
        /// throws.
        /// </summary>
        public CategoryAttachment GetItemCategoryAttachmentByID(int id, int companyID)
        {
            try
            {
                return productCategoryAttachmentRepo.GetData("is_deleted = false and id=" + id + " and company_id=" + companyID).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:GetItemCategoryAttachmentByID", "companyID |" + companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same filter on cat_id instead of id, but with no try, so exceptions reach the caller.
        /// </summary>
        public CategoryAttachment GetProductCategoryAttachmentByProductCategoryID(int product_category_id, int companyID)
        {
            return productCategoryAttachmentRepo.GetData("is_deleted = false and cat_id=" + product_category_id + " and company_id=" + companyID).FirstOrDefault();
        }

        public Stream GetItemCategoryImage(int product_category_id)
        {
            try
            {
                // Filters on cat_id, with no company or is_deleted check.
                var attachment = productCategoryAttachmentRepo.GetData("cat_id=" + product_category_id).FirstOrDefault();
                // With no attachment, the default image under the application's base directory is
                // opened read-only; either stream must be disposed by the caller. A null file_data
                // throws and the catch returns null.
                if (attachment != null)
                {
                    Stream stream = new MemoryStream();
                    stream.Write(attachment.file_data, 0, attachment.file_data.Length);
                    // Rewinding is needed because Write leaves the position at the end, and a
                    // reader would otherwise get no bytes.
                    stream.Position = 0;
                    return stream;
                }
                else return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_avatar.jpg", FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:GetItemCategoryImage", "Product Category ID : " + product_category_id);
                return null;
            }
        }


        /// <summary>
        /// Always uses the image/png prefix, whatever format the bytes hold. An empty string comes
        /// back when no non-deleted attachment exists, when file_data is null, or on error.
        /// </summary>
        public string GetItemCategoryImageByProductCategoryId(int product_category_id)
        {
            try
            {
                var attachment = productCategoryAttachmentRepo.GetData("cat_id=" + product_category_id + " and is_deleted = false").FirstOrDefault();

                if (attachment != null)
                {
                    if (attachment.file_data != null)
                    {
                        return "data:image/png;base64," + Convert.ToBase64String(attachment.file_data);
                    }
                    return "";
                }
                else return "";
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:GetItemCategoryImageByProductCategoryId", "Product Category ID : " + product_category_id);
                return "";
            }
        }


        /// <summary>
        /// Any image already on the category is deleted first, then the given attachment is found
        /// and its cat_id set. If the lookup fails, false is returned after the old image has
        /// already been deleted. The result is a boxed true or false, or null on exception.
        /// </summary>
        public object UpdateItemCategoryIdInProductCategoryAttachment(int productCategoryId, int attachmentId)
        {
            try
            {
                if (productCategoryAttachmentRepo.GetData("cat_id=" + productCategoryId).FirstOrDefault() != null)
                {
                    productCategoryAttachmentRepo.DeleteCategoryImageAttachment(productCategoryId);
                }
                // Only an attachment of the category's own company is found; is_deleted is not checked.
                var attachment = productCategoryAttachmentRepo.GetData("id=" + attachmentId + " AND company_id = (SELECT company_id FROM marketplace_category WHERE id = " + productCategoryId + ")").FirstOrDefault();
                if (attachment != null)
                {
                    attachment.cat_id = productCategoryId;
                    productCategoryAttachmentRepo.Update(attachment);
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:UpdateItemCategoryIdInProductCategoryAttachment", "Product Category ID : " + productCategoryId);
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's result as object, or null on exception.
        /// </summary>
        public object UpdateItemCategoryOrder(ItemCategoryOrder categoryOrder)
        {
            try
            {
                return itemCategoryRepo.UpdateCategoryOrder(categoryOrder);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:UpdateItemCategoryOrder", "");
                return null;
            }
        }

        /// <summary>
        /// Pass-through with no try.
        /// </summary>
        public string GetItemCategoryBreadcrumb(int category_id)
        {
            return itemCategoryRepo.GetItemCategoryBreadcrumb(category_id);
        }

        /// <summary>
        /// The filter is on parent_id alone. An error returns 0, which the upsert then uses as the
        /// moved category's order.
        /// </summary>
        public int GetTotalItemCategoryCountByParentId(int parent_id)
        {
            try
            {
                return itemCategoryRepo.GetTotalCount("parent_id = " + parent_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:GetTotalItemCategoryCountByParentId", "Parent Id:" + parent_id);
                return 0;
            }
        }

        /// <summary>
        /// Returns false on exception.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            try
            {
                return itemCategoryRepo.ReOrderCategoryByParentId(parent_id, category_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCategoryServices:ReOrderCategoryByParentId", "Parent Id:" + parent_id);
                return false;
            }
        }

        /// <summary>
        /// Returns 0 on exception, the same value a repository result of 0 would give.
        /// </summary>
        public int Deletecategory(int id)
        {
            try
            {
                return itemCategoryRepo.DeleteCategory(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemCategoryServices:Deletecategory", "ID : " + id);
                return 0;
            }
        }

        /// <summary>
        /// The next three lookups return null when the repository throws.
        /// </summary>
        public List<ItemCategory> GetMarketplaceItemCategory(int CompanyID,int ParentID)
        {
            try
            {                
                return itemCategoryRepo.GetMarketplaceItemCategory(CompanyID, ParentID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemCategoryServices:GetMarketplaceItemCategory", "");
                return null;
            }
        }

        public ItemCategory GetProductsBreadCrumbs(int id)
        {
            try
            {
                return itemCategoryRepo.GetProductsBreadCrumbs(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemCategoryServices:GetMarketplaceProductCategory", "");
                return null;
            }
        }

        public ItemCategory GetCategoryChildID(int id)
        {
            try
            {
                return itemCategoryRepo.GetCategoryChildID(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemCategoryServices:GetCategoryChildID", "");
                return null;
            }
        }


       /// <summary>
       /// Pass-through with no try; loadImage is forwarded unchanged.
       /// </summary>
       public ItemCategoryDTO GetCategoriesByParentId(int companyID, int parentId, bool loadImage)
        {
            return itemCategoryRepo.getCategoriesByParentId(companyID, parentId, loadImage);
        }
      
        

    }
}
