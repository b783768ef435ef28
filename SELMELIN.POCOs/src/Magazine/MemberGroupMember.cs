/*
 * Stores a link between a person and a member group as an entity with audit columns, a company id
 * and a soft-delete flag. A plain detail class repeats the same nine fields, and two small view
 * models sit alongside it. The entity's second constructor copies each shared field from a
 * MemberGroupMemberDetail, so both classes have to keep matching fields.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    public class MemberGroupMember : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int person_id { get; set; }
        public int member_group_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// AutoMapper skips State, so a mapping never writes it and it keeps whatever value the
        /// destination already holds.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public MemberGroupMember() { }
        /// <summary>
        /// Copies field by field, and a null data throws NullReferenceException. A column added to
        /// both classes must also be added here, or it silently stays at its default value.
        /// </summary>
        public MemberGroupMember(MemberGroupMemberDetail data)
        {
            this.id = data.id;
            this.person_id = data.person_id;
            this.member_group_id = data.member_group_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    #region "Detail Object"

    public class MemberGroupMemberDetail
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public int member_group_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
    }

    #endregion

    #region "View Model"

    /// <summary>
    /// Carries a group id, an int action code and a list of person ids. persons is never
    /// initialized here, so it is null until a caller sets it.
    /// </summary>
    public class MemberGroupMemberActionDetil
    {
        public int group_id { get; set; }
        public int action { get; set; }
        public System.Collections.Generic.List<int> persons { get; set; }
    }

    /// <summary>
    /// A value and text pair, with the int value alongside its display string.
    /// </summary>
    public class MemberGroupMemberDropdownSelected
    {
        public int value { get; set; }
        public string text { get; set; }
    }

    #endregion
}
