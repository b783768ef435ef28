/*
 * Holds one header record for the spf_spif_header entity that SPFHeaderMap binds. It keeps code,
 * title, description and comment text, integer ids for type, group, category, family, scope and
 * target type, and an is_active flag. It also keeps four dates, an integer status, audit user ids
 * and timestamps, and company_id. It implements IObjectWithState, and its State is kept out of
 * AutoMapper mapping.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

using AutoMapper;
using Binarytree.Data.Mapping;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.SpifNew
{
    public class SPFHeader: IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }

        /// <summary>
        /// StringLength(200) on code, title, description and comment is a DataAnnotations rule of
        /// at most 200 characters, enforced only where validation runs.
        /// </summary>
        [StringLength(200)]
        public string code { get; set; }

        [StringLength(200)]
        public string title { get; set; }


        [StringLength(200)]
        public string description { get; set; }

        [StringLength(200)]
        public string comment { get; set; }
        public bool is_deleted { get; set; }

        public int spf_spif_type_id { get; set; }
        public int spf_spif_group_id { get; set; }

        public int spf_spif_category_id { get; set; }
        public int spf_spif_family_id { get; set; }
       
       
        public int spf_spif_scope_id { get; set; }
        public int spf_target_type_id { get; set; }
     

        public bool is_active { get; set; }

        /// <summary>
        /// These four dates are non-nullable DateTime, so an unset one reads as DateTime.MinValue,
        /// and nothing here checks their order.
        /// </summary>
        public DateTime start_date { get; set; } //DateTime
        public DateTime end_date { get; set; }

        public DateTime finalize_date { get; set; } //DateTime

        public DateTime frontend_visible_end_date { get; set; } //DateTime

        public int status { get; set; } //int

        public int create_user { get; set; }

        public int last_user { get; set; }

        public DateTime create_date { get; set; }

        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        [Ignore]
        [IgnoreMap]
        public State State
        {
            get; set;
        }
    }
}
