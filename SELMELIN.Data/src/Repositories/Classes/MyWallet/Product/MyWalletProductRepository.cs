/*
 * Stores and reads shop products in the mywallet_product table, either through the base
 * repository's generic insert, update, delete, select and count using the SQL texts below, or
 * through hand-built queries that join categories, attachments, favourites and redemption prices.
 * Write paths run through UpsertProduct, which converts schedule dates to UTC, stamps audit fields
 * and then calls Insert or Update. Read paths for listings assemble view objects row by row,
 * adding a data-URI image, a favourite flag and a joined price string for each product. The
 * scheduling members let a caller find products whose auto-publish or auto-archive time has passed
 * and write a new status back through the same update SQL.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;


namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    /// <summary>
    /// Binds the generic Dapper repository to MyWalletProduct; most custom methods here read
    /// through base.QueryContext and shape the rows themselves.
    /// </summary>
    public class MyWalletProductRepository : DapperRepository<POCOs.MyWallet.Product.MyWalletProduct>
    {
        /// <summary>
        /// Passes the connection string, provider name and key column name straight to the base
        /// repository.
        /// </summary>
        public MyWalletProductRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {

        }

        /// <summary>
        /// Reuses an existing DapperContext instead of opening from a connection string; the key
        /// column is passed through unchanged.
        /// </summary>
        public MyWalletProductRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {

        }


        public override string selectSql
        {
            get
            {
                // The braced tokens {where}, {orderby}, {page_offset} and {page_limit} are
                // returned literally, so whatever runs this text must replace them before it
                // reaches the database.
                return @"SELECT	* FROM mywallet_product {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Colon-prefixed names are bound from the entity's properties; RETURNING * sends
                // back the stored row, so Insert can hand back generated values such as id.
                // total_favorites is not listed and keeps its column default.
                return @"INSERT INTO mywallet_product(
                            name,
                            is_auto_publish,
                            auto_publish_date,
                            is_auto_archive,
                            auto_archive_date,
                            status,
                            rendering_layout_template_id,
                            description,
                            weight,
                            price_initial,
                            price_wholesale,
                            price_net,
                            price_final,
                            character_ingredients,
                            character_formula,
                            character_fact_yes,
                            character_fact_no,
                            character_information,
                            character_how_to_use,
                            character_weight_detail,
                            create_date,
                            create_user,
                            last_update,
                            last_user,
                            company_id,
                            is_deleted,
                            active,
                            min_favorite,
                            code)
						VALUES (:name,
                            :is_auto_publish,
                            :auto_publish_date,
                            :is_auto_archive,
                            :auto_archive_date,
                            :status,
                            :rendering_layout_template_id,
                            :description,
                            :weight,
                            :price_initial,
                            :price_wholesale,
                            :price_net,
                            :price_final,
                            :character_ingredients,
                            :character_formula,
                            :character_fact_yes,
                            :character_fact_no,
                            :character_information,
                            :character_how_to_use,
                            :character_weight_detail,
                            :create_date,
                            :create_user,
                            :last_update,
                            :last_user,
                            :company_id,
                            :is_deleted,
                            :active,
                            :min_favorite,
                            :code)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are left out of SET, so an update never
                // changes who created a product or which company owns it. total_favorites is also
                // absent, which leaves that counter to UpdateProductFavoriteCount.
                return @"UPDATE mywallet_product
                            SET name=:name,
                            is_auto_publish=:is_auto_publish,
                            auto_publish_date=:auto_publish_date,
                            is_auto_archive=:is_auto_archive,
                            auto_archive_date=:auto_archive_date,
                            status=:status,
                            rendering_layout_template_id=:rendering_layout_template_id,
                            description=:description,
                            weight=:weight,
                            price_initial=:price_initial,
                            price_wholesale=:price_wholesale,
                            price_net=:price_net,
                            price_final=:price_final,
                            character_ingredients=:character_ingredients,
                            character_formula=:character_formula,
                            character_fact_yes=:character_fact_yes,
                            character_fact_no=:character_fact_no,
                            character_information=:character_information,
                            character_how_to_use=:character_how_to_use,
                            character_weight_detail=:character_weight_detail,
                            last_update=:last_update,
                            last_user=:last_user,
                            is_deleted=:is_deleted,
                            active=:active,
                            min_favorite=:min_favorite,
                            code=:code
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // This is a physical delete keyed on id; the is_deleted column is not consulted
                // here.
                return @"DELETE FROM mywallet_product WHERE id=:id;";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts rows under the same {where} token as selectSql, so paging totals match
                // the filtered select.
                return @"SELECT count(id) FROM mywallet_product {where};";
            }
        }

        /// <summary>
        /// Fetches one product by id within a company and returns null when none matches. Schedule
        /// dates are blanked when their flag is off, so a caller sees a date only if it will be
        /// acted on; for example is_auto_publish false with a stored date returns auto_publish_date
        /// null.
        /// </summary>
        public MyWalletProductDetail GetProductDetail(int product_id, int companyID)
        {
            var strSQL = String.Format(@"SELECT * FROM mywallet_product WHERE id = {0} AND company_id = {1};", product_id, companyID);
            MyWalletProductDetail model = base.QueryContext<MyWalletProductDetail>(strSQL).FirstOrDefault();
            if (model == null)
                return null;

            if (!model.is_auto_publish)
                model.auto_publish_date = null;

            if (!model.is_auto_archive)
                model.auto_archive_date = null;

            return model;

        }

        /// <summary>
        /// Saves a product and returns it rebuilt from the row the database returned. The data
        /// object is modified in place before saving. An id of 0 means insert; any other id means
        /// update of that row.
        /// </summary>
        public MyWalletProductDetail UpsertProduct(MyWalletProductDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            // Schedule dates arrive in the user's local time zone (loginInfo.timezonecode) and are
            // converted to UTC only when the matching flag is on and a date is present; otherwise
            // the value is saved as received.
            if (data.is_auto_publish)
            {
                if (data.auto_publish_date != null)
                    data.auto_publish_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_publish_date);
            }

            if (data.is_auto_archive)
            {
                if (data.auto_archive_date != null)
                    data.auto_archive_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_archive_date);
            }

            MyWalletProduct dbModel = new MyWalletProduct();
            // On insert, company, creator and both timestamps are filled in from the arguments;
            // DateTime.Now is the server's local time, not the UTC used for the schedule dates.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                dbModel = new MyWalletProduct(data);
                dbModel = Insert(dbModel);
            }
            else
            {
                // On update only last_update and last_user are stamped; companyID is not applied,
                // which matches updateSql never writing company_id.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                dbModel = new MyWalletProduct(data);
                dbModel = Update(dbModel);
            }
            // Wrapping the returned row means the caller gets database-side values, not just the
            // fields it sent.
            return new MyWalletProductDetail(dbModel);
        }

        /// <summary>
        /// Calls the database function mag_search_product_favorite, passing the company id, a WHERE
        /// fragment that filters on the person id, and an empty third argument.
        /// </summary>
        public List<MyWalletProductDetail> SearchProductFavouritesList(int personID, int companyID)
        {
            List<MyWalletProductDetail> list = new List<MyWalletProductDetail>();
            string strSQL = string.Empty;
            strSQL = String.Format(@"select * from mag_search_product_favorite({0},'AND mpfp.person_id = {1}','');", companyID, personID);
            return base.QueryContext<MyWalletProductDetail>(strSQL).ToList();
        }

        /// <summary>
        /// Returns the one non-deleted redemption price for a product and reward type in a company,
        /// with the reward type's title exposed as rewardtype_name; returns null when no row
        /// matches.
        /// </summary>
        public MyWalletProductRedemptionPricing GetRedemptionPriceByID(int productid, int rewardtypeid, int companyid)
        {
            MyWalletProductRedemptionPricing mdl = new MyWalletProductRedemptionPricing();
            var strSQL = String.Format(@"select mywallet_product_redemption_price.*, title as rewardtype_name from mywallet_product_redemption_price 
                                           inner join mywallet_reward_type on mywallet_reward_type.id = mywallet_product_redemption_price.rewardtype_id 
                                           where product_id = {0} and rewardtype_id = {1} and mywallet_product_redemption_price.company_id = {2} and 
                                           mywallet_product_redemption_price.is_deleted = false;", productid, rewardtypeid, companyid);

            return base.QueryContext<MyWalletProductRedemptionPricing>(strSQL).FirstOrDefault();
        }

        /// <summary>
        /// Builds the marketplace list for one category. Three queries run first: products with
        /// status 20 in the category, every flag-10 attachment for the company, and the current
        /// login user's non-deleted favourites. Then each product costs one more query for its
        /// prices, so the number of database calls grows with the product count.
        /// </summary>
        public List<MyWalletProduct> GetMarketplaceProduct(int CompanyID,int CategoryID)
        {
            // min_favorite is returned as min_favorite plus total_favorites, so the min_favorite
            // field of each result carries the combined count, e.g. 5 + 12 gives 12 + 5 = 17.
            var strSQL = String.Format(@"select distinct mywallet_product.id, name, description, (min_favorite+total_favorites) as min_favorite, code from mywallet_product
                                            inner join mywallet_product_multiple_category on mywallet_product_multiple_category.product_id =  mywallet_product.id where mywallet_product.status = 20 
                                            and mywallet_product.is_deleted = false and mywallet_product_multiple_category.product_category_id = {1} and mywallet_product.company_id = {0} order by id asc;", CompanyID, CategoryID);
            var productlist = base.QueryContext<MyWalletProduct>(strSQL).ToList();

            var attachmentSQL = String.Format(@"select product_id, file_data from mywallet_product_attachment where company_id = {0} and flag = 10;", CompanyID);
            var attachmentlist = base.QueryContext<MyWalletProductAttachment>(attachmentSQL).ToList();

            // The person id comes from CurrentProfile.LoginUser, not from a parameter, so the
            // favourite flag always reflects whoever is logged in.
            var prodperfavSQL = String.Format(@"select * from mywallet_product_person_favorite where is_deleted=false and company_id= {0} and person_id= {1};", CompanyID, CurrentProfile.LoginUser.person_id);
            var prodperfavlist = base.QueryContext<MyWalletProductPersonFavorite>(prodperfavSQL).ToList();

            List<MyWalletProduct> lst = new List<MyWalletProduct>();

            if (productlist != null)
            {
                foreach (var cat in productlist)
                {
                    // Takes the first matching attachment in list order; when a product has
                    // several, which one shows depends on the order the query returned.
                    var imgdt = attachmentlist.Where(x => x.product_id == cat.id).Select(s => new MyWalletProductAttachment()
                                {
                                    file_data = s.file_data != null ? s.file_data : null
                                }).FirstOrDefault();

                    // Only whether a match exists is used later; the copied id does not affect the
                    // result.
                    var favdt = prodperfavlist.Where(x => x.mywallet_product_id == cat.id).Select(s => new MyWalletProductPersonFavorite()
                                { 
                                    id = s.id != 0 ? s.id : 0
                                }).FirstOrDefault();

                    #region Redemption Price
                    // Lists every non-deleted redemption price of this product with its reward
                    // type title.
                    var price = string.Format(@"select mywallet_product_redemption_price.value, mywallet_reward_type.title from mywallet_product_redemption_price  
                                                 inner join mywallet_reward_type on mywallet_reward_type.id =  mywallet_product_redemption_price.rewardtype_id 
                                                 where mywallet_product_redemption_price.is_deleted=false and mywallet_product_redemption_price.company_id={0} and product_id={1};", CompanyID, cat.id);
                    
                    string _sPrices = string.Empty;
                    var _Prices = base.QueryContext<RewardType>(price).ToList();

                    // Joins prices as "title : value" separated by " / "; for rows (Points, 100)
                    // and (Cash, 5) the string is "Points : 100 / Cash : 5". With no rows it stays
                    // empty.
                    if (_Prices != null)
                    {
                        for (var i = 0; i < _Prices.Count; i++)
                        {
                            if (_sPrices == string.Empty)
                                _sPrices = _Prices[i].title + " : " + _Prices[i].value;
                            else
                                _sPrices = _sPrices + " / " + _Prices[i].title + " : " + _Prices[i].value;
                        }
                    }
                    #endregion

                    // favorite is 1 when the login user has a non-deleted favourite row for the
                    // product, else 0. The image is labelled image/png whatever bytes the
                    // attachment holds, and is an empty string when there is no attachment or no
                    // data.
                    lst.Add(new MyWalletProduct()
                    {
                        id = cat.id,
                        name = cat.name,
                        description = cat.description,
                        min_favorite = cat.min_favorite,
                        favorite = favdt == null ? 0 : 1,
                        price = _sPrices != string.Empty ? _sPrices : "",
                        code = cat.code,
                        image = imgdt != null && imgdt.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(imgdt.file_data) : ""
                    });
                }
            }

            return lst;
        }

        /// <summary>
        /// Same assembly as GetMarketplaceProduct but for a single product id, adding
        /// character_information and character_ingredients. Attachments are read with flag 20
        /// instead of 10. The list is empty when the product is not in status 20, is deleted or
        /// belongs to another company.
        /// </summary>
        public List<MyWalletProduct> GetMarketplaceProductDetailIDWise(int CompanyID, int productID)
        {
            var strSQL = String.Format(@"select distinct mywallet_product.id, name, description, (min_favorite+total_favorites) as min_favorite, code, character_information, character_ingredients from mywallet_product
                                           where mywallet_product.status = 20 
                                           and mywallet_product.is_deleted = false and id = {1} and mywallet_product.company_id = {0} order by id asc;", CompanyID,productID);
            var productlist = base.QueryContext<MyWalletProduct>(strSQL).ToList();

            // Attachments are filtered to this product and company with flag 20; the first one
            // returned becomes the image.
            var attachmentSQL = String.Format(@"select product_id, file_data from mywallet_product_attachment where company_id = {0} and flag = 20 and product_id = {1};", CompanyID,productID);
            var attachmentlist = base.QueryContext<MyWalletProductAttachment>(attachmentSQL).ToList();

            // Favourites again come from CurrentProfile.LoginUser, so favorite tells whether the
            // logged-in person marked this product.
            var prodperfavSQL = String.Format(@"select * from mywallet_product_person_favorite where is_deleted=false and company_id= {0} and person_id= {1};", CompanyID, CurrentProfile.LoginUser.person_id);
            var prodperfavlist = base.QueryContext<MyWalletProductPersonFavorite>(prodperfavSQL).ToList();

            List<MyWalletProduct> lst = new List<MyWalletProduct>();

            if (productlist != null)
            {
                foreach (var cat in productlist)
                {
                    var imgdt = attachmentlist.Where(x => x.product_id == cat.id).Select(s => new MyWalletProductAttachment()
                    {
                        file_data = s.file_data != null ? s.file_data : null
                    }).FirstOrDefault();

                    var favdt = prodperfavlist.Where(x => x.mywallet_product_id == cat.id).Select(s => new MyWalletProductPersonFavorite()
                    {
                        id = s.id != 0 ? s.id : 0
                    }).FirstOrDefault();

                    #region Redemption Price
                    var price = string.Format(@"select mywallet_product_redemption_price.value, mywallet_reward_type.title from mywallet_product_redemption_price  
                                                 inner join mywallet_reward_type on mywallet_reward_type.id =  mywallet_product_redemption_price.rewardtype_id 
                                                 where mywallet_product_redemption_price.is_deleted=false and mywallet_product_redemption_price.company_id={0} and product_id={1};", CompanyID, cat.id);

                    string _sPrices = string.Empty;
                    var _Prices = base.QueryContext<RewardType>(price).ToList();

                    // Same price joining as in the list method: "title : value" pieces separated
                    // by " / ".
                    if (_Prices != null)
                    {
                        for (var i = 0; i < _Prices.Count; i++)
                        {
                            if (_sPrices == string.Empty)
                                _sPrices = _Prices[i].title + " : " + _Prices[i].value;
                            else
                                _sPrices = _sPrices + " / " + _Prices[i].title + " : " + _Prices[i].value;
                        }
                    }
                    #endregion 

                    // Mirrors the list method's output and adds the two character fields copied
                    // from the product row.
                    lst.Add(new MyWalletProduct()
                    {
                        id = cat.id,
                        name = cat.name,
                        description = cat.description,
                        min_favorite = cat.min_favorite,
                        favorite = favdt == null ? 0 : 1,
                        price = _sPrices != string.Empty ? _sPrices : "",
                        code = cat.code,
                        image = imgdt != null && imgdt.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(imgdt.file_data) : "",
                        character_information = cat.character_information,
                        character_ingredients = cat.character_ingredients
                    });
                }
            }

            return lst;
        }

        /// <summary>
        /// Returns the category's parent_id in the id field and its description in name, so calling
        /// again with the returned id walks one level up. Only status 20 categories match; null
        /// when none does.
        /// </summary>
        public MyWalletProduct GetProductsBreadCrumbs(int id)
        {
            MyWalletProduct model = new MyWalletProduct();
            var strSQL = String.Format(@"select parent_id as id ,description as name from mywallet_product_category where id = {0} and status = 20;", id);

            return base.QueryContext<MyWalletProduct>(strSQL).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first status-20 child of the given category, or null when it has none; with
        /// several children, which comes first is left to the database.
        /// </summary>
        public MyWalletProduct GetCategoryChildID(int id)
        {
            MyWalletProduct model = new MyWalletProduct();
            var strSQL = String.Format(@"select id ,description as name from mywallet_product_category where parent_id = {0} and status = 20;", id);
            return base.QueryContext<MyWalletProduct>(strSQL).FirstOrDefault();
        }

        /// <summary>
        /// Returns only the description, in name, with no status filter; null for an unknown id.
        /// </summary>
        public MyWalletProduct GetCategoryName(int id)
        {
            MyWalletProduct model = new MyWalletProduct();
            var strSQL = String.Format(@"select description as name from mywallet_product_category where id = {0};", id);
            return base.QueryContext<MyWalletProduct>(strSQL).FirstOrDefault();
        }

        /// <summary>
        /// Looks up the first non-deleted category link for a product, scoped to the logged-in
        /// user's company from CurrentProfile, and returns the category id in id.
        /// </summary>
        public MyWalletProduct GetCategoryID(int id)
        {
            MyWalletProduct model = new MyWalletProduct();
            var strSQL = String.Format(@"select product_category_id as id from mywallet_product_multiple_category where product_id = {0} and company_id = {1} and is_deleted = false;", id,CurrentProfile.LoginUser.company);
            return base.QueryContext<MyWalletProduct>(strSQL).FirstOrDefault();
        }


        /// <summary>
        /// Lists status-20 products linked to a category in a company, newest last_update first.
        /// Each item's total_favorites is the stored counter plus min_favorite, e.g. 12 and 5 give
        /// 17. Each item also triggers one GetProductImages query with flag 10.
        /// </summary>
        public List<MyWallwtProductDTO> GetProductsByCategory(int company_id, int category_id)
        {
            var strSQL = String.Format(@"SELECT ma.id,ma.total_favorites ,ma.min_favorite, ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final FROM mywallet_product ma LEFT JOIN mywallet_product_multiple_category mpmc ON mpmc.product_id = ma.id WHERE ma.company_id = {0} AND mpmc.product_category_id = {1} AND ma.status = {2} order by ma.last_update desc;", company_id, category_id, 20);
            var productlist = base.QueryContext<MyWalletProductView>(strSQL).ToList();
            List<MyWallwtProductDTO> lst = new List<MyWallwtProductDTO>();
            var imgList = new List<MyWalletProductAttachment>();

            foreach (var cat in productlist)
            {
                lst.Add(new MyWallwtProductDTO()
                {
                    id = cat.id,
                    product_category_id = cat.product_category_id,
                    total_favorites = Convert.ToInt32(cat.total_favorites) + Convert.ToInt32(cat.min_favorite),
                    title = cat.title,
                    image = GetProductImages(cat.id, company_id, 10),
                    price_initial = cat.price_initial,
                    price_wholesale = cat.price_wholesale,
                    price_net = cat.price_net,
                    price_final = cat.price_final,
                });
            }

            return lst;
        }

        /// <summary>
        /// Returns the first attachment with the given flag as a PNG data URI, or an empty string
        /// when none exists. Only rows not deleted and with non-null file_data count. The query has
        /// no ORDER BY, so with several matches the database chooses which is first.
        /// </summary>
        public string GetProductImages(int product_id, int company_id, int listOrDetail)
        {
            var strSQL = String.Format(@"SELECT * FROM mywallet_product_attachment WHERE product_id = {0} AND company_id = {1} AND is_deleted = false AND file_data IS NOT NULL AND flag = {2};", product_id, company_id, listOrDetail);
            var imgList = base.QueryContext<MyWalletProductAttachment>(strSQL).ToList();

            var imgStr = "";
            if (imgList != null && imgList.Count > 0)
            {
                var img = imgList[0];
                imgStr = img.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(img.file_data) : "";
            }

            return imgStr;
        }

        /// <summary>
        /// Lists products the person has marked as favourite in a company, newest last_update
        /// first. Grouping by product id collapses several favourite rows for one product into one
        /// item. Favourite counts and images are built the same way as in GetProductsByCategory.
        /// </summary>
        public List<MyWallwtProductDTO> GetFavoriteProducts(int company_id, int person_id)
        {
            var strSQL = String.Format(@"SELECT ma.id,ma.total_favorites ,ma.min_favorite, ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final  FROM mywallet_product ma LEFT JOIN mywallet_product_person_favorite mppf ON mppf.mywallet_product_id = ma.id WHERE mppf.company_id = {0} AND mppf.person_id = {1} AND mppf.is_deleted = false group by ma.id, ma.name, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final order by ma.last_update desc;", company_id, person_id);
            var productlist = base.QueryContext<MyWalletProductView>(strSQL).ToList();
            List<MyWallwtProductDTO> lst = new List<MyWallwtProductDTO>();
            var imgList = new List<MyWalletProductAttachment>();

            foreach (var cat in productlist)
            {
                lst.Add(new MyWallwtProductDTO()
                {
                    id = cat.id,
                    product_category_id = cat.product_category_id,
                    total_favorites = Convert.ToInt32(cat.total_favorites) + Convert.ToInt32(cat.min_favorite),
                    title = cat.title,
                    image = GetProductImages(cat.id, company_id, 10),
                    price_initial = cat.price_initial,
                    price_wholesale = cat.price_wholesale,
                    price_net = cat.price_net,
                    price_final = cat.price_final,
                });
            }

            return lst;
        }

        /// <summary>
        /// Searches status-20 products whose lower-cased name or description contains the keyword.
        /// The keyword must not be null, since it is lower-cased and trimmed before escaping.
        /// Grouping by product id keeps a product linked to several categories from showing up more
        /// than once.
        /// </summary>
        public List<MyWallwtProductDTO> SearchProducts(int company_id, MyWallwtProductSearch model)
        {
            // The keyword sits inside a PostgreSQL E'...' literal, where backslash is an escape,
            // so ToEscapeStringContent is what keeps backslashes and quotes literal. % and _ are
            // not escaped and still act as LIKE wildcards.
            var strSQL = String.Format(@"SELECT ma.id,ma.total_favorites ,ma.min_favorite,ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final FROM mywallet_product ma LEFT JOIN mywallet_product_multiple_category mpmc ON mpmc.product_id = ma.id WHERE ma.company_id = {0} AND (lower(ma.name) LIKE E'%{1}%' OR lower(ma.description) LIKE E'%{1}%') AND ma.status = {2} GROUP BY ma.id, ma.name, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final ORDER BY ma.last_update DESC;", company_id, ToEscapeStringContent(model.keyword.ToLower().Trim()), 20);
            var productlist = base.QueryContext<MyWalletProductView>(strSQL).ToList();
            List<MyWallwtProductDTO> lst = new List<MyWallwtProductDTO>();
            var imgList = new List<MyWalletProductAttachment>();

            foreach (var cat in productlist)
            {
                lst.Add(new MyWallwtProductDTO()
                {
                    id = cat.id,
                    product_category_id = cat.product_category_id,
                    total_favorites = Convert.ToInt32(cat.total_favorites) + Convert.ToInt32(cat.min_favorite),
                    title = cat.title,
                    image = GetProductImages(cat.id, company_id, 10),
                    price_initial = cat.price_initial,
                    price_wholesale = cat.price_wholesale,
                    price_net = cat.price_net,
                    price_final = cat.price_final,
                });
            }

            return lst;
        }

        /// <summary>
        /// Doubles backslashes first, then single quotes; for the input o'ne\x the result is
        /// o''ne\\x. Reversing the order would not change this output because the quote step adds
        /// no backslashes.
        /// </summary>
        private static string ToEscapeStringContent(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Like the two-argument GetProductDetail, with an is_favorite column that is true when the
        /// person has a non-deleted favourite row for the product. The join condition keeps the
        /// product row even when no favourite exists; null is returned only when the product itself
        /// is missing.
        /// </summary>
        public MyWalletProductDetail GetProductDetail(int product_id, int companyID, int personid)
        {
            var strSQL = String.Format(@"SELECT p.*, CASE WHEN pf.id IS NULL THEN FALSE ELSE TRUE END is_favorite FROM mywallet_product p LEFT OUTER JOIN mywallet_product_person_favorite pf ON (p.id = pf.mywallet_product_id  AND pf.person_id={0} AND pf.is_deleted = false)  WHERE p.id = {1} AND p.company_id = {2};", personid, product_id, companyID);

            MyWalletProductDetail model = base.QueryContext<MyWalletProductDetail>(strSQL).FirstOrDefault();
            if (model == null)
                return null;

            // Schedule dates are cleared when their flag is off, exactly as in the two-argument
            // overload.
            if (!model.is_auto_publish)
                model.auto_publish_date = null;

            if (!model.is_auto_archive)
                model.auto_archive_date = null;

            return model;

        }

        /// <summary>
        /// Adds count to total_favorites inside the database, so a negative count decrements and
        /// concurrent calls do not overwrite each other's change. The method returns true once
        /// ExecuteQuery finishes, even when no row matched the id and company.
        /// </summary>
        public bool UpdateProductFavoriteCount(int product_id, int companyID, int count)
        {
            var strSQL = String.Format(@"UPDATE mywallet_product SET total_favorites = (total_favorites + {2}) WHERE id = {0} AND company_id = {1};", product_id, companyID, count);

            base.ExecuteQuery(strSQL);
            return true;
        }

        /// <summary>
        /// Finds Draft products with auto-publish on whose auto_publish_date is at or before the
        /// database's now(). UpsertProduct stores that date converted to UTC.
        /// </summary>
        public List<MyWalletProduct> Get_Product_To_Publish()
        {
            string sqlStr = String.Format(@"SELECT * FROM mywallet_product WHERE status = {0} AND is_auto_publish = true AND auto_publish_date <= now()", (int)POCOs.Enums.ProductStatus.Draft);
            return base.QueryContext<MyWalletProduct>(sqlStr).ToList();
        }

        /// <summary>
        /// Finds every product with auto-archive on and a due auto_archive_date, with no status
        /// filter, so products already in any status are included.
        /// </summary>
        public List<MyWalletProduct> Get_Product_To_Archive()
        {
            string sqlStr = String.Format(@"SELECT * FROM mywallet_product WHERE is_auto_archive = true AND auto_archive_date <= now()");
            return base.QueryContext<MyWalletProduct>(sqlStr).ToList();
        }

        /// <summary>
        /// Sets the status on the given entity and saves it through updateSql, which writes every
        /// listed column from item. The item should come straight from one of the two
        /// Get_Product_To_ methods so no other fields change. last_update and last_user are not
        /// restamped here.
        /// </summary>
        public void Update_Scheduled_Product_Status(MyWalletProduct item, int status)
        {
            item.status = status;

            base.Update(item);
        }

    }

}
