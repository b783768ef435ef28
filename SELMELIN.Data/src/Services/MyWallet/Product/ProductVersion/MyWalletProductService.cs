/*
 * Serves wallet product data by coordinating several repositories: products, their attachments,
 * categories, suggested products, custom parameters, custom field settings and redemption prices.
 * The constructors either build the repositories from one connection string and provider or take
 * them ready-made, and every public method then uses those shared instances. Read methods build a
 * MyWalletProductDetail in two steps: they load the core product row first, then fill its child
 * collections using the product id that row resolves to. UpsertProduct saves the product before
 * its parameters so that the new id can be copied onto the parameters. Most methods catch
 * exceptions, log them through ErrorHandler with a context string, and return null, false or
 * nothing instead of throwing.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SELMELIN.Data.Services.MyWallet.Product.ProductVersion
{
    public class MyWalletProductService
    {
        #region Properties
        /// <summary>
        /// Holds the connection string given to the first two constructors, which pass it to every
        /// repository they create; the repository-taking constructor leaves this and dbprovider
        /// null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor creates this, from the separate files connection; the
        /// other constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private MyWalletProductCategoryRepository productCategoryRepo { get; set; }
        private MyWalletProductRepository productRepo { get; set; }
        private MyWalletProductAttachmentRepository productAttachmentRepo { get; set; }
        private MyWalletProductSuggestedRepository productSuggestedRepo { get; set; }
        private MyWalletProductMultipleCategoryRepository productMultipleCategoryRepo { get; set; }
        /// <summary>
        /// Created with "product_id" as its third constructor argument, where the other
        /// repositories get "id". Parameter rows in this class are always fetched and saved by
        /// product id.
        /// </summary>
        private MyWalletProductParams_Repository productParamsRepo { get; set; }
        private MyWalletProductCustomFieldSettingRepository productCustomFieldSettingRepo { get; set; }
        /// <summary>
        /// Redemption price repository; only GetProduct reads from it.
        /// </summary>
        private MyWalletProductRedemptionPriceRepository priceRepo { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Builds all eight repositories on the main connection and the notification service on the
        /// files connection. The arguments are stored or forwarded as given, and nothing checks
        /// them for null or empty.
        /// </summary>
        public MyWalletProductService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productRepo = new MyWalletProductRepository(dbconnstr, dbprovider, "id");
            productAttachmentRepo = new MyWalletProductAttachmentRepository(dbconnstr, dbprovider, "id");
            productCategoryRepo = new MyWalletProductCategoryRepository(dbconnstr, dbprovider, "id");
            productSuggestedRepo = new MyWalletProductSuggestedRepository(dbconnstr, dbprovider, "id");
            productMultipleCategoryRepo = new MyWalletProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            productParamsRepo = new MyWalletProductParams_Repository(dbconnstr, dbprovider, "product_id");
            productCustomFieldSettingRepo = new MyWalletProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");
            priceRepo = new MyWalletProductRedemptionPriceRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Builds the same eight repositories on one connection but creates no notification
        /// service.
        /// </summary>
        public MyWalletProductService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productRepo = new MyWalletProductRepository(dbconnstr, dbprovider, "id");
            productAttachmentRepo = new MyWalletProductAttachmentRepository(dbconnstr, dbprovider, "id");
            productCategoryRepo = new MyWalletProductCategoryRepository(dbconnstr, dbprovider, "id");
            productSuggestedRepo = new MyWalletProductSuggestedRepository(dbconnstr, dbprovider, "id");
            productMultipleCategoryRepo = new MyWalletProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            productParamsRepo = new MyWalletProductParams_Repository(dbconnstr, dbprovider, "product_id");
            priceRepo = new MyWalletProductRedemptionPriceRepository(dbconnstr, dbprovider, "id");
            productCustomFieldSettingRepo = new MyWalletProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Accepts the eight repositories already built, so callers can share or substitute them;
        /// the connection fields stay null here.
        /// </summary>
        public MyWalletProductService(
            MyWalletProductRepository productRepo
            , MyWalletProductAttachmentRepository productAttachmentRepo
            , MyWalletProductCategoryRepository productCategoryRepo
            , MyWalletProductSuggestedRepository productSuggestedRepo
            , MyWalletProductMultipleCategoryRepository productMultipleCategoryRepo
            , MyWalletProductParams_Repository productParamsRepo
            , MyWalletProductCustomFieldSettingRepository productCustomFieldSettingRepository
            , MyWalletProductRedemptionPriceRepository priceRepo
            
            )
        {
            this.productRepo = productRepo;
            this.productAttachmentRepo = productAttachmentRepo;
            this.productCategoryRepo = productCategoryRepo;
            this.productSuggestedRepo = productSuggestedRepo;
            this.productMultipleCategoryRepo = productMultipleCategoryRepo;
            this.productParamsRepo = productParamsRepo;
            productCustomFieldSettingRepo = productCustomFieldSettingRepository;
            this.priceRepo = priceRepo;
            
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a product detail for a given version. When versionid is 0 or less, the result is
        /// an empty detail that carries only the parameter settings. Otherwise the version row
        /// loads first and the child collections follow from it. Any exception is logged and turns
        /// into null, including one from a missing logged-in profile, so callers must check for
        /// null.
        /// </summary>
        public MyWalletProductDetail GetProduct(int versionid, int product_id, int companyID)
        {
            try
            {
                MyWalletProductDetail returnObj = new MyWalletProductDetail();
                if (versionid > 0)
                {
                    // The version row can resolve to a different product id than the one passed
                    // in, and later lookups use the resolved id. Example: versionid 12 with
                    // product_id 0 loads a row with id 40, so suggestions, categories, parameters
                    // and prices all load for product 40.
                    returnObj = productRepo.GetProductDetailVersionWise(versionid, product_id,companyID);
                    if (returnObj.id > 0)
                    {
                        product_id = returnObj.id; 
                    }
                    returnObj.related_products = productSuggestedRepo.GetExistingProductSuggested(companyID, product_id);
                    returnObj.categories = productMultipleCategoryRepo.GetExistingProductCategory(companyID, product_id);
                    // Reads parameters for the current login user rather than a passed-in person,
                    // with the final flag false.
                    returnObj.MyWalletProductParametres = productParamsRepo.GetTicketParamDetail(product_id, CurrentProfile.LoginUser.person_id, companyID, false);
                    returnObj.redemptionPricing = priceRepo.GetPricingDetails(product_id, companyID);

                    // A status of 0 or below leaves status_label unset. A positive value is cast
                    // to ProductStatus and labelled with its member name; a number with no
                    // matching member shows as its digits, as Enum.ToString does.
                    if (returnObj.status > 0)
                    {
                        ProductStatus status = (ProductStatus)returnObj.status;
                        returnObj.status_label = status.ToString();
                    }

                    // Uses the same rule for the layout template, except that the label is the
                    // member's description from Enums.GetEnumDescription.
                    if (returnObj.rendering_layout_template_id > 0)
                    {
                        MagRenderingLayoutTemplate template = (MagRenderingLayoutTemplate)returnObj.rendering_layout_template_id;
                        returnObj.rendering_layout_template_name = Enums.GetEnumDescription(template);
                    }
                }
                // Runs on both branches. The create flag is true only when product_id is still 0
                // at this point. Example: GetProduct(0, 0, c) asks for settings with the flag
                // true, while GetProduct(5, 0, c) resolving to id 40 asks with false.
                returnObj.MyWalletProductParameterSettings = GetActiveTicketParamSettings(CurrentProfile.LoginUser.person_id, companyID, product_id == 0);
                
                return returnObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetProduct", "Product ID: " + product_id);
                return null;
            }
        }

        public MyWalletProductDetail GetProductImage(int product_id, int flag,int company_id)
        {
            try
            {
                MyWalletProductDetail detail = new MyWalletProductDetail();
                // Only the ThumbNail and Detail flags load anything; any other flag returns a detail
                // with no attachments. Thumbnails go into attachments, main images into
                // attachments2.
                if(flag == Convert.ToInt32(ProductImageType.ThumbNail))
                {
                    detail.attachments = productAttachmentRepo.getProductImages(company_id, product_id, Convert.ToInt32(ProductImageType.ThumbNail));
                }else if (flag == Convert.ToInt32(ProductImageType.Detail))
                {
                    detail.attachments2 = productAttachmentRepo.getProductDetailImages(company_id, product_id, Convert.ToInt32(ProductImageType.Detail));
                }
                return detail;
            }
            catch (Exception ex)
            {
                // A failed lookup returns null, but a flag other than ThumbNail or Detail returns
                // an empty detail, so callers can tell the two outcomes apart.
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:GetProductImage", "Product ID : " + product_id);
                return null;
            }
        }

        /// <summary>
        /// Passes FromCreateTicket (default false) straight to the parameter repository and returns
        /// null after logging on failure.
        /// </summary>
        public List<MyWalletProductCustomFieldSetting> GetActiveTicketParamSettings(int personID, int companyID, bool FromCreateTicket = false)
        {
            try
            {
                return productParamsRepo.GetActiveTicketParamSettings(personID, companyID, FromCreateTicket);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TicketService:GetActiveTicketParamSettings", "companyID |" + companyID);
                return null;
            }
        }


        /// <summary>
        /// Saves the product and then its custom parameters. Company, creator and last editor are
        /// stamped on the parameters before the product save. The product id is set only after it,
        /// because a new product has an id only once productRepo.UpsertProduct returns. A null
        /// MyWalletProductParametres throws at the first stamp, before any save, and null is
        /// returned.
        /// </summary>
        public MyWalletProductDetail UpsertProduct(MyWalletProductDetail data, int personID, int companyID)
        {
            try
            {
                data.MyWalletProductParametres.company_id = companyID;
                data.MyWalletProductParametres.create_user = personID;
                data.MyWalletProductParametres.last_user = personID;
                MyWalletProductDetail result = productRepo.UpsertProduct(data, personID, companyID);
              
                data.MyWalletProductParametres.product_id = result.id;
                // This is a separate call from the product save, so if it throws, the error is
                // logged and null is returned even though productRepo.UpsertProduct has already
                // run.
                productParamsRepo.UpsertProductParam(data.MyWalletProductParametres, companyID);
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:UpsertProduct", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Inserts when id is 0 and updates otherwise, then returns the same object that was passed
        /// in. Unlike most methods here it has no try/catch, so repository exceptions reach the
        /// caller.
        /// </summary>
        public MyWalletProductAttachment UpsertProductAttachment(MyWalletProductAttachment attachment, int personID, int companyID)
        {
            if (attachment.id == 0)
            {
                productAttachmentRepo.Insert(attachment);
            }
            else
            {
                productAttachmentRepo.Update(attachment);
            }
            return attachment;
        }

        /// <summary>
        /// Calls Insert whatever the id and returns what the repository's Insert returns; on
        /// failure it logs the company and person and returns null.
        /// </summary>
        public MyWalletProductAttachment InsertPendingProductAttachment(MyWalletProductAttachment attachment, int personID, int companyID)
        {
            try
            {
                return productAttachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:MyWalletProductService:InsertPendingProductAttachment", string.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }

        }

        /// <summary>
        /// Loads one attachment with an "id=" filter, sets its product_id and writes it back
        /// through the repository's Insert. The object result is a boxed true when the attachment
        /// was found, false when none matched, and null after a logged exception, so callers need
        /// to handle all three.
        /// </summary>
        public object UpdateProductIdInProductAttachment(int productId, int attachmentId)
        {
            try
            {
                MyWalletProductAttachment attachment = productAttachmentRepo.GetData("id=" + attachmentId, null).FirstOrDefault();
                if (attachment is MyWalletProductAttachment)
                {
                    attachment.product_id = productId;
                    productAttachmentRepo.Insert(attachment);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:UpdateProductIdInProductAttachment", "Product ID : " + productId);
                return null;
            }
        }
               

        /// <summary>
        /// Has no try/catch, so repository exceptions propagate to the caller.
        /// </summary>
        public List<Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
        {
            return productCategoryRepo.GetProductCategoriesLastChild(companyID);
        }

        /// <summary>
        /// Returns the repository's integer result directly; exceptions are not caught.
        /// </summary>
        public int DeleteProductImage(int attachment_id, int company_id)
        {
           return  productAttachmentRepo.deleteProductAttachment(attachment_id, company_id);
        }
        /// <summary>
        /// Passes any flag value through unchanged, unlike GetProductImage, which only acts on the
        /// two ProductImageType values.
        /// </summary>
        public List<MyWalletProductImage> getProductImages(int company_id, int product_id, int flag)
        {
            return productAttachmentRepo.getProductImages(company_id, product_id, flag);
        }

        public List< MyWalletProductDetailImage> getProductDetailImages(int company_id, int product_id, int flag)
        {
            return productAttachmentRepo.getProductDetailImages(company_id, product_id, flag);
        }

        /// <summary>
        /// Saves the custom parameters for one product, then reads them back with the final flag
        /// true and returns them. The path depends on whether a parameter row already exists for
        /// this product and company. An existing row goes through SaveTicketCustomParams with the
        /// privacy arguments; a missing one goes through UpdateProductParam after the creator and
        /// company are set.
        /// </summary>
        public MyWalletProductParamsResult SaveTicketCustomParams(MyWalletProductParams parametres, bool is_private, int personID, int companyID, bool privateActionAccess, string language)
        {
            try
            {
                //------Save Custom Parameter Setting
                MyWalletProductParams ticketParam = productParamsRepo.GetData("product_id=" + parametres.product_id + " AND company_id=" + companyID, null).FirstOrDefault();
                if (ticketParam is MyWalletProductParams)
                {
                    parametres.last_user = personID;
                    productParamsRepo.SaveTicketCustomParams(parametres, is_private, personID, companyID, privateActionAccess);
                    // Pauses 50 milliseconds between saving and reading back; only the
                    // existing-row path does this.
                    Thread.Sleep(50);
                    return new MyWalletProductParamsResult()
                    {
                       MyWalletProductParams = productParamsRepo.GetTicketParamDetail(parametres.product_id, personID, companyID, true)                    
                    };
                }
                else
                {
                    parametres.last_user = personID;
                    parametres.create_user = personID;
                    parametres.company_id = companyID;
                    productParamsRepo.UpdateProductParam(parametres);
                    return new MyWalletProductParamsResult()
                    {
                        MyWalletProductParams = productParamsRepo.GetTicketParamDetail(parametres.product_id, personID, companyID, true)
                    };
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TicketService:SaveTicketCustomParams", "");
                return null;
            }
        }
        /// <summary>
        /// Has no try/catch, so repository exceptions propagate.
        /// </summary>
        public List<MyWalletProductDetail> SearchProductFavouritesList(int PersonID, int companyID)
        {
            return productRepo.SearchProductFavouritesList(PersonID, companyID);
        }


        /// <summary>
        /// Returns the repository's list as is; an exception is logged and becomes null.
        /// </summary>
        public List<MyWalletProduct> GetMarketplaceProduct(int CompanyID, int CategoryID)
        {
            try
            {
                return productRepo.GetMarketplaceProduct(CompanyID, CategoryID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetMarketplaceProductCategory", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's dropdown list of versions, or null after a logged exception.
        /// </summary>
        public List<Generic_DropdownList> GetProductVersionList(int company_id, int product_id)
        {
            try
            {
                return productRepo.GetProductVersionList(company_id, product_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeService:GetRewardTypeGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// The empty list is replaced by whatever the repository returns, so a non-null result
        /// depends on the repository; a logged exception returns null. GetFavoriteProducts and
        /// SearchProducts follow the same pattern.
        /// </summary>
        public List<MyWallwtProductDTO> GetProductsByCategory(int company_id, int category_id)
        {
            List<MyWallwtProductDTO> ProductList = new List<MyWallwtProductDTO>();
            try
            {
                ProductList = productRepo.GetProductsByCategory(company_id, category_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:GetProductsByCategory", "Category ID : " + category_id);
                return null;
            }
            return ProductList;
        }
        /// <summary>
        /// Builds the detail for one product id on behalf of a given person. A productID of 0 or
        /// less returns an empty detail without calling any repository, and an exception is logged
        /// and returns null.
        /// </summary>
        public MyWalletProductDetail GetProductById(int productID, int personID, int companyID)
        {
            try
            {
                MyWalletProductDetail returnObj = new MyWalletProductDetail();
                if (productID > 0)
                {
                    returnObj = productRepo.GetProductDetail(productID, companyID, personID);
                    // Adds min_favorite to the stored count. Example: 7 stored favorites and a
                    // min_favorite of 10 give total_favorites 17.
                    returnObj.total_favorites = Convert.ToInt32(returnObj.total_favorites) + Convert.ToInt32(returnObj.min_favorite);
                    returnObj.related_products = productSuggestedRepo.GetExistingProductSuggested(companyID, productID);
                    returnObj.categories = productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);
                    // Unlike GetProduct, this loads Detail images into attachments and fills
                    // CustomProperties rather than MyWalletProductParametres and pricing.
                    returnObj.attachments = productAttachmentRepo.getProductImages(companyID, productID, Convert.ToInt32(ProductImageType.Detail));
                    returnObj.CustomProperties = productParamsRepo.GetProductParamDetail(productID, personID, companyID, false);

                    if (returnObj.status > 0)
                    {
                        ProductStatus status = (ProductStatus)returnObj.status;
                        returnObj.status_label = status.ToString();
                    }

                    if (returnObj.rendering_layout_template_id > 0)
                    {
                        MagRenderingLayoutTemplate template = (MagRenderingLayoutTemplate)returnObj.rendering_layout_template_id;
                        returnObj.rendering_layout_template_name = Enums.GetEnumDescription(template);
                    }
                }
                return returnObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetProduct", "Product ID: " + productID);
                return null;
            }
        }
        /// <summary>
        /// Returns the person's favorite products from the repository, or null after a logged
        /// exception.
        /// </summary>
        public List<MyWallwtProductDTO> GetFavoriteProducts(int company_id,int person_id)
        {
            List<MyWallwtProductDTO> ProductList = new List<MyWallwtProductDTO>();
            try
            {
                ProductList = productRepo.GetFavoriteProducts(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:GetFavoriteProducts", "Person ID : " + person_id);
                return null;
            }
            return ProductList;
        }

        /// <summary>
        /// Passes the search model through untouched, so all filtering happens in the repository.
        /// </summary>
        public List<MyWallwtProductDTO> SearchProducts(int company_id, MyWallwtProductSearch model)
        {
            List<MyWallwtProductDTO> ProductList = new List<MyWallwtProductDTO>();
            try
            {
                ProductList = productRepo.SearchProducts(company_id, model);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:GetFavoriteProducts", "Company ID : " + company_id);
                return null;
            }
            return ProductList;
        }

        /// <summary>
        /// A false result covers three cases: a productID of 0 or below (the repository is never
        /// called), a false from the repository, and a logged exception.
        /// </summary>
        public bool UpdateProductFavoriteCount(int productID, int companyID, int count)
        {
            try
            {
                if (productID > 0)
                {
                    return productRepo.UpdateProductFavoriteCount(productID, companyID, count);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:UpdateProductFavoriteCount", "Product ID: " + productID);
                return false;
            }
        }

        /// <summary>
        /// Moves every product returned by Get_Product_To_Publish to Published. Each update runs in
        /// its own try block, so one failure is logged with that product's id and the loop
        /// continues with the rest. A failure while fetching the list is caught by the outer block,
        /// and a null or empty list does nothing.
        /// </summary>
        public void Update_Scheduled_Product_Status_To_Published()
        {
            try
            {
                List<MyWalletProduct> products = productRepo.Get_Product_To_Publish();
                if (products != null && products.Count() > 0)
                {
                    // The status value is computed once and used for every update in the loop.
                    int status = (int)ProductStatus.Published;
                    foreach (MyWalletProduct a in products)
                    {
                        try
                        {
                            productRepo.Update_Scheduled_Product_Status(a, status);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Product_Status_To_Published", "Product Id : " + a.id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Product_Status_To_Published", "");
            }
        }

        /// <summary>
        /// Follows the same pattern as the publish method, but uses Get_Product_To_Archive and the
        /// Archived status, with each product's failure logged separately.
        /// </summary>
        public void Update_Scheduled_Product_Status_To_Archived()
        {
            try
            {
                List<MyWalletProduct> products = productRepo.Get_Product_To_Archive();
                if (products != null && products.Count() > 0)
                {
                    int status = (int)ProductStatus.Archived;
                    foreach (MyWalletProduct a in products)
                    {
                        try
                        {
                            productRepo.Update_Scheduled_Product_Status(a, status);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Product_Status_To_Archived", "Product Id : " + a.id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Product_Status_To_Archived", "");
            }
        }
        #endregion

    }
}
