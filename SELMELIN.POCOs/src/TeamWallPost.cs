/*
 * Defines wall posts and their comments in two pairs. TeamWallPost and TeamWallPostComment carry
 * the row fields with user ids, and the View variants add create_user_description and
 * last_user_description text alongside those ids. Each post type keeps its comments in a Comments
 * list, and each comment points back to its post through wall_post_id. All four types implement
 * IObjectWithState, and AutoMapper is told to skip every State and Comments member.
 * TeamWallPostView also carries Excel report attributes that choose and order its export columns.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.Utilities.Reporting;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    public class TeamWallPost : IObjectWithState
    {
        /// <summary>
        /// [Key] from System.ComponentModel.DataAnnotations marks post_id as the identity;
        /// is_deleted further down flags deletion on the row itself.
        /// </summary>
        [Key]
        public int post_id { get; set; }
        public int team_id { get; set; }
        public string post_header { get; set; }
        public string post_body { get; set; }
        public int post_source_media { get; set; }
        public string media_post_url { get; set; }
        public string media_post_id { get; set; }
        /// <summary>
        /// Nullable, so a post may have no media date, while create_date and last_update always
        /// hold a value.
        /// </summary>
        public DateTime? media_post_date { get; set; }
        public int post_rating { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Because AutoMapper ignores Comments, mapping a post never fills this list; comments have
        /// to be attached separately, matched on TeamWallPostComment.wall_post_id.
        /// </summary>
        [AutoMapper.IgnoreMap]
        public List<TeamWallPostComment> Comments { get; set; }
    }

    public class TeamWallPostView : IObjectWithState
    {
        /// <summary>
        /// The ExcelReportColumn positions set the export order rather than the declaration order:
        /// Subject 0, Body 1, Rating 2, Original Post Date 3, Original URL 4, Posted By 5, Posted
        /// On 6, Last Update By 7, Last Update On 8, Is Deleted 9. Rating therefore comes third
        /// even though it is declared after the URL fields.
        /// </summary>
        [Key]
        [ExcelReportIgnore]
        public int post_id { get; set; }
        [ExcelReportIgnore]
        public int team_id { get; set; }
        [ExcelReportColumn(columnName = "Subject", position = 0)]
        public string post_header { get; set; }
        [ExcelReportColumn(columnName = "Body", position = 1)]
        public string post_body { get; set; }
        [ExcelReportIgnore]
        public int post_source_media { get; set; }
        [ExcelReportColumn(columnName = "Original URL", position = 4)]
        public string media_post_url { get; set; }
        /// <summary>
        /// media_post_id carries neither ExcelReportColumn nor ExcelReportIgnore, unlike every
        /// other property of this class.
        /// </summary>
        public string media_post_id { get; set; }
        [ExcelReportColumn(columnName = "Original Post Date", position = 3)]
        public DateTime? media_post_date { get; set; }
        [ExcelReportColumn(columnName = "Rating", position = 2)]
        public int post_rating { get; set; }
        [ExcelReportIgnore]
        public int create_user { get; set; }
        /// <summary>
        /// Text for the user held in create_user, which is itself marked ExcelReportIgnore, so the
        /// Posted By column takes this text instead of the numeric id; last_user_description plays
        /// the same role for last_user.
        /// </summary>
        [ExcelReportColumn(columnName = "Posted By", position = 5)]
        public string create_user_description { get; set; }
        [ExcelReportColumn(columnName = "Posted On", position = 6)]
        public DateTime create_date { get; set; }
        [ExcelReportIgnore]
        public int last_user { get; set; }
        [ExcelReportColumn(columnName = "Last Update By", position = 7)]
        public string last_user_description { get; set; }
        [ExcelReportColumn(columnName = "Last Update On", position = 8)]
        public DateTime last_update { get; set; }
        [ExcelReportIgnore]
        public int company_id { get; set; }
        [ExcelReportColumn(columnName = "Is Deleted", position = 9)]
        public bool is_deleted { get; set; }

        [ExcelReportIgnore]
        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Holds View comments to match this View post, not plain TeamWallPostComment rows; like
        /// State, it is left out of both the Excel report and AutoMapper.
        /// </summary>
        [ExcelReportIgnore]
        [AutoMapper.IgnoreMap]
        public List<TeamWallPostCommentView> Comments { get; set; }
    }

    public class TeamWallPostComment : IObjectWithState
    {
        [Key]
        public int comment_id { get; set; }
        public string comment { get; set; }
        public int wall_post_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [AutoMapper.IgnoreMap]
        public State State { get; set; }
    }

    /// <summary>
    /// Has the same fields as TeamWallPostComment plus the two user description strings, in the
    /// same way that TeamWallPostView adds them to TeamWallPost.
    /// </summary>
    public class TeamWallPostCommentView : IObjectWithState
    {
        [Key]
        public int comment_id { get; set; }
        public string comment { get; set; }
        public int wall_post_id { get; set; }
        public int create_user { get; set; }
        public string create_user_description { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public string last_user_description { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [AutoMapper.IgnoreMap]
        public State State { get; set; }
    }
}
