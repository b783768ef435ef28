/*
 * Describes a member group in two forms: a read form from the group view, which has a members
 * text, and a write form for the group row itself, which has no members field. Both are keyed by
 * id and carry a State that AutoMapper skips.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Row of mag_member_group_view: a member group of a company with its members text.
    /// </summary>
    public class MemberGroup : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// members is text here, not a count or a list; the write form has no such field, so it is
        /// not written back.
        /// </summary>
        public string members { get; set; }
        public bool active { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }

    /// <summary>
    /// Row of mag_member_group as written by an upsert.
    /// </summary>
    public class MemberGroupDetail : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public bool active { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }
}
