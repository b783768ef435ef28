/*
 * Wraps a set of product repositories behind one service that loads, saves and schedules magazine
 * products for a company. The read methods GetProduct and GetProductById first fetch the core
 * product row. They then attach suggested products, categories, parameters and images from
 * separate repositories, and turn numeric status and layout ids into labels. Saves write the
 * product before its parameters so the product id can be copied across; attachments can be stored
 * before a product exists and linked later through UpdateProductIdInProductAttachment. Many
 * methods log any exception through ErrorHandler and return null or false, while thin
 * pass-throughs let exceptions reach the caller.
 */
namespace SELMELIN.Data.Services.Magazine.Products
{
    using System;
    using System.Collections.Generic;    
    using BTInfra.Data;
    using System.Linq;
    using System.IO;
    using SELMELIN.Utilities;
    using SELMELIN.Data.Messaging;
    using SELMELIN.Data.Repositories.Classes.Magazine.Products;
    using SELMELIN.POCOs.Profile;

    public class ProductService
    {
        #region private properties

        /// <summary>
        /// Set by both string-based constructors together with dbprovider; the repository-injecting
        /// constructor leaves both unset.
        /// </summary>
        private string dbconnstr { get; set; }

        private string dbprovider { get; set; }

        /// <summary>
        /// Assigned only by the four-argument constructor, from the separate files connection
        /// string and provider; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductCategoryRepository productCategoryRepo { get; set; }
        private SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductRepository productRepo { get; set; }

        private SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductAttachmentRepository productAttachmentRepo { get; set; }
        private SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductSuggestedRepository productSuggestedRepo { get; set; }

        private SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductMultipleCategoryRepository productMultipleCategoryRepo { get; set; }

        /// <summary>
        /// Unlike the other repositories, which are created with "id", this one is created with
        /// "product_id" in both string-based constructors.
        /// </summary>
        private ProductParamsRepository productParamsRepo { get; set; }

        private SELMELIN.Data.Repositories.Classes.Magazine.ProductCustomFieldSettingRepository productCustomFieldSettingRepo { get; set; }


        #endregion

        #region public methods

        /// <summary>
        /// Creates every repository on the same connection string and provider; the files
        /// connection settings reach only the notification service.
        /// </summary>
        public ProductService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            productRepo = new SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductRepository(dbconnstr, dbprovider, "id");
            productAttachmentRepo = new SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductAttachmentRepository(dbconnstr, dbprovider, "id");
            productCategoryRepo = new ProductCategoryRepository(dbconnstr, dbprovider, "id");
            productSuggestedRepo = new ProductSuggestedRepository(dbconnstr, dbprovider, "id");
            productMultipleCategoryRepo = new ProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            productParamsRepo = new ProductParamsRepository(dbconnstr, dbprovider, "product_id");
            productCustomFieldSettingRepo = new SELMELIN.Data.Repositories.Classes.Magazine.ProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        // created this constructor for load testing only
        // please do not remove
        public ProductService(string dbConnString, string dbProvider)
        {
            // Same repository setup as the four-argument constructor, but notificationsSrv is
            // never assigned here.
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            productRepo = new SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductRepository(dbconnstr, dbprovider, "id");
            productAttachmentRepo = new SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductAttachmentRepository(dbconnstr, dbprovider, "id");
            productCategoryRepo = new ProductCategoryRepository(dbconnstr, dbprovider, "id");
            productSuggestedRepo = new ProductSuggestedRepository(dbconnstr, dbprovider, "id");
            productMultipleCategoryRepo = new ProductMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            productParamsRepo = new ProductParamsRepository(dbconnstr, dbprovider, "product_id");
            productCustomFieldSettingRepo = new SELMELIN.Data.Repositories.Classes.Magazine.ProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");

        }

        /// <summary>
        /// created this constructor for load testing only.
        /// please do not remove
        /// </summary>
        /// <param name="productRepo"></param>
        /// <param name="productAttachmentRepo"></param>
        /// <param name="productCategoryRepo"></param>
        /// <param name="productSuggestedRepo"></param>
        /// <param name="productMultipleCategoryRepo"></param>
        /// <param name="productParamsRepo"></param>
        /// <param name="productCustomFieldSettingRepository"></param>
        public ProductService(SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductRepository productRepo
            , SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductAttachmentRepository productAttachmentRepo
            , SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductCategoryRepository productCategoryRepo
            , SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductSuggestedRepository productSuggestedRepo
            , SELMELIN.Data.Repositories.Classes.Magazine.Products.ProductMultipleCategoryRepository productMultipleCategoryRepo
            , ProductParamsRepository productParamsRepo
            , SELMELIN.Data.Repositories.Classes.Magazine.ProductCustomFieldSettingRepository productCustomFieldSettingRepository)
        {
            // Keeps the passed repositories as they are; dbconnstr, dbprovider and
            // notificationsSrv stay unset with this constructor.
            this.productRepo = productRepo;
            this.productAttachmentRepo = productAttachmentRepo;
            this.productCategoryRepo = productCategoryRepo;
            this.productSuggestedRepo = productSuggestedRepo;
            this.productMultipleCategoryRepo = productMultipleCategoryRepo;
            this.productParamsRepo = productParamsRepo;
            this.productCustomFieldSettingRepo = productCustomFieldSettingRepository;
        }

        /// <summary>
        /// Loads a product for editing. If productID is 0 or less, it returns a new ProductDetail
        /// with active true and only ProductParameterSettings filled. If the id is positive, it
        /// replaces that object with the repository row and adds converted dates, suggestions,
        /// categories and parameters. Person-specific parameter data comes from
        /// CurrentProfile.LoginUser; loginInfo only supplies the timezone.
        /// </summary>
        public SELMELIN.POCOs.Magazine.Products.ProductDetail GetProduct(int productID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                SELMELIN.POCOs.Magazine.Products.ProductDetail product = new SELMELIN.POCOs.Magazine.Products.ProductDetail();
                product.active = true;
                if (productID > 0)
                {
                    product = productRepo.GetProductDetail(productID, companyID);
                    // Auto dates are converted from UTC to the viewer's timezone only when the
                    // matching flag is set and the date is present; otherwise the date is returned
                    // as stored.
                    if (product.is_auto_publish)
                    {
                        if (product.auto_publish_date != null)
                        {
                            product.auto_publish_date = new SELMELIN.POCOs.Helpers.TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, product.auto_publish_date);
                        }
                    }
                    if (product.is_auto_archive)
                    {
                        if (product.auto_archive_date != null)
                        {
                            product.auto_archive_date = new SELMELIN.POCOs.Helpers.TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, product.auto_archive_date);
                        }
                    }
                    // Suggestions and categories come from their own repositories keyed by company
                    // and product, so these lists reflect stored links rather than columns of the
                    // product row.
                    product.related_products = productSuggestedRepo.GetExistingProductSuggested(companyID, productID);
                    product.categories = productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);
                    product.ProductParametres = productParamsRepo.GetTicketParamDetail(productID, CurrentProfile.LoginUser.person_id, companyID, false);

                    // A status of 0 or less leaves status_label unset; otherwise the enum member
                    // name is used, and a value with no matching member gives its number as text,
                    // e.g. 99 becomes "99".
                    if (product.status > 0)
                    {
                        POCOs.Enums.ProductStatus status = (POCOs.Enums.ProductStatus)product.status;
                        product.status_label = status.ToString();
                    }

                    // Same pattern for the layout template, but the label comes from
                    // GetEnumDescription rather than the member name.
                    if (product.rendering_layout_template_id > 0)
                    {
                        POCOs.Enums.MagRenderingLayoutTemplate renderingTemplate = (POCOs.Enums.MagRenderingLayoutTemplate)product.rendering_layout_template_id;
                        product.rendering_layout_template_name = POCOs.Enums.GetEnumDescription(renderingTemplate);
                    }
                }
                // Runs for new and existing products alike. The third argument is true only when
                // productID is exactly 0, so a negative id loads settings as for an existing
                // product. That call catches its own errors, so a failure there leaves
                // ProductParameterSettings null instead of failing the whole load.
                product.ProductParameterSettings = GetActiveTicketParamSettings(CurrentProfile.LoginUser.person_id, companyID, productID == 0);
                return product;
            }
            catch (Exception ex)
            {
                // Any exception in the steps above is logged with the product id, and the caller
                // gets null instead of a partly filled product.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ProductService:GetProduct", "Product ID: " + productID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Retrieving product images (thumbnail / featured image)
        /// </summary>
        /// <param name="product_id"></param>
        /// <param name="flag"></param>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public SELMELIN.POCOs.Magazine.Products.ProductDetail GetProductImage(int product_id, int flag, int company_id)
        {
            try
            {
                SELMELIN.POCOs.Magazine.Products.ProductDetail productDetail = new SELMELIN.POCOs.Magazine.Products.ProductDetail();
                // flag is compared with the enum values converted to int. The thumbnail case fills
                // attachments, the featured case fills attachments2 through a different repository
                // call, and any other flag returns an empty ProductDetail.
                if (flag == Convert.ToInt32(POCOs.Enums.ProductImageType.ThumbNail))
                {
                    productDetail.attachments = productAttachmentRepo.getProductImages(company_id, product_id, Convert.ToInt32(POCOs.Enums.ProductImageType.ThumbNail));
                }
                else if (flag == Convert.ToInt32(POCOs.Enums.ProductImageType.Featured))
                {
                    productDetail.attachments2 = productAttachmentRepo.getProductDetailImages(company_id, product_id, Convert.ToInt32(POCOs.Enums.ProductImageType.Featured));
                }

                return productDetail;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductService:GetProductImage", "Product ID : " + product_id);
                return null;
            }

        }
        /// <summary>
        /// Thin wrapper over the parameters repository that logs failures and returns null;
        /// GetProduct relies on it to fill ProductParameterSettings.
        /// </summary>
        public List<SELMELIN.POCOs.Magazine.ProductCustomFieldSetting> GetActiveTicketParamSettings(int personID, int companyID, bool FromCreateTicket = false)
        {
            try
            {
                return productParamsRepo.GetActiveTicketParamSettings(personID, companyID, FromCreateTicket);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TicketService:GetActiveTicketParamSettings", "companyID |" + companyID.ToString());
                return null;
            }
        }
        public SELMELIN.POCOs.Magazine.Products.ProductDetail UpsertProduct(SELMELIN.POCOs.Magazine.Products.ProductDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                // data.ProductParametres must be non-null; otherwise this assignment throws and
                // the method logs and returns null before anything is saved.
                data.ProductParametres.company_id = companyID;
                data.ProductParametres.create_user = personID;
                data.ProductParametres.last_user = personID;
                // The product is written first so its id, new when inserting, can be copied into
                // the parameters before they are saved. If the parameter save then fails, the
                // product row stays written but the caller still receives null.
                SELMELIN.POCOs.Magazine.Products.ProductDetail product = productRepo.UpsertProduct(data, personID, companyID, loginInfo);
                data.ProductParametres.product_id = product.id;
                productParamsRepo.UpsertProductParam(data.ProductParametres, companyID);

                return product;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductService:UpsertProduct", "Company ID |" + companyID.ToString());
                return null;
            }
        }

        public SELMELIN.POCOs.Magazine.Products.ProductAttachment UpsertProductAttachment(SELMELIN.POCOs.Magazine.Products.ProductAttachment attachment, int personID, int companyID)
        {
            // An id of 0 marks a new attachment. There is no exception handling, so repository
            // errors reach the caller, and the object passed in is returned rather than the result
            // of Insert.
            if (attachment.id == 0)
                productAttachmentRepo.Insert(attachment);
            else
                productAttachmentRepo.Update(attachment);

            return attachment;
        }

        /// <summary>
        /// If user chose product images before even saving the product (creating product)
        /// We have to save the attachment into the ProductAttachment first
        /// Then associate to product ID once the Product has been saved.
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public SELMELIN.POCOs.Magazine.Products.ProductAttachment InsertPendingProductAttachment(SELMELIN.POCOs.Magazine.Products.ProductAttachment attachment, int personID, int companyID)
        {
            try
            {
                // Unlike UpsertProductAttachment, this returns Insert's own result; the saved
                // attachment is later looked up by id in UpdateProductIdInProductAttachment to
                // link it to the product.
                return productAttachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ProductService:InsertPendingProductAttachment", String.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }

        /// <summary>
        /// Update product id in product attachment
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="attachmentId"></param>
        /// <returns></returns>
        public object UpdateProductIdInProductAttachment(int productId, int attachmentId)
        {
            // Returns a boxed bool or null: true when the attachment was found and updated, false
            // when no row matched attachmentId, and null when an exception was logged, so callers
            // must tell all three apart.
            try
            {
                // The lookup is a text filter built from the id, and only the first matching row
                // is used.
                var attachment = productAttachmentRepo.GetData("id=" + attachmentId).FirstOrDefault();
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
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductService:UpdateProductIdInProductAttachment", "Product ID : " + productId);
                return null;
            }
        }

        /// <summary>
        /// Retrieving all product categories
        /// </summary>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
        {
            return productCategoryRepo.GetProductCategoriesLastChild(companyID);
        }


        /// <summary>
        /// Returns the repository's integer result unchanged; like the other pass-throughs down to
        /// GetProductsByCategoryId, it has no exception handling.
        /// </summary>
        public int DeleteProductImage(int attachment_id, int company_id)
        {
            return productAttachmentRepo.deleteProductAttachment(attachment_id, company_id);
        }

        public List<SELMELIN.POCOs.Magazine.Products.ProductImage> getProductImages(int company_id, int product_id, int flag)
        {
            return productAttachmentRepo.getProductImages(company_id, product_id, flag);
        }

        public List<SELMELIN.POCOs.Magazine.Products.ProductDetailImage> getProductDetailImages(int company_id, int product_id, int flag)
        {
            return productAttachmentRepo.getProductDetailImages(company_id, product_id, flag);
        }

        /// <summary>
        /// Picks one of two repository writes by whether a parameter row exists for this product
        /// and company. Either way, the result is rebuilt from GetTicketParamDetail with its last
        /// argument true, where GetProduct passes false. is_private and privateActionAccess reach
        /// only the existing-row path, and language is not read.
        /// </summary>
        public SELMELIN.POCOs.Magazine.Products.ProductParamsResult SaveTicketCustomParams(SELMELIN.POCOs.Magazine.Products.ProductParams parametres, bool is_private, int personID, int companyID, bool privateActionAccess, string language)
        {
            try
            {
                // The existence check filters by product and company through a text filter; only
                // whether a row comes back decides the branch.
                var productParams = productParamsRepo.GetData("product_id=" + parametres.product_id + " AND company_id=" + companyID).FirstOrDefault();
                if (productParams != null)
                {
                    parametres.last_user = personID;
                    productParamsRepo.SaveTicketCustomParams(parametres, is_private, personID, companyID, privateActionAccess);
                    // Blocks the calling thread for 50 milliseconds between the save and the
                    // read-back below; the new-row branch has no such pause.
                    System.Threading.Thread.Sleep(50);
                    var ret = new POCOs.Magazine.Products.ProductParamsResult();
                    ret.ProductParams = productParamsRepo.GetTicketParamDetail(parametres.product_id, personID, companyID, true);
                    return ret;
                }
                else
                {
                    // For a product without a parameter row, creator, last user and company are
                    // all stamped before UpdateProductParam is called.
                    parametres.last_user = personID;
                    parametres.create_user = personID;
                    parametres.company_id = companyID;
                    productParamsRepo.UpdateProductParam(parametres);
                    var ret = new POCOs.Magazine.Products.ProductParamsResult();
                    ret.ProductParams = productParamsRepo.GetTicketParamDetail(parametres.product_id, personID, companyID, true);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TicketService:SaveTicketCustomParams", "");
                return null;
            }
        }

        public List<SELMELIN.POCOs.Magazine.Products.ProductDetail> SearchProductFavouritesList(int PersonID, int companyID)
        {
            return productRepo.SearchProductFavouritesList(PersonID, companyID);
        }

        /// <summary>
        /// The repository takes the company id first, so the arguments are reordered here;
        /// published-only filtering defaults to off.
        /// </summary>
        public List<POCOs.Generic_DropdownList> GetProductsByCategoryId(int categoryId, int companyID, bool isPublishedOnly = false)
        {
            return productRepo.GetProductsByCategoryId(companyID, categoryId, isPublishedOnly);
        }

        /// <summary>
        /// Get the list of products
        /// </summary>
        /// <param name="company_id"></param>
        /// <param name="category_id"></param>
        /// <returns></returns>
        public List<POCOs.Magazine.Products.ProductDTO> GetProductsByCategory(int company_id, int category_id)
        {
            List<POCOs.Magazine.Products.ProductDTO> _resultProducts = new List<POCOs.Magazine.Products.ProductDTO>();

            try
            {
                // On success, the empty list above is replaced by the repository result; on
                // failure, null is returned instead of an empty list.
                _resultProducts = productRepo.GetProductsByCategory(company_id, category_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductService:GetProductsByCategory", "Category ID : " + category_id);
                return null;
            }

            return _resultProducts;
        }


        /// <summary>
        /// Retrieving product detail.
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public SELMELIN.POCOs.Magazine.Products.ProductDetail GetProductById(int productID, int personID, int companyID)
        {
            try
            {
                SELMELIN.POCOs.Magazine.Products.ProductDetail product = new POCOs.Magazine.Products.ProductDetail();
                if (productID > 0)
                {
                    product = productRepo.GetProductDetail(productID, companyID, personID);

                    // The shown count is the stored count plus min_favorite, e.g. 12 favourites
                    // with min_favorite 50 displays 62; Convert.ToInt32 turns a null value into 0.
                    product.total_favorites = Convert.ToInt32(product.total_favorites) + Convert.ToInt32(product.min_favorite);

                    product.related_products = productSuggestedRepo.GetExistingProductSuggested(companyID, productID);
                    product.categories = productMultipleCategoryRepo.GetExistingProductCategory(companyID, productID);

                    // Featured images are preferred; thumbnails go into the same attachments
                    // property only when the featured query returns null or an empty result.
                    product.attachments = productAttachmentRepo.getProductImages(companyID, productID, Convert.ToInt32(POCOs.Enums.ProductImageType.Featured));

                    if (product.attachments == null || product.attachments.Count() == 0)
                    {
                        product.attachments = productAttachmentRepo.getProductImages(companyID, productID, Convert.ToInt32(POCOs.Enums.ProductImageType.ThumbNail));
                    }

                    // Reads GetProductParamDetail into CustomProperties, where GetProduct reads
                    // GetTicketParamDetail into ProductParametres.
                    product.CustomProperties = productParamsRepo.GetProductParamDetail(productID, personID, companyID, false);

                    if (product.status > 0)
                    {
                        POCOs.Enums.ProductStatus status = (POCOs.Enums.ProductStatus)product.status;
                        product.status_label = status.ToString();
                    }
                    if (product.rendering_layout_template_id > 0)
                    {
                        POCOs.Enums.MagRenderingLayoutTemplate renderingTemplate = (POCOs.Enums.MagRenderingLayoutTemplate)product.rendering_layout_template_id;
                        product.rendering_layout_template_name = POCOs.Enums.GetEnumDescription(renderingTemplate);
                    }
                }
                return product;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ProductService:GetProduct", "Product ID: " + productID.ToString());
                return null;
            }
        }

        public List<POCOs.Magazine.Products.ProductDTO> GetFavoriteProducts(int company_id, int person_id)
        {
            List<POCOs.Magazine.Products.ProductDTO> _productResult = new List<POCOs.Magazine.Products.ProductDTO>();
            try
            {
                _productResult = productRepo.GetFavoriteProducts(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductService:GetFavoriteProducts", "Person ID : " + person_id);
                return null;
            }

            return _productResult;
        }

        public List<POCOs.Magazine.Products.ProductDTO> SearchProducts(int company_id, SELMELIN.POCOs.Magazine.Products.ProductSearch model)
        {
            List<POCOs.Magazine.Products.ProductDTO> _productResult = new List<POCOs.Magazine.Products.ProductDTO>();
            try
            {
                // Passes the search model through unchanged; as in the other list readers, a
                // failure returns null rather than the empty list.
                _productResult = productRepo.SearchProducts(company_id, model);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductService:GetFavoriteProducts", "Company ID : " + company_id);
                return null;
            }

            return _productResult;
        }

        public bool UpdateProductFavoriteCount(int productID, int companyID, int count)
        {
            try
            {
                // Ids of 0 or less return false without calling the repository; exceptions are
                // logged and also return false, so false does not distinguish the cases.
                if (productID > 0)
                {
                    return productRepo.UpdateProductFavoriteCount(productID, companyID, count);
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ProductService:UpdateProductFavoriteCount", "Product ID: " + productID.ToString());
                return false;
            }
        }


        public List<POCOs.Magazine.Products.ProductDTO> GetRelatedProducts(int company_id, List<int> product_ids)
        {
            List<POCOs.Magazine.Products.ProductDTO> _resultProducts = new List<POCOs.Magazine.Products.ProductDTO>();
            try
            {
                // The id list goes to the repository as given; an exception returns null rather
                // than an empty list.
                _resultProducts = productRepo.GetRelatedProducts(company_id, product_ids);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ProductService:GetRelatedProducts", "Company ID : " + company_id);
                return null;
            }

            return _resultProducts;
        }

        /// <summary>
        /// Meant for a scheduled run. It reads the products due to publish, updates each one and
        /// mails its company's administrative roles. Each product has its own try block, so one
        /// failure is logged with that product's id and the loop continues; the outer block catches
        /// only failures in fetching the list.
        /// </summary>
        public void Update_Scheduled_Product_Status_To_Published()
        {
            try
            {
                var products = productRepo.Get_Product_To_Publish();
                if (products != null && products.Count() > 0)
                {
                    int status = (int)POCOs.Enums.ProductStatus.Published;
                    foreach (var item in products)
                    {
                        try
                        {
                            productRepo.Update_Scheduled_Product_Status(item, status);

                            // A mail goes out only if item.status reads as Published after the
                            // update call; the status is read from the item object, not queried
                            // again.
                            if (item.status == (int)POCOs.Enums.ProductStatus.Published)
                            {
                                string UIUrl = string.Empty;
                                // Fixed string handed to ProductAutoPublishMails as its UIUrl
                                // argument.
                                UIUrl = "admin-dev.example";
                                Company objCompany = new Company();
                                objCompany = productRepo.GetCompanyData(item.company_id);
                                PersonImage CompanyImage = new PersonImage();
                                // The company image may be null, in which case logoStream stays
                                // null and is passed to the mail call as such.
                                CompanyImage = productRepo.GetCompanyImage(item.company_id);
                                Stream logoStream = null;
                                if (CompanyImage != null)
                                {
                                    MemoryStream mstream = new MemoryStream();
                                    // Copies the thumbnail bytes into a memory stream and rewinds
                                    // it to position 0, so a reader starts at the first byte
                                    // instead of at the end.
                                    mstream.Write(CompanyImage.image_thumbnail, 0, CompanyImage.image_thumbnail.Length);
                                    mstream.Position = 0;
                                    logoStream = mstream;
                                }


                                List<POCOs.Profile.Person> administrativeRoles = new List<POCOs.Profile.Person>();
                                // All administrative roles of the product's company are fetched
                                // and passed to the mail call.
                                administrativeRoles = productRepo.GetAllAdministrativeRoles(item.company_id);


                                OldMessenger.ProductAutoPublishMails(item.name, objCompany.name, objCompany.description, UIUrl, logoStream, administrativeRoles);
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Product_Status_To_Published", "Product Id : " + item.id);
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
        /// Mirrors the publish run using the Archived status and ProductAutoArchiveMails, with the
        /// same per-item error handling and logo stream setup.
        /// </summary>
        public void Update_Scheduled_Product_Status_To_Archived()
        {
            try
            {
                var products = productRepo.Get_Product_To_Archive();
                if (products != null && products.Count() > 0)
                {
                    int status = (int)POCOs.Enums.ProductStatus.Archived;
                    foreach (var item in products)
                    {
                        try
                        {
                            productRepo.Update_Scheduled_Product_Status(item, status);
                            // A mail goes out only if item.status reads as Archived after the
                            // update call.
                            if (item.status == (int)POCOs.Enums.ProductStatus.Archived)
                            {
                                string UIUrl = string.Empty;
                                UIUrl = "admin-dev.example";
                                Company objCompany = new Company();
                                objCompany = productRepo.GetCompanyData(item.company_id);
                                PersonImage CompanyImage = new PersonImage();
                                CompanyImage = productRepo.GetCompanyImage(item.company_id);
                                Stream logoStream = null;
                                if (CompanyImage != null)
                                {
                                    MemoryStream mstream = new MemoryStream();
                                    mstream.Write(CompanyImage.image_thumbnail, 0, CompanyImage.image_thumbnail.Length);
                                    mstream.Position = 0;
                                    logoStream = mstream;
                                }


                                List<POCOs.Profile.Person> administrativeRoles = new List<POCOs.Profile.Person>();
                                administrativeRoles = productRepo.GetAllAdministrativeRoles(item.company_id);


                                OldMessenger.ProductAutoArchiveMails(item.name, objCompany.name, objCompany.description, UIUrl, logoStream, administrativeRoles);
                                
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Product_Status_To_Archived", "Product Id : " + item.id);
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
