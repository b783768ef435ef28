/*
 * Holds the article data shapes. Article is the stored entity and carries change-tracking State.
 * ArticleDetail is the richer display and editing model. The two copy constructors move fields
 * between them by hand, and neither copies everything. For example, an Article taken to
 * ArticleDetail and back gets create_date as DateTime.MinValue rather than its old value, and
 * loses category_description and reward_title. The remaining classes are flat listing, search,
 * keyword and rating shapes with no behaviour.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Magazine article entity with reward, publishing schedule and engagement thresholds, plus
    /// change-tracking State.
    /// </summary>
    public class Article : IObjectWithState
    {
        /// <summary>
        /// Data-annotation primary key for the entity.
        /// </summary>
        [Key]

        public int id { get; set; }

        public string title { get; set; }

        public string article_full_name { get; set; }

        public string embed_url { get; set; }

        public int Reward_type_id { get; set; }

        public int reward_for_shearing { get; set; }

        public int category_id { get; set; }

        public string description { get; set; }

        public int status { get; set; }

        public bool active { get; set; }

        public bool is_auto_publish { get; set; }

        /// <summary>
        /// Nothing here ties this to is_auto_publish, so the flag can be true while the date is
        /// null.
        /// </summary>
        public DateTime? auto_publish_date { get; set; }

        public bool is_auto_archive { get; set; }

        public DateTime? auto_archive_date { get; set; }

        public int rendering_layout_template_id { get; set; }

        /// <summary>
        /// Nullable here, but non-nullable in SearchArticle and ArticleView, where a null cannot be
        /// represented.
        /// </summary>
        public DateTime? published_date { get; set; }

        public DateTime? retracted_date { get; set; }

        /// <summary>
        /// Copied by both constructors, so it survives a round trip through ArticleDetail.
        /// </summary>
        public int min_heart { get; set; }

        public int min_view { get; set; }

        public int total_favorites { get; set; }

        public DateTime? create_date { get; set; }


        /// <summary>
        /// An int user id, 0 when never assigned.
        /// </summary>
        public int create_user { get; set; }


        public DateTime? last_update { get; set; }


        public int last_user { get; set; }


        public int company_id { get; set; }


        public bool is_deleted { get; set; }

        /// <summary>
        /// Persistence state. AutoMapper skips it, so mapping never copies it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Ignored by AutoMapper, unlike attachmentId2 below, which is mapped.
        /// </summary>
        [IgnoreMap]
        public int attachmentId { get; set; }

        public int attachmentId2 { get; set; }

        /// <summary>
        /// Joined display value. AutoMapper skips it, and the ArticleDetail constructor does not
        /// set it.
        /// </summary>
        [IgnoreMap]
        public string category_description { get; set; }

        /// <summary>
        /// Unlike category_description, this has no IgnoreMap, so AutoMapper fills it. The
        /// ArticleDetail constructor still leaves it null.
        /// </summary>
        public string reward_title { get; set; }

        /// <summary>
        /// Leaves every field at its type default.
        /// </summary>
        public Article()
        {
        }

        /// <summary>
        /// Copies the editable fields from the detail model. category_description, reward_title and
        /// the attachment ids are not copied. ArticleDetail has non-nullable dates, so create_date
        /// and last_update always arrive here with a value.
        /// </summary>
        public Article(ArticleDetail data)
        {
            // There is no null check, so a null data throws NullReferenceException on this first
            // read.
            this.id = data.id;
            this.title = data.title;
            this.article_full_name = data.article_full_name;
            this.embed_url = data.embed_url;
            this.Reward_type_id = data.Reward_type_id;
            this.reward_for_shearing = data.reward_for_shearing;
            this.category_id = data.category_id;
            this.description = data.description;
            this.status = data.status;
            this.published_date = data.published_date;
            this.retracted_date = data.retracted_date;
            this.active = data.active;
            this.is_auto_publish = data.is_auto_publish;
            this.auto_publish_date = data.auto_publish_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.rendering_layout_template_id = data.rendering_layout_template_id;
            this.min_heart = data.min_heart;
            this.min_view = data.min_view;
            this.total_favorites = data.total_favorites;

            // If data was itself built by the ArticleDetail(Article) constructor, this value is
            // DateTime.MinValue. It is stored as a non-null MinValue, not as null.
            this.create_date = data.create_date;


            this.create_user = data.create_user;


            this.last_update = data.last_update;


            this.last_user = data.last_user;


            this.company_id = data.company_id;


            this.is_deleted = data.is_deleted;
        }



    }

    /// <summary>
    /// Article shape for display and editing. It adds attachments, tags, related titles, keywords
    /// and rating figures, and it uses non-nullable audit dates.
    /// </summary>
    public class ArticleDetail
    {
        public int id { get; set; }

        public string title { get; set; }

        public string article_full_name { get; set; }

        public string embed_url { get; set; }

        public int category_id { get; set; }

        public int Reward_type_id { get; set; }

        public int reward_for_shearing { get; set; }

        public string reward_title { get; set; }

        public string category_description { get; set; }

        /// <summary>
        /// Image as text, unlike ArticleView's byte array. The constructor from Article does not
        /// set it.
        /// </summary>
        public string image { get; set; }

        public string description { get; set; }

        public int status { get; set; }

        public bool is_auto_publish { get; set; }

        public DateTime? auto_publish_date { get; set; }

        public bool is_auto_archive { get; set; }

        public DateTime? auto_archive_date { get; set; }

        public int rendering_layout_template_id { get; set; }

        /// <summary>
        /// Not filled by the constructor from Article, so it stays null until assigned.
        /// </summary>
        public string rendering_layout_description { get; set; }

        public DateTime? published_date { get; set; }

        public DateTime? retracted_date { get; set; }

        public bool active { get; set; }

        public int min_heart { get; set; }

        public int min_view { get; set; }

        public int total_favorites { get; set; }


        /// <summary>
        /// Non-nullable, unlike Article.create_date. The constructor from Article never sets this
        /// or last_update, so both stay DateTime.MinValue.
        /// </summary>
        public DateTime create_date { get; set; }


        /// <summary>
        /// Copied by the constructor from Article, although the matching create_date is not.
        /// </summary>
        public int create_user { get; set; }

        public DateTime last_update { get; set; }


        public int last_user { get; set; }

        public int company_id { get; set; }


        public bool is_deleted { get; set; }

        /// <summary>
        /// Both attachment ids stay 0 when built from Article, even though Article.attachmentId2
        /// may hold a value.
        /// </summary>
        public int attachmentId { get; set; }

        public int attachmentId2 { get; set; }

        /// <summary>
        /// Per-viewer flag with no counterpart on Article.
        /// </summary>
        public bool is_favorite { get; set; }

        /// <summary>
        /// Rating count, paired with Avrage_Count as the integer average, matching the shape of
        /// ArticleRatingAvg.
        /// </summary>
        public int Count { get; set; }

        public int Avrage_Count { get; set; }

        public ArticleAttachment Attachments { get; set; }

        /// <summary>
        /// Null unless assigned, because neither constructor creates these lists.
        /// </summary>
        public List<string> tag_texts { get; set; }

        public List<string> related_article_titles { get; set; }
        public List<ArticleSearchKeywordVM> SearchKeywords { get; set; }

        /// <summary>
        /// Separate image objects for the two attachment slots. They are filled outside the
        /// constructors.
        /// </summary>
        public ArticleImage attachment1 { get; set; }

        public ArticleImage attachment2 { get; set; }


        public ArticleDetail()
        {

        }

        /// <summary>
        /// Builds the detail model from an Article. The audit dates, attachments, tags, keywords,
        /// favourite flag and rating counts are not filled here and keep their defaults until set
        /// separately.
        /// </summary>
        public ArticleDetail(Article data)
        {
            // Throws NullReferenceException on a null data, as no check precedes this read.
            this.id = data.id;
            this.title = data.title;
            this.article_full_name = data.article_full_name;
            this.embed_url = data.embed_url;
            this.Reward_type_id = data.Reward_type_id;
            this.reward_for_shearing = data.reward_for_shearing;
            this.category_id = data.category_id;

            // Copied in this direction only. Article(ArticleDetail) does not copy it back.
            this.category_description = data.category_description;
            this.reward_title = data.reward_title;
            this.description = data.description;
            this.status = data.status;
            this.is_auto_publish = data.is_auto_publish;
            this.auto_publish_date = data.auto_publish_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.rendering_layout_template_id = data.rendering_layout_template_id;
            this.published_date = data.published_date;
            this.retracted_date = data.retracted_date;
            this.active = data.active;


            // create_date is skipped between these lines, so only the user ids of the audit pair
            // carry over.
            this.create_user = data.create_user;


            this.last_user = data.last_user;


            this.company_id = data.company_id;


            this.is_deleted = data.is_deleted;
            // The threshold and favourite counts are copied last, after the audit fields.
            this.min_heart = data.min_heart;
            this.min_view = data.min_view;
            this.total_favorites = data.total_favorites;
        }


    }


    /// <summary>
    /// Minimal search row. published_date is non-nullable here, so a source with a null date cannot
    /// be represented without a substitute value.
    /// </summary>
    public class SearchArticle
    {
        public int id { get; set; }

        public int category_id { get; set; }

        public string title { get; set; }
        public DateTime published_date { get; set; }

        public bool active { get; set; }
    }

    /// <summary>
    /// Listing shape that carries the image as raw bytes and a non-nullable publish date.
    /// </summary>
    public class ArticleView
    {
        public int id { get; set; }

        public string title { get; set; }

        public string article_full_name { get; set; }

        public string embed_url { get; set; }

        public int Reward_type_id { get; set; }

        public int reward_for_shearing { get; set; }

        public int category_id { get; set; }

        public byte[] image { get; set; }

        public DateTime published_date { get; set; }

        public int min_heart { get; set; }

        public int min_view { get; set; }

        public int total_favorites { get; set; }
    }

    /// <summary>
    /// Keyword entry for ArticleDetail.SearchKeywords. visible is a plain flag with no logic
    /// attached here.
    /// </summary>
    public class ArticleSearchKeywordVM
    {
        public int id { get; set; }
        public string label { get; set; }
        public string description { get; set; }
        public bool visible { get; set; }
    }
    /// <summary>
    /// Rating count with an integer average, so any fractional part is lost.
    /// </summary>
    public class ArticleRatingAvg
    {
        /// <summary>
        /// Number of ratings that the average is taken over.
        /// </summary>
        public int count { get; set; }
        public int AVG { get; set; }
    }
}
