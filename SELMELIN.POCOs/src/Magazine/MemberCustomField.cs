using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// One member's value for one custom field setting (mag_member_custom_field); rows are
    /// soft-deleted through is_deleted.
    /// </summary>
    public class MemberCustomField : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int person_id { get; set; }
        public int custom_field_setting_id { get; set; }
        public int value { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [IgnoreMap]
        public State State { get; set; }

        public MemberCustomField() { }

        /// <summary>
        /// Copies every stored column from the detail record; State is left at its default.
        /// </summary>
        public MemberCustomField(MemberCustomFieldDetail data)
        {
            this.id = data.id;
            this.person_id = data.person_id;
            this.custom_field_setting_id = data.custom_field_setting_id;
            this.value = data.value;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    #region "Detail Object"

    public class MemberCustomFieldDetail
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public int custom_field_setting_id { get; set; }
        public int value { get; set; }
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
    /// A custom field setting with the member's value, if any (member_custom_field_id is 0 when
    /// none is stored), and the items of its master list.
    /// </summary>
    public class MemberCustomFieldVM
    {
        public int param_id { get; set; }
        public string param_name { get; set; }
        public int param_type { get; set; }
        public int master_list_id { get; set; }
        public int member_custom_field_id { get; set; }
        public int value { get; set; }
        public List<MemberCustomFieldListValue> items { get; set; }
    }

    public class MemberCustomFieldListValue
    {
        public int value { get; set; }
        public string text { get; set; }
    }

    #endregion
}
