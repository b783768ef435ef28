/*
 * Describes one period in a period template: a code, a description, a start and end date, and
 * audit fields. No EntityMap is defined for it in this file.
 */
using System;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Company
{
    public class PeriodTemplatePeriods
    {

        public int period_id { get; set; }
        /// <summary>
        /// Links the period to its template. Several periods can share one template_id.
        /// </summary>
        public int template_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public int create_user { get; set; }
        public DateTime create_datetime { get; set; }
        public int last_user { get; set; }
        public DateTime last_updatetime { get; set; }

    }
}
