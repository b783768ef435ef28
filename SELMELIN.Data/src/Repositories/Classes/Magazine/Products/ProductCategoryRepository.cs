/*
 * Reads and writes product categories in the mag_product_category table and its view, and shapes
 * them into dropdown lists, an editor tree and public DTOs. Most read methods load every
 * non-deleted category of one company in one query. They then build the hierarchy in memory by
 * matching parent_id, where parent_id 0 marks a root. The SQL strings overridden at the top back
 * the base repository's Insert and Update, which the upsert and scheduling methods call. Two
 * helper repositories built in the constructors supply products per category and widget settings
 * for the DTO builders.
 */
using SynoTo.Data.Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Data;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Magazine.Products;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Products
{
    /// <summary>
    /// Repository for ProductCategory rows; the keyColumn given to the constructors is passed to
    /// the base repository.
    /// </summary>
    public class ProductCategoryRepository : DapperRepository<ProductCategory>
    {
        /// <summary>
        /// Read only by getTopLevelCategories and getSubCategory, to fill each node's products
        /// list.
        /// </summary>
        private ProductRepository productRepo { get; set; }
        /// <summary>
        /// Read only by getWidgetDetail and getWidgetId, which ask it for a specific widget setting
        /// or for the company's Product page default.
        /// </summary>
        private WidgetSettingRepository widgetSettingRepo { get; set; }
        /// <summary>
        /// Builds both helpers from the same connection string and provider. It always keys them on
        /// "id", whatever keyColumn this repository receives.
        /// </summary>
        public ProductCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            productRepo = new ProductRepository(connstr, providerName, "id");
            widgetSettingRepo = new WidgetSettingRepository(connstr, providerName, "id");
        }
        /// <summary>
        /// Shares the given context with both helpers and passes this repository's own keyColumn to
        /// them, unlike the other constructor, which fixes "id".
        /// </summary>
        public ProductCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            productRepo = new ProductRepository(ctx, keyColumn);
            widgetSettingRepo = new WidgetSettingRepository(ctx, keyColumn);
        }
        /// <summary>
        /// {where} and {orderby} stay as literal tokens in this text. The select reads no status or
        /// scheduling columns, although insertSql and updateSql write them.
        /// </summary>
        public override string selectSql => @"SELECT	id,description,""order"",active,create_date,create_user,last_update,last_user,company_id,parent_id,is_deleted,widget_id
                        FROM mag_product_category {where} {orderby};";

        public override string countSql => "SELECT count(id) FROM mag_product_category {where};";

        /// <summary>
        /// Colon-prefixed names are bind parameters taken from the ProductCategory being saved.
        /// "order" is quoted because ORDER is an SQL keyword. RETURNING * hands back the stored
        /// row, including its generated id.
        /// </summary>
        public override string insertSql => @"INSERT INTO mag_product_category(description,""order"",parent_id,create_date,create_user,last_update,last_user,company_id,is_deleted,active,status,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id,widget_id)
						VALUES (:description,:order,:parent_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:active,:status,:is_auto_publish,:auto_publish_date,:is_auto_archive,:auto_archive_date,:rendering_layout_template_id,:widget_id)
                        RETURNING *;";

        /// <summary>
        /// create_date, create_user and company_id are not in the SET list, so the creator and
        /// owning company set at insert never change through this statement.
        /// </summary>
        public override string updateSql => @"UPDATE mag_product_category
                            SET description=:description,
                                ""order""=:order,
                                parent_id=:parent_id,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted,
                                active=:active,
                                status=:status,
                                is_auto_publish=:is_auto_publish,
                                auto_publish_date=:auto_publish_date,
                                is_auto_archive=:is_auto_archive,
                                auto_archive_date=:auto_archive_date,
                                rendering_layout_template_id=:rendering_layout_template_id,
                                widget_id=:widget_id
                         WHERE id=:id
                            RETURNING *;";

        /// <summary>
        /// Removes the row outright, whereas the read queries in this class only hide rows whose
        /// is_deleted flag the update statement can set.
        /// </summary>
        public override string deleteSql => "DELETE FROM mag_product_category WHERE id=:id;";



        /// <summary>
        /// Get Product Categories for Breadcrumb Dropdown
        /// </summary>
        public List<SELMELIN.POCOs.Generic_DropdownList> GetProductCategoriesBreadcrumb(int companyID, int excludeProductCategoryId, bool isPublishedOnly)
        {
            // Filled depth-first: each category is followed by its whole subtree before its next
            // sibling.
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();

            List<ProductCategoryTreeView> productCategoriesTreeView;
            string sql = "";

            // The published-only variant adds a status filter using the integer value of
            // ProductCategoryStatus.Published.
            if (isPublishedOnly)
            {
                sql = String.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mag_product_category_view WHERE company_id={0} AND is_deleted=false AND status = {1}", companyID, (int)ProductCategoryStatus.Published);
            }
            else
            {
                sql = String.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mag_product_category_view WHERE company_id={0} AND is_deleted=false", companyID);
            }

            // One query loads every matching category; all tree walking below works on this
            // in-memory list.
            productCategoriesTreeView = QueryContext<ProductCategoryTreeView>(sql).ToList();

            // Roots are rows with parent_id 0, sorted by their order column.
            var productCategories = productCategoriesTreeView.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if (productCategories != null && productCategories.Count > 0)
            {
                foreach (var parent in productCategories)
                {
                    // Skipping a category also drops its whole subtree, because recursion only
                    // runs for kept nodes. For example, excluding 5 also hides its children 7 and
                    // 8.
                    if (parent.id != excludeProductCategoryId)
                    {
                        // Roots show their plain description; only descendants get the full " > "
                        // path text.
                        result.Add(new Generic_DropdownList() { value = parent.id, text = parent.description });
                        getChildrenBreadcrumb(result, productCategoriesTreeView, parent.id, excludeProductCategoryId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Appends to the list it is given rather than building its own, recursing depth-first with
        /// siblings sorted by order. The returned list is that same shared list.
        /// </summary>
        private List<Generic_DropdownList> getChildrenBreadcrumb(List<Generic_DropdownList> result, List<ProductCategoryTreeView> allCategories, int parentId, int excludeProductCategoryId)
        {
            var children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var child in children)
                {
                    if (child.id != excludeProductCategoryId)
                    {
                        // Example: Shoes (id 1, root), Boots (id 2, parent 1), Winter (id 3,
                        // parent 2) yield the texts "Shoes", "Shoes > Boots", "Shoes > Boots >
                        // Winter".
                        result.Add(new Generic_DropdownList() { value = child.id, text = getChildBreadcrumbDescription(child.description, child, allCategories) });
                        getChildrenBreadcrumb(result, allCategories, child.id, excludeProductCategoryId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks up parent links and prefixes each ancestor's description. It stops at parent_id 0,
        /// or at a parent not in the loaded list, for example one filtered out by the
        /// published-only query, so the path then starts at the highest ancestor found.
        /// </summary>
        private string getChildBreadcrumbDescription(string description, ProductCategoryTreeView child, List<ProductCategoryTreeView> allProductCategories)
        {
            if (child.parent_id != 0)
            {
                var parentCategory = allProductCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parentCategory != null)
                {
                    description = getChildBreadcrumbDescription(parentCategory.description, parentCategory, allProductCategories) + " > " + description;
                }
            }

            return description;
        }











        /// <summary>
        /// Lists only leaf categories, those with no loaded child, and labels each with its full
        /// ancestor path.
        /// </summary>
        public List<Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
        {
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();

            List<ProductCategoryTreeView> productCategoriesTreeView;
            string sql = String.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
            FROM mag_product_category_view WHERE company_id={0} AND is_deleted=false", companyID);

            productCategoriesTreeView = QueryContext<ProductCategoryTreeView>(sql).ToList();

            List<int> lastProductCategoryChildrenId = new List<int>();

            if (productCategoriesTreeView != null && productCategoriesTreeView.Count > 0)
            {
                foreach (var cat in productCategoriesTreeView)
                {
                    // A category counts as a leaf when no loaded row names it as parent. Deleted
                    // rows are not loaded, so a category whose children are all deleted is listed
                    // as a leaf.
                    var children = productCategoriesTreeView.Where(x => x.parent_id == cat.id).ToList();
                    if(children == null || children.Count == 0)
                    {
                        lastProductCategoryChildrenId.Add(cat.id);
                    }
                   
                }
            }

            // Output follows the query's row order, because no sort on the order column is applied
            // here.
            if (lastProductCategoryChildrenId != null && lastProductCategoryChildrenId.Count > 0)
            {
                foreach(var catId in lastProductCategoryChildrenId)
                {
                    // Always found, since every id in the leaf list came from this same list.
                    var productCategory = productCategoriesTreeView.Where(x => x.id == catId).FirstOrDefault();

                    Generic_DropdownList prodCat = new Generic_DropdownList();
                    prodCat.value = catId;

                    // Example: leaf Winter under Boots under Shoes gets the text "Shoes > Boots >
                    // Winter".
                    prodCat.text = getParentBreadCrum(productCategory.description, productCategory, productCategoriesTreeView);


                    result.Add(prodCat);
                }
            }

            return result;
        }

        /// <summary>
        /// Same upward walk as getChildBreadcrumbDescription. It ends at parent_id 0 or at a parent
        /// missing from the list.
        /// </summary>
        private string getParentBreadCrum(string description, ProductCategoryTreeView child, List<ProductCategoryTreeView> allCategories)
        {
            if (child.parent_id != 0)
            {
                var parentCategory = allCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parentCategory != null)
                {
                    description = getParentBreadCrum(parentCategory.description, parentCategory, allCategories) + " > " + description;
                }
            }

            return description;
        }

        /// <summary>
        /// Get Product Category Tree
        /// </summary>
        public ProductCategoryTree GetProductCategoryTree(int companyID, int depth)
        {
            ProductCategoryTree result = new ProductCategoryTree();
            result.nodes = new List<ProductCategoryTreeNode>();

            // Selects the extra status, count and scheduling columns that tree nodes carry and the
            // breadcrumb queries omit.
            string categorySql = String.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image,status,status_label,category_count,product_count,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id
        FROM mag_product_category_view WHERE company_id={0} AND is_deleted=false", companyID);
            // Loads all of the company's non-deleted category–keyword links joined to the keyword
            // text in one query. They are handed out to nodes later by product_category_id.
            string keywordSql = String.Format(@"SELECT cs.product_category_id AS product_category_id, sk.id, sk.description FROM mag_product_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.is_deleted = false", companyID);

            var productCategoriesTreeView = QueryContext<ProductCategoryTreeView>(categorySql).ToList();

            var allPSK = QueryContext<ProductCategorySearchKeywordTreeNode>(keywordSql).ToList();

            // Roots are parent_id 0 sorted by order; every deeper level is built by getChildren.
            var productCategories = productCategoriesTreeView.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();
            if (productCategories != null && productCategories.Count > 0)
            {
                foreach (var cat in productCategories)
                {
                    // A non-null image becomes a data URI with a PNG prefix, and a null one
                    // becomes an empty string. folder is true when the category has loaded
                    // children, and each keyword gets its text as both label and description.
                    result.nodes.Add(new ProductCategoryTreeNode()
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        active = cat.active,
                        status = cat.status,
                        status_label = GetStatusLabel(cat.status),
                        is_auto_publish = cat.is_auto_publish,
                        auto_publish_date = cat.auto_publish_date,
                        is_auto_archive = cat.is_auto_archive,
                        auto_archive_date = cat.auto_archive_date,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        product_count = cat.product_count,
                        category_count = cat.category_count,
                        parent_id = cat.parent_id,
                        expanded = false,
                        folder = IsParent(productCategoriesTreeView, cat.id),
                        ProductCategorySearchKeywords = allPSK != null && allPSK.Count > 0 ? allPSK.Where(x => x.product_category_id == cat.id).Select(s => new ProductCategorySearchKeywordVM() { id = s.id, label = s.description, description = s.description, visible = true }).ToList() : new List<ProductCategorySearchKeywordVM>(),
                        children = getChildren(productCategoriesTreeView, allPSK, cat.id)
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Builds nodes of the same shape as the roots and recurses to full depth, so the whole
        /// tree is returned. Each level filters the entire list again for its children and
        /// keywords.
        /// </summary>
        private List<ProductCategoryTreeNode> getChildren(List<ProductCategoryTreeView> allCategories, List<ProductCategorySearchKeywordTreeNode> eligibleSearchKeywords,  int parentId)
        {
            List<ProductCategoryTreeNode> result = new List<ProductCategoryTreeNode>();
            var children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var cat in children)
                {
                    result.Add(new ProductCategoryTreeNode()
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        active = cat.active,
                        status = cat.status,
                        status_label = GetStatusLabel(cat.status),
                        is_auto_publish = cat.is_auto_publish,
                        auto_publish_date = cat.auto_publish_date,
                        is_auto_archive = cat.is_auto_archive,
                        auto_archive_date = cat.auto_archive_date,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        product_count = cat.product_count,
                        category_count = cat.category_count,
                        parent_id = cat.parent_id,
                        folder = IsParent(allCategories, cat.id),
                        expanded = false,
                        ProductCategorySearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ? eligibleSearchKeywords.Where(x => x.product_category_id == cat.id).Select(s => new ProductCategorySearchKeywordVM() { id = s.id, label = s.description, description = s.description, visible = true }).ToList() : new List<ProductCategorySearchKeywordVM>(),
                        children = getChildren(allCategories, eligibleSearchKeywords, cat.id)
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// The parameter is the category being tested; the result is true when any loaded row has
        /// it as parent_id.
        /// </summary>
        private bool IsParent(List<ProductCategoryTreeView> allCategories, int parentId)
        {
            var children = allCategories.Where(x => x.parent_id == parentId).ToList();
            if (children != null && children.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Upsert PRODUCT CATEGORY
        /// </summary>
        public ProductCategoryDetail UpsertProductCategory(ProductCategoryDetail data, int personID, int companyID)
        {
            ProductCategory productCategory = new ProductCategory();

            // An id of 0 means a new category; any other id is treated as an existing row to
            // update.
            if (data.id == 0) //INSERT
            {
                // Company and creator fields are set only on insert. The update path leaves them
                // alone, and updateSql does not write them anyway.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                // The detail object is copied into a ProductCategory for the base Insert, which
                // returns the row produced by RETURNING *.
                productCategory = new ProductCategory(data);

                productCategory = this.Insert(productCategory);
            }
            else //UPDATE
            {
                // Only the audit fields change here; every other field of data is written as sent,
                // through updateSql.
                data.last_update = DateTime.Now;
                data.last_user = personID;

                productCategory = new ProductCategory(data);
                productCategory = this.Update(productCategory);
            }

            // Converts the stored row back to the detail type the caller passed in.
            return new ProductCategoryDetail(productCategory);
        }

        /// <summary>
        /// Writes the two given order values to the two given ids as two separate statements. The
        /// method returns true without inspecting the returned rows.
        /// </summary>
        public object UpdateCategoryOrder(ProductCategoryOrder categoryOrder)
        {
            string sql1 = string.Empty;
            string sql2 = string.Empty;

            sql1 = String.Format(@"UPDATE mag_product_category SET ""order""={0} WHERE id='{1}' RETURNING *;", categoryOrder.firstProductCategoryOrder, categoryOrder.firstProductCategoryId);
            sql2 = String.Format(@"UPDATE mag_product_category SET ""order""={0} WHERE id='{1}' RETURNING *;", categoryOrder.secondProductCategoryOrder, categoryOrder.secondProductCategoryId);

            var first_detail = this.QueryContext<ProductCategoryDetail>(sql1).FirstOrDefault();
            var second_detail = this.QueryContext<ProductCategoryDetail>(sql2).FirstOrDefault();
            return true;
        }

        /// <summary>
        /// A recursive CTE starts at the category (depth 0) and climbs parent links, adding one to
        /// depth per step. Sorting by depth descending puts the root first. Example: Winter → Boots
        /// → Shoes gives "Shoes &gt; Boots &gt; Winter"; an unknown id gives an empty string.
        /// </summary>
        public string GetProductCategoryBreadcrumb(int category_id)
        {
            string result = "";
            //Get the whole parent breadcrum
            string sql = String.Format(@"with recursive tree(id, description, parent_id, depth) as (select n.id, n.description, n.parent_id, 0 from mag_product_category n where n.id = {0} union all select n.id, n.description, n.parent_id, t.depth + 1 from mag_product_category n join tree t on(n.id = t.parent_id)) select description from tree order by depth desc;", category_id);
            var categoryBreadcrumb = this.QueryContext<string>(sql).ToList();

            if (categoryBreadcrumb != null && categoryBreadcrumb.Count > 0)
            {
                result = String.Join(" > ", categoryBreadcrumb);
            }

            return result;
        }

        /// <summary>
        /// Renumbers the non-deleted siblings under parent_id, leaving out category_id, to 0, 1, 2…
        /// in their current order, within the company of category_id. Example: sibling orders 2, 5,
        /// 9 become 0, 1, 2, while category_id keeps its own value.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            string sql1 = string.Empty;
            string sql2 = string.Empty;

            sql1 = String.Format(@"SELECT * FROM mag_product_category WHERE parent_id = {0} AND id != {1} AND is_deleted = false AND company_id = (SELECT company_id FROM mag_product_category WHERE id = {1}) ORDER BY ""order"";", parent_id, category_id);

            var category_detail_list = this.QueryContext<ProductCategoryDetail>(sql1).ToList();

            if(category_detail_list != null && category_detail_list.Count > 0)
            {
                for(int i = 0; i < category_detail_list.Count; i++)
                {
                    // One UPDATE per sibling, where i is the sibling's position in the sorted
                    // list.
                    sql2 = String.Format(@"UPDATE mag_product_category SET ""order"" = {0} WHERE id = {1};", i, category_detail_list[i].id);
                    var category_detail = this.QueryContext<ProductCategoryDetail>(sql2).FirstOrDefault();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the enum member name; a number with no matching member comes back as its digits.
        /// </summary>
        private string GetStatusLabel(int status)
        {
            return ((ProductCategoryStatus)status).ToString();
        }

        /// <summary>
        /// The SQL keeps roots, their children and their grandchildren that have the given status.
        /// Only roots and their direct children reach the output, because getSubCategory returns
        /// empty subcategories.
        /// </summary>
        public ProductCategoryDTO getTopLevelCategories(int companyID, int status)
        {
            ProductCategoryDTO result = new ProductCategoryDTO();
            result.categories = new List<ProductCategoryNodeDTO>();

            string sql = String.Format(@"SELECT id, parent_id, description, ""order"", active, company_id, image, rendering_layout_template_id, widget_id
                            FROM mag_product_category_view WHERE company_id={0} AND is_deleted=false AND (parent_id = 0 OR parent_id IN(SELECT id FROM mag_product_category WHERE parent_id=0) OR parent_id IN(SELECT id FROM mag_product_category WHERE parent_id IN(SELECT id FROM mag_product_category WHERE parent_id=0))) AND status={1}", companyID, status);

            var productCategoriesTreeView = QueryContext<ProductCategoryTreeView>(sql).ToList();

            // Roots are parent_id 0 sorted by order. A child row whose root failed the status
            // filter is loaded but never reached.
            var productCategories = productCategoriesTreeView.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();
            if (productCategories != null && productCategories.Count > 0)
            {
                foreach (var prod_cat in productCategories)
                {
                    // Each root costs a product query and up to two widget-setting lookups. Root
                    // products also get total_favorites, the sum of total_favorites and
                    // min_favorite, both converted to int.
                    result.categories.Add(new ProductCategoryNodeDTO()
                    {
                        id = prod_cat.id,
                        description = prod_cat.description,
                        image = prod_cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(prod_cat.image) : "",
                        order = prod_cat.order,
                        parent_id = prod_cat.parent_id,
                        rendering_layout_template_id = prod_cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(prod_cat.rendering_layout_template_id),
                        widget_id = getWidgetId(prod_cat.widget_id, companyID),
                        products = productRepo.GetProductsByCategory(companyID, prod_cat.id).Select(
                            product => new ProductDTO()
                            {
                                id = product.id,
                                title = product.title,
                                product_category_id = product.product_category_id,
                                image = product.image,
                                total_favorites = (Convert.ToInt32(product.total_favorites) + Convert.ToInt32(product.min_favorite))
                            }).ToList(),
                        subcategories = getSubCategory(productCategoriesTreeView, prod_cat.id, companyID),
                        widgetSetting = getWidgetDetail(prod_cat.widget_id, companyID)
                    });
                }
            }

            return result;
        }


        /// <summary>
        /// Builds one level of children with their products, without widget fields, total_favorites
        /// or deeper subcategories.
        /// </summary>
        private List<ProductCategoryNodeDTO> getSubCategory(List<ProductCategoryTreeView> allCategories, int parentId, int companyId)
        {
            List<ProductCategoryNodeDTO> result = new List<ProductCategoryNodeDTO>();
            var children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var cat in children)
                {
                    result.Add(new ProductCategoryNodeDTO()
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        parent_id = cat.parent_id,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
                        products = productRepo.GetProductsByCategory(companyId, cat.id).Select(
                           product => new ProductDTO()
                           {
                               id = product.id,
                               title = product.title,
                               product_category_id = product.product_category_id,
                               image = product.image
                           }).ToList(),
                        subcategories = new List<ProductCategoryNodeDTO>()
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// 0 means no layout and gives an empty string; any other value is cast to
        /// MagRenderingLayoutTemplate and returned as its name.
        /// </summary>
        private string GetRenderingLayoutCode(int rendering_layout_id)
        {
            string result = "";

            if (rendering_layout_id != 0)
            {
                result = ((MagRenderingLayoutTemplate)rendering_layout_id).ToString();
            }

            return result;
        }


        /// <summary>
        /// A category without its own widget (widget_id 0) falls back to the company's widget
        /// setting for the Product page.
        /// </summary>
        private WidgetSettingDetail getWidgetDetail(int widget_id, int company_id)
        {
            if (widget_id != 0)
                return widgetSettingRepo.getWidgetSettingDetailById(widget_id, company_id);

            return widgetSettingRepo.getSingleWidgetSettingDetailByPage((int)Enums.WidgetPages.Product, company_id);
        }


        /// <summary>
        /// Same fallback as getWidgetDetail, but returns the id. It returns 0 when the category has
        /// no widget and the company has no Product page setting.
        /// </summary>
        private int getWidgetId(int widget_id, int company_id)
        {
            if (widget_id != 0)
                return widget_id;

            var widgetSettings = widgetSettingRepo.getSingleWidgetSettingDetailByPage((int)Enums.WidgetPages.Product, company_id);

            if (widgetSettings != null)
                return widgetSettings.id;

            return 0;
        }

        /// <summary>
        /// Returns direct children of parentId that have the given status. A child is kept only if
        /// it has a child with that same status, or a Published product linked through
        /// mag_product_multiple_category. Products and subcategories are left empty.
        /// </summary>
        public ProductCategoryDTO getCategoriesByParentId(int companyID, int status, int parentId)
        {

            ProductCategoryDTO result = new ProductCategoryDTO();
            result.categories = new List<ProductCategoryNodeDTO>();

            // Sorting is done in SQL here, so rows are used in the order returned without further
            // ordering.
            string sql = String.Format(
                @"SELECT mpcv.id, mpcv.parent_id, mpcv.description, mpcv.""order"", mpcv.active, mpcv.company_id, mpcv.image, mpcv.rendering_layout_template_id, mpcv.widget_id
                            FROM mag_product_category_view mpcv WHERE mpcv.company_id={0} AND mpcv.is_deleted=false AND mpcv.parent_id = {1} AND mpcv.status={2} 
                            AND ((SELECT COUNT(*) FROM mag_product_category_view cc WHERE cc.parent_id = mpcv.id AND cc.status = {2}) > 0
	                         OR 
	                        (SELECT COUNT(*) FROM mag_product_multiple_category mpmc JOIN mag_product mp ON mp.id = mpmc.product_id WHERE product_category_id = mpcv.id AND mp.status = {3}) > 0)
                            order by mpcv.""order""",
                companyID, parentId, status, (int)ProductStatus.Published);

            var productCategoriesTreeView = QueryContext<ProductCategoryTreeView>(sql).ToList();

            if (productCategoriesTreeView != null && productCategoriesTreeView.Count > 0)
            {
                foreach (var prod_cat in productCategoriesTreeView)
                {
                    result.categories.Add(new ProductCategoryNodeDTO()
                    {
                        id = prod_cat.id,
                        description = prod_cat.description,
                        image = prod_cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(prod_cat.image) : "",
                        order = prod_cat.order,
                        parent_id = prod_cat.parent_id,
                        rendering_layout_template_id = prod_cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(prod_cat.rendering_layout_template_id),
                        widget_id = getWidgetId(prod_cat.widget_id, companyID),
                        widgetSetting = getWidgetDetail(prod_cat.widget_id, companyID),
                        products = new List<ProductDTO>(),
                        subcategories = new List<ProductCategoryNodeDTO>()
                    });
                }
            }

            return result;
        }


        /// <summary>
        /// Finds Published categories whose lowercased description contains the keyword anywhere,
        /// using the same "has a published child or product" condition as getCategoriesByParentId.
        /// Results are ordered by the order column.
        /// </summary>
        public List<ProductCategoryNodeDTO> SearchCategory(int companyID, ProductSearch model)
        {
            List<ProductCategoryNodeDTO> result = new List<ProductCategoryNodeDTO>();

            // The keyword is lowercased, trimmed and has single quotes doubled before being placed
            // in the LIKE pattern. Any % or _ in it still acts as a wildcard, and a null keyword
            // throws at ToLower.
            string sql = String.Format(
                @"SELECT mpcv.id, mpcv.parent_id, mpcv.description, mpcv.""order"", mpcv.active, mpcv.company_id, mpcv.image, mpcv.rendering_layout_template_id, mpcv.widget_id
                            FROM mag_product_category_view mpcv WHERE mpcv.company_id={0} AND mpcv.is_deleted=false AND LOWER(mpcv.description) LIKE '%{1}%' AND mpcv.status={2}
                            AND ((SELECT COUNT(*) FROM mag_product_category_view cc WHERE cc.parent_id = mpcv.id AND cc.status = {2}) > 0
                             OR 
                            (SELECT COUNT(*) FROM mag_product_multiple_category mpmc 
                            JOIN mag_product mp ON mp.id = mpmc.product_id
                            WHERE mpmc.product_category_id = mpcv.id AND mp.status = {3}) > 0)
                            ORDER BY mpcv.""order""",
                companyID, model.keyword.ToLower().Trim().Replace("'", "''"), (int)ProductCategoryStatus.Published, (int)ProductStatus.Published);

            var productCategoriesTreeView = QueryContext<ProductCategoryTreeView>(sql).ToList();

            if (productCategoriesTreeView != null && productCategoriesTreeView.Count > 0)
            {
                foreach (var prod_cat in productCategoriesTreeView)
                {
                    result.Add(new ProductCategoryNodeDTO()
                    {
                        id = prod_cat.id,
                        description = prod_cat.description,
                        image = prod_cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(prod_cat.image) : "",
                        order = prod_cat.order,
                        parent_id = prod_cat.parent_id,
                        rendering_layout_template_id = prod_cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(prod_cat.rendering_layout_template_id),
                        widget_id = getWidgetId(prod_cat.widget_id, companyID),
                        widgetSetting = getWidgetDetail(prod_cat.widget_id, companyID),
                        products = new List<ProductDTO>(),
                        subcategories = new List<ProductCategoryNodeDTO>()
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Selects Draft categories flagged for auto publish whose date has passed, across all
        /// companies.
        /// </summary>
        public List<ProductCategory> Get_Product_Categories_To_Publish()
        {
            var query = $@"SELECT * FROM mag_product_category WHERE status = {(int)ProductCategoryStatus.Draft} AND is_auto_publish = true AND auto_publish_date <= now()";
            return QueryContext<ProductCategory>(query).ToList();
        }

        /// <summary>
        /// Selects rows flagged for auto archive whose date has passed, across all companies. There
        /// is no status condition, so a row keeps matching while its flag and date hold.
        /// </summary>
        public List<ProductCategory> Get_Product_Categories_To_Archive()
        {
            var query = $@"SELECT * FROM mag_product_category WHERE is_auto_archive = true AND auto_archive_date <= now()";
            return QueryContext<ProductCategory>(query).ToList();
        }        

        /// <summary>
        /// Sets status on the given object, then writes the whole row through updateSql. All other
        /// fields are saved as they are in item, and last_update and last_user are not changed
        /// here.
        /// </summary>
        public void Update_Scheduled_Category_Status(ProductCategory item, int status)
        {
            item.status = status;
            this.Update(item);
        }
    }
}
