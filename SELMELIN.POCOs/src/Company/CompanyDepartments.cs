/*
 * Data holder for one department row: code, description, comment, a soft-delete flag, audit fields
 * and the owning company id.
 */
using System;
using SELMELIN.POCOs.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Company
{
    public class CompanyDepartments
    {
        /// <summary>
        /// PrimaryKey is the empty marker attribute from Helpers; it carries no value of its own.
        /// </summary>
        [PrimaryKey]
        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public bool is_deleted { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
    }
}
