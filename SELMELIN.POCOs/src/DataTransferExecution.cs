/*
 * Records one run of a data transfer: start and end times, total and copied record counts, a
 * percentage, a status id and a message. It also repeats the transfer's description, connections,
 * target table, query, create type and schedule as its own columns, so each execution row holds
 * those settings next to its results. DataTransferExecutionMap binds it to
 * data_transfer_execution, and DataTransferExecutionKo gives the client formatted dates and a
 * zero-padded execution code.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities;
using System;
using System.ComponentModel.DataAnnotations.Schema;
namespace SELMELIN.POCOs
{
    public class DataTransferExecution : SelmelinBaseEntity
    {
        [SELMELIN.POCOs.Helpers.PrimaryKey]
        public int execution_id { get; set; }
        /// <summary>
        /// Holds a transfer_id value, the same field name as the DataTransfer key.
        /// </summary>
        public int transfer_id { get; set; }
        /// <summary>
        /// Both dates are nullable, so a run may have no start or end time set.
        /// </summary>
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }
        public int total_records { get; set; }
        public int records_copied { get; set; }
        /// <summary>
        /// Stored as given; nothing in this class derives it from records_copied and total_records.
        /// </summary>
        public int percentage { get; set; }
        public int status_id { get; set; }
        public string message { get; set; }
        public string transfer_description { get; set; }
        public int source_connection_string { get; set; }
        public int target_connection_string { get; set; }
        public string target_table_name { get; set; }
        public string query_string { get; set; }
        public int create_type { get; set; }
        public int schedule_id { get; set; }
        /// <summary>
        /// Has no column: the map ignores it, so it is never loaded from or saved to
        /// data_transfer_execution.
        /// </summary>
        public int view_status { get; set; }
    }

    public class DataTransferExecutionMap : Binarytree.Data.Mapping.EntityMap<DataTransferExecution>
    {
        public DataTransferExecutionMap()
        {
            EntityName = "data_transfer_execution";
            Map(f => f.execution_id).Column("execution_id").Key().ReadOnly();
            Map(f => f.transfer_id).Column("transfer_id");
            Map(f => f.start_date).Column("start_date");
            Map(f => f.end_date).Column("end_date");
            Map(f => f.total_records).Column("total_records");
            Map(f => f.records_copied).Column("records_copied");
            Map(f => f.percentage).Column("percentage");
            Map(f => f.status_id).Column("status_id");
            Map(f => f.message).Column("message");
            Map(f => f.transfer_description).Column("transfer_description");
            Map(f => f.source_connection_string).Column("source_connection_string");
            Map(f => f.target_connection_string).Column("target_connection_string");
            Map(f => f.target_table_name).Column("target_table_name");
            Map(f => f.query_string).Column("query_string");
            Map(f => f.create_type).Column("create_type");
            Map(f => f.schedule_id).Column("schedule_id");

            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();
            Map(f => f.view_status).Ignore();

            AutoMap();
        }
    }

    public class DataTransferExecutionKo : KoObject<DataTransferExecution>
    {
        public DataTransferExecutionKo()
        {
            ObjectName = "DataTransferExecution";
            // Start and end times include hours, minutes and seconds, unlike the date-only audit
            // fields below.
            Map(f => f.start_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY HH:mm:ss')");
            Map(f => f.end_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY HH:mm:ss')");
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            // execution_code left-pads execution_id with zeros to twelve characters, so execution
            // 7 shows as 000000000007.
            Extends = @"
                         self.execution_code = ko.computed(function () {
                            return ""000000000000"".substr(0, ""000000000000"".toString().length - self.execution_id().toString().length) + self.execution_id().toString();
                         });
                       ";

            AutoMap();
        }
    }
}
