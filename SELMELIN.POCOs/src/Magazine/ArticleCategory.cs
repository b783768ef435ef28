/*
 * Holds the shapes of an article category at each stage: the persisted row, its editing copy, a
 * flat row from the category view, a tree node built from it, and the nested DTOs sent to clients
 * with their articles. ArticleCategory and ArticleCategoryDetail copy each other field by field
 * through their constructors, so the two must keep the same fields. The tree types nest by holding
 * lists of their own type. The image changes from bytes in the view row to text in the node and
 * DTO forms.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Persisted node of the article category tree (mag_article_category) with its publishing
    /// schedule and display layout. parent_id 0 marks a root.
    /// </summary>
    public class ArticleCategory : IObjectWithState
    {
        /// <summary>
        /// Marks id as the entity's key; the copy constructors carry it across unchanged, so a
        /// detail built from an existing category keeps pointing at the same row.
        /// </summary>
        [Key]
        public int id { get; set; }
        /// <summary>
        /// parent_id holds another category's id; together these links form the tree that the view
        /// and node types rebuild.
        /// </summary>
        public int parent_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int status { get; set; }
        public bool is_auto_publish { get; set; }
        /// <summary>
        /// Nullable, unlike the is_auto_publish flag beside it, so a category can carry the flag
        /// without a date; neither constructor checks the two against each other.
        /// </summary>
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        /// <summary>
        /// Pairs with is_auto_archive in the same way as auto_publish_date.
        /// </summary>
        public DateTime? auto_archive_date { get; set; }
        public int rendering_layout_template_id { get; set; }
        public string category_color { get; set; }
        public string title_alignment { get; set; }
        /// <summary>
        /// The layout sizes are text, not numbers, so any arithmetic on them needs parsing first.
        /// </summary>
        public string no_columns { get; set; }
        public string no_rows { get; set; }
        public string image_height { get; set; }
        public string image_width { get; set; }
        /// <summary>
        /// Nullable here and in the detail, view and node types, but a plain bool in
        /// ArticleCategoryNodeDTO, so a null must be resolved when that DTO is filled.
        /// </summary>
        public bool? render_inline { get; set; }
        public bool? show_article_title_mobile { get; set; }
        public bool? show_article_statistic { get; set; }
        public string category_description { get; set; }
        /// <summary>
        /// widget_id is a plain int, so a category without a widget holds a number rather than
        /// null; ArticleCategoryNodeDTO pairs it with a full widgetSetting.
        /// </summary>
        public int widget_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// is_deleted is copied both ways like every other field, so a deleted category stays
        /// deleted after a round trip.
        /// </summary>
        public bool is_deleted { get; set; }

        /// <summary>
        /// IgnoreMap keeps AutoMapper from mapping State, and the copy constructors skip it as
        /// well, so State is not carried between the entity and its detail.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public ArticleCategory() { }

        /// <summary>
        /// Copies every persisted field from the editing model, audit fields and is_deleted
        /// included; data must not be null, or the first line throws a NullReferenceException.
        /// </summary>
        public ArticleCategory(ArticleCategoryDetail data)
        {
            this.id = data.id;
            this.parent_id = data.parent_id;
            this.code = data.code;
            this.description = data.description;
            this.comment = data.comment;
            this.order = data.order;
            this.active = data.active;
            this.status = data.status;
            this.is_auto_publish = data.is_auto_publish;
            this.auto_publish_date = data.auto_publish_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.rendering_layout_template_id = data.rendering_layout_template_id;
            this.category_color = data.category_color;
            this.title_alignment = data.title_alignment;
            this.no_columns = data.no_columns;
            this.no_rows = data.no_rows;
            this.image_height = data.image_height;
            this.image_width = data.image_width;
            this.render_inline = data.render_inline;
            this.show_article_title_mobile = data.show_article_title_mobile;
            this.show_article_statistic = data.show_article_statistic;
            this.category_description = data.category_description;
            this.widget_id = data.widget_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            // company_id is copied as given, so the entity ends up with whatever company the
            // detail holds.
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Editing model for an article category.
    /// </summary>
    public class ArticleCategoryDetail
    {
        public int id { get; set; }
        public int parent_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int status { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public int rendering_layout_template_id { get; set; }
        public string category_color { get; set; }
        public string title_alignment { get; set; }
        public string no_columns { get; set; }
        public string no_rows { get; set; }
        public string image_height { get; set; }
        public string image_width { get; set; }
        public bool? render_inline { get; set; }
        public bool? show_article_title_mobile { get; set; }
        public bool? show_article_statistic { get; set; }
        public string category_description { get; set; }
        public int widget_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public ArticleCategoryDetail() { }

        /// <summary>
        /// Mirrors the entity constructor: a field added to one class needs a line in both
        /// constructors, or it is silently dropped on the round trip.
        /// </summary>
        public ArticleCategoryDetail(ArticleCategory data)
        {
            this.id = data.id;
            this.parent_id = data.parent_id;
            this.code = data.code;
            this.description = data.description;
            this.comment = data.comment;
            this.order = data.order;
            this.active = data.active;
            this.status = data.status;
            this.is_auto_publish = data.is_auto_publish;
            this.auto_publish_date = data.auto_publish_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.rendering_layout_template_id = data.rendering_layout_template_id;
            this.category_color = data.category_color;
            this.title_alignment = data.title_alignment;
            this.no_columns = data.no_columns;
            this.no_rows = data.no_rows;
            this.image_height = data.image_height;
            this.image_width = data.image_width;
            this.render_inline = data.render_inline;
            this.show_article_title_mobile = data.show_article_title_mobile;
            this.show_article_statistic = data.show_article_statistic;
            this.category_description = data.category_description;
            this.widget_id = data.widget_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Pairs two categories with an order value for each, so both positions travel in one object.
    /// </summary>
    public class ArticleCategoryOrder
    {
        public int firstCategoryId { get; set; }
        public int secondCategoryId { get; set; }
        public int firstCategoryOrder { get; set; }
        public int secondCategoryOrder { get; set; }
    }

    /// <summary>
    /// Root list of article category nodes.
    /// </summary>
    public class ArticleCategoryTree
    {
        /// <summary>
        /// Holds only the top level; deeper levels sit in each node's children.
        /// </summary>
        public List<ArticleCategoryTreeNode> nodes { get; set; }
    }

    /// <summary>
    /// Flat category row from mag_category_view with the image held as bytes.
    /// </summary>
    public class ArticleCategoryTreeView
    {
        public int id { get; set; }
        /// <summary>
        /// Raw image bytes; the tree node form holds the same picture as a string.
        /// </summary>
        public byte[] image { get; set; }
        public int company_id { get; set; }
        public int parent_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int status { get; set; }
        /// <summary>
        /// Text for the numeric status beside it, read ready-made from the view.
        /// </summary>
        public string status_label { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public int rendering_layout_template_id { get; set; }
        /// <summary>
        /// category_count and article_count come ready-made from the view and are carried into the
        /// tree node; ArticleCategoryNodeDTO has neither.
        /// </summary>
        public int category_count { get; set; }
        public int article_count { get; set; }
        public string category_color { get; set; }
        public string title_alignment { get; set; }
        public string no_columns { get; set; }
        public string no_rows { get; set; }
        public string image_height { get; set; }
        public string image_width { get; set; }
        public bool? render_inline { get; set; }
        public bool? show_article_title_mobile { get; set; }
        public bool? show_article_statistic { get; set; }
        public string category_description { get; set; }
        public int widget_id { get; set; }
    }

    /// <summary>
    /// Tree node form of an article category, with the image as a data URI and the nested nodes in
    /// children.
    /// </summary>
    public class ArticleCategoryTreeNode
    {
        public int id { get; set; }
        /// <summary>
        /// Unlike ArticleCategoryTreeView.image this is a string, so the bytes must be encoded when
        /// a view row becomes a node.
        /// </summary>
        public string image { get; set; }
        public int parent_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public int order { get; set; }
        public bool active { get; set; }
        public int status { get; set; }
        public string status_label { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public int rendering_layout_template_id { get; set; }
        public int category_count { get; set; }
        public int article_count { get; set; }
        public string category_color { get; set; }
        public string title_alignment { get; set; }
        public string no_columns { get; set; }
        public string no_rows { get; set; }
        public string image_height { get; set; }
        public string image_width { get; set; }
        public bool? render_inline { get; set; }
        public bool? show_article_title_mobile { get; set; }
        public bool? show_article_statistic { get; set; }
        public string category_description { get; set; }
        public int widget_id { get; set; }
        public bool folder { get; set; }
        public bool expanded { get; set; }
        /// <summary>
        /// Nested nodes of the same type, so the tree has no fixed depth; a null list and an empty
        /// one are different values that a reader must both handle.
        /// </summary>
        public List<ArticleCategoryTreeNode> children { get; set; }
        /// <summary>
        /// Holds CategorySearchKeywordVM items, not the CategorySearchKeywordTreeNode type declared
        /// below.
        /// </summary>
        public List<CategorySearchKeywordVM> SearchKeywords { get; set; }
    }

    /// <summary>
    /// Lightweight row for a keyword attached to an article category in the tree.
    /// </summary>
    public class CategorySearchKeywordTreeNode
    {
        public int id { get; set; }
        public int search_category_id { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// Root of the article category tree sent to clients.
    /// </summary>
    public class ArticleCategoryDTO
    {
        /// <summary>
        /// Top-level category nodes only; lower levels sit in each node's subcategories.
        /// </summary>
        public List<ArticleCategoryNodeDTO> categories { get; set; }
    }

    /// <summary>
    /// One article category node with its layout, articles and child categories.
    /// </summary>
    public class ArticleCategoryNodeDTO
    {
        public int id { get; set; }
        public string description { get; set; }
        public string category_description { get; set; }
        /// <summary>
        /// A string, like the tree node's image, not the view's byte array.
        /// </summary>
        public string image { get; set; }
        public int order { get; set; }
        public int parent_id { get; set; }
        public int rendering_layout_template_id { get; set; }
        /// <summary>
        /// Carries the layout's code next to its id, so a client gets the code without resolving
        /// the id itself.
        /// </summary>
        public string rendering_layout_template_code { get; set; }
        public string category_color { get; set; }
        public string title_alignment { get; set; }
        public string no_columns { get; set; }
        public string no_rows { get; set; }
        public string image_height { get; set; }
        public string image_width { get; set; }
        public bool render_inline { get; set; }
        public bool show_article_title_mobile { get; set; }
        public bool show_article_statistic { get; set; }
        public int widget_id { get; set; }
        /// <summary>
        /// Articles and subcategories nest the same way as the tree node's children, with no depth
        /// limit in the type.
        /// </summary>
        public List<ArticleDTO> articles { get; set; }
        public List<ArticleCategoryNodeDTO> subcategories { get; set; }
        public WidgetSettingDetail widgetSetting { get; set; }
    }

    /// <summary>
    /// An article as listed under its category.
    /// </summary>
    public class ArticleDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public string article_full_name { get; set; }
        public string embed_url { get; set; }
        public int Reward_type_id { get; set; }
        public int reward_for_shearing { get; set; }
        public int category_id { get; set; }
        public string image { get; set; }
        /// <summary>
        /// The date and its relative-time text are separate fields; nothing here derives one from
        /// the other, so whoever fills the DTO must set both.
        /// </summary>
        public DateTime published_date { get; set; }
        public string published_date_relative_time { get; set; }
        public int min_heart { get; set; }
        public int min_view { get; set; }
        public int total_favorites { get; set; }
    }
}
