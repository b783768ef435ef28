/*
 * Reads and writes marketplace categories, turning flat rows linked by parent_id into nested
 * trees, dropdown lists labelled with " > " paths, and DTOs. The SQL template properties override
 * members of the DapperRepository base, and the class calls that base's Insert and Update. The
 * other methods build SQL text with string.Format and run it through QueryContext or ExecuteQuery.
 * Several read methods load every category of one company in one query and then walk that list in
 * memory: parent_id 0 marks a root, siblings are sorted by the "order" column, and recursive
 * helpers build the paths. The write methods stamp audit fields, soft-delete through is_deleted,
 * and rewrite sibling order values.
 */
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SELMELIN.Utilities;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.MarketPlaceItem;
using static SELMELIN.POCOs.Enums;
using BTInfra.Data.Dapper;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew
{
    /// <summary>
    /// Repository for ItemCategory rows stored in the marketplace_category table, with extra read
    /// methods over the mag_Item_category_view view and the keyword tables.
    /// </summary>
    public class ItemCategoryRepository : DapperRepository<ItemCategory>
    {
        /// <summary>
        /// Builds the repository from a connection string and provider name, passing keyColumn on
        /// to the base class.
        /// </summary>
        public ItemCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        /// <summary>
        /// Builds the repository on an existing DapperContext instead of opening one from a
        /// connection string.
        /// </summary>
        public ItemCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        /// <summary>
        /// The {where} and {orderby} tokens are left as placeholders and are not filled in this
        /// class. The column "order" is double-quoted because ORDER is a reserved SQL word.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	id,description,""order"",active,create_date,create_user,last_update,last_user,company_id,parent_id,is_deleted,widget_id
                        FROM marketplace_category {where} {orderby};";
            }
        }

        /// <summary>
        /// Count query for the same table, with the same {where} placeholder as selectSql.
        /// </summary>
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM marketplace_category {where};";
            }
        }

        /// <summary>
        /// The column list leaves out id, so the database supplies it. RETURNING * hands back the
        /// stored row, generated id included, so a caller can map it back to an object.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO marketplace_category(description,""order"",parent_id,create_date,create_user,last_update,last_user,company_id,is_deleted,active,status,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id,widget_id)
						VALUES (:description,:order,:parent_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:active,:status,:is_auto_publish,:auto_publish_date,:is_auto_archive,:auto_archive_date,:rendering_layout_template_id,:widget_id)
                        RETURNING *;";
            }
        }

        /// <summary>
        /// Writes every editable column except company_id, create_date and create_user, so those
        /// keep the values they were inserted with. The row is matched by :id, and RETURNING *
        /// yields the row as it stands after the update.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE marketplace_category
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

        /// <summary>
        /// Removes the row physically, whereas DeleteCategory below only sets is_deleted.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return "DELETE FROM marketplace_category WHERE id=:id;";
            }
        }

        //Item Category for Crumbs
        public List<Generic_DropdownList> GetItemCategoriesBreadcrumb(int companyID, int excludeProductCategoryId, bool isPublishedOnly)
        {
            // Builds one flat list in depth-first order: each root, then all of its descendants,
            // before the next root. Roots are labelled with their bare description and descendants
            // with their full path, e.g. [A "A", B "A > B", C "A > B > C", D "D"].
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();
            var allCategories = new List<itemCategoryTreeView>();
            var strCategoryQuery = "";

            // When isPublishedOnly is set, the query also requires status to equal the integer
            // value of the Published member. Deleted rows are left out in both cases.
            if (isPublishedOnly)
            {
                strCategoryQuery = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mag_Item_category_view WHERE company_id={0} AND is_deleted=false AND status = {1}", companyID, (int)MarketPlaceProductCategoryStatus.Published);
            }
            else
            {
                strCategoryQuery = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mag_Item_category_view WHERE company_id={0} AND is_deleted=false", companyID);
            }

            allCategories = QueryContext<itemCategoryTreeView>(strCategoryQuery).ToList();


            // A root is any row with parent_id 0. Roots are sorted ascending by their order value
            // before they are added.
            List<itemCategoryTreeView> parentItemCategories = allCategories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();
            if (parentItemCategories != null && parentItemCategories.Count > 0)
            {
                foreach (var parentCat in parentItemCategories)
                {
                    // Skipping the excluded category also skips its whole subtree, because the
                    // recursion below is never entered for it.
                    if (parentCat.id != excludeProductCategoryId)
                    {
                        result.Add(new Generic_DropdownList
                        {
                            value = parentCat.id,
                            text = parentCat.description
                        });

                        // Appends the descendants to the same result list in place, so they land
                        // right after their root.
                        getChildrenBreadcrumb(result, allCategories, parentCat.id, excludeProductCategoryId);
                    }
                }
            }

            return result;
        }

        
        /// <summary>
        /// Despite its name, excludeProductCategoryId picks the one category that is returned, with
        /// its whole subtree under children.
        /// </summary>
        public ItemCategoryTreeNode GetItemCategoryView(int companyID, int excludeProductCategoryId, bool isPublishedOnly = false)
        {
            ItemCategoryTreeNode ItemCategoryView = new ItemCategoryTreeNode();

            var allCategories = new List<itemCategoryTreeView>();


            //Query for Category
            string strCategoryQuery = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image,status,status_label,category_count,product_count,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id
            FROM mag_Item_category_view WHERE company_id={0}", companyID);

            allCategories = QueryContext<itemCategoryTreeView>(strCategoryQuery).ToList();

            // If no row has that id, the loop below never runs and a blank ItemCategoryTreeNode is
            // returned. If several rows matched, the last one would win, since each pass
            // overwrites the same node.
            List<itemCategoryTreeView> parentItemCategories = allCategories.Where(x => x.id == excludeProductCategoryId).OrderBy(x => x.order).ToList();

            //Query for Eligibility Search Keyword

            string strEligibilityQuery = string.Format(@"SELECT cs.product_category_id AS product_category_id, sk.id, sk.description FROM mag_product_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.is_deleted = false", companyID);
            // Keywords for the whole company are loaded once and matched to categories in memory
            // by product_category_id.
            var eligibleSearchKeywords = QueryContext<itemCategorySearchKeywordTreeNode>(strEligibilityQuery).ToList();


            if (parentItemCategories != null && parentItemCategories.Count > 0)
            {
                foreach (var cat in parentItemCategories)
                {
                    ItemCategoryView.id = cat.id;
                    ItemCategoryView.description = cat.description;
                    // Image bytes are returned as a PNG data URL. A null image becomes an empty
                    // string.
                    ItemCategoryView.image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "";
                    ItemCategoryView.order = cat.order;
                    ItemCategoryView.active = cat.active;
                    ItemCategoryView.status = cat.status;
                    // The label comes from the enum name for status, not from the view's
                    // status_label column.
                    ItemCategoryView.status_label = GetStatusLabel(cat.status);
                    ItemCategoryView.is_auto_publish = cat.is_auto_publish;
                    ItemCategoryView.auto_publish_date = cat.auto_publish_date;
                    ItemCategoryView.is_auto_archive = cat.is_auto_archive;
                    ItemCategoryView.auto_archive_date = cat.auto_archive_date;
                    ItemCategoryView.rendering_layout_template_id = cat.rendering_layout_template_id;
                    ItemCategoryView.product_count = cat.product_count;
                    ItemCategoryView.category_count = cat.category_count;
                    ItemCategoryView.parent_id = cat.parent_id;
                    ItemCategoryView.expanded = false;
                    // folder is true when at least one loaded row has this category as its parent.
                    ItemCategoryView.folder = IsParent(allCategories, cat.id);
                    // Builds the full subtree below this category, with keywords attached at every
                    // level.
                    ItemCategoryView.children = getChildren(allCategories, eligibleSearchKeywords, cat.id);
                    ItemCategoryView.ProductCategorySearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ?
                         eligibleSearchKeywords.Where(x => x.product_category_id == cat.id).Select(s => new ItemCategorySearchKeywordVM()
                         {
                             id = s.id, label = s.description, description = s.description, visible = true

                         }).ToList() : new List<ItemCategorySearchKeywordVM>();
                }
            }

            return ItemCategoryView;
        }

        /// <summary>
        /// Recursive helper for GetItemCategoriesBreadcrumb. It appends to the list it is given and
        /// returns that same list; callers ignore the return value.
        /// </summary>
        private List<Generic_DropdownList> getChildrenBreadcrumb(List<Generic_DropdownList> result, List<itemCategoryTreeView> allCategories, int parentId, int excludeProductCategoryId)
        {
            // Direct children of parentId, sorted by order so that siblings appear in display
            // order.
            List<itemCategoryTreeView> childItemCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

            if (childItemCategories != null && childItemCategories.Count > 0)
            {
                foreach (var cat in childItemCategories)
                {
                    // An excluded child is dropped together with everything below it.
                    if (cat.id != excludeProductCategoryId)
                    {
                        // A child's label is its full path from the root, built by walking up
                        // through parent_id.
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

        //Functions for Product Category
        private string getChildBreadcrumbDescription(string description, itemCategoryTreeView child, List<itemCategoryTreeView> allProductCategories)
        {
            // Prepends each ancestor's description, recursing up to the root. For C (parent B), B
            // (parent A) and A (parent 0) the result is "A > B > C". The walk stops at parent_id
            // 0, or at a parent that is not in the loaded list.
            if (child.parent_id != 0)
            {
                itemCategoryTreeView parent = allProductCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parent != null)
                {
                    description = getChildBreadcrumbDescription(parent.description, parent, allProductCategories) + " > " + description;
                }
            }

            return description;
        }

        /// <summary>
        /// Returns only the leaf categories, those that no loaded row names as a parent, each
        /// labelled with its full path. Example: A over B over C, plus a lone D, gives C "A &gt; B
        /// &gt; C" and D "D".
        /// </summary>
        public List<Generic_DropdownList> GetItemCategoriesLastChild(int companyID)
        {
            List<Generic_DropdownList> lastChildList = new List<Generic_DropdownList>();
            var allCategories = new List<itemCategoryTreeView>();

            string strCategoryQuery = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
            FROM mag_Item_category_view WHERE company_id={0} AND is_deleted=false", companyID);

            allCategories = QueryContext<itemCategoryTreeView>(strCategoryQuery).ToList();

            List<int> idLastChildList = new List<int>();
            if (allCategories != null && allCategories.Count > 0)
            {
                // Each category is checked against every row for children, so the work grows with
                // the square of the category count.
                foreach (var cat in allCategories)
                {
                    var childCategories = allCategories.Where(x => x.parent_id == cat.id).ToList();
                    if (childCategories == null || childCategories.Count == 0)
                    {
                        idLastChildList.Add(cat.id);
                    }
                }
            }

            if (idLastChildList != null && idLastChildList.Count > 0)
            {
                foreach (var catId in idLastChildList)
                {
                    // The lookup always finds a row, because every id in idLastChildList was taken
                    // from allCategories.
                    var cat = allCategories.Where(x => x.id == catId).FirstOrDefault();
                    Generic_DropdownList newItem = new Generic_DropdownList
                    {
                        value = catId,
                        text = getParentBreadCrum(cat.description, cat, allCategories)
                    };

                    lastChildList.Add(newItem);
                }
            }
            return lastChildList;
        }

        /// <summary>
        /// Same upward walk as getChildBreadcrumbDescription: it prepends ancestor descriptions
        /// joined with " &gt; " until it reaches parent_id 0 or a parent that is not loaded.
        /// </summary>
        private string getParentBreadCrum(string description, itemCategoryTreeView child, List<itemCategoryTreeView> allCategories)
        {
            if (child.parent_id != 0)
            {
                itemCategoryTreeView parent = allCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if (parent != null)
                {
                    description = getParentBreadCrum(parent.description, parent, allCategories) + " > " + description;
                }
            }

            return description;
        }


        //Item Category for Tree View
        public ItemCategoryTree GetItemCategoryTree(int companyID, int depth)
        {
            // Builds the whole non-deleted category forest of a company, with no limit on how deep
            // it goes.
            ItemCategoryTree tree = new ItemCategoryTree();
            tree.nodes = new List<ItemCategoryTreeNode>();
            var allCategories = new List<itemCategoryTreeView>();



            //Query for Category
            string strCategoryQuery = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,status,status_label,category_count,product_count,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id
            FROM mag_Item_category_view WHERE company_id={0} AND is_deleted = false", companyID);

            //Query for Eligibility Search Keyword

            string strEligibilityQuery = string.Format(@"SELECT cs.product_category_id AS product_category_id, sk.id, sk.description FROM mag_product_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.is_deleted = false", companyID);


            // Both result sets are loaded in full before the tree is built, so building it issues
            // no further queries.
            allCategories = QueryContext<itemCategoryTreeView>(strCategoryQuery).ToList();
            var eligibleSearchKeywords = QueryContext<itemCategorySearchKeywordTreeNode>(strEligibilityQuery).ToList();

            // Root categories have parent_id 0; each is built like any child, with its keywords.
            tree.nodes = getChildren(allCategories, eligibleSearchKeywords, 0);

            // Returns a tree with an empty nodes list when the company has no categories.
            return tree;
        }

        /// <summary>
        /// Recursive tree builder. Each call filters allCategories for direct children of parentId
        /// and builds one node per child, calling itself again for that child's children. A leaf
        /// gets an empty children list.
        /// </summary>
        private List<ItemCategoryTreeNode> getChildren(List<itemCategoryTreeView> allCategories, List<itemCategorySearchKeywordTreeNode> eligibleSearchKeywords, int parentId)
        {
            List<ItemCategoryTreeNode> treeNodes = new List<ItemCategoryTreeNode>();
            // Siblings are sorted ascending by order. The ties OrderBy leaves keep the order in
            // which the query returned them.
            List<itemCategoryTreeView> childItemCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

            if (childItemCategories != null && childItemCategories.Count > 0)
            {
                foreach (var cat in childItemCategories)
                {
                    // Node fields match the ones GetItemCategoryView fills in: a data URL for the
                    // image, the enum label for status, and expanded false.
                    treeNodes.Add(new ItemCategoryTreeNode()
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
                        ProductCategorySearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ?
                         eligibleSearchKeywords.Where(x => x.product_category_id == cat.id).Select(s => new ItemCategorySearchKeywordVM()
                         {
                             id = s.id,
                             label = s.description,
                             description = s.description,
                             visible = true

                         }).ToList() : new List<ItemCategorySearchKeywordVM>(),
                        children = getChildren(allCategories, eligibleSearchKeywords, cat.id)
                    });
                }
            }

            return treeNodes;
        }

        /// <summary>
        /// Despite the parameter name, parentId is the category being tested. The method is true
        /// when at least one loaded row names it as parent_id.
        /// </summary>
        private bool IsParent(List<itemCategoryTreeView> allCategories, int parentId)
        {
            List<itemCategoryTreeView> childItemCategories = allCategories.Where(x => x.parent_id == parentId).ToList();
            if (childItemCategories != null && childItemCategories.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An id of 0 means a new category. Any other id updates the existing row with that id.
        /// </summary>
        public ItemCategoryDetail UpsertItemCategory(ItemCategoryDetail data, int personID, int companyID)
        {
            ItemCategory category = new ItemCategory();
            if (data.id == 0)//insert
            {
                // On insert the company, creation and update audit fields are all stamped, with
                // the same user for both and the server's local time.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                category = new ItemCategory(data);
                category = Insert(category);
            }
            else //update
            {
                // On update only last_update and last_user are stamped. companyID is not applied,
                // and updateSql does not write company_id anyway.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                category = new ItemCategory(data);
                category = Update(category);
            }

            // Returns the row that came back from Insert or Update, wrapped as an
            // ItemCategoryDetail.
            return new ItemCategoryDetail(category);
        }

        /// <summary>
        /// Sets new order values on two categories, for example to swap two neighbours, using two
        /// separate UPDATE statements.
        /// </summary>
        public object UpdateCategoryOrder(ItemCategoryOrder categoryOrder)
        {
            string firstCategoryOrderUpdateSql = string.Empty;
            string secondCategoryOrderUpdateSql = string.Empty;

            firstCategoryOrderUpdateSql = string.Format(@"UPDATE marketplace_category SET ""order""={0} WHERE id='{1}' RETURNING *;",
                categoryOrder.firstProductCategoryOrder, categoryOrder.firstProductCategoryId);

            secondCategoryOrderUpdateSql = string.Format(@"UPDATE marketplace_category SET ""order""={0} WHERE id='{1}' RETURNING *;",
                categoryOrder.secondProductCategoryOrder, categoryOrder.secondProductCategoryId);

            // The returned rows are fetched but not inspected. The method returns true whatever
            // the updates matched.
            ItemCategoryDetail affectedCategoryFirst = QueryContext<ItemCategoryDetail>(firstCategoryOrderUpdateSql).FirstOrDefault();
            ItemCategoryDetail affectedCategorySecond = QueryContext<ItemCategoryDetail>(secondCategoryOrderUpdateSql).FirstOrDefault();

            return true;
        }

        public string GetItemCategoryBreadcrumb(int category_id)
        {
            string breadcrumb = "";

            // Walks up from category_id to the root through parent_id, then sorts by the number of
            // steps taken, largest first, so the path reads root first. For example, with 7 (parent 3),
            // 3 (parent 1), 1 (parent 0) the result is "1 > 3 > 7" by description.
            string strBreadcrumbQuery = string.Format(@"with recursive tree(id, description, parent_id, depth) as (select n.id, n.description, n.parent_id, 0 from marketplace_category n where n.id = {0} union all select n.id, n.description, n.parent_id, t.depth + 1 from marketplace_category n join tree t on(n.id = t.parent_id)) select description from tree order by depth desc;", category_id);

            // The result is empty when category_id does not exist, and the method then returns an
            // empty string. Ancestors are included even if they are marked deleted.
            List<string> breadcrumbList = QueryContext<string>(strBreadcrumbQuery).ToList();

            if (breadcrumbList != null && breadcrumbList.Count > 0)
            {
                breadcrumb = String.Join(" > ", breadcrumbList);
            }

            return breadcrumb;
        }

        /// <summary>
        /// Renumbers the siblings under parent_id as 0, 1, 2 and so on, keeping their current
        /// relative order. It leaves out category_id itself and only looks at non-deleted rows of
        /// category_id's company.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            string strReOrderCategorySql = string.Empty;
            string strReOrderCategoryUpdateSql = string.Empty;

            //Retrieve Product Category List

            strReOrderCategorySql = string.Format(@"SELECT * FROM marketplace_category WHERE parent_id = {0} AND id != {1} AND is_deleted = false AND company_id = (SELECT company_id FROM marketplace_category WHERE id = {1}) ORDER BY ""order"";", parent_id, category_id);

            // Example: siblings with order 2, 5 and 9 are renumbered to 0, 1 and 2. category_id
            // keeps whatever order it already has.
            List<ItemCategoryDetail> categories = QueryContext<ItemCategoryDetail>(strReOrderCategorySql).ToList();

            if (categories != null && categories.Count > 0)
            {
                for (int index = 0; index < categories.Count; index++)
                {
                    // Each sibling gets its own UPDATE statement, keyed by id, and the new order
                    // is the sibling's position in the sorted list.
                    strReOrderCategoryUpdateSql = String.Format(@"UPDATE marketplace_category SET ""order"" = {0} WHERE id = {1};", index, categories[index].id);
                    ItemCategoryDetail affectedCategory = QueryContext<ItemCategoryDetail>(strReOrderCategoryUpdateSql).FirstOrDefault();
                }
            }

            return true;
        }

        /// <summary>
        /// Casts the integer to ProductCategoryStatus and returns the member name. A value with no
        /// named member comes back as its digits, e.g. "7".
        /// </summary>
        private string GetStatusLabel(int status)
        {

            ProductCategoryStatus statusEnum = (ProductCategoryStatus)status;
            return statusEnum.ToString();
        }

        /// <summary>
        /// Soft-deletes the category by setting is_deleted. Its child rows are not touched. An id
        /// of 0 is skipped, and the id passed in is returned either way.
        /// </summary>
        public int DeleteCategory(int id)
        {
            string deleteCommandText = string.Empty;
            if (id != 0)
            {
                deleteCommandText = String.Format(@"UPDATE marketplace_category SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(deleteCommandText);
            }

            return id;
        }

        /// <summary>
        /// The inner join leaves out categories with no marketplace_category_attachment row. A
        /// category with several attachments appears once for each of them.
        /// </summary>
        public List<ItemCategory> GetMarketplaceItemCategory(int CompanyID, int ParentID)
        {
            string query = string.Format(@"select marketplace_category.id, marketplace_category.description, file_data from marketplace_category  
                                           inner join marketplace_category_attachment on marketplace_category_attachment.cat_id = marketplace_category.id 
                                           where marketplace_category.is_deleted = false and marketplace_category.company_id = {0} 
                                           and marketplace_category.parent_id = {1}  and marketplace_category.is_deleted = false order by marketplace_category.order asc;", CompanyID, ParentID);

            // Only id, description and image are copied into the result. file_data is turned into
            // a PNG data URL, or an empty string when it is null.
            List<ItemCategory> cat_list = QueryContext<ItemCategory>(query).ToList();
            List<ItemCategory> result = new List<ItemCategory>();


            if (cat_list != null)
            {
                foreach (var c in cat_list)
                {
                    result.Add(new ItemCategory()
                    {
                        id = c.id,
                        description = c.description,
                        image = c.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(c.file_data) : ""
                    });
                }
            }

            return result;

        }

        /// <summary>
        /// The returned object carries the category's parent_id in its id property, together with
        /// the category's own description. It is null when no row has that id.
        /// </summary>
        public ItemCategory GetProductsBreadCrumbs(int id)
        {
            string sql = string.Format(@"select parent_id as id ,description from marketplace_category where id = {0};", id);

            return QueryContext<ItemCategory>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Returns one direct child of id, chosen with no sort order and no is_deleted filter, or
        /// null when there are no children. The new ItemCategory set at the start is always
        /// replaced.
        /// </summary>
        public ItemCategory GetCategoryChildID(int id)
        {
            var result = new ItemCategory();
            string sql = string.Format(@"select id ,description from marketplace_category where parent_id = {0};", id);

            result = QueryContext<ItemCategory>(sql).FirstOrDefault();

            return result;
        }


        /// <summary>
        /// Loads only the direct, non-deleted children of parentId, already sorted by order in SQL.
        /// Their products and subcategories are left as empty lists.
        /// </summary>
        public ItemCategoryDTO getCategoriesByParentId(int companyID, int parentId, bool loadImage)
        {
            ItemCategoryDTO result = new ItemCategoryDTO();
            result.categories = new List<ItemCategoryNodeDTO>();
            var allCategories = new List<itemCategoryTreeView>();

            //Query for Category
            string strCategoryQuery = string.Format(@"SELECT mpcv.id, mpcv.parent_id, mpcv.description,mpcv.image,mpcv.order
                            FROM mag_Item_category_view mpcv WHERE mpcv.company_id={0} AND mpcv.is_deleted=false AND mpcv.parent_id = {1} ORDER BY ""order"" 
                            ", companyID, parentId);

            allCategories = QueryContext<itemCategoryTreeView>(strCategoryQuery).ToList();


            if (allCategories != null && allCategories.Count > 0)
            {
                

                foreach (var cat in allCategories)
                {
                    result.categories.Add(new ItemCategoryNodeDTO()
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null && loadImage ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        products = new List<ItemDTO>(),
                        subcategories = new List<ItemCategoryNodeDTO>()
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Turns a layout id into the name of its MagRenderingLayoutTemplate member. An id of 0
        /// gives an empty string.
        /// </summary>
        private string GetRenderingLayoutCode(int rendering_layout_id)
        {
            string renderingLayoutLabel = "";

            if (rendering_layout_id != 0)
            {
                MagRenderingLayoutTemplate renderingTemplate = (MagRenderingLayoutTemplate)rendering_layout_id;
                renderingLayoutLabel = renderingTemplate.ToString();
            }
           

            return renderingLayoutLabel;
        }
    }
}
