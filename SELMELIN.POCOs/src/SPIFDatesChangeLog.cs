/*
 * Logs one change to a SPIF's start, end and finalize dates and maps it onto
 * spif_dates_change_log. Each log row holds the value of every date before and after the change.
 * It also holds the status before and after, the reason text, the acting user, the company and a
 * creation time.
 */
using System;
using System.Data.SqlTypes;
using System.Web;
using Binarytree.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;


namespace SELMELIN.POCOs
{
    public class SPIFDatesChangeLog
    {
        [PrimaryKey]
        public int spif_dates_change_log_id { get; set; }

        public int spif_id { get; set; }
        /// <summary>
        /// All six logged dates are nullable, so a date that was unset before or after the change
        /// is stored as null.
        /// </summary>
        public DateTime? previous_start_date { get; set; }
        public DateTime? previous_end_date { get; set; }
        public DateTime? previous_finalize_date { get; set; }
        public DateTime? new_start_date { get; set; }
        public DateTime? new_end_date { get; set; }
        public DateTime? new_finalize_date { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// previous_status and next_status are plain ints, and their meanings are not defined in
        /// this class.
        /// </summary>
        public int previous_status { get; set; }
        public int next_status { get; set; }
        public String change_dates_reason { get; set; }
        /// <summary>
        /// create_date is not nullable, unlike the logged dates; when never assigned it holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime create_date { get; set; }
    }

    public class SPIFDatesChangeLogMap : EntityMap<SPIFDatesChangeLog>
    {
        public SPIFDatesChangeLogMap()
        {
            EntityName = "spif_dates_change_log";

            // The log id carries both the PrimaryKey attribute and a Key().ReadOnly() mapping.
            Map(f => f.spif_dates_change_log_id).Column("spif_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.previous_start_date).Column("previous_start_date");
            Map(f => f.previous_end_date).Column("previous_end_date");
            Map(f => f.previous_finalize_date).Column("previous_finalize_date");
            Map(f => f.new_start_date).Column("new_start_date");
            Map(f => f.new_end_date).Column("new_end_date");
            Map(f => f.new_finalize_date).Column("new_finalize_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.previous_status).Column("previous_status");
            Map(f => f.next_status).Column("next_status");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.change_dates_reason).Column("change_dates_reason");
            Map(f => f.create_date).Column("create_date");

            AutoMap();
        }
    }
}
