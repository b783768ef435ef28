/*
 * Links a member segment to an attribute through member_segment_id, attribute_id, master_list_id
 * and custom_field_setting_id, with audit columns, a company id and soft delete. The detail class
 * has exactly the same eleven fields, and the entity's second constructor copies every one of
 * them. There is no constructor in the other direction, so building a detail from an entity needs
 * a mapper or manual assignment.
 */
using BTInfra.Data;
using AutoMapper;
using System;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    public class MyProductMemberSegmentCustomAttribute : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int member_segment_id { get; set; }
        public int attribute_id { get; set; }
        public int master_list_id { get; set; }
        public int custom_field_setting_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// AutoMapper skips State, so mapping from the detail class never sets it and it keeps the
        /// destination's existing value.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public MyProductMemberSegmentCustomAttribute() { }

        /// <summary>
        /// Straight copy of all eleven fields. State stays at its default, and a null data throws
        /// NullReferenceException.
        /// </summary>
        public MyProductMemberSegmentCustomAttribute(MyProductMemberSegmentCustomAttributeDetail data)
        {
            this.id = data.id;
            this.member_segment_id = data.member_segment_id;
            this.attribute_id = data.attribute_id;
            this.master_list_id = data.master_list_id;
            this.custom_field_setting_id = data.custom_field_setting_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// A flat copy of the entity's persisted fields, without State and without a [Key] attribute.
    /// </summary>
    public class MyProductMemberSegmentCustomAttributeDetail
    {
        public int id { get; set; }
        public int member_segment_id { get; set; }
        public int attribute_id { get; set; }
        public int master_list_id { get; set; }
        public int custom_field_setting_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
    }
}
