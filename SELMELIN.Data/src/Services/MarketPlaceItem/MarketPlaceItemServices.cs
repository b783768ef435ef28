/*
 * Serves marketplace items to the rest of the program through two repositories, one for item rows
 * and one for image attachments, plus one direct SQL query for sub-family dropdowns. Item detail
 * reads start from the item row, then fill six image ids by looking up one attachment per image
 * type, parse related item ids and load category titles. Writes pass item upserts to the
 * repository, store images as one live row per item, company and type, link loose attachments to
 * items, and reorder items by swapping serial numbers with a neighbour. Most methods catch
 * exceptions, log them through ErrorHandler and return null, 0, false or an empty string rather
 * than throwing; the plain pass-through methods let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using BTInfra.Data;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using BarcodeLib;
using System.IO;
using Newtonsoft.Json;
using SELMELIN.POCOs.Authentication;
using System.Data.SqlClient;

using SELMELIN.POCOs.MarketPlaceItem;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using System.Drawing.Printing;

namespace SELMELIN.Data.Services.MarketPlaceItem
{
    /// <summary>
    /// The repositories are the only state the methods share; each method runs on its own and needs
    /// no call order.
    /// </summary>
    public class MarketPlaceItemServices
    {
        /// <summary>
        /// Read only by the constructors to build the repositories; the constructor that takes
        /// repositories leaves these two unset.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Set only by the four-argument constructor, from the second connection string and
        /// provider; the other constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        /// <summary>
        /// Item rows: detail reads, upsert, delete, category lookups, serial ordering and barcode
        /// search.
        /// </summary>
        private MarketPlaceItemRepository itemRepo { get; set; }
        /// <summary>
        /// Image rows, matched by item id, company id and a flag holding an ItemImageType value.
        /// </summary>
        private MarketPlaceItemAttachmentRepository itemAttachmentRepo { get; set; }

        /// <summary>
        /// Both repositories use the first connection; the notification service alone gets the
        /// second pair.
        /// </summary>
        public MarketPlaceItemServices(string dbConnString, string DbProvider,string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            itemRepo = new MarketPlaceItemRepository(dbconnstr, dbprovider, "id");
            itemAttachmentRepo = new MarketPlaceItemAttachmentRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Same as the four-argument constructor but builds no notification service.
        /// </summary>
        public MarketPlaceItemServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            itemRepo = new MarketPlaceItemRepository(dbconnstr, dbprovider, "id");
            itemAttachmentRepo = new MarketPlaceItemAttachmentRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repositories as they are; connection fields and notification service stay
        /// unset.
        /// </summary>
        public MarketPlaceItemServices(MarketPlaceItemRepository itemRepo, MarketPlaceItemAttachmentRepository itemAttachmentRepo)
        {
            this.itemRepo = itemRepo;
            this.itemAttachmentRepo = itemAttachmentRepo;
        }

        /// <summary>
        /// Queries through ConnectionHelpers.GetConnectionInfo rather than the constructor's
        /// connection strings, so it works with any constructor. Null on error, so callers must
        /// tell failure (null) from no rows (empty list).
        /// </summary>
        public List<Generic_DropdownList> GetSubFamilyList(int companyID, int marketplace_item_family_id)
        {
            try
            {
                List<Generic_DropdownList> lstproductFamilySub = new List<Generic_DropdownList>();

                // The column aliases value and text map each row onto Generic_DropdownList; only
                // rows not marked deleted, for this company and family, are returned.
                string strSQLGetArtRows = string.Format(@"SELECT id as value, title as text FROM marketplace_item_subfamily WHERE is_deleted=false AND company_id = {0} AND marketplace_item_family_id = {1};", companyID, marketplace_item_family_id);

                // The using block disposes the executor as soon as the query returns.
                using (SQLExecute sqlExe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    lstproductFamilySub = sqlExe.Query<Generic_DropdownList>(strSQLGetArtRows);
                }
                return lstproductFamilySub;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetSubFamilyList", "Company ID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// With productID 0 or less no item row is read, so a blank detail comes back with image
        /// ids of 0 unless attachments exist under that id. Any exception along the way is logged
        /// and turns the whole result into null.
        /// </summary>
        public MarketPlaceItemDetail GetProduct(int productID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                MarketPlaceItemDetail product = new MarketPlaceItemDetail();

                if (productID > 0)
                {
                    product = itemRepo.GetMarketPlaceItemDetail(productID, companyID);
                }

                // One attachment lookup per image type, six queries in all; each stores the first
                // match's id, or 0 when that type has no image.
                MarketPlaceItemAttachment imageMarketplace1 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.MarketPlaceList));
                product.attachment_marketplace_id1 = imageMarketplace1 == null ? 0 : (imageMarketplace1 == null ? 0 : imageMarketplace1.id);

                MarketPlaceItemAttachment imageMarketplace2 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.MarketPlaceDetail));
                product.attachment_marketplace_id2 = imageMarketplace2 == null ? 0 : (imageMarketplace2 == null ? 0 : imageMarketplace2.id);

                MarketPlaceItemAttachment imageMobile1 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.MobileList));
                product.attachment_mobile_id1 = imageMobile1 == null ? 0 : (imageMobile1 == null ? 0 : imageMobile1.id);

                MarketPlaceItemAttachment imageMobile2 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.MobileDetail));
                product.attachment_mobile_id2 = imageMobile2 == null ? 0 : (imageMobile2 == null ? 0 : imageMobile2.id);

                MarketPlaceItemAttachment imageStore1 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.StoreList));
                product.attachment_store_id1 = imageStore1 == null ? 0 : (imageStore1 == null ? 0 : imageStore1.id);

                MarketPlaceItemAttachment imageStore2 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.StoreDetail));
                product.attachment_store_id2 = imageStore2 == null ? 0 : (imageStore2 == null ? 0 : imageStore2.id);

                // relateditems holds comma-separated item ids, e.g. "4,17" becomes [4, 17]; an
                // empty string leaves multiple_item untouched. A part that is not a number makes
                // int.Parse throw, and the catch then returns null for the whole item.
                if (product.relateditems != "")
                {
                    List<int> array = product.relateditems.Split(',').Select(int.Parse).ToList();
                    product.multiple_item = array;


                }

               // Filled for both new and existing items; the repository is asked even when
               // productID is 0.
               product.multiple_category = itemRepo.GetExistingProductCategoryTitle(companyID, productID);

                return product;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketPlaceItemService:GetProduct", "Product ID: " + productID);
                return null;
            }
        }

        /// <summary>
        /// Same steps as GetProduct, but the item comes from the view-level repository query,
        /// related items are not parsed, and category names are also filled.
        /// </summary>
        public MarketPlaceItemDetail GetProductView(int productID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                MarketPlaceItemDetail product = new MarketPlaceItemDetail();

                if (productID > 0)
                {
                    product = itemRepo.GetMarketPlaceItemDetailView(productID, companyID);
                }

                MarketPlaceItemAttachment imageMarketplace1 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.MarketPlaceList));
                product.attachment_marketplace_id1 = imageMarketplace1 == null ? 0 : (imageMarketplace1 == null ? 0 : imageMarketplace1.id);

                MarketPlaceItemAttachment imageMarketplace2 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.MarketPlaceDetail));
                product.attachment_marketplace_id2 = imageMarketplace2 == null ? 0 : (imageMarketplace2 == null ? 0 : imageMarketplace2.id);

                MarketPlaceItemAttachment imageMobile1 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.MobileList));
                product.attachment_mobile_id1 = imageMobile1 == null ? 0 : (imageMobile1 == null ? 0 : imageMobile1.id);

                MarketPlaceItemAttachment imageMobile2 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.MobileDetail));
                product.attachment_mobile_id2 = imageMobile2 == null ? 0 : (imageMobile2 == null ? 0 : imageMobile2.id);

                MarketPlaceItemAttachment imageStore1 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.StoreList));
                product.attachment_store_id1 = imageStore1 == null ? 0 : (imageStore1 == null ? 0 : imageStore1.id);

                MarketPlaceItemAttachment imageStore2 = GetArticleAttachmentByArticleID(productID, companyID, Convert.ToInt32(ItemImageType.StoreDetail));
                product.attachment_store_id2 = imageStore2 == null ? 0 : (imageStore2 == null ? 0 : imageStore2.id);

                product.multiple_category = itemRepo.GetExistingProductCategoryTitle(companyID, productID);

                // multiple_category holds what GetExistingProductCategoryTitle returns and this
                // one what the ByView query returns.
                product.multiple_category_name = itemRepo.GetExistingProductCategoryTitleByView(companyID, productID);

                return product;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketPlaceItemService:GetProduct", "Product ID: " + productID);
                return null;
            }
        }

        /// <summary>
        /// Returns the first live attachment for the item, company and flag, or null when none
        /// matches. There is no try/catch, so errors go to the caller; GetProduct and
        /// GetProductView catch them there.
        /// </summary>
        public MarketPlaceItemAttachment GetArticleAttachmentByArticleID(int market_place_item_master_id, int companyID, int flag)
        {
            return itemAttachmentRepo.GetData("is_deleted = false and market_place_item_master_id=" + market_place_item_master_id + " and company_id=" + companyID + " and flag=" + flag).FirstOrDefault();
        }

        public MarketPlaceItemDetail GetProductImage(int product_id, int flag, int company_id)
        {
            try
            {
                return new MarketPlaceItemDetail();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketPlaceItemService:GetProductImage", "Product ID : " + product_id);
                return null;
            }
        }

        /// <summary>
        /// The repository decides insert versus update and returns the stored item; null on error,
        /// logged with the company id only.
        /// </summary>
        public MarketPlaceItemDetail UpsertItem(MarketPlaceItemDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                return itemRepo.UpsertMarketPlaceItem(data, personID, companyID, loginInfo);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketPlaceItemService:UpsertProduct",
                    "Company ID |" + companyID);
                return null;
            }
        }

        //Image Section
        public MarketPlaceItemAttachment UploadItemImage(MarketPlaceItemAttachment attachment, int personID, int companyID, int flag)
        {
            // An existing live image for the same item, company and flag lends its id to the
            // incoming attachment, so the step below updates that row instead of adding a second
            // one. No try/catch: errors reach the caller.
            MarketPlaceItemAttachment imageRecord = itemAttachmentRepo.GetData("is_deleted = false and market_place_item_master_id=" + attachment.market_place_item_master_id + " and company_id=" + companyID + " and flag=" + flag).FirstOrDefault();
            if (imageRecord != null)
            {
                attachment.id = imageRecord.id;
            }

            // Example: the first StoreList upload for item 12 finds nothing and inserts; a second
            // StoreList upload finds that row, takes its id and updates it. An incoming id that is
            // already non-zero with no match also leads to an update.
            if (attachment.id == 0)
            {
                itemAttachmentRepo.Insert(attachment);
            }
            else
            {
                itemAttachmentRepo.Update(attachment);
            }
            return attachment;
        }



        /// <summary>
        /// Inserts without the lookup that UploadItemImage makes, so repeated calls add rows;
        /// UpdateProductIdInProductAttachment can later set the item id on such a row. Null on
        /// error.
        /// </summary>
        public MarketPlaceItemAttachment UploadImageForUnsavedItem(MarketPlaceItemAttachment attachment, int personID, int companyID)
        {
            try {
                return itemAttachmentRepo.Insert(attachment);
            }
            catch (Exception ex){
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:MarketPlaceItemService:UploadImageForUnsavedItem", string.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }

        /// <summary>
        /// Three results: true when the attachment was found and saved, false when no row has that
        /// id, null when an exception was logged. The lookup uses the id alone, with no deleted or
        /// company filter.
        /// </summary>
        public object UpdateProductIdInProductAttachment(int productId, int attachmentId, bool ischecked)
        {
            try
            {
                MarketPlaceItemAttachment imageRecord = itemAttachmentRepo.GetData("id=" + attachmentId).FirstOrDefault();
                if (imageRecord != null)
                {
                    // Example: checking attachment 55 for product 9 stores 9; unchecking stores 0,
                    // so lookups by item 9 no longer find it.
                    imageRecord.market_place_item_master_id = ischecked == true ? productId : 0;
                    itemAttachmentRepo.Update(imageRecord);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketPlaceItemService:UpdateProductIdInProductAttachment", "Product ID : " + productId);
                return null;
            }
        }

        /// <summary>
        /// Matches on item id and flag among rows not deleted; there is no company filter. An id of 0
        /// or less, or no match, returns the placeholder file from the application's base folder.
        /// The caller owns the returned stream and must dispose it. On error the result is null.
        /// </summary>
        public Stream GetItemImage(int market_place_item_master_id, int flag)
        {
            try
            {
                MarketPlaceItemAttachment file = itemAttachmentRepo.GetData("is_deleted = false and market_place_item_master_id=" + market_place_item_master_id + " and flag = "+ flag).FirstOrDefault();
                if (file != null && market_place_item_master_id > 0)
                {
                    // Copies the stored bytes into a new stream the caller owns.
                    MemoryStream ms = new MemoryStream();

                    ms.Write(file.file_data, 0, file.file_data.Length);
                    // Rewinds after writing; left at the end, a reader would get no bytes.
                    ms.Position = 0;
                    return ms;
                }
                // A missing placeholder file makes FileStream throw, which the catch turns into
                // null.
                return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_article_image.jpg", FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketPlaceItemService:GetItemImage", "market_place_item_master_id : " + market_place_item_master_id);
                return null;
            }
        }



        /// <summary>
        /// Returns the repository's result; 0 also comes back when the repository throws.
        /// </summary>
        public int DeleteItemByID(int ID)
        {
            try
            {
                return itemRepo.DeleteItemByID(ID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketPlaceItemService:DeleteItemByID", "ID : " + ID);
                return 0;
            }
        }

        /// <summary>
        /// Pass-through with no try/catch, like GetItemList and
        /// GetItemCategoriesLastChildByHomepage below.
        /// </summary>
        public List<Generic_DropdownList> GetItemCategoriesLastChild(int companyID)
        {
            return itemRepo.GetItemCategoriesLastChild(companyID);
        }

        /// <summary>
        /// Backed by the repository's related-items list.
        /// </summary>
        public List<Generic_DropdownList> GetItemList(int companyID)
        {
            return itemRepo.GetRelateditemsList(companyID);
        }

        public List<Generic_DropdownList>  GetItemCategoriesLastChildByHomepage(int companyID)
        {
            return itemRepo.GetItemCategoriesLastChildByHomepage(companyID);
        }
        /// <summary>
        /// Loads all items sorted by serialno, finds the item's index, takes the neighbour above
        /// (UP) or below (DOWN), and writes 1-based positions so the two trade places. Example:
        /// moving the item at index 2 UP writes serial 2 to it and serial 3 to the item at index 1.
        /// Moving the first item UP or the last DOWN indexes outside the list, so the exception is
        /// logged and false comes back.
        /// </summary>
        public bool UpdateOrder(int id, string movement)
        {
            try
            {
                MarketPlaceItemDetail obj = new MarketPlaceItemDetail();

                MarketPlaceItemDetail obj2 = new MarketPlaceItemDetail();

                List<MarketPlaceItemDetail> menus = itemRepo.GetAll("serialno", "ASC");

                obj = menus.Where(x => x.id == id).FirstOrDefault();

                int positionOfUser = menus.IndexOf(obj);

                int positionOfTheNewUser = 0;

                if (movement == "UP")
                {

                    obj2 = menus[positionOfUser - 1];

                    positionOfTheNewUser = positionOfUser - 1;
                }
                else if (movement == "DOWN")
                {
                    obj2 = menus[positionOfUser + 1];

                    positionOfTheNewUser = positionOfUser + 1;
                }

                // Positions are written as index + 1, so the pair gets consecutive serials even
                // when stored serialno values had gaps; only these two rows are written.
                itemRepo.UpdateOrder(obj.id, positionOfTheNewUser + 1);

                itemRepo.UpdateOrder(obj2.id, positionOfUser + 1);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketPlaceItemService:UpdateOrder", "ID |" + id);
                return false;
            }
        }

        /// <summary>
        /// isPublishedOnly defaults to false and is passed on unchanged.
        /// </summary>
        public List<Generic_DropdownList> GetItemByCategoryId(int categoryId, int companyID, bool isPublishedOnly=false)
        {
            return itemRepo.GetmarketplaceitemByCategoryId(companyID, categoryId, isPublishedOnly);
        }

        public int GetProductCountByCategoryId(int category_id)
        {
            return itemRepo.GetProductCountByCategoryId(category_id);
        }

        /// <summary>
        /// An empty barcode returns null with no query; otherwise the repository's result is
        /// returned, null on error.
        /// </summary>
        public MarketPlaceItemDetail GetItemByBarcode(string barcode,int companyID)
        {
            try
            {
                MarketPlaceItemDetail barcode_detail = new MarketPlaceItemDetail();

                if (barcode != "")
                {
                    barcode_detail = itemRepo.GetItemByBarcode(barcode, companyID);
                }
                else {  return null; }

                return barcode_detail;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.MarketPlaceItemService:GetItemByBarcode", "id: " + barcode);
                return null;
            }
        }

        /// <summary>
        /// Resolves the barcode to an item first, then loads detail by that item's id and maps it
        /// into a DTO with quantity 1 and the marketplace price as unit price. When no detail comes
        /// back, an empty DTO is returned rather than null. No try/catch.
        /// </summary>
        public itemDetailDTO GetItemDetailByItemId(string barcode, int companyID)
        {
            MarketPlaceItemDetail barcodeDetail = new MarketPlaceItemDetail();
            itemDetailDTO items = new itemDetailDTO();
            barcodeDetail = itemRepo.GetItemByBarcode(barcode, companyID);
            itemDetailDTO itemDetail = itemRepo.GetItemDetail(barcodeDetail.id, companyID);
            if (itemDetail != null)
            {
                items.item_id = itemDetail.id;
                items.item_name = itemDetail.title;
                items.item_full_title = itemDetail.item_full_title;
                items.unit_price = itemDetail.marketplace_price_value;
                items.quantity = 1;
            }
            return items;
        }


        /// <summary>
        /// Wraps the repository item list; null on error.
        /// </summary>
        public List<Generic_DropdownList> GetPricelistByItemList(int company_id)
        {
            try {

                return itemRepo.GetItemList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeService:GetRewardTypeGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Filters by user name in the repository; no try/catch.
        /// </summary>
        public List<MarketPlaceItemDetail> GeitemList( string username)
        {
          return itemRepo.GetitemByPricelistmodule(username);
        }

        /// <summary>
        /// Null on error, logged with empty context text.
        /// </summary>
        public List<POCOs.MarketPlaceItem.MarketPlaceItem> GetMarketplaceItemDetailIdWise(int CompanyID, int ProductID,int categoryId)
        {
            try {
                return itemRepo.GetMarketplaceItemDetailIdWise(CompanyID, ProductID, categoryId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketPlaceItemService:GetMarketplaceItemDetailIdWise", "");
                return null;
            }
        }

        public List<POCOs.MarketPlaceItem.MarketPlaceItem> GetMarketplaceItem(int CompanyID,int CategoryID)
        {
            try {
             return itemRepo.GetMarketplaceItem(CompanyID, CategoryID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketPlaceItemService:GetMarketplaceItem", "");
                return null;
            }
        }

        /// <summary>
        /// result starts as an empty list, so an empty list means success with no items and null
        /// means a logged error. loadImage is passed to the repository.
        /// </summary>
        public List<ItemDTO> GetItemByCategory(int company_id, int category_id, bool loadImage)
        {
            List<ItemDTO> result = new List<ItemDTO>();
            try {
              result =  itemRepo.GetItemByCategory(company_id, category_id, loadImage);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketPlaceItemService:GetItemByCategory", "Category ID : " + category_id);
                return null;
            }
            return result;
        }

        /// <summary>
        /// productID 0 or less returns a blank DTO with no query. If the repository returns null,
        /// setting multiple_category throws, and the catch returns null.
        /// </summary>
        public itemDetailDTO GetProductById(int productID, int personID, int companyID)
        {
            try
            {
                itemDetailDTO product = new itemDetailDTO();

                if (productID > 0)
                {
                    product = itemRepo.GetItemDetail(productID,companyID);                 
                    product.multiple_category = itemRepo.GetExistingProductCategoryTitle(companyID, productID);
                }
                return product;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ProductService:GetProduct", "Product ID: " + productID);
                return null;
            }
        }

        /// <summary>
        /// Asks the repository for the item's MobileList image as a string; an empty string on
        /// error.
        /// </summary>
        public string GetItemImageByItemId(int product_id,int company_id)
        {
            try
            {
                return itemRepo.GetItemImages(product_id, company_id, (int)SELMELIN.POCOs.Enums.ItemImageType.MobileList);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketPlaceItemServices:GetItemImageByItemId", "Product ID : " + product_id);
                return "";
            }
        }
    }
    

}
