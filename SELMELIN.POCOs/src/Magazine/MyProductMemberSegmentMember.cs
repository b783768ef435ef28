/*
 * Represents one member's membership in one segment. The entity has nullable creation and update
 * dates. A detail class adds title, first and last name, username and email, and a view class
 * holds per-member activity values. The two constructors copy the nine shared fields in each
 * direction. The detail-only text fields are dropped on the way to the entity and left null on the
 * way back. The view's fields line up by name with the segment's criteria, for example
 * registered_date with user_registered_from and user_registered_to, and article_total_comment with
 * the min/max pair.
 */
using BTInfra.Data;
using AutoMapper;
using System;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    public class MyProductMemberSegmentMember : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int member_id { get; set; }
        public int member_segment_id { get; set; }
        /// <summary>
        /// Unlike most sibling entities, create_date and last_update are nullable here, so a record
        /// can be stored without them.
        /// </summary>
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// AutoMapper skips State, so a mapping never writes it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public MyProductMemberSegmentMember() { }

        /// <summary>
        /// Copies the nine shared fields and ignores title, names, username and email. A null data
        /// throws NullReferenceException.
        /// </summary>
        public MyProductMemberSegmentMember(MyProductMemberSegmentMemberDetail data)
        {
            this.id = data.id;
            this.member_id = data.member_id;
            this.member_segment_id = data.member_segment_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    #region "DetailsObject"

    public class MyProductMemberSegmentMemberDetail
    {
        public int id { get; set; }
        public int member_id { get; set; }
        /// <summary>
        /// The text fields from title down, and username and email below, exist only here, so no
        /// constructor fills them.
        /// </summary>
        public string title { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public int member_segment_id { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string username { get; set; }
        public string email { get; set; }

        public MyProductMemberSegmentMemberDetail() { }
        /// <summary>
        /// Fills only the fields the entity has, so title, first_name, last_name, username and
        /// email stay null until a caller sets them.
        /// </summary>
        public MyProductMemberSegmentMemberDetail(MyProductMemberSegmentMember data)
        {
            this.id = data.id;
            this.member_id = data.member_id;
            this.member_segment_id = data.member_segment_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    #endregion

    #region "Primitive Object"

    /// <summary>
    /// A flat row of per-member activity values keyed by member_id and company_id, with no
    /// constructors or mapping to the entities above.
    /// </summary>
    public class MemberSegmentMemberView
    {
        public int member_id { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// Each activity value is nullable, so a member can lack any one of them.
        /// </summary>
        public DateTime? registered_date { get; set; }
        public DateTime? last_comment { get; set; }
        public DateTime? last_login { get; set; }
        public DateTime? last_visit { get; set; }
        /// <summary>
        /// A single count, whereas the segment stores it as separate min and max bounds.
        /// </summary>
        public int? article_total_comment { get; set; }
        public int? user_age { get; set; }
        public int? user_country { get; set; }
        public int? user_status { get; set; }
    }
    #endregion

}
