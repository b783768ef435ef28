/*
 * Stores and reads a company's product categories in the mywallet_product_category table and its
 * view. It builds nested trees, breadcrumb dropdown lists and front-end node DTOs from one flat
 * query per call. Most tree methods load every undeleted category of a company once and then
 * follow parent_id links in memory, with parent_id 0 as the root level and siblings sorted by
 * order. Node DTOs get products from a product repository and widget settings from a widget
 * setting repository, both built in the constructors from the same connection details. Scheduled
 * publishing and archiving read candidates with the two Get_..._To_ methods and then write each
 * one with Update_Scheduled_Category_Status.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    public class MyWalletProductCategoryRepository : DapperRepository<MyWalletProductCategory>
    {
        /// <summary>
        /// Used by getTopLevelCategories and getSubCategory to fetch each node's products, one
        /// query per category node.
        /// </summary>
        private MyWalletProductRepository productRepo { get; set; }
        /// <summary>
        /// Used by getWidgetDetail and getWidgetId to resolve a category's widget setting or the
        /// fallback one.
        /// </summary>
        private WidgetSettingRepository widgetSettingRepo { get; set; }


        public MyWalletProductCategoryRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
            // Here the helper repositories always get "id" as their key column, whereas the
            // context constructor passes the caller's keyColumn through to them.
            productRepo = new MyWalletProductRepository(connstr, providerName, "id");
            widgetSettingRepo = new WidgetSettingRepository(connstr, providerName, "id");
        }

        public MyWalletProductCategoryRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
            // The helpers receive the same DapperContext object, so their queries go through the
            // context given here.
            productRepo = new MyWalletProductRepository(ctx, keyColumn);
            widgetSettingRepo = new WidgetSettingRepository(ctx, keyColumn);
        }

        public override string selectSql
        {
            // "order" is double-quoted because ORDER is a reserved SQL word. Status, the auto
            // publish and archive fields and rendering_layout_template_id are not selected, so
            // rows read through this template don't fill those properties.
            get { return @"SELECT	id,description,""order"",active,create_date,create_user,last_update,last_user,company_id,parent_id,is_deleted,widget_id
                        FROM mywallet_product_category {where} {orderby};"; }
        }
        public override string countSql
        {
            // Uses the same {where} placeholder as selectSql, so a filter gives matching count and
            // select results.
            get { return "SELECT count(id) FROM mywallet_product_category {where};"; }
        }

        public override string insertSql
        {
            // Colon-prefixed names are bound from the entity's properties. id is left out so the
            // database assigns it, and RETURNING * hands back the stored row with that id.
            get { return @"INSERT INTO mywallet_product_category(description,""order"",parent_id,create_date,create_user,last_update,last_user,company_id,is_deleted,active,status,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id,widget_id)
						VALUES (:description,:order,:parent_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:active,:status,:is_auto_publish,:auto_publish_date,:is_auto_archive,:auto_archive_date,:rendering_layout_template_id,:widget_id)
                        RETURNING *;"; }
        }

        public override string updateSql
        {
            // create_date, create_user and company_id are not in SET, so an update keeps their
            // insert-time values. RETURNING * gives the stored row back to the caller of Update.
            get { return @"UPDATE mywallet_product_category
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
                            RETURNING *;"; }
        }
        public override string deleteSql
        {
            // Removes the row outright, while the read queries in this class filter on is_deleted.
            get { return "DELETE FROM mywallet_product_category WHERE id=:id;"; }
        }

        /// <summary>
        /// Builds a flat, depth-first list: each root in order, then all of its descendants, before
        /// the next root. Roots show their plain description, and descendants show the full path.
        /// For example, roots A (order 1) with child B and C (order 2) give A, "A &gt; B", C. The
        /// excluded id and its whole subtree are left out.
        /// </summary>
        public List<Generic_DropdownList> GetProductCategoriesBreadcrumb(int companyID, int excludeProductCategoryId)
        {
            var result = new List<Generic_DropdownList>();

            var query = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false", companyID);
            // The query has no ORDER BY. Sibling order comes from the LINQ OrderBy on order.
            var categories = QueryContext<MyWalletProductCategoryTreeView>(query).ToList();
            // Only rows with parent_id 0 start a walk, so a category whose parent is deleted or
            // belongs elsewhere is never reached.
            var parents = categories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if (parents != null && parents.Count > 0)
            {
                foreach (var cat in parents)
                {
                    if (cat.id != excludeProductCategoryId)
                    {
                        result.Add(new Generic_DropdownList
                        {
                            value = cat.id,
                            text = cat.description
                        });

                        // Recursion happens only inside the exclusion check. This is what drops
                        // every descendant of the excluded category along with it.
                        getChildrenBreadcrumb(result, categories, cat.id, excludeProductCategoryId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Appends into the caller's result list in place and returns that same list. Callers
        /// ignore the return value. Recursion goes one level deeper per tree level and stops at a
        /// category with no children.
        /// </summary>
        private List<Generic_DropdownList> getChildrenBreadcrumb(List<Generic_DropdownList> result, List<MyWalletProductCategoryTreeView> allCategories, int parentId, int excludeProductCategoryId)
        {
            var children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var cat in children)
                {
                    if (cat.id != excludeProductCategoryId)
                    {
                        result.Add(new Generic_DropdownList
                        {
                            value = cat.id,
                            text = getChildBreadcrumbDescription(cat.description, cat, allCategories)
                        });

                        getChildrenBreadcrumb(result, allCategories, cat.id, excludeProductCategoryId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks up parent_id links recursively and puts each ancestor's description in front,
        /// joined with " &gt; ". For C under B under A, the result is "A &gt; B &gt; C". The walk
        /// stops at parent_id 0, or at a parent missing from the loaded list, so the path then
        /// starts at the highest ancestor found.
        /// </summary>
        private string getChildBreadcrumbDescription(string description, MyWalletProductCategoryTreeView child, List<MyWalletProductCategoryTreeView> allProductCategories)
        {
            if (child.parent_id != 0)
            {
                // If ids were duplicated, FirstOrDefault would take the first match.
                var parent = allProductCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parent != null)
                {
                    description = getChildBreadcrumbDescription(parent.description, parent, allProductCategories) + " > " + description;
                }
            }

            return description;
        }

        /// <summary>
        /// Returns every leaf, meaning a loaded category that no loaded row names as its parent,
        /// with its full path as text. With A &gt; B, A &gt; C and a lone root D, the leaves are B,
        /// C and D. Results follow the query's row order because nothing sorts them.
        /// </summary>
        public List<Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
        {
            var result = new List<Generic_DropdownList>();

            var query = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
            FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false", companyID);
            var categories = QueryContext<MyWalletProductCategoryTreeView>(query).ToList();

            List<int> lastChildsID = new List<int>();
            if (categories != null && categories.Count > 0)
            {
                foreach (var cat in categories)
                {
                    // Each category scans the whole list for children, so the work grows with the
                    // square of the category count.
                    var childrens = categories.Where(x => x.parent_id == cat.id).ToList();
                    if (childrens == null || childrens.Count == 0)
                        lastChildsID.Add(cat.id);
                }
            }

            if (lastChildsID != null && lastChildsID.Count > 0)
            {
                foreach (var catId in lastChildsID)
                {
                    // The id came from this same list, so the lookup always finds a row.
                    var cat = categories.Where(x => x.id == catId).FirstOrDefault();
                    Generic_DropdownList last_child = new Generic_DropdownList
                    {
                        value = catId,
                        text = getParentBreadCrum(cat.description, cat, categories)
                    };

                    result.Add(last_child);
                }
            }

            return result;
        }

        /// <summary>
        /// Performs the same upward walk as getChildBreadcrumbDescription: ancestors first, joined
        /// with " &gt; ", stopping at parent_id 0 or a parent that was not loaded.
        /// </summary>
        private string getParentBreadCrum(string description, MyWalletProductCategoryTreeView child, List<MyWalletProductCategoryTreeView> allCategories)
        {
            if (child.parent_id != 0)
            {
                var parent = allCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parent != null)
                {
                    description = getParentBreadCrum(parent.description, parent, allCategories) + " > " + description;
                }
            }

            return description;
        }

        /// <summary>
        /// Runs two queries: the company's undeleted categories from the view, and their search
        /// keyword links joined to mag_search_keyword. It then nests the roots and all their
        /// descendants to full depth. Each node carries a PNG data URI image, a status label, a
        /// folder flag, its keywords and its children.
        /// </summary>
        public MyWalletProductCategoryTree GetProductCategoryTree(int companyID, int depth)
        {
            var result = new MyWalletProductCategoryTree();
            result.nodes = new List<MyWalletProductCategoryTreeNode>();

            var query = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image,status,status_label,category_count,product_count,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id
        FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false", companyID);

            var searchKeywordQuery = string.Format(@"SELECT cs.product_category_id AS product_category_id, sk.id, sk.description FROM mywallet_product_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.is_deleted = false", companyID);

            var allProductCategories = QueryContext<MyWalletProductCategoryTreeView>(query).ToList();
            // Keywords are loaded once per call and filtered per node in memory by
            // product_category_id.
            var eligibleSearchKeywords = QueryContext<MyWalletProductCategorySearchKeywordTreeNode>(searchKeywordQuery).ToList();
            var categories = allProductCategories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if (categories != null && categories.Count > 0)
            {
                foreach (var cat in categories)
                {
                    // The image bytes are Base64-encoded behind a fixed PNG data URI prefix. A
                    // null image gives an empty string.
                    result.nodes.Add(new MyWalletProductCategoryTreeNode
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
                        folder = IsParent(allProductCategories, cat.id),
                        ProductCategorySearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ? eligibleSearchKeywords.Where(x => x.product_category_id == cat.id).Select(s => new MyWalletProductCategorySearchKeywordVM() { id =  s.id, label = s.description, description = s.description, visible = true }).ToList() : new List<MyWalletProductCategorySearchKeywordVM>(),
                        children = getChildren(allProductCategories, eligibleSearchKeywords, cat.id)
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the same node shape as the roots for one level of children, then recurses for
        /// each child. A category with no children gets an empty list, not null.
        /// </summary>
        private List<MyWalletProductCategoryTreeNode> getChildren(List<MyWalletProductCategoryTreeView> allCategories, List<MyWalletProductCategorySearchKeywordTreeNode> eligibleSearchKeywords, int parentId)
        {
            var result = new List<MyWalletProductCategoryTreeNode>();

            var children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var cat in children)
                {
                    result.Add(new MyWalletProductCategoryTreeNode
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
                        ProductCategorySearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ? eligibleSearchKeywords.Where(x => x.product_category_id == cat.id).Select(s => new MyWalletProductCategorySearchKeywordVM() { id = s.id, label = s.description, description = s.description, visible = true }).ToList() : new List<MyWalletProductCategorySearchKeywordVM>(),
                        children = getChildren(allCategories, eligibleSearchKeywords, cat.id)
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// The parentId argument is the candidate category's own id. The method reports whether any
        /// loaded row points to it as parent.
        /// </summary>
        private bool IsParent(List<MyWalletProductCategoryTreeView> allCategories, int parentId)
        {
            var children = allCategories.Where(x => x.parent_id == parentId).ToList();
            if (children != null && children.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// An id of 0 means a new category. It gets the given company, its creator and both
        /// timestamps, and is inserted. An existing category only refreshes last_update and
        /// last_user before Update. The returned detail is built from the row the database sent
        /// back, including a newly assigned id.
        /// </summary>
        public MyWalletProductCategoryDetail UpsertProductCategory(MyWalletProductCategoryDetail data, int personID, int companyID)
        {
            var item = new MyWalletProductCategory();

            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                // The incoming detail is copied into the entity type that the insert and update
                // templates bind from.
                item = new MyWalletProductCategory(data);

                item = this.Insert(item);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                item = new MyWalletProductCategory(data);

                item = this.Update(item);
            }

            return new MyWalletProductCategoryDetail(item);
        }

        /// <summary>
        /// Writes new order values to two categories, for example to swap two neighbours, in two
        /// separate UPDATE statements. Every value passes through Convert.ToInt32 before it is
        /// formatted into the SQL. The returned rows are not used, and the method always returns
        /// true.
        /// </summary>
        public object UpdateCategoryOrder(MyWalletProductCategoryOrder categoryOrder)
        {
            var firstMyWalletProductCategoryQuery = string.Empty;
            var secondMyWalletProductCategoryQuery = string.Empty;

            firstMyWalletProductCategoryQuery = string.Format(@"UPDATE mywallet_product_category SET ""order""={0} WHERE id='{1}' RETURNING *;",
                    Convert.ToInt32(categoryOrder.firstMyWalletProductCategoryOrder), Convert.ToInt32(categoryOrder.firstMyWalletProductCategoryId));
            secondMyWalletProductCategoryQuery  = string.Format(@"UPDATE mywallet_product_category SET ""order""={0} WHERE id='{1}' RETURNING *;",
                    Convert.ToInt32(categoryOrder.secondMyWalletProductCategoryOrder), Convert.ToInt32(categoryOrder.secondMyWalletProductCategoryId));

            var firstProductResult = QueryContext<MyWalletProductCategoryDetail>(firstMyWalletProductCategoryQuery).FirstOrDefault();
            var secondProductResult = QueryContext<MyWalletProductCategoryDetail>(secondMyWalletProductCategoryQuery).FirstOrDefault();

            return true;
        }

        /// <summary>
        /// Reads the table directly rather than the view, so neither is_deleted nor company is
        /// filtered. An id with no row yields an empty string.
        /// </summary>
        public string GetProductCategoryBreadcrumb(int category_id)
        {
            string productCategoryBreadCrumb = "";

            // The recursive query walks upward from the given category to the root, one row per
            // ancestor, and joins the descriptions with " > ", deepest ancestor (the root) first.
            var query = string.Format("with recursive tree(id, description, parent_id, depth) as (select n.id, n.description, n.parent_id, 0 from mywallet_product_category n where n.id = {0} union all select n.id, n.description, n.parent_id, t.depth + 1 from mywallet_product_category n join tree t on(n.id = t.parent_id)) select description from tree order by depth desc;",
                category_id);

            var category = QueryContext<string>(query).ToList();

            if (category != null && category.Count > 0)
            {
                productCategoryBreadCrumb = string.Join(" > ", category);
            }

            return productCategoryBreadCrumb;
        }

        /// <summary>
        /// Renumbers the siblings under parent_id as 0, 1, 2 and so on in their current order,
        /// leaving category_id out and its own order untouched. Siblings with orders 1, 4 and 7
        /// become 0, 1 and 2. Each sibling is written with its own UPDATE, and the method always
        /// returns true.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            string queryString = string.Empty;
            string queryString1 = string.Empty;

            // The company is taken from category_id's own row. If that id doesn't exist, the
            // subquery gives NULL, the comparison matches nothing, and no row is renumbered.
            queryString = string.Format(@"SELECT * FROM mywallet_product_category WHERE parent_id = {0} AND id != {1} AND company_id = (SELECT company_id FROM mywallet_product_category WHERE id = {1}) ORDER BY ""order"";", parent_id, category_id);

            var categories = QueryContext<MyWalletProductCategoryDetail>(queryString).ToList();

            if(categories != null && categories.Count > 0)
            {
                for(int i = 0; i < categories.Count; i++)
                {
                    // Using the loop index as the new order makes the numbers contiguous from 0
                    // whatever gaps existed before.
                    queryString1 = string.Format(@"UPDATE mywallet_product_category SET ""order"" = {0} WHERE id = {1};", i, categories[i].id);

                    QueryContext<MyWalletProductCategoryDetail>(queryString1).FirstOrDefault();
                }
            }

            return true;
        }

        /// <summary>
        /// Casts the stored integer to ProductCategoryStatus and returns its name. A value with no
        /// enum member comes out as its digits.
        /// </summary>
        private string GetStatusLabel(int status)
        {
            return ((ProductCategoryStatus)status).ToString();
        }

        /// <summary>
        /// The inner join keeps only categories that have an attachment, and a category with
        /// several attachments appears once per attachment. Rows are filtered on status 20, not
        /// deleted, company and parent. Each result carries only id, description and the
        /// attachment's file_data as a PNG data URI.
        /// </summary>
        public List<MyWalletProductCategory> GetMarketplaceProductCategory(int CompanyID, int ParentID)
        {
            string queryString = string.Format(@"select mywallet_product_category.id, mywallet_product_category.description, file_data from mywallet_product_category  
                                           inner join mywallet_product_category_attachment on mywallet_product_category_attachment.product_category_id = mywallet_product_category.id 
                                           where status = 20 and mywallet_product_category.is_deleted = false and mywallet_product_category.company_id = {0} 
                                           and mywallet_product_category.parent_id = {1};",
                        CompanyID, ParentID);

            var result = new List<MyWalletProductCategory>();
            var list = QueryContext<MyWalletProductCategory>(queryString).ToList();

            if(list != null)
            {
                foreach (MyWalletProductCategory item in list)
                {
                    result.Add(new MyWalletProductCategory() { id = item.id,description = item.description, image = item.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(item.file_data) : "" });
                }
            }

            return result;
        }

        /// <summary>
        /// The SQL keeps rows of the given status whose parent_id is 0, a root's id, or a child of
        /// a root. Those subqueries read the table without company, status or is_deleted filters.
        /// Roots become nodes with products, widget id, widget setting and one level of
        /// subcategories. A child is only reached through a loaded root, so a child of a root with
        /// another status is left out.
        /// </summary>
        public MyWalletProductCategoryDTO getTopLevelCategories(int companyID, int status)
        {
            var result = new MyWalletProductCategoryDTO();
            result.categories = new List<MyWalletProductCategoryNodeDTO>();

            var query = string.Format(@"SELECT id, parent_id, description, ""order"", active, company_id, image, rendering_layout_template_id, widget_id
                            FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false AND (parent_id = 0 OR parent_id IN(SELECT id FROM mywallet_product_category WHERE parent_id=0) OR parent_id IN(SELECT id FROM mywallet_product_category WHERE parent_id IN(SELECT id FROM mywallet_product_category WHERE parent_id=0))) AND status={1}", companyID , status);

            var allProductCategories = QueryContext<MyWalletProductCategoryTreeView>(query).ToList();
            var categories = allProductCategories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if (categories != null && categories.Count > 0)
            {
                foreach (var cat in categories)
                {
                    result.categories.Add(new MyWalletProductCategoryNodeDTO
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        parent_id = cat.parent_id,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
                        widget_id = getWidgetId(cat.widget_id, companyID),
                        products = productRepo.GetProductsByCategory(companyID, cat.id).Select(a => new MyWallwtProductDTO() { id = a.id, title = a.title, product_category_id = a.product_category_id, image = a.image, total_favorites = Convert.ToInt32(a.total_favorites) + Convert.ToInt32(a.min_favorite) }).ToList(),
                        subcategories = getSubCategory(allProductCategories, cat.id, companyID),
                        widgetSetting = getWidgetDetail((cat.widget_id), companyID)
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one level of child nodes with their products and empty subcategories. Unlike
        /// roots, children get no widget fields, and their products carry no total_favorites.
        /// </summary>
        private List<MyWalletProductCategoryNodeDTO> getSubCategory(List<MyWalletProductCategoryTreeView> allCategories, int parentId, int companyId)
        {
            var result = new List<MyWalletProductCategoryNodeDTO>();

            var children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var cat in children)
                {
                    result.Add(new MyWalletProductCategoryNodeDTO()
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        parent_id = cat.parent_id,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
                        products = productRepo.GetProductsByCategory(companyId, cat.id).Select(a => new MyWallwtProductDTO() { id = a.id, title = a.title, product_category_id = a.product_category_id, image = a.image }).ToList(),
                        subcategories = new List<MyWalletProductCategoryNodeDTO>()
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// 0 gives an empty string. Any other value is cast to MagRenderingLayoutTemplate, and its
        /// name is returned, or its digits if the enum has no matching member.
        /// </summary>
        private string GetRenderingLayoutCode(int rendering_layout_id)
        {
            string ret = "";

            if (rendering_layout_id != 0)
            {
                ret = ((MagRenderingLayoutTemplate)rendering_layout_id).ToString();
            }

            return ret;
        }

        /// <summary>
        /// A nonzero widget_id is looked up with the company. A widget_id of 0 falls back to
        /// getSingleWidgetSettingDetailByPage with page value 3 for the same company.
        /// </summary>
        private WidgetSettingDetail getWidgetDetail(int widget_id, int company_id)
        {
            if (widget_id != 0)
            {
                return widgetSettingRepo.getWidgetSettingDetailById(widget_id, company_id);
            }
            else
            {
                return widgetSettingRepo.getSingleWidgetSettingDetailByPage(3, company_id);
            }
        }

        /// <summary>
        /// Follows the same choice as getWidgetDetail so that a node's widget_id matches its
        /// widgetSetting: the category's own id if it is nonzero, otherwise the fallback setting's
        /// id, otherwise 0 when there is no fallback.
        /// </summary>
        private int getWidgetId(int widget_id, int company_id)
        {
            if (widget_id != 0)
            {
                return widget_id;
            }
            else
            {
                var widgetSetting = widgetSettingRepo.getSingleWidgetSettingDetailByPage(3, company_id);
                if (widgetSetting != null)
                    return widgetSetting.id;
            }

            return 0;
        }

        /// <summary>
        /// Returns only the direct children of parentId with the given status, sorted by order in
        /// SQL. Each node gets its resolved widget, but empty product and subcategory lists.
        /// </summary>
        public MyWalletProductCategoryDTO getCategoriesByParentId(int companyID, int status, int parentId)
        {
            var result = new MyWalletProductCategoryDTO();
            result.categories = new List<MyWalletProductCategoryNodeDTO>();

            var query = string.Format(@"SELECT id, parent_id, description, ""order"", active, company_id, image, rendering_layout_template_id, widget_id
                            FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false AND parent_id = {1} AND status={2} order by ""order""", companyID, parentId, status);

            var categories = QueryContext<MyWalletProductCategoryTreeView>(query).ToList();

            if (categories != null && categories.Count > 0)
            {
                foreach (var cat in categories)
                {
                    result.categories.Add(new MyWalletProductCategoryNodeDTO
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        parent_id = cat.parent_id,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
                        widget_id = getWidgetId(cat.widget_id, companyID),
                        widgetSetting = getWidgetDetail(cat.widget_id, companyID),
                        products = new List<MyWallwtProductDTO>(),
                        subcategories = new List<MyWalletProductCategoryNodeDTO>()
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Matches Published categories whose lower-cased description contains the keyword
        /// anywhere. The keyword is lowered, trimmed, and has each single quote doubled to fit the
        /// SQL literal, so " Shoe's " is sent as shoe''s. A null keyword throws on ToLower. % and _
        /// in the keyword keep their LIKE wildcard meaning.
        /// </summary>
        public List<MyWalletProductCategoryNodeDTO> SearchCategory(int companyID, MyWallwtProductSearch model)
        {
            var result = new List<MyWalletProductCategoryNodeDTO>();

            var query = string.Format(@"SELECT id, parent_id, description, ""order"", active, company_id, image, rendering_layout_template_id, widget_id
                            FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false AND LOWER(description) LIKE '%{1}%' AND status={2} ORDER BY ""order""", companyID, model.keyword.ToLower().Trim().Replace("'", "''"), (int)ProductCategoryStatus.Published);

            var categories = QueryContext<MyWalletProductCategoryTreeView>(query).ToList();

            if (categories != null && categories.Count > 0)
            {
                foreach (var cat in categories)
                {
                    result.Add(new MyWalletProductCategoryNodeDTO()
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        parent_id = cat.parent_id,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
                        widget_id = getWidgetId(cat.widget_id, companyID),
                        widgetSetting = getWidgetDetail(cat.widget_id, companyID),
                        products = new List<MyWallwtProductDTO>(),
                        subcategories = new List<MyWalletProductCategoryNodeDTO>()
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Finds Draft categories with auto publish switched on and a publish date at or before the
        /// database's now(). It searches across all companies and does not filter is_deleted.
        /// </summary>
        public List<MyWalletProductCategory> Get_Product_Categories_To_Publish()
        {
            string query = string.Format(@"SELECT * FROM mywallet_product_category WHERE status = {0} AND is_auto_publish = true AND auto_publish_date <= now()" , (int)ProductCategoryStatus.Draft);

            return QueryContext<MyWalletProductCategory>(query).ToList();
        }

        public List<MyWalletProductCategory> Get_Product_Categories_To_Archive()
        {
            // There is no status or company filter, so a row keeps matching on every call while
            // its flag is true and its date has passed.
            string query = string.Format(@"SELECT * FROM mywallet_product_category WHERE is_auto_archive = true AND auto_archive_date <= now()");

            return QueryContext<MyWalletProductCategory>(query).ToList();
        }

        /// <summary>
        /// Sets the new status on the given entity and writes it with updateSql. That statement
        /// rewrites every column it lists from the entity, so the item should be a full row, such
        /// as one loaded by the two SELECT * methods above. The row returned by Update is
        /// discarded.
        /// </summary>
        public void Update_Scheduled_Category_Status(MyWalletProductCategory item, int status)
        {
            item.status = status;

            this.Update(item);
        }
    }
}
