/*
 * Defines a company shift with code, description, comment, start_time and end_time, and maps it to
 * company_shift with shift_id as the read-only key and audit columns from the base class.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs.Shift
{
    /// <summary>
    /// Shift definition. The audit and company fields come from SelmelinBaseEntity.
    /// </summary>
    public class Shift : SelmelinBaseEntity
    {
        public int shift_id { get; set; }
        public string code { get; set; }

        public string description { get; set; }
        public string comment { get; set; }

        /// <summary>
        /// Both times are TimeSpan values. Nothing here requires end_time to be later than
        /// start_time.
        /// </summary>
        public TimeSpan start_time { get; set; }
        public TimeSpan end_time { get; set; }
    }


    public class ShiftMap : EntityMap<Shift>
    {
        public ShiftMap()
        {
            EntityName = "company_shift";

            Map(f => f.shift_id).Key().ReadOnly();
            Map(f => f.code);
            Map(f => f.description);
            Map(f => f.comment);
            Map(f => f.start_time);
            Map(f => f.end_time);
            Map(f => f.create_user);
            Map(f => f.create_date);
            Map(f => f.last_user);
            Map(f => f.last_update);
            Map(f => f.company_id);
        }
    }
}
