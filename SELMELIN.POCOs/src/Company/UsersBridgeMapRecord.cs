/*
 * Stores one company's record linking a source_category string to a selmelin_role string. It uses
 * the DataAnnotations Key attribute instead of an EntityMap.
 */
using System.ComponentModel.DataAnnotations;
using System;
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.Company
{
    public class UsersBridgeMapRecord : IObjectWithState
    {
        [Key]
        public int category_id { get; set; }
        public string source_category { get; set; }
        public string selmelin_role { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// IgnoreMap keeps AutoMapper from copying State between objects.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}
