/*
 * Reads and writes products in mag_product, together with their category links, favourites,
 * suggestions and list images. The overridden statements feed the base Insert and Update, which
 * UpsertProduct and Update_Scheduled_Product_Status call. The other methods build full SQL with
 * string.Format and run it through QueryContext or ExecuteQuery. Auto-publish and auto-archive
 * dates are converted to UTC on save and hidden on read when their flag is off. The listing
 * methods map ProductView rows to ProductDTO, adding min_favorite to the favourite count and
 * running one image query per product.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.Products;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Products
{
    /// <summary>
    /// Auto generated with Chinchilla that regenerates against database at will. Feel free to add to the file
    /// but do not over-write with a generated file or it will wipe out your changes
    /// Class: ProductRepository
    /// </summary>
    public class ProductRepository : DapperRepository<Product>
    {

        public ProductRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public ProductRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            // The trailing page_offset and page_limit tokens let the generic read page the rows.
            get { return @"SELECT	* FROM mag_product {where} {orderby} {page_offset} {page_limit};"; }
        }

        public override string insertSql
        {
            get
            {
                // Audit values come from the entity, not from now(), so callers must fill
                // create_date, last_update and the user fields first, as UpsertProduct does.
                // RETURNING * gives Insert the stored row with its generated id.
                return @"INSERT INTO mag_product(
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
                            min_favorite)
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
                            :min_favorite)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are left out, so an update never changes
                // the owner company or the creation audit. RETURNING * hands back the row as
                // stored.
                return @"UPDATE mag_product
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
                            min_favorite=:min_favorite
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get { return @"DELETE FROM mag_product WHERE id=:id;"; }
        }
        public override string countSql
        {
            get { return @"SELECT count(id) FROM mag_product {where};"; }
        }

        //custom
        public ProductDetail GetProductDetail(int product_id, int companyID)
        {
            // Scoped by company: an id from another company gives null, just like a missing id.
            string sql = string.Format(@"SELECT * FROM mag_product WHERE id = {0} AND company_id = {1};", product_id, companyID);
            var result = QueryContext<ProductDetail>(sql).FirstOrDefault();
            if (result == null)
                return null;
            // A stored date is cleared when its flag is false. Callers therefore see an
            // auto-publish or auto-archive date only when that feature is switched on.
            if (!result.is_auto_publish)
                result.auto_publish_date = null;
            if (!result.is_auto_archive)
                result.auto_archive_date = null;
            
            return result;
        }

        /// <summary>
        /// Saves a product as a new row when its id is 0, otherwise updates the existing row. Auto
        /// dates entered in the user's timezone are converted to UTC first. Returns the stored row
        /// wrapped as a ProductDetail.
        /// </summary>
        public ProductDetail UpsertProduct(ProductDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            //convert dates
            if (data.is_auto_publish)
            {
                // Dates are converted only when their flag is set and a value is present. A date
                // whose flag is off is saved exactly as given.
                if (data.auto_publish_date.HasValue)
                    data.auto_publish_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_publish_date);
            }
            if (data.is_auto_archive)
            {
                if (data.auto_archive_date.HasValue)
                    data.auto_archive_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_archive_date);
            }

            //then insert
            Product _result = new Product();

            // A new row gets the caller's company and both audit pairs, set to the server's local
            // time and personID. An update only refreshes last_update and last_user, since
            // updateSql ignores the creation fields and company.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                _result = new Product(data);
                _result = Insert(_result);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                _result = new Product(data);
                _result = Update(_result);
            }

            return new ProductDetail(_result);
        }

        public List<ProductDetail> SearchProductFavouritesList(int personID, int companyID)
        {
            List<ProductDetail> results = new List<ProductDetail>();
            string sql = string.Empty;
            // Calls the database function mag_search_product_favorite with the company id, a
            // condition text that limits rows to mpfp.person_id, and an empty third argument. Its
            // rows are mapped straight onto ProductDetail.
            sql = string.Format("select * from mag_search_product_favorite({0},'AND mpfp.person_id = {1}','');", companyID, personID);
            return QueryContext<ProductDetail>(sql).ToList();
        }

        public List<Generic_DropdownList> GetProductsByCategoryId(int company_id, int category_id, bool isPublishedOnly)
        {
            List<Generic_DropdownList> selectList = new List<Generic_DropdownList>();
            string sql = "";
            // With isPublishedOnly, only products whose status equals ProductStatusEnum.Published
            // are listed. Otherwise every status is included. Both queries go through the category
            // link table, so only products linked to category_id appear.
            if (isPublishedOnly == true)
            {
                sql = string.Format("SELECT ma.id, ma.name AS title FROM mag_product ma INNER JOIN mag_product_multiple_category mpmc ON mpmc.product_id = ma.id WHERE ma.company_id = {0} AND mpmc.product_category_id = {1} AND status = {2};", company_id, category_id, (int)Product.ProductStatusEnum.Published);

            }
            else
            {
                sql = string.Format("SELECT ma.id, ma.name AS title FROM mag_product ma INNER JOIN mag_product_multiple_category mpmc ON mpmc.product_id = ma.id WHERE ma.company_id = {0} AND mpmc.product_category_id = {1};", company_id, category_id);
            }
            // Each row becomes a dropdown entry, with the product id as value and the name as
            // text.
            foreach (var event_info in QueryContext<ProductView>(sql).ToList())
            {
                selectList.Add(new Generic_DropdownList { value = event_info.id, text = event_info.title });
            }

            return selectList;
        }

        public List<ProductDTO> GetProductsByCategory(int company_id, int category_id)
        {
            // Lists published products linked to the category, most recently updated first.
            string sql = string.Format("SELECT ma.id,ma.total_favorites ,ma.min_favorite, ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final FROM mag_product ma LEFT JOIN mag_product_multiple_category mpmc ON mpmc.product_id = ma.id WHERE ma.company_id = {0} AND mpmc.product_category_id = {1} AND ma.status = {2} order by ma.last_update desc;", company_id, category_id, (int)Product.ProductStatusEnum.Published);
            var results = QueryContext<ProductView>(sql).ToList();
            List<ProductDTO> prdct = new List<ProductDTO>();
            List<ProductAttachment> attachment = new List<ProductAttachment>();
            foreach (var com in results)
            {
                prdct.Add(new ProductDTO
                {
                    id = com.id,
                    product_category_id = com.product_category_id,
                    total_favorites = Convert.ToInt32(com.total_favorites) + Convert.ToInt32(com.min_favorite),
                    title = com.title,
                    image = GetProductImages(com.id, company_id, (int)ProductAttachment.ListOrDetailEnum.List),
                    price_initial = com.price_initial,
                    price_wholesale = com.price_wholesale,
                    price_net = com.price_net,
                    price_final = com.price_final
                });
            }
            return prdct;
        }
        public string GetProductImages(int product_id, int company_id, int listOrDetail)
        {
            // The flag picks list or detail images. Rows that are deleted or have no bytes are
            // skipped.
            string sql = string.Format("SELECT * FROM mag_product_attachment WHERE product_id = {0} AND company_id = {1} AND is_deleted = false AND file_data IS NOT NULL AND flag = {2};", product_id, company_id, listOrDetail);
            var results = QueryContext<ProductAttachment>(sql).ToList();
            string Image = "";
            if (results != null && results.Count > 0)
            {
                // With no ORDER BY, the image used is whichever matching row the database returns
                // first.
                ProductAttachment _file = results[0];
                // The result is a data URI that always declares image/png, whatever the stored
                // file extension. It is an empty string when no image is found.
                Image = _file.file_data != null ? "data:image/png;base64," + System.Convert.ToBase64String(_file.file_data) : "";
            }
            return Image;
        }
        public List<ProductDTO> GetFavoriteProducts(int company_id, int person_id)
        {
            // Starts from the person's non-deleted favourite rows in the company. GROUP BY folds
            // repeated favourite rows for one product into a single entry.
            string sql = string.Format("SELECT ma.id,ma.total_favorites ,ma.min_favorite, ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final  FROM mag_product ma LEFT JOIN mag_product_person_favorite mppf ON mppf.mag_product_id = ma.id WHERE mppf.company_id = {0} AND mppf.person_id = {1} AND mppf.is_deleted = false group by ma.id, ma.name, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final order by ma.last_update desc;", company_id, person_id);
            var results = QueryContext<ProductView>(sql).ToList();
            List<ProductDTO> prdct = new List<ProductDTO>();
            List<ProductAttachment> attachment = new List<ProductAttachment>();
            foreach (var com in results)
            {
                prdct.Add(new ProductDTO
                {
                    id = com.id,
                    product_category_id = com.product_category_id,
                    total_favorites = Convert.ToInt32(com.total_favorites) + Convert.ToInt32(com.min_favorite),
                    title = com.title,
                    image = GetProductImages(com.id, company_id, (int)ProductAttachment.ListOrDetailEnum.List),
                    price_initial = com.price_initial,
                    price_wholesale = com.price_wholesale,
                    price_net = com.price_net,
                    price_final = com.price_final
                });
            }
            return prdct;
        }
        public List<ProductDTO> SearchProducts(int company_id, ProductSearch model)
        {
            // The keyword is lowercased and trimmed, and any single quote is doubled. It is then
            // matched as a substring of the lowercased name or description of published products.
            // For example, " O'Neil " searches for "o''neil". A null keyword throws, and % or _ in
            // it act as LIKE wildcards.
            string sql = string.Format("SELECT ma.id,ma.total_favorites ,ma.min_favorite,ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final FROM mag_product ma LEFT JOIN mag_product_multiple_category mpmc ON mpmc.product_id = ma.id WHERE ma.company_id = {0} AND (lower(ma.name) LIKE '%{1}%' OR lower(ma.description) LIKE '%{1}%') AND ma.status = {2} GROUP BY ma.id, ma.name, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final ORDER BY ma.last_update DESC;", company_id, model.keyword.ToLower().Trim().Replace("'", "''"), (int)Product.ProductStatusEnum.Published);
            var results = QueryContext<ProductView>(sql).ToList();
            List<ProductDTO> prdct = new List<ProductDTO>();
            List<ProductAttachment> attachment = new List<ProductAttachment>();
            foreach (var com in results)
            {
                prdct.Add(new ProductDTO
                {
                    id = com.id,
                    product_category_id = com.product_category_id,
                    total_favorites = Convert.ToInt32(com.total_favorites) + Convert.ToInt32(com.min_favorite),
                    title = com.title,
                    image = GetProductImages(com.id, company_id, (int)ProductAttachment.ListOrDetailEnum.List),
                    price_initial = com.price_initial,
                    price_wholesale = com.price_wholesale,
                    price_net = com.price_net,
                    price_final = com.price_final
                });
            }
            return prdct;
        }

        public ProductDetail GetProductDetail(int product_id, int companyID, int personid)
        {
            // The favourite join conditions sit in ON, so a product with no favourite row is still
            // returned, with is_favorite false. is_favorite is true only when this person has a
            // non-deleted favourite for the product.
            string sql = string.Format("SELECT p.*, CASE WHEN pf.id IS NULL THEN FALSE ELSE TRUE END is_favorite FROM mag_product p LEFT OUTER JOIN mag_product_person_favorite pf ON (p.id = pf.mag_product_id  AND pf.person_id={0} AND pf.is_deleted = false)  WHERE p.id = {1} AND p.company_id = {2};", personid, product_id, companyID);
            var results = QueryContext<ProductDetail>(sql).FirstOrDefault();
            if (results == null)
                return null;
            if (!results.is_auto_publish)
                results.auto_publish_date = null;
            if (!results.is_auto_archive)
                results.auto_archive_date = null;

            return results;
        }

        public bool UpdateProductFavoriteCount(int product_id, int companyID, int count)
        {
            // The increment is applied in SQL to the stored value, so a negative count lowers it.
            // For example, count -1 turns 8 into 7. The method returns true even when no row
            // matched.
            string sql = string.Format("UPDATE mag_product SET total_favorites = (total_favorites + {2}) WHERE id = {0} AND company_id = {1};", product_id, companyID, count);
            ExecuteQuery(sql);
            return true;
        }

        /* For Publishing Of Product In App */
        public List<Product> Get_Product_To_Publish()
        {
            // Picks products still in Created status whose auto-publish flag is on and whose date
            // has passed by the database clock.
            string str_filter = string.Format(@"SELECT * FROM mag_product WHERE status = {0} AND is_auto_publish = true AND auto_publish_date <= now()", (int)Product.ProductStatusEnum.Created);
            return QueryContext<Product>(str_filter).ToList();
        }

        public List<Product> Get_Product_To_Archive()
        {
            // No status filter: every product with the archive flag and a past date is returned,
            // whatever its current status.
            string str_filter = string.Format(@"SELECT * FROM mag_product WHERE is_auto_archive = true AND auto_archive_date <= now()");
            return QueryContext<Product>(str_filter).ToList();
        }

        public void Update_Scheduled_Product_Status(Product item, int status)
        {
            // Update writes every updateSql column from item, so item should be a full row such as
            // those returned by the two scheduling queries. The updated row that comes back is
            // discarded.
            item.status = status;
            Update(item);
        }

        public Company GetCompanyData(int id)
        {
            // Only name and description are read, so the other Company fields keep their defaults.
            // Returns null when no company matches.
            string str_filter = string.Format("SELECT name, description FROM Company WHERE company_id = {0}", id);
            return QueryContext<Company>(str_filter).FirstOrDefault();
        }
        public PersonImage GetCompanyImage(int id)
        {
            // A company_image row is mapped onto a PersonImage. Returns null when the company has
            // no image.
            string str_filter = string.Format("SELECT * FROM company_image WHERE company_id = {0}", id);
            return QueryContext<PersonImage>(str_filter).FirstOrDefault();
        }

        public List<Person> GetAllAdministrativeRoles(int id)
        {
            string new_string = string.Empty;
            // Builds a quoted IN list from the configured role codes. For example, codes A and B
            // give "('A','B')".
            foreach (var roles in ListUtilities.GetMailReceipientsAdministrativeRolesList())
            {
                new_string += "'" + roles + "',";
            }
            // At least one role code is required. With none, LastIndexOf returns -1 and Remove(-1)
            // throws ArgumentOutOfRangeException.
            int lastcomma = new_string.LastIndexOf(',');
            new_string = "(" + new_string.Remove(lastcomma) + ")";

            // A person holding several of these roles in the company comes back once per role.
            string str_filter = string.Format("SELECT p.* FROM person p INNER JOIN person_company_role pcr ON pcr.person_id = p.person_id INNER JOIN company_role cr ON pcr.role_id = cr.role_id WHERE cr.code IN {0} AND pcr.company_id = {1};", new_string, id);
            return QueryContext<Person>(str_filter).ToList();
        }
        public List<ProductDTO> GetRelatedProducts(int company_id, List<int> product_ids)
        {
            // Collects suggestions for any of the given products, leaving out products already in
            // the list. For example, ids 1 and 2, with suggestions 1→2, 1→5 and 2→5, yield 5 once
            // after Distinct. product_ids must not be empty, or the SQL gets an empty IN ().
            string sql = string.Format(@"SELECT suggested_product_id FROM mag_product_suggested WHERE company_id = {0} AND product_id IN ({1}) AND suggested_product_id NOT IN ({1}) AND is_deleted = false;", company_id, string.Join(",", product_ids));
            var suggestedProduct_Ids = QueryContext<int>(sql).ToList();
            suggestedProduct_Ids = suggestedProduct_Ids.Distinct().ToList();

            List<ProductDTO> prdct = new List<ProductDTO>();
            // When there are no suggestions, the second query is skipped and an empty list is
            // returned.
            if (suggestedProduct_Ids != null && suggestedProduct_Ids.Count() > 0)
            {
                // Only suggestions that are published and belong to the same company are returned,
                // most recently updated first.
                string sql1 = string.Format(@"SELECT ma.id, ma.total_favorites, ma.min_favorite, ma.name as title, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final 
                                            FROM mag_product ma 
                                            WHERE ma.company_id = {0} AND ma.id IN ({1}) AND ma.status = {2} 
                                            GROUP BY ma.id, ma.name, ma.price_initial, ma.price_wholesale, ma.price_net, ma.price_final ORDER BY ma.last_update DESC;", company_id, string.Join(",", suggestedProduct_Ids), (int)Product.ProductStatusEnum.Published);
                var results = QueryContext<ProductView>(sql1).ToList();
                List<ProductAttachment> attachment = new List<ProductAttachment>();
                foreach (var com in results)
                {
                    prdct.Add(new ProductDTO
                    {
                        id = com.id,
                        product_category_id = com.product_category_id,
                        total_favorites = Convert.ToInt32(com.total_favorites) + Convert.ToInt32(com.min_favorite),
                        title = com.title,
                        image = GetProductImages(com.id, company_id, (int)ProductAttachment.ListOrDetailEnum.List),
                        price_initial = com.price_initial,
                        price_wholesale = com.price_wholesale,
                        price_net = com.price_net,
                        price_final = com.price_final
                    });
                }
            }
            return prdct;
        }

    }
}
