/*
 * Stores and reads product categories in a PostgreSQL table through a Dapper-based base
 * repository, supplying that base with its SQL text and adding queries that shape categories for
 * dropdowns, admin trees and storefront views. Categories form a tree through parent_id, where 0
 * marks a root; most readers load a company's non-deleted rows from a view in one query and then
 * build the hierarchy in memory with recursive helpers that filter by parent_id and sort by order.
 * Breadcrumb text joins ancestor descriptions with " > ", built either in memory or by a recursive
 * CTE. Two helper repositories, created in each constructor with the same connection settings,
 * supply product lists and widget settings for storefront nodes. Scheduling methods select
 * categories due for auto-publish or auto-archive and write back a new status through the base
 * update.
 */
using SynoTo.Data.Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using Npgsql;
using System.Data;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MyWallet;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
    /// <summary>
    /// The generic base supplies Insert, Update and QueryContext; this class gives it the category
    /// SQL below and maps rows onto the category type.
    /// </summary>
    public class MyWalletProductCategoryRepository : DapperRepository<MyWalletProductCategory>
    {
        /// <summary>
        /// Used only by the storefront readers to attach each category's products.
        /// </summary>
        private MyWalletProductRepository productRepo { get; set; }
        /// <summary>
        /// Used to resolve a category's widget id and widget settings, falling back to the
        /// company's product-page widget when a category has none.
        /// </summary>
        private WidgetSettingRepository widgetSettingRepo { get; set; }

        /// <summary>
        /// The helper repositories are built with "id" as their key column whatever keyColumn this
        /// repository receives.
        /// </summary>
        public MyWalletProductCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            productRepo = new MyWalletProductRepository(connstr, providerName, "id");
            widgetSettingRepo = new WidgetSettingRepository(connstr, providerName, "id");
        }

        /// <summary>
        /// Unlike the string constructor, this one hands the shared context and the same keyColumn
        /// to both helper repositories.
        /// </summary>
        public MyWalletProductCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) {
            productRepo = new MyWalletProductRepository(ctx, keyColumn);
            widgetSettingRepo = new WidgetSettingRepository(ctx, keyColumn);
} 

        public override string selectSql
        {
            get
            {
                // "order" is double-quoted because ORDER is an SQL reserved word; {where} and
                // {orderby} are not SQL but tokens left in the text for the base class to fill.
                return @"SELECT	id,description,""order"",active,create_date,create_user,last_update,last_user,company_id,parent_id,is_deleted,widget_id
                        FROM mywallet_product_category {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                // Carries the same {where} token as selectSql, so a count can use the same filter
                // as a select.
                return "SELECT count(id) FROM mywallet_product_category {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // id is not in the column list, so the database assigns it; RETURNING * sends back
                // the stored row with that id, which Insert's caller receives. The colon names are
                // parameters bound from the entity's properties of the same names.
                return @"INSERT INTO mywallet_product_category(description,""order"",parent_id,create_date,create_user,last_update,last_user,company_id,is_deleted,active,status,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id,widget_id)
						VALUES (:description,:order,:parent_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:active,:status,:is_auto_publish,:auto_publish_date,:is_auto_archive,:auto_archive_date,:rendering_layout_template_id,:widget_id)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are not in the SET list, so an update
                // can never change who created a category, when, or which company owns it,
                // whatever the entity carries.
                return @"UPDATE mywallet_product_category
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
            }
        }

        public override string deleteSql
        {
            get
            {
                // Removes the row itself, while every reader in this class only filters on
                // is_deleted = false.
                return "DELETE FROM mywallet_product_category WHERE id=:id;";
            }
        }

        /// <summary>
        /// Builds a flat, depth-first dropdown list of a company's categories: roots by order, each
        /// followed by its descendants, with child labels holding the full path. Example: root A
        /// with child B and grandchild C gives "A", "A &gt; B", "A &gt; B &gt; C". The excluded id
        /// and its whole subtree are dropped, because recursion only enters nodes that were added;
        /// excluding B gives just "A".
        /// </summary>
        public List<Generic_DropdownList> GetProductCategoriesBreadcrumb(int companyID, int excludeProductCategoryId)
        {

            List<Generic_DropdownList> results = new List<Generic_DropdownList>();

            var sql = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
						FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false", companyID);

            // One query loads every category; the tree is then walked in memory, so rows whose
            // parent is missing from this list never appear.
            List<MyWalletProductCategoryTreeView> list = base.QueryContext<MyWalletProductCategoryTreeView>(sql).ToList();
            List<MyWalletProductCategoryTreeView> parents = list
                .Where(x => x.parent_id == 0)
                .OrderBy(x => x.order)
                .ToList();
            // Roots are the rows with parent_id 0; an empty list returns an empty result.
            if (parents != null && parents.Count > 0)
            {
                foreach (var parent in parents)
                {
                    if (parent.id != excludeProductCategoryId)
                    {
                        results.Add(new Generic_DropdownList()
                        {
                            value = parent.id,
                            text = parent.description,
                        });
                        // Appends to results in place, so each parent's subtree follows it
                        // directly in the list.
                        getChildrenBreadcrumb(results, list, parent.id, excludeProductCategoryId);
                    }
                }
            }

            return results;

        }

        /// <summary>
        /// Adds each child and then recurses into it; the same list instance is filled and
        /// returned, and callers ignore the return value.
        /// </summary>
        private List<Generic_DropdownList> getChildrenBreadcrumb(List<Generic_DropdownList> result, List<MyWalletProductCategoryTreeView> allCategories, int parentId, int excludeProductCategoryId)
        {
            List<MyWalletProductCategoryTreeView> children = allCategories
                .Where(x => x.parent_id == parentId)
                .OrderBy(x => x.order)
                .ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var child in children)
                {
                    if (child.id != excludeProductCategoryId)
                    {
                        result.Add(new Generic_DropdownList()
                        {
                            value = child.id,
                            text = getChildBreadcrumbDescription(child.description, child, allCategories)
                        });
                        getChildrenBreadcrumb(result, allCategories, child.id, excludeProductCategoryId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks up parent by parent, prepending each ancestor's description. Example: C's parent
        /// is B and B's parent is root A, so the result is "A &gt; B &gt; C". If a parent id is not
        /// found in the list, the walk stops there and the path starts at the last ancestor found.
        /// </summary>
        private string getChildBreadcrumbDescription(string description, MyWalletProductCategoryTreeView child, List<MyWalletProductCategoryTreeView> allProductCategories)
        {
            if (child.parent_id != 0)
            {
                MyWalletProductCategoryTreeView parent = allProductCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parent != null)
                {
                    description = getChildBreadcrumbDescription(parent.description, parent, allProductCategories) + " > " + description;
                }
            }
            return description;

        }

        /// <summary>
        /// Returns only leaf categories, each labelled with its full path, in the order the query
        /// returned them since the SQL has no ORDER BY.
        /// </summary>
        public List<Generic_DropdownList> GetProductCategoriesLastChild(int companyID)
        {

            List<Generic_DropdownList> results = new List<Generic_DropdownList>();

            var sql = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
            FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false", companyID);

            List<MyWalletProductCategoryTreeView> list = base.QueryContext<MyWalletProductCategoryTreeView>(sql).ToList();
            List<int> lastChildList = new List<int>();
            if (list != null && list.Count > 0)
            {
                foreach (var cat in list)
                {
                   // A category counts as a leaf when no loaded row names it as parent; children
                   // with is_deleted set were filtered out, so a category whose only children are
                   // deleted is a leaf.
                   List<MyWalletProductCategoryTreeView> isLastChiled = list.Where(x => x.parent_id == cat.id).ToList();
                    if (isLastChiled == null || isLastChiled.Count == 0)
                    {
                        lastChildList.Add(cat.id);
                    }
                }
            }

            if (lastChildList != null && lastChildList.Count > 0)
            {
                foreach (var catId in lastChildList)
                {
                    // Always found, because every id in lastChildList was taken from list.
                    var selectCat = list.Where(x => x.id == catId).FirstOrDefault();
                    Generic_DropdownList category = new Generic_DropdownList()
                    {
                        value = catId,
                        text = getParentBreadCrum(selectCat.description, selectCat, list)
                    };
                    results.Add(category);
                }
                
            }


            return results;

        }

        /// <summary>
        /// Same upward walk as getChildBreadcrumbDescription, used for the leaf list: each found
        /// ancestor's description is prepended with " &gt; ".
        /// </summary>
        private string getParentBreadCrum(string description, MyWalletProductCategoryTreeView child, List<MyWalletProductCategoryTreeView> allCategories)
        {
            if (child.parent_id != 0)
            {
                MyWalletProductCategoryTreeView parent = allCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parent != null)
                {
                    description = getParentBreadCrum(parent.description, parent, allCategories) + " > " + description;
                }
            }
            return description;

        }



        /// <summary>
        /// Builds the full admin tree for a company: every root by order, with children nested
        /// recursively to any depth, each node carrying its status label, image as a data URL,
        /// counts, scheduling fields and search keywords.
        /// </summary>
        public MyWalletProductCategoryTree GetProductCategoryTree(int companyID, int depth)
        {
            MyWalletProductCategoryTree tree = new MyWalletProductCategoryTree()
            {
                nodes = new List<MyWalletProductCategoryTreeNode>(),
            };

            var sql = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image,status,status_label,category_count,product_count,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id
        FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false", companyID);

            // Each returned row links one search keyword to one category, so a category with three
            // keywords yields three rows.
            var qry = string.Format(@"SELECT cs.product_category_id AS product_category_id, sk.id, sk.description FROM mywallet_product_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.is_deleted = false", companyID);

            List<MyWalletProductCategoryTreeView> list = base.QueryContext<MyWalletProductCategoryTreeView>(sql).ToList();
            // Both lists are loaded once and reused at every level of recursion.
            List<MyWalletProductCategorySearchKeywordTreeNode> eligibleSearchKeywords = base.QueryContext<MyWalletProductCategorySearchKeywordTreeNode>(qry).ToList();

            List<MyWalletProductCategoryTreeView> parents = list
                .Where(x => x.parent_id == 0)
                .OrderBy(x => x.order)
                .ToList();
            if (parents != null && parents.Count > 0)
            {
                foreach (var cat in parents)
                {
                    // Keywords are picked per node by product_category_id; both label and
                    // description of each keyword come from the keyword's description, and a
                    // category with none gets an empty list rather than null.
                    tree.nodes.Add(new MyWalletProductCategoryTreeNode()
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
                        folder = IsParent(list, cat.id),
                        ProductCategorySearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ? eligibleSearchKeywords.Where(x => x.product_category_id == cat.id).Select(s => new MyWalletProductCategorySearchKeywordVM {
                            id = s.id,
                            label = s.description,
                            description = s.description,
                            visible = true
                        }).ToList() : new List<MyWalletProductCategorySearchKeywordVM>(),
                        children = getChildren(list, eligibleSearchKeywords, cat.id),
                    });
                }
            }

            return tree;
        }

        /// <summary>
        /// Maps the children of parentId exactly as root nodes are mapped and recurses into each,
        /// so the whole subtree is built. Every level scans the full list again, so the work grows
        /// with categories times nodes.
        /// </summary>
        private List<MyWalletProductCategoryTreeNode> getChildren(List<MyWalletProductCategoryTreeView> allCategories, List<MyWalletProductCategorySearchKeywordTreeNode> eligibleSearchKeywords, int parentId)
        {
            List<MyWalletProductCategoryTreeNode> result = new List<MyWalletProductCategoryTreeNode>();
            List<MyWalletProductCategoryTreeView> children = allCategories
                .Where(x => x.parent_id == parentId)
                .OrderBy(x => x.order)
                .ToList();
            if (children != null && children.Count > 0)
            {
                foreach (var cat in children)
                {
                    result.Add(new MyWalletProductCategoryTreeNode()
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
                        ProductCategorySearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ? eligibleSearchKeywords.Where(x => x.product_category_id == cat.id).Select(s => new MyWalletProductCategorySearchKeywordVM {
                            id = s.id,
                            label = s.description,
                            description = s.description,
                            visible = true
                        }).ToList() : new List<MyWalletProductCategorySearchKeywordVM>(),
                        children = getChildren(allCategories, eligibleSearchKeywords, cat.id),
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// The argument is the candidate node's id; the result is true when at least one loaded row
        /// has it as parent_id, which sets the node's folder flag.
        /// </summary>
        private bool IsParent(List<MyWalletProductCategoryTreeView> allCategories, int parentId)
        {
            List<MyWalletProductCategoryTreeView> children = allCategories
                .Where(x => x.parent_id == parentId)
                .ToList();
            if (children != null && children.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An id of 0 means a new category: company, creator and both timestamps are stamped and
        /// the row is inserted. Any other id only stamps last_update and last_user before updating.
        /// The returned detail is built from the row that RETURNING * sends back, so it shows the
        /// database's values, such as a newly assigned id.
        /// </summary>
        public MyWalletProductCategoryDetail UpsertProductCategory(MyWalletProductCategoryDetail data, int personID, int companyID)
        {
            MyWalletProductCategory category = new MyWalletProductCategory();
            if (data.id == 0)
            {
                data.company_id = companyID;
                // Uses local server time for both timestamps.
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                category = new MyWalletProductCategory(data);
                category = base.Insert(category);
            }

            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                category = new MyWalletProductCategory(data);
                category = base.Update(category);
            }

            return new MyWalletProductCategoryDetail(category);
        }


        /// <summary>
        /// Sets new order values on two categories, each by its own UPDATE statement, and returns
        /// true. Convert.ToInt32 throws if an id or order cannot be converted to an integer, before
        /// any statement runs.
        /// </summary>
        public object UpdateCategoryOrder(MyWalletProductCategoryOrder categoryOrder)
        {
            //update first
            string firstQry = string.Empty;
            string secondQry = string.Empty;
            firstQry = string.Format(@"UPDATE mywallet_product_category SET ""order""={0} WHERE id='{1}' RETURNING *;"
                , Convert.ToInt32(categoryOrder.firstMyWalletProductCategoryOrder), Convert.ToInt32(categoryOrder.firstMyWalletProductCategoryId));
            //update second
            secondQry = string.Format(@"UPDATE mywallet_product_category SET ""order""={0} WHERE id='{1}' RETURNING *;"
                , Convert.ToInt32(categoryOrder.secondMyWalletProductCategoryOrder), Convert.ToInt32(categoryOrder.secondMyWalletProductCategoryId));

            MyWalletProductCategoryDetail firstProductCategory = base.QueryContext<MyWalletProductCategoryDetail>(firstQry).FirstOrDefault();
            MyWalletProductCategoryDetail secondProductCategory = base.QueryContext<MyWalletProductCategoryDetail>(secondQry).FirstOrDefault();
            return true;

        }


        public string GetProductCategoryBreadcrumb(int category_id)
        {
            string breadCrumb = "";
            // The recursive CTE starts at the given category and walks up through parent_id until
            // no parent row matches. Sorting by depth puts the root first, then root-to-leaf.
            var query = $@"with recursive tree(id, description, parent_id, depth) as (select n.id, n.description, n.parent_id, 0 from mywallet_product_category n 
                        where n.id = {category_id}
                        union all
                        select n.id, n.description, n.parent_id, t.depth + 1 from mywallet_product_category n
                          join tree t on(n.id = t.parent_id))
                        select description from tree order by depth desc;";

            // Example: category 7 has parent 3, and 3 has parent 0 with no row of id 0, so the CTE
            // yields 7 at depth 0 and 3 at depth 1; sorting by depth desc gives 3's description,
            // then 7's.
            var res = base.QueryContext<string>(query).ToList();

            if (res != null && res.Count > 0)
            {
                // Joins to text such as "Parent > Child"; an id with no row leaves the result
                // empty.
                breadCrumb = string.Join(" > ", res);
            }


            return breadCrumb;
        }

        /// <summary>
        /// Renumbers the other categories under parent_id to 0, 1, 2 and so on, keeping their
        /// current relative order; the given category is left untouched. Example: siblings with
        /// orders 2, 5 and 9 become 0, 1 and 2. Returns true in every case that does not throw.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            string qry = string.Empty;
            string updateQry = string.Empty;

            // The company is taken from the given category's own row, so only siblings of the same
            // company are renumbered.
            qry = $@"SELECT * FROM mywallet_product_category WHERE parent_id = {parent_id} AND id != {category_id} AND company_id = (SELECT company_id FROM mywallet_product_category WHERE id = {category_id}) ORDER BY ""order"";";

            var res = base.QueryContext<MyWalletProductCategoryDetail>(qry).ToList();

            if (res != null && res.Count > 0)
            {
                for (int i = 0; i < res.Count; i++)
                {
                    // Each sibling is updated with its own statement, one round trip per row.
                    updateQry = $"UPDATE mywallet_product_category SET \"order\" = {(i)} WHERE id = {res[i].id};";
                    base.QueryContext<MyWalletProductCategoryDetail>(updateQry).FirstOrDefault();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the enum member's name for the status; a value with no matching member comes
        /// back as its digits, as Enum.ToString does.
        /// </summary>
        private string GetStatusLabel(int status)
        {
            var eStatus = (ProductCategoryStatus)status;
            return eStatus.ToString();
        }

        /// <summary>
        /// Lists categories with a fixed status value that are not deleted, with their attachment
        /// data as a PNG data URL. The inner join drops categories without an attachment, and a
        /// category with several attachments appears once per attachment. Only id, description and
        /// image are copied.
        /// </summary>
        public List<MyWalletProductCategory> GetMarketplaceProductCategory(int CompanyID)
        {
            var query = $"select mywallet_product_category.id, mywallet_product_category.description, file_data from mywallet_product_category " +
                $" inner join mywallet_product_category_attachment on mywallet_product_category_attachment.product_category_id = mywallet_product_category.id" +
                $" where status = 20 and mywallet_product_category.is_deleted = false and mywallet_product_category.company_id = {CompanyID};";

            var res = base.QueryContext<MyWalletProductCategory>(query).ToList();

            List<MyWalletProductCategory> result = new List<MyWalletProductCategory>();
            if (res != null)
            {
                foreach (MyWalletProductCategory item in res)
                {
                    result.Add(new MyWalletProductCategory()
                    {
                        id = item.id,
                        description = item.description,
                        image = item.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(item.file_data) : ""
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the storefront tree: roots of the given status by order, each with its products,
        /// its widget and its direct children. Root products carry total_favorites as
        /// total_favorites plus min_favorite; child nodes get products without that figure, no
        /// widget fields, and empty subcategories.
        /// </summary>
        public MyWalletProductCategoryDTO getTopLevelCategories(int companyID, int status)
        {

            MyWalletProductCategoryDTO res = new MyWalletProductCategoryDTO()
            {
                categories = new List<MyWalletProductCategoryNodeDTO>(),
            };

            // Restricts rows to roots, their children and their grandchildren; the nested parent
            // checks read the base table, so they do not filter those parents on status or
            // is_deleted.
            var sql = string.Format(@"SELECT id, parent_id, description, ""order"", active, company_id, image, rendering_layout_template_id, widget_id
                            FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false AND (parent_id = 0 OR parent_id IN(SELECT id FROM mywallet_product_category WHERE parent_id=0) OR parent_id IN(SELECT id FROM mywallet_product_category WHERE parent_id IN(SELECT id FROM mywallet_product_category WHERE parent_id=0))) AND status={1}", companyID, status);

            List<MyWalletProductCategoryTreeView> allCategories = base.QueryContext<MyWalletProductCategoryTreeView>(sql).ToList();
            List<MyWalletProductCategoryTreeView> topLevelCategories = allCategories
                .Where(x => x.parent_id == 0)
                .OrderBy(x => x.order)
                .ToList();
            if (topLevelCategories != null && topLevelCategories.Count > 0)
            {
                foreach (var cat in topLevelCategories)
                {
                    // Product lists come from one query per category through the product
                    // repository.
                    res.categories.Add(new MyWalletProductCategoryNodeDTO()
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        parent_id = cat.parent_id,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
                        widget_id = getWidgetId(cat.widget_id, companyID),
                        products = productRepo.GetProductsByCategory(companyID, cat.id).Select(a => new MyWallwtProductDTO 
                        {id = a.id, title = a.title, product_category_id = a.product_category_id, image = a.image, total_favorites = Convert.ToInt32(a.total_favorites)+ Convert.ToInt32(a.min_favorite)
                        }).ToList(), 
                        subcategories = getSubCategory(allCategories, cat.id, companyID),
                        widgetSetting = getWidgetDetail(cat.widget_id, companyID)
                    });
                }
            }

            return res;
        }

        /// <summary>
        /// Builds one level below parentId; children get their products but their own subcategories
        /// list is always empty.
        /// </summary>
        private List<MyWalletProductCategoryNodeDTO> getSubCategory(List<MyWalletProductCategoryTreeView> allCategories, int parentId, int companyId)
        {
            List<MyWalletProductCategoryNodeDTO> result = new List<MyWalletProductCategoryNodeDTO>();
            List<MyWalletProductCategoryTreeView> children = allCategories
                .Where(x => x.parent_id == parentId)
                .OrderBy(x => x.order)
                .ToList();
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
                        products = productRepo.GetProductsByCategory(companyId, cat.id).Select(a => new MyWallwtProductDTO
                        {
                            id = a.id,
                            title = a.title,
                            product_category_id = a.product_category_id,
                            image = a.image
                        }
                        ).ToList(),
                        subcategories = new List<MyWalletProductCategoryNodeDTO>()
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// A layout id of 0 yields an empty string; any other value yields the enum member's name,
        /// or its digits if no member matches.
        /// </summary>
        private string GetRenderingLayoutCode(int rendering_layout_id)
        {

            var code = "";
            if (rendering_layout_id != 0)
            {
                MagRenderingLayoutTemplate renderingTemplate = (MagRenderingLayoutTemplate)rendering_layout_id;
                code = renderingTemplate.ToString();
            }

            return code;
        }

        /// <summary>
        /// A category with its own widget id gets that widget's settings; otherwise the company's
        /// widget setting for the product page is returned.
        /// </summary>
        private WidgetSettingDetail getWidgetDetail(int widget_id, int company_id)
        {
            if (widget_id != 0)
            {
                return (widgetSettingRepo.getWidgetSettingDetailById(widget_id, company_id));
            }

            return widgetSettingRepo.getSingleWidgetSettingDetailByPage((int)WidgetPages.Product, company_id);
        }

        /// <summary>
        /// Resolves the same fallback as getWidgetDetail but returns only its id: the category's
        /// widget id if set, else the product-page widget's id, else 0 when the company has none.
        /// Each node calls both methods, so a fallback can be looked up twice.
        /// </summary>
        private int getWidgetId(int widget_id, int company_id)
        {
            if (widget_id != 0)
            {
                return widget_id;
            }

            var result = widgetSettingRepo.getSingleWidgetSettingDetailByPage((int)WidgetPages.Product, company_id);
            if (result != null)
            {
                return result.id;
            }

            return 0;
        }

        /// <summary>
        /// Lists one level of categories under parentId with the given status, sorted by order in
        /// SQL; parentId 0 gives the roots. Nodes carry widget data but empty product and
        /// subcategory lists.
        /// </summary>
        public MyWalletProductCategoryDTO getCategoriesByParentId(int companyID, int status, int parentId)
        {

            MyWalletProductCategoryDTO res = new MyWalletProductCategoryDTO()
            {
                categories = new List<MyWalletProductCategoryNodeDTO>(),
            };

            var sql = string.Format(@"SELECT id, parent_id, description, ""order"", active, company_id, image, rendering_layout_template_id, widget_id
                            FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false AND parent_id = {1} AND status={2} order by ""order""", companyID, parentId, status);

            List<MyWalletProductCategoryTreeView> list = base.QueryContext<MyWalletProductCategoryTreeView>(sql).ToList();

            
            if (list != null && list.Count > 0)
            {
                foreach (var cat in list)
                {
                    res.categories.Add(new MyWalletProductCategoryNodeDTO()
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
                        subcategories = new List<MyWalletProductCategoryNodeDTO>(),
                    });
                }
            }

            return res;
        }


        /// <summary>
        /// Matches published, non-deleted categories whose description contains the keyword,
        /// ignoring case. The keyword is lower-cased, trimmed and has single quotes doubled so it
        /// stays inside the SQL literal; LIKE still treats % and _ in it as wildcards. A null
        /// keyword throws on ToLower.
        /// </summary>
        public List<MyWalletProductCategoryNodeDTO> SearchCategory(int companyID, MyWallwtProductSearch model)
        {

            List<MyWalletProductCategoryNodeDTO> allReturns = new List<MyWalletProductCategoryNodeDTO>();

            var sql = string.Format(@"SELECT id, parent_id, description, ""order"", active, company_id, image, rendering_layout_template_id, widget_id
                            FROM mywallet_product_category_view WHERE company_id={0} AND is_deleted=false AND LOWER(description) LIKE '%{1}%' AND status={2} ORDER BY ""order""", companyID, model.keyword.ToLower().Trim().Replace("'", "''"), (int)ProductCategoryStatus.Published);

            List<MyWalletProductCategoryTreeView> list = base.QueryContext<MyWalletProductCategoryTreeView>(sql).ToList();

            if (list != null && list.Count > 0)
            {
                foreach (var cat in list)
                {
                    allReturns.Add(new MyWalletProductCategoryNodeDTO()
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

            return allReturns;
        }

        public List<MyWalletProductCategory> Get_Product_Categories_To_Publish()
        {
            // Only categories still in Draft status with a due publish date are picked. Once
            // their status changes, they are not returned again.
            var query = $@"SELECT * FROM mywallet_product_category WHERE status = {(int)ProductCategoryStatus.Draft} AND is_auto_publish = true AND auto_publish_date <= now()";
            // Full rows are returned so that Update_Scheduled_Category_Status can write each one
            // back whole.
            return base.QueryContext<MyWalletProductCategory>(query).ToList();
        }

        /// <summary>
        /// Unlike the publish query there is no status filter, so a category keeps being returned
        /// on every call while its auto-archive flag is set and its date has passed, even after its
        /// status has changed.
        /// </summary>
        public List<MyWalletProductCategory> Get_Product_Categories_To_Archive()
        {
            var query = $@"SELECT * FROM mywallet_product_category WHERE is_auto_archive = true AND auto_archive_date <= now()";
            return base.QueryContext<MyWalletProductCategory>(query).ToList();
        }


        /// <summary>
        /// base.Update runs updateSql, which writes every column in its SET list from item; item
        /// must therefore be a full row, as the scheduling readers return, or its other columns
        /// would be overwritten. last_update and last_user are not changed here.
        /// </summary>
        public void Update_Scheduled_Category_Status(MyWalletProductCategory item, int status)
        {
            item.status = status;
            base.Update(item);
        }
    }
}
