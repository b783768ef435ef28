/*
 * Stores and reads product version-history rows in the mywallet_version_history_product table, on
 * top of the generic Dapper repository, by supplying its SQL templates and adding hand-built
 * queries. Saving a product never overwrites: UpsertProduct counts the existing rows for the
 * product and inserts a new row with the next version number, and GetProductVersionList and
 * GetProductDetailVersionWise read those rows back. The catalogue methods map query rows into DTOs
 * and call GetProductImages once per product, so each listing runs one extra query per row.
 * Get_Product_To_Publish and Get_Product_To_Archive select rows whose schedule has come due, and
 * Update_Scheduled_Product_Status writes the new status back through the base Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using SynoTo.Data.Dapper;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
    /// <summary>
    /// Repository for MyWalletProduct rows; the template properties below are overrides used by the
    /// base class's generic operations, and their :name placeholders are named after the table's
    /// columns.
    /// </summary>
    public class MyWalletProductRepository : DapperRepository<MyWalletProduct>
    {
        /// <summary>
        /// Both constructors only forward their arguments to the base repository; keyColumn is
        /// passed through unchanged.
        /// </summary>
        public MyWalletProductRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MyWalletProductRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }


        /// <summary>
        /// The brace tokens are not SQL; they are slots for a filter, ordering and paging clause,
        /// so filling them all with nothing leaves a plain select of the whole table.
        /// </summary>
        public override string selectSql { get { return
                    @"SELECT	* FROM mywallet_version_history_product {where} {orderby} {page_offset} {page_limit};"; } }

        /// <summary>
        /// id is absent from the column list, so the database assigns it, and RETURNING * sends the
        /// stored row back, which is how UpsertProduct gets the new id. total_favorites is not
        /// listed either, so a new version row starts with the column's database default.
        /// </summary>
        public override string insertSql { get { return
                    @"INSERT INTO mywallet_version_history_product(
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
                            code,
                            product_version,
                            product_id,
                            version_id)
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
                            :code,
                            :product_version,
                            :product_id,
                            :version_id)
                        RETURNING *;"; } }

        /// <summary>
        /// create_date, create_user and company_id are not in the SET list, so they keep the values
        /// written at insert time. total_favorites is also left out, so the increments made by
        /// UpdateProductFavoriteCount survive a full-row update.
        /// </summary>
        public override string updateSql { get { return
                    @"UPDATE mywallet_version_history_product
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
                            code=:code,
                            product_version=:product_version,
                            product_id=:product_id,
                            version_id=:version_id
                         WHERE id=:id
                            RETURNING *;"; } }

        /// <summary>
        /// Removes the row outright, unlike the is_deleted flag that the read queries in this class
        /// filter on.
        /// </summary>
        public override string deleteSql { get { return
            "DELETE FROM mywallet_version_history_product WHERE id=:id;"; } }

        /// <summary>
        /// Uses the same {where} slot as selectSql, so a count and a filtered select over the same
        /// condition agree.
        /// </summary>
        public override string countSql { get { return
            @"SELECT count(id) FROM mywallet_version_history_product {where};"; } }

        /// <summary>
        /// Returns the single history row for one version of one product within a company, or null
        /// when no such row exists.
        /// </summary>
        public MyWalletProductDetail GetProductDetailVersionWise(int versionid, int product_id, int companyID)
        {
            string sqlstr = string.Format("SELECT * FROM mywallet_version_history_product WHERE version_id = {0} AND product_id = {1} AND company_id = {2};", versionid, product_id, companyID);
            MyWalletProductDetail masterRec = QueryContext<MyWalletProductDetail>(sqlstr).FirstOrDefault();
            if (masterRec == null) { return null; }
            // When a schedule flag is off, its date is blanked so callers never see a leftover
            // date for a disabled auto publish or auto archive.
            if (!masterRec.is_auto_publish) { masterRec.auto_publish_date = null; }
            if (!masterRec.is_auto_archive) { masterRec.auto_archive_date = null; }
            return masterRec;
        }
         
        /// <summary>
        /// On entry data.id holds the product id, not a history row id; the method turns it into
        /// product_id and inserts a fresh history row numbered one past the product's existing row
        /// count.
        /// </summary>
        public MyWalletProductDetail UpsertProduct(MyWalletProductDetail data, int personID, int companyID)
        {
            MyWalletProduct myWalletProduct = new MyWalletProduct();

            // Counts this product's existing versions and adds one, e.g. a product with 3 history
            // rows gives 4, producing "Version 4" and version_id 4. With no rows the count is 0,
            // so the result is 1.
            string sqlstr = string.Format(@"SELECT count(id)+1 as id FROM mywallet_version_history_product WHERE product_id = {0} AND company_id = {1};", data.id, companyID);
            MyWalletProductDetail masterRec = QueryContext<MyWalletProductDetail>(sqlstr).FirstOrDefault();
            // A result of 1 falls into the else branch, which sets the same "Version 1" and 1 the
            // first branch would produce.
            if(masterRec.id > 1)
            {
                data.product_version = "Version " + masterRec.id;
                data.version_id = masterRec.id;
            }
            else
            {
                data.product_version = "Version 1";
                data.version_id = 1;
            }

            // product_id must be copied before id is zeroed, since both come from the same
            // incoming value; the new row's own id is supplied by the database.
            data.product_id = data.id;
            data.id = 0;
            data.company_id = companyID;
            // Creation and update stamps are set to the same local time on every call, because
            // each call creates a new row; any stamps already on data are overwritten.
            data.create_date = DateTime.Now;
            data.create_user = personID;
            data.last_update = DateTime.Now;
            data.last_user = personID;
            myWalletProduct = new MyWalletProduct(data);
            // The row returned by RETURNING, with its database id, is what gets wrapped and handed
            // back.
            myWalletProduct = this.Insert(myWalletProduct);

            return new MyWalletProductDetail(myWalletProduct);
        }

        /// <summary>
        /// Calls the database function mag_search_product_favorite with the company id, a SQL
        /// fragment that restricts results to the person, and an empty third argument, and maps its
        /// rows into detail objects.
        /// </summary>
        public List<MyWalletProductDetail> SearchProductFavouritesList(int personID, int companyID)
        {
            List<MyWalletProductDetail> entities = new List<MyWalletProductDetail>();

            String sqlstr = String.Empty;
            sqlstr = string.Format(@"select * from mag_search_product_favorite({0},'AND mpfp.person_id = {1}','');", companyID, personID);
            return QueryContext<MyWalletProductDetail>(sqlstr).ToList();

        }

        /// <summary>
        /// Builds marketplace cards for one category using three bulk queries, then one
        /// redemption-price query per product. The favourite lookup uses
        /// CurrentProfile.LoginUser.person_id rather than a parameter.
        /// </summary>
        public List<MyWalletProduct> GetMarketplaceProduct(int CompanyID, int CategoryID)
        {
            // Only status 20, non-deleted products in the category are selected; DISTINCT
            // collapses repeated join rows, and the returned min_favorite is the sum of
            // min_favorite and total_favorites. Format slot {0} is the company and {1} the
            // category.
            string sqlstring = string.Format(@"select distinct mywallet_version_history_product.id, name, description, (min_favorite+total_favorites) as min_favorite from mywallet_version_history_product
                                            inner join mywallet_version_history_product_multiple_category on mywallet_version_history_product_multiple_category.product_id =  mywallet_version_history_product.id where mywallet_version_history_product.status = 20 
                                            and mywallet_version_history_product.is_deleted = false and mywallet_version_history_product_multiple_category.product_category_id = {1} and mywallet_version_history_product.company_id = {0} order by id asc;", CompanyID, CategoryID);
            var ResponseCat = QueryContext<MyWalletProduct>(sqlstring).ToList();

            // Loads every flag 10 attachment for the company at once; the loop below matches them
            // to products in memory.
            string sqlstring2 = string.Format(@"select product_id, file_data from mywallet_version_history_product_attachment where company_id = {0} and flag = 10;", CompanyID);
            var ResponseMedia = QueryContext<MyWalletProductAttachment>(sqlstring2).ToList();

            string sqlstring3 = string.Format(@"select * from mywallet_version_history_product_person_favorite where is_deleted=false and company_id= {0} and person_id= {1};", CompanyID, CurrentProfile.LoginUser.person_id);
            var ResponseFav = QueryContext<MyWalletProductPersonFavorite>(sqlstring3).ToList();

            var Items = new List<MyWalletProduct>();
            if (ResponseCat != null)
            {
                foreach (var cat in ResponseCat)
                {
                    // Takes the first attachment found for the product, or null when the product
                    // has none.
                    var media = ResponseMedia.Where(x => x.product_id == cat.id).Select(s => new MyWalletProductAttachment() { file_data = s.file_data != null ? s.file_data : null }).FirstOrDefault();
                    // Only the presence of a favourite row matters; it becomes favorite 1, and its
                    // absence becomes 0.
                    var fav = ResponseFav.Where(x => x.mywallet_product_id == cat.id).Select(s => new MyWalletProductPersonFavorite() { id = s.id != 0 ? s.id : 0 }).FirstOrDefault();

                    // Fetches every non-deleted redemption price for this product together with
                    // its reward type title.
                    string RedemptionPriceLblValue = string.Format(@"select mywallet_version_history_product_redemption_price.value, mywallet_reward_type.title from mywallet_version_history_product_redemption_price  
                                                 inner join mywallet_reward_type on mywallet_reward_type.id =  mywallet_version_history_product_redemption_price.rewardtype_id 
                                                 where mywallet_version_history_product_redemption_price.is_deleted=false and mywallet_version_history_product_redemption_price.company_id={0} and product_id={1};", CompanyID, cat.id);
                    string RedemptionPriceLbl = string.Empty;
                    var ResponseRedemptionPrice = QueryContext<RewardType>(RedemptionPriceLblValue).ToList();
                    if (ResponseRedemptionPrice != null)
                    {
                        // Joins the prices into one label: rows titled A with value 100 and B with
                        // value 5 give "A : 100 / B : 5". With no rows the label stays empty.
                        for (int i = 0; i < ResponseRedemptionPrice.Count; i++)
                        {
                            if (RedemptionPriceLbl == string.Empty)
                            {
                                RedemptionPriceLbl = ResponseRedemptionPrice[i].title + " : " + ResponseRedemptionPrice[i].value;
                            }
                            else
                            {
                                RedemptionPriceLbl = RedemptionPriceLbl + " / " + ResponseRedemptionPrice[i].title + " : " + ResponseRedemptionPrice[i].value;
                            }

                        }
                    }

                    // The image is emitted as a data URI with a PNG prefix, or an empty string
                    // when there is no attachment or no data.
                    Items.Add(new MyWalletProduct()
                    {
                        id = cat.id,
                        name = cat.name,
                        description = cat.description,
                        min_favorite = cat.min_favorite,
                        favorite = fav == null ? 0 : 1,
                        price = RedemptionPriceLbl != string.Empty ? RedemptionPriceLbl : "",
                        image = media != null && media.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(media.file_data) : ""

                    });
                }

            }
            return Items;

        }
        /// <summary>
        /// Returns dropdown pairs with value set to version_id and text set to product_version, in
        /// row id order, i.e. insertion order. Format slot {0} is the company and {1} the product.
        /// </summary>
        public List<Generic_DropdownList> GetProductVersionList(int company_id, int product_id)
        {
            var entity = new List<Generic_DropdownList>();
            string sqlStr = string.Format(@"select version_id, product_version from mywallet_version_history_product where product_id = {1} and company_id = {0} order by id asc;", company_id, product_id);
            var Response = QueryContext<MyWalletProductDetail>(sqlStr).ToList();

            if (Response != null)
            {
                foreach (MyWalletProductDetail items in Response)
                {
                    entity.Add(new Generic_DropdownList()
                    {
                        value = items.version_id,
                        text = items.product_version
                    });
                }
            }

            return entity;
        }

        /// <summary>
        /// Lists status 20 products in a category, newest update first. Because the WHERE clause
        /// tests mpmc.product_category_id, products without a matching category row are excluded.
        /// </summary>
        public List<MyWallwtProductDTO> GetProductsByCategory(int company_id, int category_id)
        {
            string sqlStr = string.Format("SELECT ma.id,ma.total_favorites ,ma.min_favorite, ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final FROM mywallet_version_history_product ma LEFT JOIN mywallet_version_history_product_multiple_category mpmc ON mpmc.product_id = ma.id " +
  "WHERE ma.company_id = {0} AND mpmc.product_category_id = {1} AND ma.status = {2} order by ma.last_update desc;", company_id, category_id, 20);

            var Response = QueryContext<MyWalletProductView>(sqlStr).ToList();
            var rList = new List<MyWallwtProductDTO>();
            var rList_attach = new List<MyWalletProductAttachment>();
            if (Response != null)
            {
                foreach (MyWalletProductView items in Response)
                {
                    // total_favorites here is the stored count plus min_favorite, e.g. 12 stored
                    // plus a minimum of 5 gives 17.
                    rList.Add(new MyWallwtProductDTO()
                    {
                        id = items.id,
                        product_category_id = items.product_category_id,
                        total_favorites = Convert.ToInt32(items.total_favorites)+Convert.ToInt32(items.min_favorite),
                        title = items.title,
                        image = this.GetProductImages(items.id, company_id, 10),
                        price_initial = items.price_initial,
                        price_wholesale = items.price_wholesale,
                        price_net = items.price_net,
                        price_final = items.price_final
                    });
                }
            }
            return rList;

        }

        /// <summary>
        /// Returns the first matching non-deleted attachment with data as a PNG data URI, or an
        /// empty string when none matches. listOrDetail is the attachment flag value; the listing
        /// methods in this class pass 10.
        /// </summary>
        public string GetProductImages(int product_id, int company_id, int listOrDetail)
        {
            string sqlStr = string.Format("SELECT * FROM mywallet_version_history_product_attachment WHERE product_id = {0} AND company_id = {1} AND is_deleted = false AND file_data IS NOT NULL AND flag = {2};", product_id, company_id, listOrDetail);
            var Response = QueryContext<MyWalletProductAttachment>(sqlStr).ToList();

            string image = "";
            if (Response != null)
            {
                // The query has no ORDER BY, so when several attachments match, the database's row
                // order decides which one is used.
                if (Response.Count > 0)
                {
                    var data = Response[0];
                    image = data.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(data.file_data) : "";
                }
            }
            return image;
        }

        /// <summary>
        /// Lists the products a person has actively favourited; the GROUP BY collapses the
        /// duplicate rows that several favourite records for one product would produce.
        /// </summary>
        public List<MyWallwtProductDTO> GetFavoriteProducts(int company_id, int person_id)
        {
            string sqlStr = string.Format("SELECT ma.id,ma.total_favorites ,ma.min_favorite, ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final  FROM mywallet_version_history_product ma LEFT JOIN mywallet_version_history_product_person_favorite mppf ON mppf.mywallet_product_id = ma.id " +
                "WHERE mppf.company_id = {0} AND mppf.person_id = {1} AND mppf.is_deleted = false group by ma.id, ma.name, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final order by ma.last_update desc;", company_id, person_id);

            var Response = QueryContext<MyWalletProductView>(sqlStr).ToList();
            var rList = new List<MyWallwtProductDTO>();
            var rList_attach = new List<MyWalletProductAttachment>();
            if (Response != null)
            {
                foreach (MyWalletProductView items in Response)
                {
                    rList.Add(new MyWallwtProductDTO()
                    {
                        id = items.id,
                        product_category_id = items.product_category_id,
                        total_favorites = Convert.ToInt32(items.total_favorites) + Convert.ToInt32(items.min_favorite),
                        title = items.title,
                        image = this.GetProductImages(items.id, company_id, 10),
                        price_initial = items.price_initial,
                        price_wholesale = items.price_wholesale,
                        price_net = items.price_net,
                        price_final = items.price_final
                    });

                }
            }
            return rList;


        }

        /// <summary>
        /// Case-insensitive keyword search over name and description among status 20 products. The
        /// keyword is lowercased and trimmed, backslashes are doubled because E'' literals treat a
        /// backslash as an escape, and single quotes are doubled, so "Tom's" becomes tom''s and
        /// matches "tom's". A % or _ in the keyword still acts as a LIKE wildcard, and a null
        /// keyword throws.
        /// </summary>
        public List<MyWallwtProductDTO> SearchProducts(int company_id, MyWallwtProductSearch model)
        {
            string sqlStr = string.Format("SELECT ma.id,ma.total_favorites ,ma.min_favorite,ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final FROM mywallet_version_history_product ma LEFT JOIN mywallet_version_history_product_multiple_category mpmc ON mpmc.product_id = ma.id " +
                "WHERE ma.company_id = {0} AND (lower(ma.name) LIKE E'%{1}%' OR lower(ma.description) LIKE E'%{1}%') AND ma.status = {2} GROUP BY ma.id, ma.name, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final ORDER BY ma.last_update DESC;", company_id, model.keyword.ToLower().Trim().Replace("\\", "\\\\").Replace("'", "''"), 20);

            var Response = QueryContext<MyWalletProductView>(sqlStr).ToList();
            var rList = new List<MyWallwtProductDTO>();
            var rList_attach = new List<MyWalletProductAttachment>();
            if (Response != null)
            {
                foreach (MyWalletProductView items in Response)
                {
                    rList.Add(new MyWallwtProductDTO()
                    {
                        id = items.id,
                        product_category_id = items.product_category_id,
                        total_favorites = Convert.ToInt32(items.total_favorites) + Convert.ToInt32(items.min_favorite),
                        title = items.title,
                        image = this.GetProductImages(items.id, company_id, 10),
                        price_initial = items.price_initial,
                        price_wholesale = items.price_wholesale,
                        price_net = items.price_net,
                        price_final = items.price_final
                    });
                }
            }
            return rList;

        }

        /// <summary>
        /// Returns one product row plus is_favorite, which is true when the person has a
        /// non-deleted favourite row for it. Format slots are person {0}, product {1} and company
        /// {2}; if several favourite rows match, the first returned row is used.
        /// </summary>
        public MyWalletProductDetail GetProductDetail(int product_id, int companyID, int personid)
        {
            string sqlstr = string.Format("SELECT p.*, CASE WHEN pf.id IS NULL THEN FALSE ELSE TRUE END is_favorite FROM mywallet_version_history_product p LEFT OUTER JOIN mywallet_version_history_product_person_favorite pf ON (p.id = pf.mywallet_product_id  AND pf.person_id={0} AND pf.is_deleted = false)  WHERE p.id = {1} AND p.company_id = {2};", personid, product_id, companyID);
            MyWalletProductDetail masterRec = QueryContext<MyWalletProductDetail>(sqlstr).FirstOrDefault();
            if (masterRec == null) { return null; }
            // Same blanking of disabled schedule dates as in GetProductDetailVersionWise.
            if (!masterRec.is_auto_publish) { masterRec.auto_publish_date = null; }
            if (!masterRec.is_auto_archive) { masterRec.auto_archive_date = null; }
            return masterRec;
        }

        /// <summary>
        /// Adds count to total_favorites inside the database, so a negative count decrements. It
        /// returns true whether or not any row matched.
        /// </summary>
        public bool UpdateProductFavoriteCount(int product_id, int companyID, int count)
        {
            string sqlstr = string.Format("UPDATE mywallet_version_history_product SET total_favorites = (total_favorites + {2}) WHERE id = {0} AND company_id = {1};", product_id, companyID, count);
            ExecuteQuery(sqlstr);
            return true;
        }

        /// <summary>
        /// Finds draft rows, across all companies, whose auto publish flag is set and whose publish
        /// time has passed according to the database clock.
        /// </summary>
        public List<MyWalletProduct> Get_Product_To_Publish()
        {
            string sqlstr = string.Format("SELECT * FROM mywallet_version_history_product WHERE status = {0} AND is_auto_publish = true AND auto_publish_date <= now()", (int)Enums.ProductStatus.Draft);
            return QueryContext<MyWalletProduct>(sqlstr).ToList();
        }

        /// <summary>
        /// Has no status or company filter, so a due row is returned on every call until its flag
        /// or date changes.
        /// </summary>
        public List<MyWalletProduct> Get_Product_To_Archive()
        {
            string sqlstr = string.Format("SELECT * FROM mywallet_version_history_product WHERE is_auto_archive = true AND auto_archive_date <= now()");
            return QueryContext<MyWalletProduct>(sqlstr).ToList();
        }

        /// <summary>
        /// Changes the status on the caller's object, then writes every column in updateSql from
        /// it, so the item should be a full row such as those returned by the two scheduling
        /// queries.
        /// </summary>
        public void Update_Scheduled_Product_Status(MyWalletProduct item, int status)
        {
            item.status = status;
            Update(item);
        }

    }
}
