using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Comment on an article (mag_article_comment); parent_id links a reply to the comment it
    /// answers, 0 for a first-level comment.
    /// </summary>
    public class ArticleComment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int article_id { get; set; }
        public string description { get; set; }
        public string display_name { get; set; }
        public byte[] display_image { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int status { get; set; }
        public int parent_id { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }

    /// <summary>
    /// Comment shape for editing, with the rating the commenter gave.
    /// </summary>
    public class ArticleCommentDetail
    {
        public int id { get; set; }
        public int article_id { get; set; }
        public string description { get; set; }
        public string display_name { get; set; }
        public byte[] display_image { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int status { get; set; }
        public int parent_id { get; set; }
        public int rating { get; set; }
    }

    /// <summary>
    /// Filter of the comment moderation list; zero ids and empty values are not applied.
    /// </summary>
    public class ArticleCommentSearch
    {
        public int articleId { get; set; }
        public int userId { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public string comment { get; set; }
        public int status { get; set; }
    }

    /// <summary>
    /// Root list of comment nodes.
    /// </summary>
    public class ArticleCommentTree
    {
        public List<ArticleCommentTreeNode> nodes { get; set; }
    }

    /// <summary>
    /// Flat comment row from mag_article_comments_view with the display image held as bytes.
    /// </summary>
    public class ArticleCommentTreeView
    {
        public int id { get; set; }
        public int article_id { get; set; }
        public string display_name { get; set; }
        public byte[] display_image { get; set; }
        public string description { get; set; }
        public int status { get; set; }
        public string article_name { get; set; }
        public string category_name { get; set; }
        public int parent_id { get; set; }
        public DateTime comment_time { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
    }

    /// <summary>
    /// Tree node form of a comment, with the display image as a data URI and the replies in
    /// children.
    /// </summary>
    public class ArticleCommentTreeNode
    {
        public int id { get; set; }
        public int article_id { get; set; }
        public string display_name { get; set; }
        public string display_image { get; set; }
        public string description { get; set; }
        public int status { get; set; }
        public string article_name { get; set; }
        public string category_name { get; set; }
        public int parent_id { get; set; }
        public DateTime comment_time { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public List<ArticleCommentTreeNode> children { get; set; }
    }

    /// <summary>
    /// The comments of one article sent to the app, with the commenters and the rating figures.
    /// </summary>
    public class ArticleCommentDTO
    {
        public List<ArticleCommentNodeDTO> comments { get; set; }
        public int[] users { get; set; }
        public int total_comment_count { get; set; }
        public int avrage_comment_rating { get; set; }
    }

    /// <summary>
    /// One comment as sent to the app, with its commenter's skin type and age and its replies.
    /// </summary>
    public class ArticleCommentNodeDTO
    {
        public int id { get; set; }
        public int article_id { get; set; }
        public string display_name { get; set; }
        public int create_user { get; set; }
        public byte[] display_image { get; set; }
        public string image { get; set; }
        public string description { get; set; }
        public int rating { get; set; }
        public int parent_id { get; set; }
        public DateTime comment_time { get; set; }
        public string comment_relative_time { get; set; }
        public int skin_type { get; set; }
        public string Skin_Name { get; set; }
        public DateTime? birthdate { get; set; }
        public int age { get; set; }
        public List<ArticleCommentNodeDTO> replies { get; set; }
    }

    /// <summary>
    /// File stored for an article comment. The file bytes are kept in file_data.
    /// </summary>
    public class ArticleCommentAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int article_comment_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }
}
