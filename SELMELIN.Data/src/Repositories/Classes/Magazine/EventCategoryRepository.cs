/*
 * Stores event categories in the mag_event_category table and reads them back in several shapes
 * for a Dapper-based repository base class. The base class gets SQL templates for select, count,
 * insert, update and delete. Most read methods run one query for all of a company's categories
 * from mag_event_category_view and build the hierarchy in memory: top-level rows have parent_id 0,
 * and children are found recursively by parent_id and sorted by order. The results are nested tree
 * nodes, flat dropdown lists whose text is a " > " path, or DTOs that also carry events and widget
 * settings from two helper repositories made in the constructors. Upserts turn auto publish and
 * archive dates from the user's time zone into UTC, and the tree readers turn them back; the
 * scheduled-job methods read and change status.
 */
using SynoTo.Data.Dapper;
using SELMELIN.Data.Repositories.Classes.Magazine.Event;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Magazine.Events;
using SELMELIN.POCOs.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    /// <summary>
    /// Event categories form a hierarchy through parent_id, where 0 marks a top-level category;
    /// every method that builds a tree or path relies on that rule.
    /// </summary>
    public class EventCategoryRepository : DapperRepository<EventCategory>
    {
        /// <summary>
        /// Supplies the events for each category node built by getTopLevelCategories and
        /// getSubCategory; it is made in both constructors with the same connection settings as
        /// this repository.
        /// </summary>
        private MagEventRepository magEventRepo { get; set; }
        /// <summary>
        /// Looks up widget settings for top-level category DTOs, either by the category's own
        /// widget_id or by the company's Event-page default.
        /// </summary>
        private WidgetSettingRepository widgetSettingRepo { get; set; }

        /// <summary>
        /// The helper repositories get the key column "id" whatever keyColumn is passed here, while
        /// the context constructor below passes keyColumn on to them.
        /// </summary>
        public EventCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            magEventRepo = new MagEventRepository(connstr, providerName, "id");
            widgetSettingRepo = new WidgetSettingRepository(connstr, providerName, "id");
        }

        /// <summary>
        /// Both helper repositories share the given DapperContext, so all three repositories work
        /// through one context.
        /// </summary>
        public EventCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            magEventRepo = new MagEventRepository(ctx, keyColumn);
            widgetSettingRepo = new WidgetSettingRepository(ctx, keyColumn);
        }

        /// <summary>
        /// This is a template rather than finished SQL: {where} and {orderby} are tokens in the
        /// text. The column list leaves out status and the auto publish, archive and layout columns
        /// that insert and update write. The order column is quoted because ORDER is a reserved
        /// word in SQL.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	id,parent_id,description,""order"",active,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_event_category {where} {orderby};";
            }
        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_event_category {where};";
            }
        }
        /// <summary>
        /// The :name parameters are bound from the entity's properties. id is not listed, so the
        /// database assigns it, and RETURNING * hands back the stored row with that id, which
        /// UpsertEventCategory turns into its result.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_event_category(description,""order"",parent_id,create_date,create_user,last_update,last_user,company_id,is_deleted,active,status,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id)
						VALUES (:description,:order,:parent_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:active,:status,:is_auto_publish,:auto_publish_date,:is_auto_archive,:auto_archive_date,:rendering_layout_template_id)
                        RETURNING *;";
            }
        }
        /// <summary>
        /// company_id, create_date and create_user are not in the SET list, so an update keeps
        /// their stored values whatever the entity holds. RETURNING * gives back the row as saved.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE mag_event_category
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
        /// <summary>
        /// This removes the row itself, while every read method here only hides rows by filtering
        /// on is_deleted=false.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_event_category WHERE id=:id;";
            }
        }

        #region Breadcrumb
        /// <summary>
        /// Returns a company's categories as a flat list in depth-first order. Top-level entries
        /// show just their description, and deeper entries show the full " &gt; " path. When a row
        /// matches excludeEventCategoryId, the recursion below it is never entered, so its whole
        /// subtree is left out. For example, with roots A (order 1) and B (order 2), and C under A,
        /// the list is A, "A &gt; C", B; excluding A leaves only B.
        /// </summary>
        public List<Generic_DropdownList> GetEventCategoriesBreadcrumb(int companyID, int excludeEventCategoryId, bool isPublishedOnly)
        {
            List<Generic_DropdownList> list = new List<Generic_DropdownList>();
            List<EventCategoryTreeView> eventCategories;

            string query = "";

            // With isPublishedOnly set, only Published rows load. A published child whose parent
            // is not published is never reached, because the walk starts only from loaded roots.
            if (isPublishedOnly)
            {
                query = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mag_event_category_view WHERE company_id={0} AND is_deleted=false AND status = {1}", companyID, (int)EventCategoryStatus.Published);
            }
            else
            {
                query = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mag_event_category_view WHERE company_id={0} AND is_deleted=false", companyID);
            }

            // All matching rows are loaded at once; the hierarchy is then built from this
            // in-memory list with no further queries.
            eventCategories = QueryContext<EventCategoryTreeView>(query).ToList();

            List<EventCategoryTreeView> mainCategories = eventCategories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if (mainCategories != null && mainCategories.Count > 0)
            {
                foreach (EventCategoryTreeView cat in mainCategories)
                {
                    if (cat.id != excludeEventCategoryId)
                    {
                        list.Add(new Generic_DropdownList { value = cat.id, text = cat.description });
                        getChildrenBreadcrumb(list, eventCategories, cat.id, excludeEventCategoryId);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Appends to the result list passed in rather than building a new one; callers ignore the
        /// return value and read the shared list. Each child is added before its own children,
        /// which gives the depth-first order.
        /// </summary>
        private List<Generic_DropdownList> getChildrenBreadcrumb(List<Generic_DropdownList> result, List<EventCategoryTreeView> allCategories, int parentId, int excludeEventCategoryId)
        {
            List<EventCategoryTreeView> childrenEventCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

            if (childrenEventCategories != null && childrenEventCategories.Count > 0)
            {
                foreach (EventCategoryTreeView child in childrenEventCategories)
                {
                    if (child.id != excludeEventCategoryId)
                    {
                        // The text is made by walking up the ancestors, so each entry carries its
                        // whole path and not just its own name.
                        result.Add(new Generic_DropdownList { value = child.id, text = getChildBreadcrumbDescription(child.description, child, allCategories) });
                        getChildrenBreadcrumb(result, allCategories, child.id, excludeEventCategoryId);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the path by recursing up through parents and putting each ancestor's path in
        /// front. For C under B under A, the result is "A &gt; B &gt; C". If a parent is not in the
        /// loaded list, the walk stops there, and the path starts at the highest ancestor that was
        /// loaded.
        /// </summary>
        private string getChildBreadcrumbDescription(string description, EventCategoryTreeView child, List<EventCategoryTreeView> allEventCategories)
        {
            if (child.parent_id != 0)
            {
                EventCategoryTreeView parent = allEventCategories.Where(x => x.id == child.parent_id).FirstOrDefault();

                if (parent != null)
                {
                	description = getChildBreadcrumbDescription(parent.description, parent, allEventCategories) + " > " + description;
                }                
            }          

            return description;
        }

        //Special Case this has exclude filter for archive
        public List<Generic_DropdownList> GetEventCategoriesLastChild(int companyID, bool excludeArchive = false)
        {
            // Returns only leaf categories, with their full paths as text. With excludeArchive
            // set, Archived rows are not loaded before leaves are found, so a category whose
            // children are all archived counts as a leaf. The query has no ORDER BY, so the result
            // follows the order in which the rows come back.
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();
            List<EventCategoryTreeView> categories;
            string query = "";

            if (!excludeArchive)
            {
                query = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mag_event_category_view WHERE company_id={0} AND is_deleted=false", companyID);
            }
            else
            {
                query = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mag_event_category_view WHERE company_id={0} AND is_deleted=false AND status != {1}", companyID, (int)EventCategoryStatus.Archived);
            }

            categories = QueryContext<EventCategoryTreeView>(query).ToList();

            List<int> lastchildIds = new List<int>();

            if (categories != null && categories.Count > 0)
            {
                // A category is a leaf when no loaded row names it as parent; each row scans the
                // whole list, so the work grows with the square of the number of categories.
                foreach (EventCategoryTreeView cat in categories)
                {
                    var child = categories.Where(x => x.parent_id == cat.id).ToList();

                    if (child == null || child.Count == 0)
                    {
                        lastchildIds.Add(cat.id);
                    }
                }
            }

            if (lastchildIds != null && lastchildIds.Count > 0)
            {
                foreach (int catId in lastchildIds)
                {
                    // The id came from this same list, so a match is always found here.
                    EventCategoryTreeView cat = categories.Where(x => x.id == catId).FirstOrDefault();

                    Generic_DropdownList list = new Generic_DropdownList { value = catId, text = getParentBreadCrum(cat.description, cat, categories) };

                    result.Add(list);
                }
            }

            return result;
        }

        /// <summary>
        /// Works the same way as getChildBreadcrumbDescription: it recurses up through parents, so
        /// C under B under A gives "A &gt; B &gt; C", and the walk stops at a parent that was not
        /// loaded.
        /// </summary>
        private string getParentBreadCrum(string description, EventCategoryTreeView child, List<EventCategoryTreeView> allCategories)
        {
            if (child.parent_id != 0)
            {
                EventCategoryTreeView parent = allCategories.Where(x => x.id == child.parent_id).FirstOrDefault();

                if (parent != null)
                {
                    description = getParentBreadCrum(parent.description, parent, allCategories) + " > " + description;
                }
            }

            return description;
        }
        #endregion Breadcrumb

        /// <summary>
        /// Builds a nested tree of every non-deleted category in the company. Each node carries its
        /// image as a data URL, its dates in the user's time zone, its search keywords, and a
        /// folder flag that is set when it has children. All nodes start collapsed.
        /// </summary>
        public EventCategoryTree GetEventCategoryTree(int companyID, int depth, LoginInfo loginInfo)
        {
            EventCategoryTree result = new EventCategoryTree
            {
                nodes = new List<EventCategoryTreeNode>()
            };            

            #region Query
            List<EventCategoryTreeView> categories;
            string query = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image,status,status_label,category_count,event_count,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id
							FROM mag_event_category_view WHERE company_id={0} AND is_deleted=false", companyID);

            // Keyword links are loaded once for the whole company and matched to nodes in memory
            // by event_category_id, rather than queried for each category.
            string keywordsSql = string.Format(@"SELECT cs.event_category_id AS event_category_id, sk.id, sk.description FROM mag_event_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.is_deleted = false", companyID);

            categories = QueryContext<EventCategoryTreeView>(query).ToList();
            List<EventCategorySearchKeywordTreeNode> eligibleSearchKeywords = QueryContext<EventCategorySearchKeywordTreeNode>(keywordsSql).ToList();
            #endregion

            List<EventCategoryTreeView> mainCategories = categories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();
            
            if (mainCategories != null && mainCategories.Count > 0)
            {
                foreach (EventCategoryTreeView cat in mainCategories)
                {                    
                    // The mapping here is repeated in getChildren, so a field added or changed for
                    // root nodes must be changed there too. The image is always labelled as PNG,
                    // and the two dates are converted from UTC using loginInfo.timezonecode.
                    result.nodes.Add(new EventCategoryTreeNode
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + System.Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        active = cat.active,
                        status = cat.status,
                        status_label = cat.status_label,
                        is_auto_publish = cat.is_auto_publish,
                        auto_publish_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, cat.auto_publish_date),
                        is_auto_archive = cat.is_auto_archive,
                        auto_archive_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, cat.auto_archive_date),
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        event_count = cat.event_count,
                        category_count = cat.category_count,
                        parent_id = cat.parent_id,
                        expanded = false,
                        folder = IsParent(categories, cat.id),
                        EventCategorySearchKeywords = (eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0) ? eligibleSearchKeywords.Where(x => x.event_category_id == cat.id).Select(s => new EventCategorySearchKeywordVM() {
                            id = s.id,
                            label = s.description,
                            description = s.description,
                            visible = true
                        }).ToList() : new List<EventCategorySearchKeywordVM>(),
                        children = getChildren(categories, eligibleSearchKeywords, cat.id, loginInfo)
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a new list of nodes for the direct children of parentId, sorted by order. Each
        /// node fills its own children by recursing, so the tree goes as deep as the data does.
        /// </summary>
        private List<EventCategoryTreeNode> getChildren(List<EventCategoryTreeView> allCategories, List<EventCategorySearchKeywordTreeNode> eligibleSearchKeywords, int parentId, LoginInfo loginInfo)
        {
            List<EventCategoryTreeNode> children = new List<EventCategoryTreeNode>();
            List<EventCategoryTreeView> childrenEventCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

            if (childrenEventCategories != null && childrenEventCategories.Count > 0)
            {
                foreach (EventCategoryTreeView cat in childrenEventCategories)
                {
                    children.Add(new EventCategoryTreeNode
                    {
                        id = cat.id,
                        description = cat.description,
                        image = cat.image != null ? "data:image/png;base64," + System.Convert.ToBase64String(cat.image) : "",
                        order = cat.order,
                        active = cat.active,
                        status = cat.status,
                        status_label = cat.status_label,
                        is_auto_publish = cat.is_auto_publish,
                        auto_publish_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, cat.auto_publish_date),
                        is_auto_archive = cat.is_auto_archive,
                        auto_archive_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, cat.auto_archive_date),
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        event_count = cat.event_count,
                        category_count = cat.category_count,
                        parent_id = cat.parent_id,
                        folder = IsParent(allCategories, cat.id),
                        expanded = false,
                        EventCategorySearchKeywords = (eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0) ? eligibleSearchKeywords.Where(x => x.event_category_id == cat.id).Select(s => new EventCategorySearchKeywordVM() {
                            id = s.id,
                            label = s.description,
                            description = s.description,
                            visible = true
                        }).ToList() : new List<EventCategorySearchKeywordVM>(),
                        children = getChildren(allCategories, eligibleSearchKeywords, cat.id, loginInfo)
                    });
                }
            }

            return children;
        }

        /// <summary>
        /// The argument is the id of the category being checked: the result is true when any loaded
        /// row has that id as its parent_id.
        /// </summary>
        private bool IsParent(List<EventCategoryTreeView> allCategories, int parentId)
        {
            List<EventCategoryTreeView> childrenEventCategories = allCategories.Where(x => x.parent_id == parentId).ToList();

            if (childrenEventCategories != null && childrenEventCategories.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts when data.id is 0 and updates otherwise, then returns a detail built from the
        /// row the database hands back. The caller's data object is changed in place: the dates are
        /// converted and the audit fields are set. For an update, any company_id or create_* values
        /// in data are ignored, because updateSql does not write them.
        /// </summary>
        public EventCategoryDetail UpsertEventCategory(EventCategoryDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            // A date is converted to UTC only when its flag is set and it has a value; when the
            // flag is off, the date is stored exactly as given.
            if (data.is_auto_publish)
            {
                if (data.auto_publish_date != null)
                {
                    data.auto_publish_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_publish_date.Value);
                }
            }

            if (data.is_auto_archive)
            {
                if (data.auto_archive_date != null)
                {
                    data.auto_archive_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_archive_date.Value);
                }
            }

            EventCategory ec = new EventCategory();
            if (data.id == 0)
            {
                data.company_id = companyID;
                // Audit times use the server's local clock, not UTC, unlike the auto publish and
                // archive dates above.
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;

                ec = new EventCategory(data);

                ec = this.Insert(ec);
            }
            else
            {
                data.last_update = System.DateTime.Now;
                data.last_user = personID;

                ec = new EventCategory(data);
                ec = this.Update(ec);
            }

            return new EventCategoryDetail(ec);
        }

        /// <summary>
        /// Writes new order values for two categories in two separate UPDATE statements, for
        /// example to swap their positions. Each value goes through Convert.ToInt32, which throws
        /// when a value cannot be converted. The method always returns true once both statements
        /// have run.
        /// </summary>
        public object UpdateCategoryOrder(EventCategoryOrder categoryOrder)
        {
            string firstCategory = string.Empty;
            string secondCategory = string.Empty;
            firstCategory = string.Format(@"UPDATE mag_event_category SET ""order""={0} WHERE id='{1}' RETURNING *;", System.Convert.ToInt32(categoryOrder.firstEventCategoryOrder), System.Convert.ToInt32(categoryOrder.firstEventCategoryId));
            secondCategory = string.Format(@"UPDATE mag_event_category SET ""order""={0} WHERE id='{1}' RETURNING *;", System.Convert.ToInt32(categoryOrder.secondEventCategoryOrder), System.Convert.ToInt32(categoryOrder.secondEventCategoryId));

            // The returned rows are discarded; the calls are made only to run the UPDATE
            // statements.
            QueryContext<EventCategoryDetail>(firstCategory).FirstOrDefault();
            QueryContext<EventCategoryDetail>(secondCategory).FirstOrDefault();
            return true;
        }

        /// <summary>
        /// A recursive query walks from the category up through its parents, numbering the rows by
        /// depth: the category is 0, its parent 1, and so on. Sorting by depth descending puts the
        /// root first, so C under B under A gives "A &gt; B &gt; C". An id with no row gives an
        /// empty string. This query does not filter on company or is_deleted.
        /// </summary>
        public string GetEventCategoryBreadcrumb(int category_id)
        {
            string path = "";
            string query = string.Format(@"with recursive tree(id, description, parent_id, depth) as (select n.id, n.description, n.parent_id, 0 from mag_event_category n where n.id = {0} union all select n.id, n.description, n.parent_id, t.depth + 1 from mag_event_category n join tree t on(n.id = t.parent_id)) select description from tree order by depth desc;", category_id);

            List<string> data = QueryContext<string>(query).ToList();

            if(data != null && data.Count > 0)
            {
                path = string.Join(" > ", data);
            }
            return path;
        }

        /// <summary>
        /// Gives the siblings under parent_id, apart from category_id and limited to that
        /// category's company, consecutive order values from 0 in their current order. For example,
        /// sibling orders 3, 5 and 9 become 0, 1 and 2. category_id's own order is not touched.
        /// Each sibling gets its own UPDATE, and the method always returns true.
        /// </summary>
        public bool ReOrderCategoryByParentId(int parent_id, int category_id)
        {
            string getSiblings = string.Empty;
            string updateOrder = string.Empty;
            getSiblings = string.Format("SELECT * FROM mag_event_category WHERE parent_id = {0} AND id != {1} AND company_id = (SELECT company_id FROM mag_event_category WHERE id = {1}) ORDER BY \"order\";", parent_id, category_id);
            List<EventCategoryDetail> list = QueryContext<EventCategoryDetail>(getSiblings).ToList();

            if(list != null && list.Count > 0)
            {   
                for(int i = 0; i < list.Count; i++)
                {
                    updateOrder = string.Format("UPDATE mag_event_category SET \"order\" = {0} WHERE id = {1};", i, list[i].id);
                    QueryContext<EventCategoryDetail>(updateOrder).FirstOrDefault();
                }

            }

            return true;
        }

        /// <summary>
        /// Returns leaf categories as path-labelled dropdown items. When filter_event_category_id
        /// is positive, only that id is kept, and only if it is a leaf; otherwise the list is
        /// empty. A value of 0 keeps every leaf, and a negative value matches neither branch, which
        /// gives an empty list.
        /// </summary>
        public List<Generic_DropdownList> GetEventCategoriesLastChildChart(EventChartViewModel planFilter, int companyID)
        {
            List<Generic_DropdownList> result = new List<Generic_DropdownList>();
            List<EventCategoryTreeView> categories;
            string filter = " is_deleted = false";

            filter += " AND company_id = " + companyID;

            string query = string.Format(@"SELECT id,parent_id,description,""order"",active,company_id,image
							FROM mag_event_category_view WHERE {0}", filter);

            categories = QueryContext<EventCategoryTreeView>(query).ToList();

            List<int> lastchildIds = new List<int>();

            if (categories != null && categories.Count > 0)
            {
                foreach (EventCategoryTreeView cat in categories)
                {
                    var child = categories.Where(x => x.parent_id == cat.id).ToList();

                    if (child == null || child.Count == 0)
                    {
                        if (planFilter.filter_event_category_id > 0)
                        {
                            if (cat.id == planFilter.filter_event_category_id)
                            {
                                lastchildIds.Add(cat.id);
                            }
                        }
                        else if (planFilter.filter_event_category_id == 0)
                        {
                            lastchildIds.Add(cat.id);
                        }
                    }
                }
            }

            if (lastchildIds != null && lastchildIds.Count > 0)
            {
                foreach (int catId in lastchildIds)
                {
                    EventCategoryTreeView cat = categories.Where(x => x.id == catId).FirstOrDefault();
                    Generic_DropdownList list = new Generic_DropdownList { value = catId, text = getParentBreadCrum(cat.description, cat, categories) };
                    result.Add(list);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds DTOs for top-level categories with the given status, each with its events,
        /// rendering layout code, widget id, widget settings, and one level of subcategories. The
        /// query also lets in grandchildren of roots, but getSubCategory does not recurse, so only
        /// roots and their direct children appear. The status filter applies to each row, so a
        /// child is reached only if its parent also passes the filter.
        /// </summary>
        public EventCategoryDTO getTopLevelCategories(int companyID, int status, int person_id, string timezone_code)
        {
            EventCategoryDTO result = new EventCategoryDTO
            {
                categories = new List<EventCategoryNodeDTO>()
            };            

            #region Query
            List<EventCategoryTreeView> data;
            string query = string.Format(@"SELECT id, parent_id, description, ""order"", active, company_id, image, rendering_layout_template_id, widget_id
                            FROM mag_event_category_view WHERE company_id={0} AND is_deleted=false AND (parent_id = 0 OR parent_id IN(SELECT id FROM mag_event_category WHERE parent_id=0) OR parent_id IN(SELECT id FROM mag_event_category WHERE parent_id IN(SELECT id FROM mag_event_category WHERE parent_id=0))) AND status={1}", companyID, status);

            data = QueryContext<EventCategoryTreeView>(query).ToList();
            #endregion

            List<EventCategoryTreeView> mainCategories = data.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

            if (mainCategories != null && mainCategories.Count > 0)
            {
                foreach (EventCategoryTreeView cat in mainCategories)
                {                    
                    result.categories.Add(new EventCategoryNodeDTO
                    {
                        id = cat.id,
                        description = cat.description,
                        order = cat.order,
                        parent_id = cat.parent_id,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
                        widget_id = getWidgetId(cat.widget_id, companyID),
                        events = magEventRepo.GetEventsByCategoryinConvertedTimeZone(companyID, cat.id, person_id, timezone_code).Select(a => new MagEventDTO()
                        {
                            id = a.id,
                            title = a.title,
                            event_category_id = a.event_category_id,
                            event_location = a.event_location,
                            event_day = a.event_day,
                            event_month = a.event_month,
                            event_date = a.event_date,
                            participation_status = a.participation_status
                        }).ToList(),
                        subcategories = getSubCategory(data, cat.id, companyID, person_id, timezone_code),
                        widgetSetting = getWidgetDetail(cat.widget_id, companyID)
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Direct children of parentId with their events and layout codes; their subcategories
        /// lists are always empty, and no widget id or settings are set on them.
        /// </summary>
        private List<EventCategoryNodeDTO> getSubCategory(List<EventCategoryTreeView> allCategories, int parentId, int companyId, int person_id, string timezone_code)
        {
            List<EventCategoryNodeDTO> subCategories = new List<EventCategoryNodeDTO>();
            List<EventCategoryTreeView> childrenEventCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

            if (childrenEventCategories != null && childrenEventCategories.Count > 0)
            {
                foreach (EventCategoryTreeView cat in childrenEventCategories)
                {
                    subCategories.Add(new EventCategoryNodeDTO
                    {
                        id = cat.id,
                        description = cat.description,
                        order = cat.order,
                        parent_id = cat.parent_id,
                        rendering_layout_template_id = cat.rendering_layout_template_id,
                        rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
                        events = magEventRepo.GetEventsByCategoryinConvertedTimeZone(companyId, cat.id, person_id, timezone_code).Select(a => new MagEventDTO()
                        {
                            id = a.id,
                            title = a.title,
                            event_category_id = a.event_category_id,
                            event_location = a.event_location,
                            event_day = a.event_day,
                            event_month = a.event_month,
                            event_date = a.event_date,
                            participation_status = a.participation_status
                        }).ToList(),
                        subcategories = new List<EventCategoryNodeDTO>()
                    });
                }
            }

            return subCategories;
        }

        /// <summary>
        /// Turns the stored id into the name of the matching MagRenderingLayoutTemplate member. An
        /// id of 0 gives an empty string, and an id with no matching member gives its digits as
        /// text, which is how Enum.ToString behaves.
        /// </summary>
        private string GetRenderingLayoutCode(int rendering_layout_id)
        {
            string renderingLayoutCode = "";
            if (rendering_layout_id != 0)
            {
                renderingLayoutCode = ((MagRenderingLayoutTemplate)rendering_layout_id).ToString();
            }
            return renderingLayoutCode;
        }

        /// <summary>
        /// When the category has no widget_id of its own, the company's widget setting for the
        /// Event page is used instead.
        /// </summary>
        private WidgetSettingDetail getWidgetDetail(int widget_id, int company_id)
        {
            if (widget_id != 0)
            {
                return widgetSettingRepo.getWidgetSettingDetailById(widget_id, company_id);
            }
            else
            {
                return widgetSettingRepo.getSingleWidgetSettingDetailByPage((int)Enums.WidgetPages.Event, company_id);
            }
        }

        /// <summary>
        /// Uses the same fallback as getWidgetDetail, so a category without a widget makes two
        /// lookups. The result is 0 when the company has no Event-page widget.
        /// </summary>
        private int getWidgetId(int widget_id, int company_id)
        {
            if (widget_id != 0)
            {
                return widget_id;
            }
            else
            {
                WidgetSettingDetail result = widgetSettingRepo.getSingleWidgetSettingDetailByPage((int)Enums.WidgetPages.Event, company_id);

                if (result != null)
                {
                    return result.id;
                }
            }
            return 0;
        }

        /// <summary>
        /// Picks Unpublished categories that have auto publish set and a publish date at or before
        /// the database's now(). There is no company or is_deleted filter, so rows from every
        /// company are returned.
        /// </summary>
        public List<EventCategory> Get_Event_Categories_To_Publish()
        {
            string query = string.Format(@"SELECT * FROM mag_event_category WHERE status = {0} AND is_auto_publish = true AND auto_publish_date <= now()", (int)EventCategoryStatus.Unpublished);

            return QueryContext<EventCategory>(query).ToList();
        }
              
        /// <summary>
        /// There is no status condition, so categories already archived are returned again whenever
        /// their archive date has passed and the flag is still set.
        /// </summary>
        public List<EventCategory> Get_Event_Categories_To_Archive()
        {
            string query = string.Format(@"SELECT * FROM mag_event_category WHERE is_auto_archive = true AND auto_archive_date <= now()");

            return QueryContext<EventCategory>(query).ToList();
        }

        /// <summary>
        /// Changes item.status in place, then writes the whole entity through updateSql, so every
        /// column in that statement is rewritten from item, including last_update and last_user,
        /// which are left as they are. The row returned by Update is discarded.
        /// </summary>
        public void Update_Scheduled_Category_Status(EventCategory item, int status)
        {
            item.status = status;
            this.Update(item);
        }
    }
}
