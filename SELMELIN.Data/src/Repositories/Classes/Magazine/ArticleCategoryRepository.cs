/*
 * Reads and writes magazine article categories in mag_article_category and turns the flat rows of
 * mag_category_view into trees, dropdown lists and DTOs. Most read methods load all of a company's
 * categories in one query and then build the hierarchy in memory by matching parent_id, where
 * parent_id 0 marks a root. Recursive private helpers walk down through children or up through
 * parents to compose "A > B > C" paths. Writes go through the insert and update SQL declared here
 * or through direct UPDATE statements, and deleting a category only sets is_deleted. Article lists
 * and widget settings come from the two helper repositories the constructors create on the same
 * connection.
 */
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
	/// <summary>
	/// Dapper-backed repository for mag_article_category rows; the overridden SQL properties below
	/// hold the statements used for plain create, read, update and delete on this table.
	/// </summary>
	public class ArticleCategoryRepository : DapperRepository<ArticleCategory>
	{

		/// <summary>
		/// Supplies article lists for leaf categories and for top-level categories; it is built on
		/// this repository's connection with key column id.
		/// </summary>
		private ArticleRepository articleRepo { get; set; }
		/// <summary>
		/// Supplies widget settings for top-level categories through getWidgetDetail; it is built
		/// on this repository's connection with key column id.
		/// </summary>
		private WidgetSettingRepository widgetSettingRepo { get; set; }

		/// <summary>
		/// Builds both helper repositories from the same connection string and provider, so all
		/// three repositories target one database.
		/// </summary>
		public ArticleCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
		{
			articleRepo = new ArticleRepository(connstr, providerName, "id");
			widgetSettingRepo = new WidgetSettingRepository(connstr, providerName, "id");
		}

		/// <summary>
		/// Context-based variant: the helper repositories get the same DapperContext rather than
		/// their own connection settings.
		/// </summary>
		public ArticleCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
		{
			articleRepo = new ArticleRepository(ctx, "id");
			widgetSettingRepo = new WidgetSettingRepository(ctx, "id");
		}

		/// <summary>
		/// The column list leaves out status, the auto publish and archive fields and
		/// rendering_layout_template_id, so rows read through this statement keep those properties
		/// at their defaults. "order" is quoted because ORDER is an SQL keyword.
		/// </summary>
		public override string selectSql => @"SELECT	id,parent_id,code,description,comment,""order"",active,create_date,create_user,last_update,last_user,company_id,is_deleted,category_color,title_alignment,no_columns,no_rows,image_height,image_width,render_inline,show_article_title_mobile,show_article_statistic,category_description,widget_id
                        FROM mag_article_category {where} {orderby};";

		/// <summary>
		/// Carries the same {where} token as selectSql so one filter can serve both counting and
		/// selecting.
		/// </summary>
		public override string countSql => "SELECT count(id) FROM mag_article_category {where};";

		/// <summary>
		/// Colon-prefixed named parameters match ArticleCategory property names. RETURNING * gives
		/// back the stored row, including the id the database assigns. id, code and comment are not
		/// written here.
		/// </summary>
		public override string insertSql => @"INSERT INTO mag_article_category(description,""order"",parent_id,create_date,create_user,last_update,last_user,company_id,is_deleted,active,status,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id,category_color,title_alignment,no_columns,no_rows,image_height,image_width,render_inline,show_article_title_mobile,show_article_statistic,category_description,widget_id)
						VALUES (:description,:order,:parent_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:active,:status,:is_auto_publish,:auto_publish_date,:is_auto_archive,:auto_archive_date,:rendering_layout_template_id,:category_color,:title_alignment,:no_columns,:no_rows,:image_height,:image_width,:render_inline,:show_article_title_mobile,:show_article_statistic,:category_description,:widget_id)
                        RETURNING *;";

		/// <summary>
		/// Every listed column is rewritten from the entity, so callers must pass a fully populated
		/// object or blank out stored values. code, comment, company_id, create_date and
		/// create_user keep their stored values.
		/// </summary>
		public override string updateSql => @"UPDATE mag_article_category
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
                                category_color=:category_color,
                                title_alignment=:title_alignment,
                                no_columns=:no_columns,
                                no_rows=:no_rows,
                                image_height=:image_height,
                                image_width=:image_width,
                                render_inline=:render_inline,
                                show_article_title_mobile=:show_article_title_mobile,
                                show_article_statistic=:show_article_statistic,
                                category_description=:category_description,
                                widget_id=:widget_id
                         WHERE id=:id
                            RETURNING *;";

		/// <summary>
		/// Removes the row outright, whereas DeleteCategory below only flags is_deleted.
		/// </summary>
		public override string deleteSql => "DELETE FROM mag_article_category WHERE id=:id;";


		/// <summary>
		/// Returns non-deleted categories as a flat dropdown list in tree order. Roots show their
		/// plain description and deeper levels show the full ancestor path. excludeCategoryId and
		/// its whole subtree are left out.
		/// </summary>
		public List<Generic_DropdownList> GetArticleCategoriesBreadcrumb(int companyID, int excludeCategoryId, bool isPublishedOnly)
		{
			var drop = new List<Generic_DropdownList>();
			var allCategories = new List<ArticleCategoryTreeView>();
			string sql = "";
			// When isPublishedOnly is set, only rows with status 20 are read. An excluded parent
			// then also hides its children, because traversal starts from the roots.
			if (isPublishedOnly)
			{
				sql = $@"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image
							FROM mag_category_view WHERE company_id={companyID} AND is_deleted=false AND status={20}";
			}
			else
			{
				sql = $@"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image
							FROM mag_category_view WHERE company_id={companyID} AND is_deleted=false";
			}
			
			allCategories = QueryContext<ArticleCategoryTreeView>(sql).ToList();

			// Roots are rows with parent_id 0, sorted by the order column. A category whose parent
			// is missing from the result is never reached.
			var rootCategories = allCategories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

			if (rootCategories != null && rootCategories.Count > 0)
			{
				foreach (var cat in rootCategories)
				{
					// Excluding a category also skips its descendants, because recursion only
					// continues from nodes that were added. For example, excluding 5 removes 5 and
					// everything below it.
					if (cat.id != excludeCategoryId)
					{
						drop.Add(new Generic_DropdownList
						{
							value = cat.id,
							text = cat.description
						});

						// Children follow their parent directly, giving a depth-first list such as
						// Sports, Sports > Football, Sports > Football > Clubs, News.
						getChildrenBreadcrumb(drop, allCategories, cat.id, excludeCategoryId);
					}
				}
			}

			
			return drop;
		} 
		
		/// <summary>
		/// Appends the descendants of parentId depth-first, with siblings sorted by order. It adds
		/// to the list it is given and returns that same list.
		/// </summary>
		private List<Generic_DropdownList> getChildrenBreadcrumb(List<Generic_DropdownList> result, List<ArticleCategoryTreeView> allCategories, int parentId, int excludeCategoryId)
		{
			var childCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

			if (childCategories != null && childCategories.Count > 0)
			{
				foreach (var cat in childCategories)
				{
					if (cat.id != excludeCategoryId)
					{
						result.Add(new Generic_DropdownList
						{
							value = cat.id,
							text = getChildBreadcrumbDescription(cat.description, cat, allCategories)
						});

						getChildrenBreadcrumb(result, allCategories, cat.id, excludeCategoryId);
					}

				}
			}
			
			return result;
		}

		/// <summary>
		/// Builds the path by recursing up the parent chain and putting each ancestor's description
		/// in front. For Clubs under Football under Sports, the result is "Sports &gt; Football
		/// &gt; Clubs". The walk stops at parent_id 0 or at a parent missing from the list, and
		/// each step scans the whole list.
		/// </summary>
		private string getChildBreadcrumbDescription(string description, ArticleCategoryTreeView child, List<ArticleCategoryTreeView> allCategories)
		{
			if (child.parent_id != 0)
			{
				var childParent = allCategories.Where(x => x.id == child.parent_id).FirstOrDefault();

				if (childParent != null)
				{
					description = getChildBreadcrumbDescription(childParent.description, childParent, allCategories) + " > " + description;
				}
			}
			return description;
		}

		/// <summary>
		/// Returns each non-deleted leaf category of the company, with its full ancestor path as
		/// the text. Unlike the breadcrumb list, there is no status filter and no exclusion.
		/// </summary>
		public List<Generic_DropdownList> GetArticleCategoriesLastChild(int companyID)
		{
			var drop = new List<Generic_DropdownList>();
			var allCategories = new List<ArticleCategoryTreeView>();
			string sql = $@"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image
							FROM mag_category_view WHERE company_id={companyID} AND is_deleted=false";

			allCategories = QueryContext<ArticleCategoryTreeView>(sql).ToList();

			var lastChildIds = new List<int>();

			// A leaf is any category that no row names as its parent. Checking every category
			// against the whole list costs time in proportion to the square of the category count.
			if (allCategories != null && allCategories.Count > 0)
			{
				foreach (var cat in allCategories)
				{
					var children = allCategories.Where(x => x.parent_id == cat.id).ToList();

					if (children == null || children.Count == 0)
					{
						lastChildIds.Add(cat.id);
					}
				}
			}

			if (lastChildIds != null && lastChildIds.Count> 0)
			{
				// Output follows the order in which the query returned rows, which has no ORDER
				// BY, not the order column.
				foreach (var catId in lastChildIds)
				{
					// cat is found here because every id in lastChildIds was taken from
					// allCategories.
					var cat = allCategories.Where(x => x.id == catId).FirstOrDefault();

					var valuetoadd = new Generic_DropdownList
					{
						value = catId,
						text = getParentBreadCrum(cat.description, cat, allCategories)
					};

					drop.Add(valuetoadd);

				}
			}

			return drop;
		}

		/// <summary>
		/// Same upward walk as getChildBreadcrumbDescription: the result is ancestor descriptions
		/// joined with " &gt; " ending in this category's own description.
		/// </summary>
		private string getParentBreadCrum(string description, ArticleCategoryTreeView child, List<ArticleCategoryTreeView> allCategories)
		{
			if (child.parent_id != 0)
			{
				var parentCat = allCategories.Where(x => x.id == child.parent_id).FirstOrDefault();

				if (parentCat != null)
				{
					description = getParentBreadCrum(parentCat.description, parentCat, allCategories) + " > " + description;
				}
			}
			return description;
		}

		/// <summary>
		/// Builds the full editable category tree for a company. Two queries load all categories
		/// and all keyword links, and the nested nodes are then assembled in memory from the roots
		/// down.
		/// </summary>
		public ArticleCategoryTree GetArticleCategoryTree(int companyID, int depth, LoginInfo loginInfo)
		{
			var result = new ArticleCategoryTree
			{
				nodes = new List<ArticleCategoryTreeNode>()
			};

			// The view also supplies derived columns such as status_label, category_count and
			// article_count, so no extra queries are needed per node.
			string sqlCategories = $@"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image,status,status_label,category_count,article_count,is_auto_publish,auto_publish_date,is_auto_archive,auto_archive_date,rendering_layout_template_id,category_color,title_alignment,no_columns,no_rows,image_height,image_width,render_inline,show_article_title_mobile,show_article_statistic,category_description,widget_id
							FROM mag_category_view WHERE company_id={companyID} AND is_deleted=false";

			// Loads every non-deleted keyword link for the company at once. The category id is
			// aliased as search_category_id so keywords can be grouped per node in memory.
			string sqlKeywords = $@"SELECT cs.category_id AS search_category_id, sk.id, sk.description FROM mag_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={companyID} AND cs.is_deleted = false";

			var allCategories = QueryContext<ArticleCategoryTreeView>(sqlCategories).ToList();

			var eligibleKeywords = QueryContext<CategorySearchKeywordTreeNode>(sqlKeywords).ToList();

            var rootCategories = allCategories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

			if (rootCategories != null && rootCategories.Count> 0)
			{
				foreach (var cat in rootCategories)
				{
					// Image bytes become a PNG data URI, or an empty string when null. Both
					// scheduling dates are converted from UTC into the caller's time zone. folder
					// reports whether the node has children, and expanded starts false.
					result.nodes.Add(new ArticleCategoryTreeNode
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
						auto_publish_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, cat.auto_publish_date),
						is_auto_archive = cat.is_auto_archive,
						auto_archive_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, cat.auto_archive_date),
						rendering_layout_template_id = cat.rendering_layout_template_id,
						article_count = cat.article_count,
						category_count = cat.category_count,
						parent_id = cat.parent_id,
						category_color = cat.category_color,
						title_alignment = cat.title_alignment,
						no_columns = cat.no_columns,
						no_rows = cat.no_rows,
						image_height = cat.image_height,
						image_width = cat.image_width,
						render_inline = cat.render_inline,
						show_article_title_mobile = cat.show_article_title_mobile,
						show_article_statistic = cat.show_article_statistic,
						category_description = cat.category_description,
						widget_id = cat.widget_id,
						expanded = false,
						folder = IsParent(allCategories, cat.id),
						SearchKeywords = eligibleKeywords != null && eligibleKeywords.Count > 0 ? eligibleKeywords.Where(x => x.search_category_id == cat.id).Select(s => new CategorySearchKeywordVM
                        {
							id = s.id,
							label = s.description, 
							description = s.description, 
							visible = true
						}).ToList() : new List<CategorySearchKeywordVM>(),
						children = getChildren(allCategories, eligibleKeywords, cat.id, loginInfo)

					});
				}
			}
			
			return result;
		}

		/// <summary>
		/// Applies the same node mapping as the root loop of GetArticleCategoryTree to each child
		/// of parentId, sorted by order, and recurses into grandchildren. A node without children
		/// gets an empty list, so edits to the mapping must be made in both places.
		/// </summary>
		private List<ArticleCategoryTreeNode> getChildren(List<ArticleCategoryTreeView> allCategories, List<CategorySearchKeywordTreeNode> eligibleSearchKeywords, int parentId, LoginInfo loginInfo)
		{
			var result = new List<ArticleCategoryTreeNode>();

			var childCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

			if (childCategories != null && childCategories.Count > 0)
			{
				foreach (var cat in childCategories)
				{
					result.Add(new ArticleCategoryTreeNode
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
						auto_publish_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, cat.auto_publish_date),
						is_auto_archive = cat.is_auto_archive,
						auto_archive_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, cat.auto_archive_date),
						rendering_layout_template_id = cat.rendering_layout_template_id,
						article_count = cat.article_count,
						category_count = cat.category_count,
						parent_id = cat.parent_id,
						category_color = cat.category_color,
						title_alignment = cat.title_alignment,
						no_columns = cat.no_columns,
						no_rows = cat.no_rows,
						image_height = cat.image_height,
						image_width = cat.image_width,
						render_inline = cat.render_inline,
						show_article_title_mobile = cat.show_article_title_mobile,
						show_article_statistic = cat.show_article_statistic,
						category_description = cat.category_description,
						widget_id = cat.widget_id,
						folder = IsParent(allCategories, cat.id),
						expanded = false,
						SearchKeywords = eligibleSearchKeywords != null && eligibleSearchKeywords.Count > 0 ? eligibleSearchKeywords.Where(x => x.search_category_id == cat.id).Select(s => new CategorySearchKeywordVM
						{
							id = s.id,
							label = s.description,
							description = s.description,
							visible = true
						}).ToList() : new List<CategorySearchKeywordVM>(),
						children = getChildren(allCategories, eligibleSearchKeywords, cat.id, loginInfo)
					});
				}
			}
			

			return result;
		}

		/// <summary>
		/// Returns true when any category names parentId as its parent. Each call scans the full
		/// list.
		/// </summary>
		private bool IsParent(List<ArticleCategoryTreeView> allCategories, int parentId)
		{
			var childCategories = allCategories.Where(x => x.parent_id == parentId).ToList();

			if (childCategories != null && childCategories.Count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Inserts the category when id is 0 and updates it otherwise. Scheduling dates arrive in
		/// the user's time zone and are stored in UTC.
		/// </summary>
		public ArticleCategoryDetail UpsertCategory(ArticleCategoryDetail data, int personID, int companyID, LoginInfo loginInfo)
		{
			// A date is converted only when its flag is set; a date sent with its flag off is
			// stored exactly as given.
			if (data.is_auto_publish == true)
			{
				if (data.auto_publish_date.HasValue)
				{
					data.auto_publish_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_publish_date.Value);
				}
			}

			if (data.is_auto_archive == true)
			{
				if (data.auto_archive_date.HasValue)
				{
					data.auto_archive_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_archive_date.Value);
				}
			}

			var result = new ArticleCategory();

			// id 0 marks a new category. Company and creation stamps are set only on this branch,
			// because updateSql never writes them.
			if (data.id == 0)
			{
				data.company_id = companyID;
				// These stamps use the server's local time, not UTC like the scheduling dates
				// above.
				data.create_date = DateTime.Now;
				data.create_user = personID;
				data.last_update = DateTime.Now;
				data.last_user = personID;

				result = new ArticleCategory(data);
				result = base.Insert(result);
			}
			else
			{
				data.last_update = DateTime.Now;
				data.last_user = personID;

				result = new ArticleCategory(data);
				result = base.Update(result);
			}
		
			// Wraps the row returned by RETURNING, so the caller sees the stored values, including
			// the new id after an insert.
			return new ArticleCategoryDetail(result);
		}

		/// <summary>
		/// Writes the two order values the caller supplies to two categories; passing each one's
		/// old order for the other swaps them. The two statements run one after the other, and the
		/// method returns true whether or not either row matched.
		/// </summary>
		public Object UpdateCategoryOrder(ArticleCategoryOrder categoryOrder)
		{
			var sqlUpdateFirst = string.Empty;
			var sqlUpdateSecond = string.Empty;
			sqlUpdateFirst = $@"UPDATE mag_article_category SET ""order""={categoryOrder.firstCategoryOrder} WHERE id='{categoryOrder.firstCategoryId}' RETURNING *;";
			sqlUpdateSecond = $@"UPDATE mag_article_category SET ""order""={categoryOrder.secondCategoryOrder} WHERE id='{categoryOrder.secondCategoryId}' RETURNING *;";
			var resultFirst = QueryContext<ArticleCategoryDetail>(sqlUpdateFirst).FirstOrDefault();
			var resultSecond = QueryContext<ArticleCategoryDetail>(sqlUpdateSecond).FirstOrDefault();
			return true;
		}

		public bool ReOrderCategoryByParentId(int parent_id, int category_id)
		{
			var sqlUpdate = string.Empty;
			var sqlCategories = string.Empty;
			// Selects the non-deleted siblings under parent_id in the same company as category_id,
			// sorted by current order. category_id itself is left out.
			sqlCategories = $@"SELECT * FROM mag_article_category WHERE parent_id = {parent_id} AND id != {category_id} AND is_deleted = false AND company_id = (SELECT company_id FROM mag_article_category WHERE id = {category_id}) ORDER BY ""order"";";
			var categories = QueryContext<ArticleCategoryDetail>(sqlCategories).ToList();

			if (categories != null && categories.Count > 0)
			{
				// Renumbers the siblings densely from 0 with one UPDATE per row: orders 2, 5 and 9
				// become 0, 1 and 2. The excluded category keeps its own order value.
				for (int i = 0; i < categories.Count; i++)
				{
					sqlUpdate = $@"UPDATE mag_article_category SET ""order"" = {i} WHERE id = {categories[i].id};";
					var result = QueryContext<ArticleCategoryDetail>(sqlUpdate).FirstOrDefault();
				}
			}
			return true;
		}

		/// <summary>
		/// SingleOrDefault gives null when no widget has this id and throws if more than one row
		/// matches.
		/// </summary>
		public WidgetSettingDetail getSingleWidgetSettingDetailByID(int id)
		{
			var sql = $@"SELECT * FROM sys_mag_widget_setting WHERE id = {id} ;";

			return QueryContext<WidgetSettingDetail>(sql).SingleOrDefault();
		}


		/// <summary>
		/// Follows the category's widget_id to its widget row. Returns null when the category or
		/// the widget does not exist.
		/// </summary>
		public WidgetSettingDetail GetMagWidgetSettingDetailsByCategoryID(int id)
		{
			var sql = $@"select * from sys_mag_widget_setting where id = (select widget_id from mag_article_category where id = {id});";

			return QueryContext<WidgetSettingDetail>(sql).SingleOrDefault();
		}

		/// <summary>
		/// Soft delete: sets is_deleted and returns the id. Child categories and articles are not
		/// changed, and id 0 runs no statement.
		/// </summary>
		public int DeleteCategory(int id)
		{
			var sqlUpdate = string.Empty;

			if (id != 0)
			{
				sqlUpdate = $@"UPDATE mag_article_category SET is_deleted = true WHERE id = {id};";
				ExecuteQuery(sqlUpdate);
			}

			return id;
		}

		/// <summary>
		/// Returns true when the category has no non-deleted children in the company, and false
		/// when at least one exists.
		/// </summary>
		public bool GetArticlecategorydata(int category_id, int companyID)
		{
			string sql = $@"SELECT ma.id FROM mag_article_category ma  WHERE ma.parent_id = {category_id} AND ma.company_id = {companyID} and is_deleted = false;";

			var generics = QueryContext<ArticleCategoryDetail>(sql).FirstOrDefault();

			if (generics == null)
				return true;
			else
				return false;

		}

		/// <summary>
		/// Only parent_id and description are selected, so the other properties stay at their
		/// defaults. Returns null when the id does not exist.
		/// </summary>
		public ArticleCategoryDetail GetArticledetails(int category_id)
		{
			string sql = $@"select parent_id ,description from mag_article_category where id = {category_id};";

			return QueryContext<ArticleCategoryDetail>(sql).FirstOrDefault();

		}


		/// <summary>
		/// Builds a read-only DTO tree of all non-deleted categories. Articles are attached only to
		/// leaf nodes below the roots, and images are left out unless loadImage is set.
		/// </summary>
		public ArticleCategoryDTO GetArticleCategory(int companyID, int depth, bool loadImage)
		{
			var result = new ArticleCategoryDTO
			{
				categories = new List<ArticleCategoryNodeDTO>()
			};

			string sqlCategories = $@"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image,rendering_layout_template_id,category_color,title_alignment,no_columns,no_rows,image_height,image_width,render_inline,show_article_title_mobile,show_article_statistic 
							FROM mag_category_view WHERE company_id={companyID} AND is_deleted=false";

			var allCategories = QueryContext<ArticleCategoryTreeView>(sqlCategories).ToList();

			var rootCategories = allCategories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

			if (rootCategories != null && rootCategories.Count > 0)
			{
				foreach (var cat in rootCategories)
				{
					// Subcategories are built before the root node. Roots always get an empty
					// article list, even when they have no children.
					var subcategories = getSubCategories(allCategories, cat.id, companyID, loadImage);
					result.categories.Add(new ArticleCategoryNodeDTO
					{
						id = cat.id,
						description = cat.description,
						image = loadImage && cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
						order = cat.order,
						parent_id = cat.parent_id,
						articles = new List<ArticleDTO>(),
						rendering_layout_template_id = cat.rendering_layout_template_id,
						category_color = cat.category_color,
						title_alignment = cat.title_alignment,
						no_columns = cat.no_columns,
						no_rows = cat.no_rows,
						image_height = cat.image_height,
						image_width = cat.image_width,
						render_inline = cat.render_inline == null ? false : (bool)cat.render_inline,
						show_article_title_mobile = cat.show_article_title_mobile == null ? false : (bool)cat.show_article_title_mobile,
						show_article_statistic = cat.show_article_statistic == null ? false : (bool)cat.show_article_statistic,
						subcategories = subcategories
					});

				}
			}


			return result;
		}

		/// <summary>
		/// Maps the children of parentId, sorted by order, and recurses. Nullable layout flags
		/// default to false.
		/// </summary>
		private List<ArticleCategoryNodeDTO> getSubCategories(List<ArticleCategoryTreeView> allCategories, int parentId, int companyId, bool loadImage)
		{
			var result = new List<ArticleCategoryNodeDTO>();

			var childCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

			if (childCategories != null && childCategories.Count > 0)
			{
				foreach (var cat in childCategories)
				{
					var tier = new ArticleCategoryNodeDTO
					{
						id = cat.id,
						description = cat.description,
						image = loadImage && cat.image != null ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
						order = cat.order,
						parent_id = cat.parent_id,
						rendering_layout_template_id = cat.rendering_layout_template_id,
						category_color = cat.category_color,
						title_alignment = cat.title_alignment,
						no_columns = cat.no_columns,
						no_rows = cat.no_rows,
						image_height = cat.image_height,
						image_width = cat.image_width,
						render_inline = cat.render_inline == null ? false : (bool)cat.render_inline,
                        show_article_title_mobile = cat.show_article_title_mobile == null ? false : (bool)cat.show_article_title_mobile,
                        show_article_statistic = cat.show_article_statistic == null ? false : (bool)cat.show_article_statistic,
					};

					// A branch node carries subcategories and a leaf node carries articles, never
					// both. Each leaf makes one GetArticlesByCategory call.
					if (allCategories.Any(x => x.parent_id == cat.id))
                    {
						tier.subcategories = getSubCategories(allCategories, cat.id, companyId, loadImage);
					}
					else
                    {
						tier.articles = articleRepo.GetArticlesByCategory(companyId, cat.id, loadImage);
					}

					result.Add(tier);
				}
			}

			
			return result;
		}


		/// <summary>
		/// Builds the landing structure for one status. Each root gets its own articles, its widget
		/// settings and one level of subcategories.
		/// </summary>
		public ArticleCategoryDTO getTopLevelCategories(int companyID, int status, bool loadsubcat_article, bool loadImage)
		{
			var result = new ArticleCategoryDTO
			{
				categories = new List<ArticleCategoryNodeDTO>()
			};

			// Nested subqueries on parent_id keep roots, their children and their grandchildren,
			// and the status filter applies at every level.
			string sqlCategories = $@"SELECT id,parent_id,code,description,category_description,comment,""order"",active,company_id,image,rendering_layout_template_id,category_color,category_description,widget_id
							FROM mag_category_view WHERE company_id={companyID} AND is_deleted=false AND (parent_id = 0 OR parent_id IN(SELECT id FROM mag_article_category WHERE parent_id=0) OR parent_id IN(SELECT id FROM mag_article_category WHERE parent_id IN(SELECT id FROM mag_article_category WHERE parent_id=0))) AND status={status}";

			var allCategories = QueryContext<ArticleCategoryTreeView>(sqlCategories).ToList();

			var rootCategories = allCategories.Where(x => x.parent_id == 0).OrderBy(x => x.order).ToList();

			if (rootCategories != null && rootCategories.Count > 0)
			{
				foreach (var cat in rootCategories)
				{
					// Articles are mapped to ArticleDTO with a relative published time, and images
					// are blanked unless loadImage is set. widget_id 0 yields an empty
					// WidgetSettingDetail.
					result.categories.Add(new ArticleCategoryNodeDTO
					{
						id = cat.id,
						description = cat.description,
						image = cat.image != null&& loadImage ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
						order = cat.order,
						parent_id = cat.parent_id,
						rendering_layout_template_id = cat.rendering_layout_template_id,
						rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
						category_color = cat.category_color,
						category_description = cat.category_description,
						widget_id = cat.widget_id,
						articles = articleRepo.GetArticlesByCategory(companyID, cat.id, loadImage).Select(a => new ArticleDTO
						{
							id = a.id,
							title = a.title,
							category_id = a.category_id,
							image = loadImage ? a.image : "",
							published_date = a.published_date,
							published_date_relative_time = new RelativeTimeGenerator().GetRelativeTime(a.published_date),
							min_heart = a.min_heart,
							min_view = a.min_view,
							total_favorites = a.total_favorites
						}).ToList(),
						subcategories = getSubCategory(allCategories, cat.id, companyID, loadsubcat_article, loadImage),
						widgetSetting = getWidgetDetail(cat.widget_id, companyID)
					});
				}
			}

			return result;
		}



		/// <summary>
		/// Loads only the direct status-20 children of categoryId and maps them with their
		/// articles, because loadsubcat_article is passed as true.
		/// </summary>
		public List<ArticleCategoryNodeDTO> getSubCategoryDetails(int categoryId, int companyID, bool loadImage)
		{

			string sqlCategories = $@"SELECT id,parent_id,code,category_description,description,comment,""order"",active,company_id,image,rendering_layout_template_id,category_color,title_alignment,no_columns,no_rows,image_height,image_width,render_inline,show_article_title_mobile,show_article_statistic
							FROM mag_category_view WHERE company_id={companyID} AND parent_id={categoryId} AND is_deleted=false AND status={20}";

			var allCategories = QueryContext<ArticleCategoryTreeView>(sqlCategories).ToList();

			return getSubCategory(allCategories, categoryId, companyID, true, loadImage);
		}

		/// <summary>
		/// Maps only the direct children of parentId. Each child gets an empty subcategories list,
		/// and articles only when loadsubcat_article is true.
		/// </summary>
		private List<ArticleCategoryNodeDTO> getSubCategory(List<ArticleCategoryTreeView> allCategories, int parentId, int companyId, bool loadsubcat_article, bool loadImage)
		{
			var result = new List<ArticleCategoryNodeDTO>();

			var childCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

			if (childCategories != null && childCategories.Count > 0)
			{
				foreach (var cat in childCategories)
				{
					result.Add(new ArticleCategoryNodeDTO
					{
						id = cat.id,
						description = cat.description,
						category_description = cat.category_description,
						image = cat.image != null & loadImage ? "data:image/png;base64," + Convert.ToBase64String(cat.image) : "",
						order = cat.order,
						parent_id = cat.parent_id,
						rendering_layout_template_id = cat.rendering_layout_template_id,
						rendering_layout_template_code = GetRenderingLayoutCode(cat.rendering_layout_template_id),
						category_color = cat.category_color,
						title_alignment = cat.title_alignment,
						no_columns = cat.no_columns,
						no_rows = cat.no_rows,
						image_height = cat.image_height,
						image_width = cat.image_width,
						render_inline = cat.render_inline == null  ? false : (bool)cat.render_inline,
						show_article_title_mobile = cat.show_article_title_mobile == null ? false : (bool)cat.show_article_title_mobile,
						show_article_statistic = cat.show_article_statistic == null ? false : (bool)cat.show_article_statistic,
						articles = loadsubcat_article ? articleRepo.GetArticlesByCategory(companyId, cat.id, loadImage).Select(a => new ArticleDTO
						{
							id = a.id,
							title = a.title,
							category_id = a.category_id,
							image = loadImage ? a.image : "",
							published_date = a.published_date,
							published_date_relative_time = new RelativeTimeGenerator().GetRelativeTime(a.published_date),
							min_heart = a.min_heart,
							min_view = a.min_view,
							total_favorites = a.total_favorites
						}).ToList() : new List<ArticleDTO>(),
						subcategories = new List<ArticleCategoryNodeDTO>(),
					}); ;
				}
			}
			

			return result;
		}

		/// <summary>
		/// 0 yields an empty string. Any other id is cast to MagRenderingLayoutTemplate and its
		/// member name is returned; an id with no matching member comes back as its digits, e.g.
		/// "7".
		/// </summary>
		private string GetRenderingLayoutCode(int rendering_layout_id)
		{
			string code = "";
			if (rendering_layout_id != 0)
			{
				code = ((MagRenderingLayoutTemplate)rendering_layout_id).ToString();
			}
			

			return code;
		}

		/// <summary>
		/// Returns an empty WidgetSettingDetail for widget_id 0 instead of querying, so callers
		/// always receive an object.
		/// </summary>
		private WidgetSettingDetail getWidgetDetail(int widget_id, int company_id)
		{
			if(widget_id!=0)
			{
				return widgetSettingRepo.getWidgetSettingDetailById(widget_id, company_id);
			}
			else
			return new WidgetSettingDetail();
		}

		

		/// <summary>
		/// Collects the ids of all leaf descendants of excludeCategoryId from a list the caller has
		/// already loaded. Nothing is added when that category has no children.
		/// </summary>
		public List<Generic_DropdownList> GetArticleChildCategoriesBycatid(int companyID, int excludeCategoryId, bool isPublishedOnly, List<ArticleCategoryTreeView> categoriesdata)
		{
			var drop = new List<Generic_DropdownList>();

			var rootCategories = categoriesdata.Where(x => x.parent_id == excludeCategoryId).OrderBy(x => x.order).ToList();

			if (rootCategories != null && rootCategories.Count > 0)
			{
				foreach (var cat in rootCategories)
				{
					// Each direct child is handed to the helper, which adds the child itself when
					// it is a leaf, or otherwise adds its leaf descendants.
					getChildrenBycatid(drop, categoriesdata, cat.id);
				}
			}


			return drop;
		}

		/// <summary>
		/// Adds parentId when it has no children, and otherwise recurses in order; only value is
		/// set, so text stays null. Under 5 with children 6 and 7, where 6 has child 8, the result
		/// is 8 then 7.
		/// </summary>
		private List<Generic_DropdownList> getChildrenBycatid(List<Generic_DropdownList> result, List<ArticleCategoryTreeView> allCategories, int parentId)
		{
			var childCategories = allCategories.Where(x => x.parent_id == parentId).OrderBy(x => x.order).ToList();

			if (childCategories != null && childCategories.Count > 0)
			{
				foreach (var cat in childCategories)
				{
					getChildrenBycatid(result, allCategories, cat.id);
				}
			}
			else
			{
				result.Add(new Generic_DropdownList
				{
					value = parentId
				});
			}

			return result;
		}

		/// <summary>
		/// Returns the same filtered row set that GetArticleCategoriesBreadcrumb starts from, in
		/// the shape GetArticleChildCategoriesBycatid takes as categoriesdata.
		/// </summary>
		public List<ArticleCategoryTreeView> GetArticleChildCategoriesdatalist(int companyID, bool isPublishedOnly)
		{
			string sql = "";
			if (isPublishedOnly)
			{
				sql = $@"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image
							FROM mag_category_view WHERE company_id={companyID} AND is_deleted=false AND status={20}";
			}
			else
			{
				sql = $@"SELECT id,parent_id,code,description,comment,""order"",active,company_id,image
							FROM mag_category_view WHERE company_id={companyID} AND is_deleted=false";
			}

			return QueryContext<ArticleCategoryTreeView>(sql).ToList();
		}

		/// <summary>
		/// Finds status 10 categories with auto publish on whose publish date, stored in UTC by
		/// UpsertCategory, is at or before the database's now().
		/// </summary>
		public List<ArticleCategory> Get_Article_Categories_To_Publish()
        {
			var sql = $"SELECT * FROM mag_article_category WHERE status = {10} AND is_auto_publish = true AND auto_publish_date <= now()";

			return QueryContext<ArticleCategory>(sql).ToList();
        }

		/// <summary>
		/// Matches on the archive flag and date alone, with no status or is_deleted filter, so rows
		/// are returned whatever their current status.
		/// </summary>
		public List<ArticleCategory> Get_Article_Categories_To_Archive()
		{
			var sql = $"SELECT * FROM mag_article_category WHERE is_auto_archive = true AND auto_archive_date <= now()";

			return QueryContext<ArticleCategory>(sql).ToList();
		}

		/// <summary>
		/// Sets the status on the given entity and saves it with updateSql, which writes every
		/// listed column. item should therefore be a full row, such as those returned by the two
		/// methods above.
		/// </summary>
		public void Update_Scheduled_Category_Status(ArticleCategory item, int status)
        {
			item.status = status;

			Update(item);
        }
	}
}
