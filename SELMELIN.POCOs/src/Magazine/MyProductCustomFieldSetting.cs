/*
 * Stores one custom field definition (parameter name, column, type code, title, list id and active
 * flag) with audit columns and soft delete.
 */
using System.ComponentModel.DataAnnotations;
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Magazine
{
    public class MyProductCustomFieldSetting : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string param_name { get; set; }
        public string param_column { get; set; }
        public int param_type { get; set; }
        public bool active { get; set; }
        public string title { get; set; }
        public int list_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [IgnoreMap]
        public State State { get; set; }

        public MyProductCustomFieldSetting() { }

        /// <summary>
        /// Sets only the three parameter fields. active stays false, title stays null and the dates
        /// stay at DateTime.MinValue until they are assigned.
        /// </summary>
        public MyProductCustomFieldSetting(string param_name, string param_column, int param_type)
        {
            this.param_name = param_name;
            this.param_column = param_column;
            this.param_type = param_type;
        }

        /// <summary>
        /// Returns a shallow copy of the argument, not of the instance it is called on. Strings are
        /// shared references, and a null argument throws.
        /// </summary>
        public MyProductCustomFieldSetting Clone(MyProductCustomFieldSetting data) => (MyProductCustomFieldSetting)data.MemberwiseClone();
    }
}
