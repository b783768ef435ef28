/*
 * Reads and writes marketplace items, their category links, attachments and price-list rows,
 * mostly filtered by company_id, by building SQL text and running it through the inherited
 * QueryContext and ExecuteQuery helpers. The overridden SQL properties read from
 * marketplace_item_view and write to marketplace_item_master, and UpsertMarketPlaceItem fills the
 * audit fields before choosing Insert or Update. Category methods load a company's whole category
 * set once and build "Parent > Child" labels by following parent_id in memory. Listing and detail
 * methods add the current price-list row and a base64 image, and fall back to the item's own
 * marketplace price when no price row applies. Deletion only sets is_deleted, on the attachments
 * first and then on the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using BTInfra.Data.Dapper;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MarketPlaceItem;
using Newtonsoft.Json;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data.Repositories.Classes.MarketPlaceItem
{
    using MarketPlaceItem = SELMELIN.POCOs.MarketPlaceItem.MarketPlaceItem;

    /// <summary>
    /// Repository for the marketplace item entity; besides the generic CRUD SQL it adds item,
    /// category, price and image queries that return dropdown pairs or DTOs.
    /// </summary>
    public class MarketPlaceItemRepository : DapperRepository<POCOs.MarketPlaceItem.MarketPlaceItem>
    {
        /// <summary>
        /// Builds the repository from a raw connection string and provider name, with keyColumn
        /// naming the key column used for entity lookups.
        /// </summary>
        public MarketPlaceItemRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {

        }

        /// <summary>
        /// Builds the repository on an existing DapperContext, so it can share that context with
        /// other repositories.
        /// </summary>
        public MarketPlaceItemRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        { }


        #region SQL
        /// <summary>
        /// Reads go through marketplace_item_view while writes target marketplace_item_master, so
        /// any column filtered or sorted here must exist in the view. The brace tokens are
        /// placeholders, not literal SQL.
        /// </summary>
        public override string selectSql
        {
            get { return "SELECT	* FROM marketplace_item_view {where} {orderby} {page_offset} {page_limit};"; }
        }

        /// <summary>
        /// Each :name parameter must match a property on the entity being inserted, and the column
        /// and value lists must stay in the same order. RETURNING * sends the stored row back,
        /// including the generated id.
        /// </summary>
        public override string insertSql
        {
            get { return @"INSERT INTO marketplace_item_master(
                            title,
                            item_full_title,
                            description,
                            item_group_id,
                            item_family_id,
                            item_subfamily_id,
                            item_category_id,
                            item_manufacturer,
                            active,
                            market_place_item,
                            store_item,
                            comment1,
                            comment2,
                            marketplace_price_value,
                            store_price_value,
                            item_code,
                            alt_item_code,
                            create_date,
                            create_user,
                            last_update,
                            last_user,
                            company_id,
                            is_deleted,
                            Salaable,
                            mobile_item,
                            tab_1_name,
                            tab_2_name,
                            tab_1_details,
                            tab_2_details,
                            minimum_stock,
                            vat_code,
                            out_of_stock,
                            visible,
                            serialno,
                           barcode,
                            relateditems)
						VALUES (:title,
                            :item_full_title,
                            :description,
                            :item_group_id,
                            :item_family_id,
                            :item_subfamily_id,
                            :item_category_id,
                            :item_manufacturer,
                            :active,
                            :market_place_item,
                            :store_item,
                            :comment1,
                            :comment2,
                            :marketplace_price_value,
                            :store_price_value,
                            :item_code,
                            :alt_item_code,
                            :create_date,
                            :create_user,
                            :last_update,
                            :last_user,
                            :company_id,
                            :is_deleted,
                            :Salaable,
                            :mobile_item,
                            :tab_1_name,
                            :tab_2_name,
                            :tab_1_details,
                            :tab_2_details,
                            :minimum_stock,
                            :vat_code,
                            :out_of_stock,
                            :visible,
                            :serialno,
                            :barcode,
                            :relateditems)
                        RETURNING *;";
            }
        }

        /// <summary>
        /// Sets last_update with the database clock, so any last_update value on the entity is
        /// ignored. create_date, create_user and serialno are not in the SET list, so updates keep
        /// them and UpdateOrder is the only method here that changes serialno.
        /// </summary>
        public override string updateSql
        {
            get { return @"UPDATE marketplace_item_master
                            SET title=:title,
                            item_full_title=:item_full_title,
                            description=:description,
                            item_group_id=:item_group_id,
                            item_family_id=:item_family_id,
                            item_subfamily_id=:item_subfamily_id,
                            item_category_id=:item_category_id,
                            item_manufacturer=:item_manufacturer,
                            active=:active,
                            market_place_item=:market_place_item,
                            store_item=:store_item,
                            comment1=:comment1,
                            comment2=:comment2,
                            marketplace_price_value=:marketplace_price_value,
                            store_price_value=:store_price_value,
                            item_code=:item_code,
                            alt_item_code=:alt_item_code,
                            last_update=now(),
                            last_user=:last_user,
                            company_id=:company_id,
                            is_deleted=:is_deleted,
                            Salaable=:Salaable,
                            mobile_item=:mobile_item,
                            tab_1_name=:tab_1_name,
                            tab_2_name=:tab_2_name,
                            tab_1_details=:tab_1_details,
                            tab_2_details=:tab_2_details,
                            minimum_stock=:minimum_stock,
                            vat_code=:vat_code,
                            out_of_stock=:out_of_stock,
                            visible=:visible,
                            barcode =:barcode,
                            relateditems =:relateditems
                         WHERE id=:id
                            RETURNING *;"; }
        }

        /// <summary>
        /// Deletes the master row outright, unlike DeleteItemByID below, which only flags rows as
        /// deleted.
        /// </summary>
        public override string deleteSql
        {
            get { return "DELETE FROM marketplace_item_master WHERE id=:id;"; }
        }

        /// <summary>
        /// Counts against marketplace_item_master rather than the view used by selectSql, so a
        /// {where} clause must only name columns that exist in the master table.
        /// </summary>
        public override string countSql
        {
            get { return @"SELECT count(id) FROM marketplace_item_master {where};"; }
        }

       
        #endregion

        /// <summary>
        /// Returns the raw master row only when both id and company match; otherwise FirstOrDefault
        /// gives null.
        /// </summary>
        public MarketPlaceItemDetail GetMarketPlaceItemDetail(int product_id, int companyID)
        {
            string strQuery = string.Format(@"SELECT * FROM marketplace_item_master WHERE id = {0} AND company_id = {1};", product_id, companyID);

            return QueryContext<MarketPlaceItemDetail>(strQuery).FirstOrDefault();

        }

        /// <summary>
        /// Same lookup as GetMarketPlaceItemDetail, but it reads marketplace_new_item_view, so the
        /// result carries whatever extra columns that view adds.
        /// </summary>
        public MarketPlaceItemDetail GetMarketPlaceItemDetailView(int product_id, int companyID)
        {
            string strQuery = string.Format(@"SELECT * FROM marketplace_new_item_view WHERE id = {0} AND company_id = {1};", product_id, companyID);

            return QueryContext<MarketPlaceItemDetail>(strQuery).FirstOrDefault();

        }

        /// <summary>
        /// Returns the descriptions of the categories linked to an item through
        /// marketplace_item_multiple_category. A zero company or product id skips the query and
        /// gives an empty list.
        /// </summary>
        public List<string> GetExistingProductCategoryTitleByView(int company_id, int product_id)
        {
            List<string> productCategoryIDList = new List<string>();

            string strQuery = string.Empty;

            if (company_id != 0 && product_id != 0)
            {
                // The LEFT JOIN keeps a link row even when its category is missing, which can put
                // a null description in the list.
                strQuery = string.Format(@"SELECT category.description FROM marketplace_item_multiple_category mcid LEFT JOIN marketplace_category category ON category.id = mcid.item_category_id WHERE mcid.company_id = {0} AND item_id = {1}", company_id, product_id);

                productCategoryIDList = QueryContext<string>(strQuery).ToList();
            }

            return productCategoryIDList;
        }

        /// <summary>
        /// Returns the linked category ids, not titles. As with the view variant, a zero in either
        /// argument gives an empty list without touching the database.
        /// </summary>
        public List<int> GetExistingProductCategoryTitle(int company_id, int product_id)
        {
            List<int> productCategoryIDList = new List<int>();

            string strQuery = string.Empty;

            if (company_id != 0 && product_id != 0)
            {
                strQuery = string.Format(@"SELECT item_category_id FROM marketplace_item_multiple_category WHERE company_id = {0} AND item_id = {1}", company_id, product_id);

                productCategoryIDList = QueryContext<int>(strQuery).ToList();
            }

            return productCategoryIDList;
        }

        /// <summary>
        /// An id of 0 means a new item. Both paths force company_id to the caller's company and
        /// record personID as the last user before handing the entity to the base Insert or Update.
        /// The result is converted back to the detail type.
        /// </summary>
        public MarketPlaceItemDetail UpsertMarketPlaceItem(MarketPlaceItemDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            MarketPlaceItem result = new MarketPlaceItem();
            if (data.id == 0)
            {
                // The maximum serial number is taken over the whole table, not per company, so new
                // items share one running sequence across companies.
                string strQuery = string.Format(@"select max(serialno) as serialno from marketplace_item_master;");
                MarketPlaceItemDetail lastrow = QueryContext<MarketPlaceItemDetail>(strQuery).FirstOrDefault();

                //insert
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                // Numbers a new item one past the current maximum, for example 41 becomes 42; when
                // the query yields no row the counter starts at 1.
                data.serialno = lastrow == null ? 1 : lastrow.serialno + 1;
                // Copies the detail into the entity type used by the base CRUD methods.
                result = new MarketPlaceItem(data);
                result = Insert(result);
            }
            else
            {
                data.company_id = companyID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new MarketPlaceItem(data);
                result = Update(result);
            }
            return new MarketPlaceItemDetail(result);
        }

        /// <summary>
        /// Soft delete: it flags the item's attachments and then the item itself. An id of 0 runs
        /// nothing. The given id is returned either way, so the return value does not show whether
        /// any row changed.
        /// </summary>
        public int DeleteItemByID(int id)
        {
            string strQuery = string.Empty;
            string strMarketPlaceQuery = string.Empty;
            if (id != 0)
            {

                strMarketPlaceQuery = string.Format(@"UPDATE marketplace_item_attachment SET is_deleted=true WHERE market_place_item_master_id = {0};", id);

                strQuery = string.Format(@"UPDATE marketplace_item_master SET is_deleted=true WHERE id = {0};", id);

                ExecuteQuery(strMarketPlaceQuery);

                ExecuteQuery(strQuery);

            }
            return id;
        }

        /// <summary>
        /// Builds a dropdown of leaf categories, meaning those that no other loaded category names
        /// as parent, each labelled with its full path from the root.
        /// </summary>
        public List<Generic_DropdownList> GetItemCategoriesLastChild(int companyID)
        {
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();
            List<ItemCategoryTreeView> itemCategories;

            // The attachment join matches attachment.market_place_item_master_id against the
            // category id. category_count is filled by a subquery per row, and product_count is
            // always 0 here.
            string strQuery = string.Format(@" SELECT ac.id, ac.description, ac.order, ac.active, ac.create_date, ac.last_update, ac.create_user, ac.last_user, 
                                            ac.is_deleted, ac.company_id, ac.parent_id, ca.file_data AS image, (SELECT count(marketplace_category.id) AS count 
                                            FROM marketplace_category WHERE marketplace_category.parent_id = ac.id) AS category_count, 0 AS product_count 
                                            FROM marketplace_category ac LEFT JOIN marketplace_item_attachment ca ON ac.id = ca.market_place_item_master_id 
                                            WHERE ac.company_id={0} AND ac.is_deleted=false
                                            GROUP BY ac.id, ca.file_data ;", companyID);
            itemCategories = QueryContext<ItemCategoryTreeView>(strQuery).ToList();


            List<int> productCategoryIDList = new List<int>();
            if (itemCategories != null && itemCategories.Count > 0)
            {
                // Finds a leaf by scanning the whole list for children of each category, so the
                // cost grows with the square of the category count.
                foreach (ItemCategoryTreeView cat in itemCategories)
                {
                    List<ItemCategoryTreeView> children = itemCategories.Where(x => x.parent_id == cat.id).ToList();
                    if (children == null || children.Count == 0)
                    {
                        productCategoryIDList.Add(cat.id);
                    }
                }
            }


            if (productCategoryIDList != null && productCategoryIDList.Count > 0)
            {
                foreach (int catId in productCategoryIDList)
                {

                    // Looks up the leaf again by id to build its label, for example C under B
                    // under A gives "A > B > C".
                    ItemCategoryTreeView current = itemCategories.Where(x => x.id == catId).FirstOrDefault();
                    Generic_DropdownList productCategory = new Generic_DropdownList()
                    {
                        value = catId,
                        text = getParentBreadCrum(current.description, current, itemCategories)
                    };

                    result.Add(productCategory);

                }
            }

            return result;
        }
        /// <summary>
        /// Lists every item of the company as id/title pairs. There is no is_deleted filter, so
        /// flagged items are included.
        /// </summary>
        public List<Generic_DropdownList> GetRelateditemsList(int companyID)
        {
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();

            string strQuery = string.Empty;

            strQuery = string.Format(@"SELECT * FROM marketplace_item_master WHERE  company_id = {0};", companyID);

            List<MarketPlaceItemDetail> listRelatedItem = QueryContext <MarketPlaceItemDetail>(strQuery).ToList();
            foreach (MarketPlaceItemDetail data in listRelatedItem)
            {
                Generic_DropdownList details = new Generic_DropdownList()
                {
                    value = data.id,
                    text = data.title
                };
                result.Add(details);
            }
            return result;
        }

        /// <summary>
        /// Returns all of the company's categories in depth-first order: roots sorted by "order",
        /// each followed by its descendants, also sorted by "order". Root entries show the bare
        /// description and descendants show the full path.
        /// </summary>
        public List<Generic_DropdownList> GetItemCategoriesLastChildByHomepage(int companyID)
        {
            int parentID = 0;
            int statusID = 0;
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();
            List<ItemCategoryTreeView> AllProductCategories;

            string strQuery = string.Empty;

            if (statusID != 0)
            {
                // "order" is double-quoted because ORDER is an SQL keyword and cannot stand as a
                // bare column name.
                strQuery = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM marketplace_category WHERE company_id={0} AND is_deleted=false AND status = {1}", companyID, (int)MarketPlaceProductCategoryStatus.Published);
            }
            else
            {
                strQuery = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id
							FROM marketplace_category WHERE company_id={0} AND is_deleted=false", companyID);
            }

            AllProductCategories = QueryContext<ItemCategoryTreeView>(strQuery).ToList();

            // Roots are categories with parent_id 0. For example, roots A (order 2) and B (order
            // 1), where B has child C, produce B, "B > C", A.
            List<ItemCategoryTreeView> productCategoryIDList = AllProductCategories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if (productCategoryIDList != null && productCategoryIDList.Count > 0)
            {
                foreach (ItemCategoryTreeView data in productCategoryIDList)
                {
                    // parentID is 0, so this comparison and the exclusion passed below drop only a
                    // category whose own id is 0.
                    if (data.id != parentID)
                    {
                        result.Add(new Generic_DropdownList()
                        {
                            value = data.id,
                            text = data.description
                        });

                        getChildrenBreadcrumb(result, AllProductCategories, data.id, parentID);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Appends the children of parentId to result, sorted by order, and recurses into each
        /// child so that a subtree follows its parent. A child whose id equals
        /// excludeProductCategoryId is skipped together with all of its descendants. The same list
        /// is filled in place and also returned.
        /// </summary>
        private List<Generic_DropdownList> getChildrenBreadcrumb(List<Generic_DropdownList> result, List<ItemCategoryTreeView> allProductCategories, int parentId, int excludeProductCategoryId)
        {
            List<ItemCategoryTreeView> children = allProductCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (ItemCategoryTreeView child in children)
                {
                    //exclude object and it's children from the result
                    if (child.id != excludeProductCategoryId)
                    {
                        result.Add(new Generic_DropdownList()
                        {
                            value = child.id,
                            text = getChildBreadcrumbDescription(child.description, child, allProductCategories)
                        });
                        getChildrenBreadcrumb(result, allProductCategories, child.id, excludeProductCategoryId);
                    } // if (child.id != excludeProductCategoryId)
                }
            }

            return result;
        }
        /// <summary>
        /// Prefixes the description with each ancestor's description, joined by " &gt; ", by
        /// recursing up parent_id. It stops at a parent_id of 0 or at a parent missing from the
        /// list. The parent links must not form a cycle, or the recursion would not end.
        /// </summary>
        private string getChildBreadcrumbDescription(string description, ItemCategoryTreeView child, List<ItemCategoryTreeView> allProductCategories)
        {
            if (child.parent_id != 0)
            {
                ItemCategoryTreeView parent = allProductCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parent != null)
                {
                    description = getChildBreadcrumbDescription(parent.description, parent, allProductCategories) + " > " + description;
                }
            }
            return description;
        }

        /// <summary>
        /// Same path-building walk as getChildBreadcrumbDescription, used by
        /// GetItemCategoriesLastChild. It stops at parent_id 0 or at an unknown parent.
        /// </summary>
        private string getParentBreadCrum(string description, ItemCategoryTreeView child, List<ItemCategoryTreeView> allCategories)
        {
            if (child.parent_id != 0)
            {
                ItemCategoryTreeView parent = allCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parent != null)
                {
                    description = getParentBreadCrum(parent.description, parent, allCategories) + " > " + description;
                }
            }
            return description;
        }
        /// <summary>
        /// Stores a display order in the serialno column, overwriting the number assigned on
        /// insert. An id of 0 does nothing.
        /// </summary>
        public void UpdateOrder(int id, int order)
        {
            string strQuery = string.Empty;
            if (id != 0)
            {
                strQuery = string.Format(@"UPDATE marketplace_item_master SET serialno = {0} WHERE id = {1};", order, id);
                ExecuteQuery(strQuery);
            }
        }

        /// <summary>
        /// Returns every non-deleted item of all companies in the requested order. The sortby and
        /// order arguments are not used to build the list variable, which stays empty.
        /// </summary>
        public List<MarketPlaceItemDetail> GetAll(string sortby, string order)
        {
            List<MarketPlaceItemDetail> list = new List<MarketPlaceItemDetail>();
            // Doubling any double quote keeps the value inside the quoted identifier below. A
            // quoted identifier is matched case-sensitively, so sortby must spell the column
            // exactly as stored.
            string sortColumn = (sortby ?? "").Replace("\"", "\"\"");
            // Only "desc", ignoring case and surrounding spaces, selects descending; " DESC "
            // gives desc, and null or anything else gives asc.
            string sortDirection = order != null && order.Trim().Equals("desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
            string strQuery = string.Format(@"select * from marketplace_item_master WHERE is_deleted=false ORDER BY ""{0}"" {1};", sortColumn, sortDirection);

            return QueryContext<MarketPlaceItemDetail>(strQuery).ToList();
        }

        /// <summary>
        /// Finds a non-deleted item of the company by exact barcode. An empty barcode skips the
        /// query and returns a blank detail object, no match returns null, and any exception is
        /// logged and returns null.
        /// </summary>
        public MarketPlaceItemDetail GetItemByBarcode(string barcode, int CompanyID)
        {
            try
            {
                String str_Query = "";
                MarketPlaceItemDetail item = new MarketPlaceItemDetail();
                if (barcode != "")
                {
                    // Single quotes in the barcode are doubled so the value stays inside the SQL
                    // string literal, and a null barcode becomes an empty literal.
                    str_Query = "SELECT * FROM marketplace_item_master mim WHERE mim.is_deleted = false AND " +
                                            " mim.barcode = '" + (barcode ?? "").Replace("'", "''") + "' AND company_id = " + CompanyID ?? "";

                    item = QueryContext<MarketPlaceItemDetail>(str_Query).FirstOrDefault();
                }
                return item;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:RedemptionItemRewardPointRepsitory:GetItemByBarcode", "ID: " + barcode);
                return null;
            }

        }

        /// <summary>
        /// Builds dropdown entries for the company's non-deleted items with the label "full title
        /// (title)". For example, full title "Red Mug" and title "MUG01" give "Red Mug (MUG01)".
        /// </summary>
        public List<Generic_DropdownList> GetItemList(int company_id)
        {
            List<Generic_DropdownList> items = new List<Generic_DropdownList>();

            string strQuery = string.Format(@"SELECT id,title,item_full_title FROM marketplace_item_master WHERE company_id = {0} and is_deleted = false;", company_id);

            List<MarketPlaceItemDetail> listAllItems = QueryContext<MarketPlaceItemDetail>(strQuery).ToList();
            foreach (MarketPlaceItemDetail item in listAllItems)
            {
                items.Add(new Generic_DropdownList()
                {
                    value = item.id,
                    text = item.item_full_title + " (" + item.title + ")"
                });
            }

            return items;
        }

        /// <summary>
        /// Searches non-deleted rows of marketplace_new_item_view across all companies. The
        /// argument is used as search text, matched case-insensitively as a substring of title,
        /// full title, item code and four group/category/family names. Results are sorted by id.
        /// </summary>
        public List<MarketPlaceItemDetail> GetitemByPricelistmodule( string username)
        {
            string strQuery = string.Empty;
            List<MarketPlaceItemDetail> items = new List<MarketPlaceItemDetail>();
            // Single quotes are doubled so the text stays inside the LIKE literals. % and _ in the
            // text still act as LIKE wildcards.
            string searchText = (username ?? "").Replace("'", "''");
            strQuery = strQuery = string.Format(@"select id,title,item_full_title from marketplace_new_item_view where is_deleted = false and (lower(title)like lower('%{0}%') or lower(item_full_title)like lower('%{0}%') or lower(item_code)like lower('%{0}%') or lower(item_group_name)like lower('%{0}%') or lower(item_category_name)like lower('%{0}%') or lower(item_family_name)like lower('%{0}%') or lower(item_subfamily_name)like lower('%{0}%')) order by id asc;",searchText);
                   
            List<MarketPlaceItemDetail> listAllItems = QueryContext<MarketPlaceItemDetail>(strQuery).ToList();
            
            foreach (MarketPlaceItemDetail item in listAllItems)
            {
                // Only id and a combined "full title (title)" label are carried into the result
                // objects; other fields keep their defaults.
                items.Add(new MarketPlaceItemDetail()
                {
                    id = item.id,
                    title = item.item_full_title+" ("+ item.title + ")"
                });
            }

            return items;
        }

        /// <summary>
        /// Three cases: published-only with a positive category reads the multi-category link
        /// table, published-only with category 0 returns all company items, and anything else,
        /// including a negative category, filters on the item's single item_category_id column.
        /// None of the branches filters on is_deleted.
        /// </summary>
        public List<Generic_DropdownList> GetmarketplaceitemByCategoryId(int company_id, int category_id, bool isPublishedOnly)
        {
            List<Generic_DropdownList> items = new List<Generic_DropdownList>();

            var strQuery = "";
            if (isPublishedOnly && category_id > 0)
            {
                strQuery = string.Format(@"SELECT mim.id,mim.title FROM marketplace_item_multiple_category c LEFT JOIN marketplace_item_master mim ON mim.id = c.item_id WHERE c.company_id = {0} AND c.item_category_id = {1};", company_id, category_id);
            }
            else if (isPublishedOnly && category_id == 0)
            {
                strQuery = string.Format(@"SELECT id,title FROM marketplace_item_master WHERE company_id = {0} ;", company_id);
            }
            else
            {
               strQuery = string.Format(@"SELECT id,title FROM marketplace_item_master WHERE company_id = {0} AND item_category_id = {1};", company_id, category_id);
            }
            

            List<MarketPlaceItemDetail> listAllItems = QueryContext<MarketPlaceItemDetail>(strQuery).ToList();
            foreach (MarketPlaceItemDetail item in listAllItems)
            {
                items.Add(new Generic_DropdownList()
                {
                    value = item.id,
                    text = item.title
                });
            }

            return items;
        }

        /// <summary>
        /// Counts non-deleted link rows for the category across all companies. This counts links,
        /// not distinct items.
        /// </summary>
        public int GetProductCountByCategoryId(int category_id)
        {
            string strQuery = string.Format(@"select count(*) from marketplace_item_multiple_category where item_category_id = {0} and is_deleted = false;", category_id);

            return QueryContext<int>(strQuery).FirstOrDefault();
        }

        /// <summary>
        /// Builds the category listing for a storefront: visible, active, non-deleted items in the
        /// category, each with a list image. Attachments are fetched once for the whole company and
        /// matched in memory, rather than queried per item.
        /// </summary>
        public List<MarketPlaceItem> GetMarketplaceItem(int CompanyID, int CategoryID)
        {
            // Titles longer than 50 characters are cut to their first 50 followed by "...", so a
            // 60-character full title becomes 53 characters. DISTINCT collapses duplicate rows
            // from the join.
            string strQuery = string.Format(@"select distinct marketplace_item_master.id, case when LENGTH(item_full_title) > 50 then left(item_full_title,50) || '...' else item_full_title end as title, store_price_value 
                                            from marketplace_item_master inner join marketplace_item_multiple_category on 
                                            marketplace_item_multiple_category.item_id =  marketplace_item_master.id where
                                            marketplace_item_master.is_deleted = false and marketplace_item_multiple_category.item_category_id = {1} 
                                            and marketplace_item_master.company_id = {0} 
                                            and visible = true and active = true order by id asc;", CompanyID, CategoryID);

            List<MarketPlaceItem> items = QueryContext<MarketPlaceItem>(strQuery).ToList();

            strQuery = string.Format(@"select market_place_item_master_id, file_data from marketplace_item_attachment where company_id = {0} and flag = {1} and is_deleted = false;", CompanyID, Convert.ToInt32(ItemImageType.MarketPlaceList));

            List<MarketPlaceItemAttachment> itemAttachments = QueryContext<MarketPlaceItemAttachment>(strQuery).ToList();

            List<MarketPlaceItem> itemlist = new List<MarketPlaceItem>();

            if (items != null)
            {
                foreach (var data in items)
                {
                    // Takes the first list-flagged attachment of the item, if there is one. The
                    // copy keeps only file_data.
                    MarketPlaceItemAttachment attachment = itemAttachments.Where(x => x.market_place_item_master_id == data.id).Select(s => new MarketPlaceItemAttachment()
                    {
                        file_data = s.file_data != null ? s.file_data : null
                    }).FirstOrDefault();

                    itemlist.Add(new MarketPlaceItem()
                    {
                        id = data.id,
                        title = data.title,
                        store_price_value = data.store_price_value,
                        image = (attachment != null && attachment.file_data != null) ? "data:image/png;base64," + System.Convert.ToBase64String(attachment.file_data) : "",
                    });
                }
            }

            return itemlist;
        }

        /// <summary>
        /// Builds the detail view of one item. It combines the master row, its detail-flagged
        /// image, the name of the given category, which need not be linked to the item, and the
        /// price-list row active at the current database time. The result is a list holding at most
        /// one entry.
        /// </summary>
        public List<MarketPlaceItem> GetMarketplaceItemDetailIdWise(int CompanyID, int ItemID, int categoryId)
        {
            string strQuery = string.Format(@"select distinct id, title, description, store_price_value, marketplace_price_value, item_manufacturer, item_code, 
                                           comment1, comment2, tab_1_name, tab_2_name, tab_1_details, tab_2_details, item_full_title, salaable
                                           from marketplace_item_master
                                           where is_deleted = false and id = {1} and company_id = {0} order by id asc;", CompanyID, ItemID);

            List<MarketPlaceItem> items = QueryContext<MarketPlaceItem>(strQuery).ToList();

            strQuery = string.Format(@"select market_place_item_master_id, file_data from marketplace_item_attachment where company_id = {0} and 
                                                flag = {2} and market_place_item_master_id = {1} and is_deleted = false;", CompanyID, ItemID, Convert.ToInt32(ItemImageType.MarketPlaceDetail));

            List<MarketPlaceItemAttachment> itemAttachments = QueryContext<MarketPlaceItemAttachment>(strQuery).ToList();

            strQuery = string.Format(@"select description as name from marketplace_category where id = {0};", categoryId);

            string category_name = QueryContext<string>(strQuery).FirstOrDefault();


            // A price row applies when the current time lies between date_from and date_to. Only
            // the first matching row is used.
            strQuery = string.Format(@"select initial_price, price_list_value from mywallet_pricelists_detail where item_id = {0} and 
                                           now() between date_from and date_to and company_id = {1} and 
                                           is_deleted = false and isactive = true;", ItemID, CompanyID);

            MarketPlaceItem itrem = QueryContext<MarketPlaceItem>(strQuery).FirstOrDefault();

            List<MarketPlaceItem> itemlist = new List<MarketPlaceItem>();

            if (items != null)
            {
                foreach (var data in items)
                {
                    MarketPlaceItemAttachment attachment = itemAttachments.Where(x => x.market_place_item_master_id == data.id).Select(s => new MarketPlaceItemAttachment()
                    {
                        file_data = s.file_data != null ? s.file_data : null
                    }).FirstOrDefault();

                    itemlist.Add(new MarketPlaceItem()
                    {
                        id = data.id,
                        title = data.title,
                        description = data.description,
                        initial_price = itrem != null ? itrem.initial_price : 0,
                        image = (attachment != null && attachment.file_data != null) ? "data:image/png;base64," + System.Convert.ToBase64String(attachment.file_data) : "",
                        item_manufacturer = data.item_manufacturer,
                        item_code = data.item_code,
                        comment1 = data.comment1,
                        comment2 = data.comment2,
                        price_list_value = itrem != null ? itrem.price_list_value : data.marketplace_price_value,
                        category_name = category_name,
                        tab_1_name = data.tab_1_name != "" ? data.tab_1_name : "Tab 1",
                        tab_1_details = data.tab_1_details,
                        tab_2_name = data.tab_2_name != "" ? data.tab_2_name : "Tab 2",
                        tab_2_details = data.tab_2_details,
                        item_full_title = data.item_full_title,
                        Salaable = data.Salaable 

                    });
                }
            }

            return itemlist;
        }

        /// <summary>
        /// Lists non-deleted items linked to a category, newest update first. For each item it runs
        /// GetItemprice and, when loadImage is true, GetItemImages with flag 30, so each item costs
        /// two or three more queries.
        /// </summary>
        public List<ItemDTO> GetItemByCategory(int company_id, int category_id, bool loadImage)
        {
            string strQuery = string.Format(@"SELECT ma.id, ma. title,ma.item_full_title FROM marketplace_item_master ma LEFT JOIN marketplace_item_multiple_category mpmc ON mpmc.Item_id = ma.id WHERE ma.company_id = {0} AND mpmc.item_category_id = {1} AND ma.is_deleted = false  order by ma.last_update desc;", company_id, category_id);
            List<ItemView> items = QueryContext<ItemView>(strQuery).ToList();

            List<ItemDTO> itemDTO = new List<ItemDTO>();
            List<MarketPlaceItemAttachment> ItemDetailAttachmentList = new List<MarketPlaceItemAttachment>();
            foreach (ItemView item in items)
            {
                itemDetailDTO initialPriceandPriceList = GetItemprice(item.id, company_id);

                itemDTO.Add(new ItemDTO()
                {
                    id = item.id,
                    product_category_id = item.product_category_id,
                    total_favorites = Convert.ToInt32(item.total_favorites) + Convert.ToInt32(item.min_favorite),
                    title = item.title,
                    item_full_title = item.item_full_title,
                    image = loadImage ? GetItemImages(item.id, company_id, 30) : "",
                    initial_price = initialPriceandPriceList != null ? initialPriceandPriceList.initial_price : 0,
                    reward_value = initialPriceandPriceList != null ? initialPriceandPriceList.reward_value : 0,
                    price_list_value = initialPriceandPriceList != null ? initialPriceandPriceList.price_list_value : item.marketplace_price_value
                });
            }

            return itemDTO;
        }
        /// <summary>
        /// Returns the first attachment row for the item, company and flag value as a base64 PNG
        /// data URI, or an empty string when there is none. Without an ORDER BY, "first" is simply
        /// the first row the database returns. Callers here pass 30 or 40 as the flag.
        /// </summary>
        public string GetItemImages(int product_id, int company_id, int listOrDetail)
        {
            string strQuery = string.Format(@"SELECT * FROM marketplace_item_attachment WHERE market_place_item_master_id = {0} AND company_id = {1} AND is_deleted = false AND file_data IS NOT NULL AND flag = {2};", product_id, company_id, listOrDetail);
            List<MarketPlaceItemAttachment> itemDetailAttachmentList = QueryContext<MarketPlaceItemAttachment>(strQuery).ToList();
            string firstImage = "";
            if (itemDetailAttachmentList != null && itemDetailAttachmentList.Count > 0)
            {
                MarketPlaceItemAttachment image = itemDetailAttachmentList[0];
                firstImage = image.file_data != null ? "data:image/png;base64," + System.Convert.ToBase64String(image.file_data) : "";
            }
            return firstImage;
        }

        /// <summary>
        /// Assembles a full item detail: the review count and average rating, the master row, the
        /// image with flag 40, and the price and reward title from the active price-list row.
        /// comment_reward_point and comment_reward_title are fixed values, not read from the
        /// database.
        /// </summary>
        public itemDetailDTO GetItemDetail(int item_id, int companyID)
        {
            DateTime Present_date = DateTime.Now;
            Present_date.ToString("yyyy/MM/d");
            // Today's date as text is compared inclusively against date_from and date_to below, so
            // a price row applies on both its first and last day.
            string pr_date = Present_date.ToString("yyyy/MM/d");

            
            itemReviewCountDTO reviewcount = new itemReviewCountDTO();
            string strQuery = string.Empty;

            strQuery = string.Format(@"SELECT count(id),AVG(rating) FROM marketplace_item_reviews WHERE is_deleted = false AND item_id = {0};", item_id);

            itemReviewCountDTO count = QueryContext<itemReviewCountDTO>(strQuery).FirstOrDefault();

            reviewcount.Count = count.Count;
            reviewcount.AVG = count.AVG;

            strQuery = string.Format(@"SELECT * FROM marketplace_item_master WHERE id = {0} AND company_id = {1};", item_id, companyID);

            itemDetailDTO item = QueryContext<itemDetailDTO>(strQuery).FirstOrDefault();

            // Joins the reward type header to take its title. A price row without a matching
            // reward type is left out by the inner join and so falls back to the defaults.
            strQuery = string.Format(@"select c.initial_price, c.price_list_value,c.reward_value,mrth.title from mywallet_pricelists_detail c INNER JOIN mywallet_reward_type_header mrth ON mrth.id = c.Reward_type_id where c.item_id = {0} and c.date_from <= '" + pr_date + "' and c.date_to >= '" + pr_date + "' and c.company_id = {1} and  c.is_deleted = false and c.isactive = true;", item_id, companyID);

            MarketPlaceItem itrem = QueryContext<MarketPlaceItem>(strQuery).FirstOrDefault();

            item.image = GetItemImages(item.id, companyID, 40);
            item.initial_price = itrem != null ? itrem.initial_price : 0;
            item.reward_value = itrem != null ? itrem.reward_value : 0;
            // Without an active price row, initial_price and reward_value become 0,
            // price_list_value falls back to the item's marketplace_price_value, and Reward_title
            // becomes empty.
            item.price_list_value = itrem != null ? itrem.price_list_value : item.marketplace_price_value;
            item.Reward_title = itrem != null ? itrem.title : "";
            item.comment_reward_point = 10;
            item.comment_reward_title = "POINTS";
            item.Review_total_Count = reviewcount.Count;
            item.Rating_avrage_count = reviewcount.AVG;

            return item;
        }

        /// <summary>
        /// Returns only pricing: the item's marketplace_price_value, plus initial_price,
        /// reward_value and price_list_value from the price-list row active today. When no row is
        /// active it uses the same fallbacks as GetItemDetail.
        /// </summary>
        public itemDetailDTO GetItemprice(int item_id, int companyID)
        {
            itemDetailDTO item = new itemDetailDTO();
            DateTime Present_date = DateTime.Now;
            Present_date.ToString("yyyy/MM/d");
            string pr_date = Present_date.ToString("yyyy/MM/d");
            // The item's own price is read first so that it can serve as the fallback for
            // price_list_value.
            string strQuery = string.Format(@"SELECT marketplace_price_value FROM marketplace_item_master WHERE id = {0} AND company_id = {1};", item_id, companyID);
            item = QueryContext<itemDetailDTO>(strQuery).FirstOrDefault();
            strQuery = string.Format(@"select c.initial_price, c.price_list_value,c.reward_value,mrth.title from mywallet_pricelists_detail c INNER JOIN mywallet_reward_type_header mrth ON mrth.id = c.Reward_type_id where c.item_id = {0} and c.date_from <= '" + pr_date + "' and c.date_to >= '" + pr_date + "' and c.company_id = {1} and  c.is_deleted = false and c.isactive = true;", item_id, companyID);
            MarketPlaceItem itrem = QueryContext<MarketPlaceItem>(strQuery).FirstOrDefault();
            item.initial_price = itrem != null ? itrem.initial_price : 0;
            item.reward_value = itrem != null ? itrem.reward_value : 0;
            item.price_list_value = itrem != null ? itrem.price_list_value : item.marketplace_price_value;
            return item;
        }

    }
}
