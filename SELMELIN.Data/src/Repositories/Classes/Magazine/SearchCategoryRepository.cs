/*
 * Reads and writes hierarchical search categories in mag_search_category, where parent_id 0 marks
 * a root and "order" ranks siblings. The SQL text properties override members of the generic
 * Dapper repository, whose Insert and Update are called here by the upsert and scheduling methods.
 * Each tree or label method loads a company's non-deleted categories once into a flat list, then
 * follows parent_id links recursively in memory to build nested nodes or " > "-joined path labels.
 * The ordering methods write order values directly, and the scheduling methods find rows whose
 * auto-publish or auto-archive date has passed so a caller can change their status.
 */
using SynoTo.Data.Dapper;
using Dapper;
using log4net;
using Npgsql;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
	/// <summary>
	/// Repository for SearchCategory rows, keyed by the column name handed to the base constructor.
	/// </summary>
	public class SearchCategoryRepository : DapperRepository<SearchCategory>
	{
		/// <summary>
		/// Only the connection-string constructor assigns this; after the context constructor it
		/// stays null.
		/// </summary>
		private SearchItemRepository searchItemRepo { get; set; }

		public SearchCategoryRepository(string connstr, string providerName, string keyColumn)
		: base(connstr, providerName, keyColumn)
		{
			// The item repository gets its own instance on the same connection string, with its
			// key column fixed to "id" rather than the keyColumn passed in.
			searchItemRepo = new SearchItemRepository(connstr, providerName, "id");
		}

		/// <summary>
		/// Shares an existing DapperContext and does not create the item repository.
		/// </summary>
		public SearchCategoryRepository(DapperContext ctx, string keyColumn)
		: base(ctx, keyColumn)
		{

		}


        /// <summary>
        /// Column list for reads; "order" is double-quoted because ORDER is a reserved word in
        /// PostgreSQL.
        /// </summary>
        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} tokens are literal text, so this string is a template
                // to be filled in, not runnable SQL.
                return @"SELECT	id,parent_id,code,description,comment,""order"",active,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_search_category {where} {orderby};";
            }
        }
        public override string countSql
        {
            get
            {
                // Same {where} token as selectSql, so a count can use the same filter as the
                // select.
                return @"SELECT count(id) FROM mag_search_category {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // The insert does not write code or comment, and RETURNING * hands back the stored
                // row with its generated id.
                return @"INSERT INTO mag_search_category(description,""order"",parent_id,create_date,create_user,last_update,last_user,company_id,is_deleted,active,status,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id)
						VALUES (                        :description,:order,:parent_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:active,:status,:is_auto_publish,:auto_publish_date,:is_auto_archive,:auto_archive_date,:rendering_layout_template_id)
                        RETURNING *;";
            }
        }
        public override string updateSql
        {
            get
            {
                // The update leaves create_date, create_user and company_id alone, so creation
                // stamps and company ownership keep their first values; RETURNING * gives back the
                // updated row.
                return @"UPDATE mag_search_category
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
                                rendering_layout_template_id=:rendering_layout_template_id
                         WHERE id=:id
                            RETURNING *;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Removes the row outright, unlike the is_deleted flag that every read in this
                // class filters on.
                return @"DELETE FROM mag_search_category WHERE id=:id;";
            }
        }

        /// <summary>
        /// Builds a flat dropdown list in depth-first order: each root is followed by all of its
        /// descendants, and siblings are sorted by order. Roots show their plain description, while
        /// deeper entries show the full path. Skipping the excluded id also drops its whole
        /// subtree, because the walk never descends below it. Example: A(1) &gt; B(2) &gt; C(3)
        /// with excludeCategoryId 2 yields only [1:"A"]; with 0 it yields [1:"A", 2:"A &gt; B",
        /// 3:"A &gt; B &gt; C"].
        /// </summary>
        public List<Generic_DropdownList> GetSearchCategoriesBreadcrumb(int companyID, int excludeCategoryId)
        {
            List<Generic_DropdownList> _res = new List<Generic_DropdownList>();
            List<SearchCategoryTreeView> categories;

            string sql = @"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image
							FROM mag_search_category_view WHERE company_id=:companyID AND is_deleted=false";

            // The company id is bound as a Dapper parameter, and a single query supplies every
            // level of the tree.
            categories = context.conn.Query<SearchCategoryTreeView>(sql, new { companyID }).ToList();

            // Roots are the rows with parent_id 0; a row whose parent is missing from the list is
            // reached neither here nor from any root.
            List<SearchCategoryTreeView> lvl0 = categories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if (lvl0 != null && lvl0.Count > 0)
            {
                foreach (SearchCategoryTreeView category in lvl0)
                {
                    if (category.id != excludeCategoryId)
                    {
                        _res.Add(new Generic_DropdownList
                        {
                            value = category.id,
                            text = category.description
                        });

                        // Appends this root's descendants directly after it, which gives the
                        // depth-first order.
                        getChildrenBreadcrumb(_res, categories, category.id, excludeCategoryId);
                    }
                }
            }

            return _res;
        }

        /// <summary>
        /// Adds to the caller's list in place, and the caller ignores the returned reference
        /// because it is the same list.
        /// </summary>
        private List<Generic_DropdownList> getChildrenBreadcrumb(List<Generic_DropdownList> result, List<SearchCategoryTreeView> allCategories, int parentId, int excludeCategoryId)
        {
            // Each call rescans the whole list for children, so the cost grows with the number of
            // categories times the number of tree nodes.
            List<SearchCategoryTreeView> children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

            if (children != null && children.Count > 0)
            {
                foreach (SearchCategoryTreeView child in children)
                {
                    // A matching id is skipped together with its descendants, because the
                    // recursive call below sits inside this branch.
                    if (child.id != excludeCategoryId)
                    {
                        result.Add(new Generic_DropdownList
                        {
                            value = child.id,
                            text = getChildBreadcrumbDescription(child.description, child, allCategories)
                        });
                        // Recursing right after the Add keeps each child's subtree next to it in
                        // the list.
                        getChildrenBreadcrumb(result, allCategories, child.id, excludeCategoryId);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Returns the root-to-node path for one category, for example "A &gt; B &gt; C" when given
        /// C's id. If the id is not among the company's non-deleted rows, the result is the empty
        /// string.
        /// </summary>
        public string GetSingleSearchCategoriesBreadcrumb(int companyID, int searchCategoryId)
        {
            string result = "";
            List<SearchCategoryTreeView> categories;

            // The company id is interpolated into the SQL text rather than bound as a parameter.
            string sql = $@"SELECT id,parent_id,code,description,comment,'order',active,company_id,image
							FROM mag_search_category_view WHERE company_id={companyID} AND is_deleted=false";

            categories = QueryContext<SearchCategoryTreeView>(sql).ToList();

            var searchCategory = categories.Where(x => x.id == searchCategoryId).FirstOrDefault();

            if(searchCategory != null)
            {
                result = searchCategory.description;
                // Starts the upward walk from the parent, because the category's own description
                // is already in result.
                result = getSingleChildrenBreadcrumb(result, categories, searchCategory.parent_id);
            }
            

            return result;
        }

        /// <summary>
        /// The parameter named searchCategoryId holds the id of the next ancestor to look up. The
        /// walk stops when that id is not in the list, as with parent_id 0, so parent links must
        /// eventually reach such an id.
        /// </summary>
        private string getSingleChildrenBreadcrumb(string result, List<SearchCategoryTreeView> allCategories, int searchCategoryId)
        {
            var searchCategory = allCategories.Where(x => x.id == searchCategoryId).FirstOrDefault();
            if (searchCategory != null)
            {
                // Prepending builds the path from the root downward: with result "C" and parent B,
                // it becomes "B > C", and then "A > B > C".
                result = searchCategory.description + " > " + result;
                result = getSingleChildrenBreadcrumb(result, allCategories, searchCategory.parent_id);
            }
            return result;
        }

        /// <summary>
        /// Returns the full path ending in the given description by resolving ancestors first; a
        /// root, or a node whose parent row is absent, returns its description unchanged.
        /// </summary>
        private string getChildBreadcrumbDescription(string description, SearchCategoryTreeView child, List<SearchCategoryTreeView> allCategories)
        {
            if(child.parent_id != 0)
            {
                var parent = allCategories.Where(x => x.id == child.parent_id).FirstOrDefault();
                if(parent != null)
                {
                    // The recursion returns the parent's own full path, so for B under A the value
                    // is "A" + " > " + "B".
                    description = getChildBreadcrumbDescription(parent.description, parent, allCategories) + " > " + description;
                }
            }
            return description;
        }

        /// <summary>
        /// Lists only leaf categories, meaning those that no row names as parent, each labelled
        /// with its full path and kept in query row order. This method reads mag_category_view, not
        /// the search-category view used by the other methods.
        /// </summary>
        public List<Generic_DropdownList> GetSearchCategoriesLastChild(int companyID)
        {
            List<Generic_DropdownList> _res = new List<Generic_DropdownList>();
            List<SearchCategoryTreeView> categories;

            string sql = $@"SELECT id,parent_id,code,description,comment,'order',active,company_id,image
							FROM mag_category_view WHERE company_id={companyID} AND is_deleted=false";

            categories = QueryContext<SearchCategoryTreeView>(sql).ToList();

            // First pass: collect the ids that have no children anywhere in the loaded list.
            List<int> lastChildren = new List<int>();
            if (categories != null && categories.Count > 0)
            {
                foreach (var cat in categories)
                {
                    // A category is a leaf when no row has its id as parent_id, so a root with no
                    // children also counts as a leaf.
                    List<SearchCategoryTreeView> children = categories.Where(x => x.parent_id == cat.id).ToList();
                    if(children == null || children.Count == 0)
                    {
                        lastChildren.Add(cat.id);
                    }
                }
            }

            // Second pass: turn each leaf id into a dropdown entry with a path label.
            if(lastChildren != null && lastChildren.Count > 0)
            {
                foreach(int catId in lastChildren)
                {
                    // The id came from this same list, so the lookup always finds a row.
                    SearchCategoryTreeView cat = categories.Where(x => x.id == catId).FirstOrDefault();

                    Generic_DropdownList catitem = new Generic_DropdownList
                    {
                        value = catId,
                        text = getParentBreadCrum(cat.description, cat, categories)
                    };
                    _res.Add(catitem);
                }
            }

            return _res;
        }

        /// <summary>
        /// Resolves ancestors first and joins them with " &gt; ", ending with the given
        /// description; a root, or a node whose parent row is missing, keeps its description alone.
        /// </summary>
        private string getParentBreadCrum(string description, SearchCategoryTreeView child, List<SearchCategoryTreeView> allCategories)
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
        /// Builds the nested admin tree for a company from two queries, the categories and their
        /// keyword links. Roots are sorted by order, and getChildren builds every deeper level all
        /// the way down. Each node carries its own keywords, and folder is true when it has any
        /// child.
        /// </summary>
        public SearchCategoryTree GetSearchCategoryTree(int companyID, int depth)
        {
            SearchCategoryTree tree = new SearchCategoryTree
            {
                nodes = new List<SearchCategoryTreeNode>()
            };

            List<SearchCategoryTreeView> categories;
            List<CategorySearchKeywordTreeNode> eligibleSearchKeywords;

            // The view supplies the computed status_label and category_count columns, which the
            // base table select does not list.
            string sql = $@"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image,status,status_label,category_count,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id
							FROM mag_search_category_view WHERE company_id={companyID} AND is_deleted=false";

            // The keyword links are loaded once for the whole company and then filtered per node
            // in memory by search_category_id.
            string sql2 = $@"SELECT cs.search_category_id AS search_category_id, sk.id, sk.description FROM mag_search_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={companyID} AND cs.is_deleted = false";

            categories = QueryContext<SearchCategoryTreeView>(sql).ToList();
            eligibleSearchKeywords = QueryContext<CategorySearchKeywordTreeNode>(sql2).ToList();

            // Only rows with parent_id 0 start the tree; every other row is reached through
            // recursion from its parent.
            List<SearchCategoryTreeView> lvl0 = categories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if(lvl0 != null && lvl0.Count > 0)
            {
                foreach(SearchCategoryTreeView cat in lvl0)
                {
                    // A stored image becomes a PNG data URI and a missing one becomes "". Nodes
                    // start collapsed, and a category with no linked keywords gets an empty list
                    // rather than null.
                    var node = new SearchCategoryTreeNode
                    {
                        id = cat.id,
                        code = cat.code,
                        description = cat.description,
                        comment = cat.comment,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        active = cat.active,
                        status = cat.status,
                        status_label = cat.status_label,
                        is_auto_publish = cat.is_auto_publish,
                        auto_publish_date = cat.auto_publish_date,
                        is_auto_archive = cat.is_auto_archive,
                        auto_archive_date = cat.auto_archive_date,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        category_count = cat.category_count,
                        parent_id = cat.parent_id,
                        expanded = false,
                        folder = IsParent(categories, cat.id),
                        SearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ? eligibleSearchKeywords.Where(x => x.search_category_id == cat.id).Select(s => new CategorySearchKeywordVM
                        {
                            id = s.id,
                            label = s.description,
                            description = s.description,
                            visible = true
                        }).ToList() : new List<CategorySearchKeywordVM>(),
                        children = getChildren(categories, eligibleSearchKeywords, cat.id)
                    };

                    // Nodes keep the sorted order of lvl0.
                    tree.nodes.Add(node);
                }
            }

            return tree;
        }

        /// <summary>
        /// Builds one level of child nodes for parentId, sorted by order, and recurses into each
        /// child to build its subtree. The node fields match the root nodes built in
        /// GetSearchCategoryTree, so a field added there should also be added here.
        /// </summary>
        private List<SearchCategoryTreeNode> getChildren(List<SearchCategoryTreeView> allCategories, List<CategorySearchKeywordTreeNode> eligibleSearchKeywords, int parentId)
        {
            List<SearchCategoryTreeNode> result = new List<SearchCategoryTreeNode>();

            // An id with no children returns an empty list, which ends the recursion for that
            // branch.
            List<SearchCategoryTreeView> children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();
            if(children != null && children.Count > 0)
            {
                foreach(SearchCategoryTreeView cat in children)
                {
                    // folder is computed from the full list, so it reflects children that exist at
                    // any depth below.
                    var node = new SearchCategoryTreeNode
                    {
                        id = cat.id,
                        code = cat.code,
                        description = cat.description,
                        comment = cat.comment,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        active = cat.active,
                        status = cat.status,
                        status_label = cat.status_label,
                        is_auto_publish = cat.is_auto_publish,
                        auto_publish_date = cat.auto_publish_date,
                        is_auto_archive = cat.is_auto_archive,
                        auto_archive_date = cat.auto_archive_date,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        category_count = cat.category_count,
                        parent_id = cat.parent_id,
                        folder = IsParent(allCategories, cat.id),
                        expanded = false,
                        SearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ? eligibleSearchKeywords.Where(x => x.search_category_id == cat.id).Select(s => new CategorySearchKeywordVM
                        {
                            id = s.id,
                            label = s.description,
                            description = s.description,
                            visible = true
                        }).ToList() : new List<CategorySearchKeywordVM>(),
                        children = getChildren(allCategories, eligibleSearchKeywords, cat.id)
                    };

                    result.Add(node);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true when any loaded row names this id as its parent_id; the argument is the
        /// candidate parent's id.
        /// </summary>
        private bool IsParent(List<SearchCategoryTreeView> allCategories, int parentId)
        {
            List<SearchCategoryTreeView> children = allCategories.Where(x => x.parent_id == parentId).ToList();
            if (children != null && children.Count > 0)
                return true;

            return false;
        }
        /// <summary>
        /// Inserts when data.id is 0 and updates otherwise, stamping the audit fields with local
        /// DateTime.Now and personID. The result is the row returned by the database, wrapped as a
        /// SearchCategoryDetail.
        /// </summary>
        public SearchCategoryDetail UpsertSearchCategory(SearchCategoryDetail data, int personID, int companyID)
        {
            string sql = string.Empty;

            SearchCategory result = new SearchCategory();

            // Id 0 is the marker for a new category, and the database assigns the real id.
            if (data.id == 0)
            {
                // company_id is set only on insert, and updateSql never writes it, so a category
                // cannot change company through this method.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                result = new SearchCategory(data);
                result = Insert(result);
                
            }
            else
            {
                // On update only the last-change stamps are refreshed, because updateSql does not
                // touch the creation columns.
                data.last_update = DateTime.Now;
                data.last_user = personID;

                result = new SearchCategory(data);
                result = Update(result);
                
            }

            // Wrapping the returned row means the caller sees values as stored, including the id
            // generated on insert.
            return new SearchCategoryDetail(result);
        }
        /// <summary>
        /// Writes new order values for two categories, typically exchanging their positions. The
        /// two updates run as separate statements, and the method always returns true, because the
        /// returned rows are discarded.
        /// </summary>
        public object UpdateSearchCategoryOrder(SearchCategoryOrder categoryOrder)
        {
            string query = string.Empty;
            string query2 = string.Empty;

            // Ids and orders are formatted into the SQL text, and each id is quoted as a string
            // literal that PostgreSQL compares against the id column.
            query = string.Format(@"UPDATE mag_search_category SET ""order""={0} WHERE id='{1}' RETURNING *;", categoryOrder.firstSearchCategoryOrder, categoryOrder.firstSearchCategoryId);
            query2 = string.Format(@"UPDATE mag_search_category SET ""order""={0} WHERE id='{1}' RETURNING *;", categoryOrder.secondSearchCategoryOrder, categoryOrder.secondSearchCategoryId);

            QueryContext<SearchCategoryDetail>(query).FirstOrDefault();
            QueryContext<SearchCategoryDetail>(query2).FirstOrDefault();

            // The true result does not show whether either row matched.
            return true;
        }
        /// <summary>
        /// Renumbers the siblings under parent_id to 0..n-1 in their current order, leaving out
        /// category_id and limiting the set to that category's company. Example: siblings with
        /// orders 2, 5 and 9 become 0, 1 and 2. Always returns true.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            string query = string.Empty;
            string query2 = string.Empty;

            // The subquery takes the company from category_id's own row, so the excluded category
            // must still exist for any sibling to match.
            query = string.Format(@"SELECT * FROM mag_search_category WHERE parent_id = {0} AND id != {1} AND company_id = (SELECT company_id FROM mag_search_category WHERE id = {1}) ORDER BY ""order"";", parent_id, category_id);
            var categories = QueryContext<SearchCategoryDetail>(query).ToList();

            if(categories != null && categories.Count > 0)
            {
                // The loop index becomes the new order, so the rows must stay in the "order"
                // sequence returned by the query.
                for (int i = 0; i < categories.Count; i++)
                {
                    // One UPDATE is issued per sibling, and nothing groups them into a single
                    // transaction.
                    query2 = string.Format(@"UPDATE mag_search_category SET ""order"" = {0} WHERE id = {1};", i, categories[i].id);

                    QueryContext<SearchCategoryDetail>(query2).FirstOrDefault();
                }
            }
            
            // A parent with no other children is still reported as true.
            return true;
        }

        /// <summary>
        /// Returns the company's active, non-deleted roots sorted by order, each with its direct
        /// active children. Grandchildren are not loaded, so second-level nodes carry empty
        /// subcategories, and searchitems is always empty.
        /// </summary>
        public SearchCategoryDTO getTopLevelCategories(int companyID)
        {
            SearchCategoryDTO result = new SearchCategoryDTO
            {
                categories = new List<SearchCategoryNodeDTO>()
            };

            List<SearchCategoryTreeView> categories;

            // The IN subquery limits rows to roots and children of roots, and the outer filters
            // remove inactive or deleted ones; a child of an inactive root is loaded but never
            // attached to a node.
            string sql = @"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image
							FROM mag_search_category_view WHERE company_id=:companyID AND is_deleted = false AND active = true AND (parent_id = 0 OR parent_id IN(SELECT id FROM mag_search_category WHERE parent_id=0))";

            categories = context.conn.Query<SearchCategoryTreeView>(sql, new { companyID }).ToList();

            // Only the roots start the result, and their children are attached through
            // getSubCategory.
            List<SearchCategoryTreeView> lvl0 = categories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if (lvl0 != null && lvl0.Count > 0)
            {
                foreach (SearchCategoryTreeView cat in lvl0)
                {
                    // Images are encoded as PNG data URIs, or "" when absent, in the same way as
                    // the admin tree.
                    var node = new SearchCategoryNodeDTO
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        parent_id = cat.parent_id,
                        searchitems = new List<SearchItemDTO>(),
                        subcategories = getSubCategory(categories, cat.id, companyID)
                    };

                    result.categories.Add(node);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the direct non-deleted children of categoryId, sorted by order. Unlike
        /// getTopLevelCategories, this query has no active filter, so inactive children are
        /// included.
        /// </summary>
        public List<SearchCategoryNodeDTO> getSubCategoryDetails(int categoryId, int companyID)
        {
            List<SearchCategoryTreeView> categories;

            // The query already limits rows to this parent, so getSubCategory then only needs to
            // sort and map them.
            string sql = @"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image
							FROM mag_search_category_view WHERE company_id=:companyID AND parent_id=:categoryId AND is_deleted=false";

            categories = context.conn.Query<SearchCategoryTreeView>(sql, new { companyID, categoryId }).ToList();

            // The companyID argument is passed through but is not read by getSubCategory.
            return getSubCategory(categories, categoryId, companyID);
        }

        /// <summary>
        /// Maps one level only: it does not recurse, so each node's subcategories and searchitems
        /// start empty.
        /// </summary>
        private List<SearchCategoryNodeDTO> getSubCategory(List<SearchCategoryTreeView> allCategories, int parentId, int companyId)
        {
            List<SearchCategoryNodeDTO> result = new List<SearchCategoryNodeDTO>();

            List<SearchCategoryTreeView> children = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();
            if (children != null && children.Count > 0)
            {
                foreach (SearchCategoryTreeView cat in children)
                {
                    // Nodes come out sorted by order, and the image is turned into a data URI when
                    // bytes are present.
                    var node = new SearchCategoryNodeDTO
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        parent_id = cat.parent_id,
                        subcategories = new List<SearchCategoryNodeDTO>(),
                        searchitems = new List<SearchItemDTO>()
                    };

                    result.Add(node);
                }
            }

            return result;
        }

        //// START - SCHEDULE RELEASING
        public List<SearchCategory> Get_Search_Categories_To_Publish()
        {
            // Picks rows with status 10 whose auto-publish flag is set and whose publish date has
            // passed by the database's now().
            string query = $@"SELECT * FROM mag_search_category WHERE status = {10} AND is_auto_publish = true AND auto_publish_date <= now()";
            return QueryContext<SearchCategory>(query).ToList();
        }
        /// <summary>
        /// Picks every row whose auto-archive flag is set and whose archive date has passed,
        /// whatever its current status or deleted flag.
        /// </summary>
        public List<SearchCategory> Get_Search_Categories_To_Archive()
        {
            // Neither this query nor the publish query filters by company, so rows from every
            // company are returned.
            string query = $@"SELECT * FROM mag_search_category WHERE is_auto_archive = true AND auto_archive_date <= now()";

            return QueryContext<SearchCategory>(query).ToList();
        }

        /// <summary>
        /// Sets the new status on the given entity and saves it through the inherited Update.
        /// </summary>
        public void Update_Scheduled_Search_Category_Status(SearchCategory item, int status)
        {
            // The entity is changed in place, so the caller's object carries the new status after
            // the call.
            item.status = status;
            // updateSql writes every listed column from this object, so item should be a full row
            // as loaded, such as one from the two queries above.
            Update(item);
        }
        //// END - SCHEDULE RELEASING
    }
}
