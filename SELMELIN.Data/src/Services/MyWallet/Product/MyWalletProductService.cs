/*
 * Coordinates the wallet product repositories. It reads a product with its suggested products,
 * categories, custom parameters and redemption pricing, and saves a product together with its
 * parameter row. It also manages image attachments, serves marketplace lookups, and runs the
 * scheduled publish and archive status changes. Each constructor either builds one repository per
 * table on a shared connection string and provider, or takes the repositories ready-made; those
 * references are the only state. Most public methods wrap repository calls in try/catch, log the
 * exception message with a location tag and some context, then return null or false (or nothing,
 * for the scheduled jobs), so callers must treat null as failure.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.MyWallet.Product;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using static SELMELIN.POCOs.Enums;
using GoogleReviews = SELMELIN.POCOs.GoogleReviews;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    /// <summary>
    /// Holds no per-request state beyond the repository references, so one instance can serve
    /// several calls in a row for different companies, since each method takes the company id as a
    /// parameter.
    /// </summary>
    public class MyWalletProductService
    {
        /// <summary>
        /// Connection string and provider handed to every repository built by the first two
        /// constructors; the third constructor leaves both unset.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Set only by the first constructor, from the separate files connection; the other two
        /// constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private MyWalletProductCategoryRepository productCategoryRepo { get; set; }
        private MyWalletProductRepository productRepo { get; set; }
        private MyWalletProductAttachmentRepository productAttachmentRepo { get; set; }
        private MyWalletProductSuggestedRepository productSuggestedRepo { get; set; }
        private MyWalletProductMultipleCategoryRepository productMultipleCategoryRepo { get; set; }
        private MyWalletProductParamsRepository productParamsRepo { get; set; }
        private MyWalletProductCustomFieldSettingRepository productCustomFieldSettingRepo { get; set; }
        private MyWalletProductRedemptionPriceRepository priceRepo { get; set; }

        /// <summary>
        /// Builds every repository on the main connection and the notification service on the files
        /// connection, so two databases may be involved.
        /// </summary>
        public MyWalletProductService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            productRepo = new MyWalletProductRepository(dbconnstr, dbprovider, "id");
            productAttachmentRepo = new MyWalletProductAttachmentRepository(dbconnstr, dbprovider, "id");
            productCategoryRepo = new MyWalletProductCategoryRepository(dbconnstr, dbprovider, "id");
            productSuggestedRepo = new MyWalletProductSuggestedRepository(dbconnstr, dbprovider, "id");
            productMultipleCategoryRepo = new MyWalletProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            // Unlike the other repositories, this one is given "product_id" rather than "id" as
            // its third argument.
            productParamsRepo = new MyWalletProductParamsRepository(dbconnstr, dbprovider, "product_id");
            productCustomFieldSettingRepo = new MyWalletProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");
            priceRepo = new MyWalletProductRedemptionPriceRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Same repositories as the first constructor, but no notification service is created.
        /// </summary>
        public MyWalletProductService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            productRepo = new MyWalletProductRepository(dbconnstr, dbprovider, "id");
            productAttachmentRepo = new MyWalletProductAttachmentRepository(dbconnstr, dbprovider, "id");
            productCategoryRepo = new MyWalletProductCategoryRepository(dbconnstr, dbprovider, "id");
            productSuggestedRepo = new MyWalletProductSuggestedRepository(dbconnstr, dbprovider, "id");
            productMultipleCategoryRepo = new MyWalletProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            productParamsRepo = new MyWalletProductParamsRepository(dbconnstr, dbprovider, "product_id");
            priceRepo = new MyWalletProductRedemptionPriceRepository(dbconnstr, dbprovider, "id");
            productCustomFieldSettingRepo = new MyWalletProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes already-built repositories instead of connection strings; the connection fields
        /// and the notification service stay unset.
        /// </summary>
        public MyWalletProductService(MyWalletProductRepository productRepo,
            MyWalletProductAttachmentRepository productAttachmentRepo,
            MyWalletProductCategoryRepository productCategoryRepo,
            MyWalletProductSuggestedRepository productSuggestedRepo,
            MyWalletProductMultipleCategoryRepository productMultipleCategoryRepo,
            MyWalletProductParamsRepository productParamsRepo,
            MyWalletProductCustomFieldSettingRepository productCustomFieldSettingRepository,
            MyWalletProductRedemptionPriceRepository priceRepo)
        {
            this.productRepo = productRepo;
            this.productAttachmentRepo = productAttachmentRepo;
            this.productCategoryRepo = productCategoryRepo;
            this.productSuggestedRepo = productSuggestedRepo;
            this.productMultipleCategoryRepo = productMultipleCategoryRepo;
            this.productParamsRepo = productParamsRepo;
            this.productCustomFieldSettingRepo = productCustomFieldSettingRepository;
            this.priceRepo = priceRepo;
        }

        #region Get
        /// <summary>
        /// Returns the full edit view of a product, or, when productID is 0 or less, an empty
        /// detail carrying only the active parameter settings for a new product. Any exception is
        /// logged and turns into null.
        /// </summary>
        public MyWalletProductDetail GetProduct(int productID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                var timeZoneConverter = new TimeZoneConverter();
                var cntnt = new MyWalletProductDetail();
                if (productID > 0)
                {

                    // The stored product replaces the empty detail before its dates are moved
                    // from UTC to the user's time zone.
                    cntnt = productRepo.GetProductDetail(productID, companyID);

                    // Conversion happens only when the flag is set and a date is stored; a stored
                    // date with auto publish turned off is returned still in UTC.
                    if (cntnt.is_auto_publish)
                    {
                        if (cntnt.auto_publish_date.HasValue)
                        {
                            cntnt.auto_publish_date = timeZoneConverter.ConvertTimeFromUtc(loginInfo.timezonecode, cntnt.auto_publish_date.Value);

                        }
                    }
                    // Same rule for archiving: the date is converted to loginInfo.timezonecode
                    // only when is_auto_archive is true and the date has a value.
                    if (cntnt.is_auto_archive)
                    {
                        if (cntnt.auto_archive_date.HasValue)
                        {
                            cntnt.auto_archive_date = timeZoneConverter.ConvertTimeFromUtc(loginInfo.timezonecode, cntnt.auto_archive_date.Value);

                        }
                    }

                    // Related products, categories, parameter values and pricing come from four
                    // separate repositories, each filtered by company and product. The parameter
                    // lookup uses the person from CurrentProfile, not loginInfo.
                    cntnt.related_products = productSuggestedRepo.GetExistingProductSuggested(companyID, productID);
                    cntnt.categories = productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);
                    cntnt.MyWalletProductParametres = productParamsRepo.GetTicketParamDetail(productID, CurrentProfile.LoginUser.person_id, companyID);
                    cntnt.redemptionPricing = priceRepo.GetPricingDetails(productID, companyID);

                    // A status of 0 leaves status_label unset; a positive value is cast to
                    // ProductStatus and its enum name is used, so Published becomes "Published".
                    if (cntnt.status > 0)
                    {
                        var status = (ProductStatus)cntnt.status;
                        cntnt.status_label = status.ToString();
                    }

                    // The template id is cast to MagRenderingLayoutTemplate, and the label comes
                    // from that member's description rather than its name.
                    if (cntnt.rendering_layout_template_id > 0)
                    {
                        var renderingLayoutTemplate = (MagRenderingLayoutTemplate)cntnt.rendering_layout_template_id;
                        cntnt.rendering_layout_template_name = renderingLayoutTemplate.GetEnumDescription();
                    }

                }

                // Runs for new and existing products alike; productID == 0 is passed as
                // FromCreateTicket, so it is true only on the create path.
                cntnt.MyWalletProductParameterSettings = GetActiveTicketParamSettings(CurrentProfile.LoginUser.person_id, companyID, productID == 0);


                return cntnt;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetProduct", "Product ID: " + productID);
                return null;
            }
        }

        /// <summary>
        /// The flag picks which collection is filled: List fills attachments and Detail fills
        /// attachments2. Any other value returns an empty detail with neither set.
        /// </summary>
        public MyWalletProductDetail GetProductImage(int product_id, int flag, int company_id)
        {
            try
            {
                var cnt = new MyWalletProductDetail();
                if (flag == Convert.ToInt32(ProductImageType.List))
                {
                    cnt.attachments = productAttachmentRepo.getProductImages(company_id, product_id, Convert.ToInt32(ProductImageType.List));
                }

                else if (flag == Convert.ToInt32(ProductImageType.Detail))
                {
                    cnt.attachments2 = productAttachmentRepo.getProductDetailImages(company_id, product_id, Convert.ToInt32(ProductImageType.Detail));
                }
                return cnt;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:GetProductImage", "Product ID : " + product_id);
                return null;
            }
        }

        /// <summary>
        /// Thin wrapper over the parameter repository; on failure it logs the company id and
        /// returns null, which GetProduct then stores as the settings list.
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

        #endregion

        #region Upsert
        /// <summary>
        /// Returns other non-deleted products whose code equals the given title, leaving out the
        /// product with the given id. This lets an edit check for a duplicate code without matching
        /// itself.
        /// </summary>
        public List<MyWalletProduct> IsExist_List(string title, int id)
        {
            try
            {
                // Single quotes are doubled before the title is placed in the filter text, so
                // O'Neil becomes O''Neil; a null title becomes an empty string, which matches
                // products with an empty code.
                var safeTitle = (title ?? string.Empty).Replace("'", "''");
                // The filter is raw text handed to GetData, and the id is wrapped in quotes inside
                // the not-in list.
                return productRepo.GetData("code = '" + safeTitle + "' and id not in ('" + id + "') and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GoogleReviewsService:GetReviewData", "");
                return null;
            }
        }

        /// <summary>
        /// Passes straight through to the product repository with no try/catch, so any exception
        /// reaches the caller.
        /// </summary>
        public MyWalletProductRedemptionPricing GetRedemptionPriceByID(int productid, int rewardtypeid, int companyid)
        {
            return productRepo.GetRedemptionPriceByID(productid,rewardtypeid,companyid);
        }

        /// <summary>
        /// Saves the product first, then its parameter row. The order matters because the parameter
        /// row needs the product id the first save returns, which for a new product only exists
        /// after the insert.
        /// </summary>
        public MyWalletProductDetail UpsertProduct(MyWalletProductDetail data, int personID, int companyID, LoginInfo  loginInfo)
        {
            try
            {
                // The company and user are stamped on the parameters before anything is saved; a
                // null MyWalletProductParametres throws here, so nothing is written and the method
                // returns null.
                data.MyWalletProductParametres.company_id = companyID;
                data.MyWalletProductParametres.create_user = personID;
                data.MyWalletProductParametres.last_user = personID;

                var productDetail = productRepo.UpsertProduct(data, personID, companyID, loginInfo);
                // Copies the returned id into the parameters, so a newly inserted product's
                // parameters point at its new id rather than 0.
                data.MyWalletProductParametres.product_id = productDetail.id;
                productParamsRepo.UpsertProductParam(data.MyWalletProductParametres, companyID);

                // Returns the object the repository produced, not the incoming data object.
                return productDetail;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:UpsertProduct", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// An id of 0 means the attachment is new and gets inserted; any other id updates the
        /// existing row. There is no try/catch, so repository errors propagate.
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

            // Returns the same instance that was passed in, after the repository has acted on it.
            return attachment;
        }

        /// <summary>
        /// Always inserts, whatever the id, and returns the repository's result; a failure is
        /// logged with company and person and gives null.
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
        /// Returns a boxed bool: true when the attachment was found and re-linked to productId,
        /// false when no attachment has that id, and null when an exception occurs.
        /// </summary>
        public object UpdateProductIdInProductAttachment(int productId, int attachmentId)
        {
            try
            {
                // The lookup filter is built as text, for example "id=42"; only the first match is
                // used.
                var attachment = productAttachmentRepo.GetData("id=" + attachmentId, null).FirstOrDefault();
                if (attachment != null)
                {
                    attachment.product_id = productId;
                    productAttachmentRepo.Update(attachment);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:UpdateProductIdInProductAttachment", "Product ID : " + productId);
                return null;
            }
        }

        public List<Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
        {
            return productCategoryRepo.GetProductCategoriesLastChild(companyID);
        }


        /// <summary>
        /// Returns the repository's integer result unchanged and has no try/catch of its own.
        /// </summary>
        public int DeleteProductImage(int attachment_id, int company_id)
        {
            return productAttachmentRepo.deleteProductAttachment(attachment_id, company_id);
        }

        public List<MyWalletProductImage> getProductImages(int company_id, int product_id, int flag)
        {
            return productAttachmentRepo.getProductImages(company_id, product_id, flag);
        }

        public List<MyWalletProductDetailImage> getProductDetailImages(int company_id, int product_id, int flag)
        {
            return productAttachmentRepo.getProductDetailImages(company_id, product_id, flag);
        }


        /// <summary>
        /// Saves a product's custom parameters. It checks whether a parameter row already exists
        /// for the product and company, writes through one of two repository paths, and returns the
        /// row re-read from the database.
        /// </summary>
        public MyWalletProductParamsResult SaveTicketCustomParams(MyWalletProductParams parametres, bool is_private, int personID, int companyID, bool privateActionAccess, string language)
        {
            try
            {
                // The existence check uses product_id and company_id from the text filter; only
                // whether a row comes back matters, not its contents.
                var isAnyParamExists = productParamsRepo.GetData("product_id=" + parametres.product_id + " AND company_id=" + companyID, null).FirstOrDefault();
                if (isAnyParamExists != null)
                {
                    // Existing row: only last_user is stamped, and the privacy flags go to the
                    // repository's dedicated save.
                    parametres.last_user = personID;
                    productParamsRepo.SaveTicketCustomParams(parametres, is_private, personID, companyID, privateActionAccess);
                    // Pauses 50 milliseconds after the save and before the row is read back.
                    System.Threading.Thread.Sleep(50);
                    return new MyWalletProductParamsResult
                    {
                        MyWalletProductParams = productParamsRepo.GetTicketParamDetail(parametres.product_id, personID, companyID, true)
                    };
                }
                else
                {
                    // No row yet: creator, last user and company are all stamped before
                    // UpdateProductParam is called, since nothing was stored for them earlier.
                    parametres.last_user = personID;
                    parametres.create_user = personID;
                    parametres.company_id = companyID;
                    productParamsRepo.UpdateProductParam(parametres);
                    return new MyWalletProductParamsResult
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

        #endregion

        #region Marketplace
        /// <summary>
        /// Passes straight through to the repository and has no try/catch.
        /// </summary>
        public List<MyWalletProductDetail> SearchProductFavouritesList(int PersonID, int companyID)
        {
            return productRepo.SearchProductFavouritesList(PersonID, companyID);
        }

        /// <summary>
        /// Lists marketplace products for a company and category; a failure is logged and returns
        /// null.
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

        public List<MyWalletProduct> GetMarketplaceProductDetailIDWise(int CompanyID, int ProductID)
        {
            try
            {
                return productRepo.GetMarketplaceProductDetailIDWise(CompanyID, ProductID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetMarketplaceProductDetailIDWise", "");
                return null;
            }
        }
        
        
        /// <summary>
        /// Always loads the marketplace Detail image type into attachments2, whatever value is
        /// passed as flag.
        /// </summary>
        public MyWalletProductDetail GetProductDetailImage(int product_id, int flag, int company_id)
        {
            try
            {
                var cnt = new MyWalletProductDetail();
                
                    cnt.attachments2 = productAttachmentRepo.getProductDetailImages(company_id, product_id, Convert.ToInt32(MarketPlaceProductImageType.Detail));
                
                return cnt;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductService:GetProductImage", "Product ID : " + product_id);
                return null;
            }
        }

        /// <summary>
        /// Loads the product used to build the breadcrumb trail for the given id; a failure is
        /// logged and returns null.
        /// </summary>
        public MyWalletProduct GetProductsBreadCrumbs(int  id)
        {
            try
            {
                return productRepo.GetProductsBreadCrumbs(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetMarketplaceProductCategory", "");
                return null;
            }
        }

        public MyWalletProduct GetCategoryChildID(int id)
        {
            try
            {
                return productRepo.GetCategoryChildID(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetCategoryChildID", "");
                return null;
            }
        }

        public MyWalletProduct GetCategoryID(int id)
        {
            try
            {
                return productRepo.GetCategoryID(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetCategoryID", "");
                return null;
            }
        }

        public MyWalletProduct GetCategoryName(int id)
        {
            try
            {
                return productRepo.GetCategoryName(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetMarketplaceProductCategory", "");
                return null;
            }
        }
        /// <summary>
        /// The list is created up front, but on an exception the method returns null rather than
        /// that empty list.
        /// </summary>
        public List<MyWallwtProductDTO> GetProductsByCategory(int company_id, int category_id)
        {
            List<MyWallwtProductDTO> cnts = new List<MyWallwtProductDTO>();
            try
            {
                cnts = productRepo.GetProductsByCategory(company_id, category_id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:GetProductsByCategory", "Category ID : " + category_id);
                return null;
            }
            return cnts;
        }

        /// <summary>
        /// Marketplace view of a product for a given person. Unlike GetProduct it adds no time-zone
        /// conversion, pricing or parameter settings. It reads CustomProperties from the product
        /// parameter detail, and adds the stored minimum to the favourite count.
        /// </summary>
        public MyWalletProductDetail GetProductById(int productID, int personID, int companyID)
        {
            try
            {
                var cnt = new MyWalletProductDetail();
                if (productID > 0)
                {

                    // This overload takes personID as well, so the repository can return values
                    // that depend on that person.
                    cnt = productRepo.GetProductDetail(productID, companyID, personID);
                    // The displayed count is the real count plus min_favorite; 12 real favourites
                    // with a minimum of 5 show as 17. Convert.ToInt32 turns a null into 0.
                    cnt.total_favorites = (Convert.ToInt32(cnt.total_favorites) + Convert.ToInt32(cnt.min_favorite));
                    cnt.related_products = productSuggestedRepo.GetExistingProductSuggested(companyID, productID);
                    cnt.categories = productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);
                    // This method fills attachments with the Detail type. GetProductImage puts
                    // that type in attachments2.
                    cnt.attachments = productAttachmentRepo.getProductImages(companyID, productID, Convert.ToInt32(ProductImageType.Detail));
                    cnt.CustomProperties = productParamsRepo.GetProductParamDetail(productID, personID, companyID);

                    if (cnt.status > 0)
                    {
                        var status = (ProductStatus)cnt.status;
                        cnt.status_label = status.ToString();
                    }

                    if (cnt.rendering_layout_template_id > 0)
                    {
                        var renderingLayoutTemplate = (MagRenderingLayoutTemplate)cnt.rendering_layout_template_id;
                        cnt.rendering_layout_template_name = renderingLayoutTemplate.GetEnumDescription();
                    }

                }


                return cnt;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetProduct", "Product ID: " + productID);
                return null;
            }
        }

        /// <summary>
        /// Same pattern as GetProductsByCategory: on an exception the result is null, not the empty
        /// list created first.
        /// </summary>
        public List<MyWallwtProductDTO> GetFavoriteProducts(int company_id, int person_id)
        {
            List<MyWallwtProductDTO> cnts = new List<MyWallwtProductDTO>();
            try
            {
                cnts = productRepo.GetFavoriteProducts(company_id, person_id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:GetFavoriteProducts", "Person ID : " + person_id);
                return null;
            }
            return cnts;
        }

        /// <summary>
        /// The search criteria object is passed to the repository unchanged; a failure logs the
        /// company id and gives null.
        /// </summary>
        public List<MyWallwtProductDTO> SearchProducts(int company_id, MyWallwtProductSearch model)
        {
            List<MyWallwtProductDTO> cnts = new List<MyWallwtProductDTO>();
            try
            {
                cnts = productRepo.SearchProducts(company_id, model);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductService:GetFavoriteProducts", "Company ID : " + company_id);
                return null;
            }
            return cnts;
        }

        /// <summary>
        /// A product id of 0 or less returns false without touching the database. Exceptions also
        /// give false, so callers cannot tell a failure from a rejected id.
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
        #endregion

        /// <summary>
        /// Scheduled job that moves every product due for publishing to Published. Each product is
        /// updated in its own try/catch, so one failure is logged and the rest still proceed.
        /// </summary>
        public void Update_Scheduled_Product_Status_To_Published()
        {
            try
            {
                var GetProducts = productRepo.Get_Product_To_Publish();

                // A null result or an empty sequence leaves the method without writing anything;
                // Count() walks the whole sequence once for this check.
                if (GetProducts != null && GetProducts.Count() > 0)
                {
                    // The Published status value is computed once and applied to every due
                    // product.
                    int statusID = (int)ProductStatus.Published;
                    foreach (var product in GetProducts)
                    {
                        try
                        {
                            // Each product is handed to the repository together with the new
                            // status id.
                            productRepo.Update_Scheduled_Product_Status(product, statusID);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Product_Status_To_Published", "Product Id : " + product.id);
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
        /// Counterpart of the publishing job for products due to be archived. Each product is
        /// updated in its own try/catch, so one failure is logged with its id and the loop
        /// continues.
        /// </summary>
        public void Update_Scheduled_Product_Status_To_Archived()
        {
            try
            {
                var GetProducts = productRepo.Get_Product_To_Archive();

                if (GetProducts != null && GetProducts.Count() > 0)
                {
                    // Archived is the status written to every product that Get_Product_To_Archive
                    // returns.
                    int statusID = (int)ProductStatus.Archived;
                    foreach (var product in GetProducts)
                    {
                        try
                        {
                            productRepo.Update_Scheduled_Product_Status(product, statusID);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Product_Status_To_Archived", "Product Id : " + product.id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures in fetching the due list itself; these are logged with empty
                // context, and the job simply ends.
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Product_Status_To_Archived", "");
            }
        }
    }
}
