/*
 * Describes a data-transfer execution log row and maps it to the log_data_transfer_execution
 * table. The entity class carries the values, and the map class binds each of its seven properties
 * to a column of the same name.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Log
{
    public class LogDataTransferExecution
    {
        [PrimaryKey]
        public Int32 log_id { get; set; }
        public Int32 type{ get; set; }
        public string type_descr { get; set; }
        public string message_brief { get; set; }
        public string message_details { get; set; }
        public DateTime create_date { get; set; }
        public string version { get; set; }
    }

    public class LogDataTransferExecutionMap : EntityMap<LogDataTransferExecution>
    {
        public LogDataTransferExecutionMap()
        {
            this.EntityName = "log_data_transfer_execution";

            // log_id is marked as the key, given ReadOnly with dbCommandType.None, and set to
            // order the rows descending.
            this.Map(m => m.log_id)
                .Column("log_id")
                .Key()
                .ReadOnly(dbCommandType.None)
                .OrderBy(dbSortDirection.Desc);

            this.Map(m => m.type)
                .Column("type");

            this.Map(m => m.type_descr)
                .Column("type_descr");

            this.Map(m => m.message_brief)
                .Column("message_brief");

            this.Map(m => m.message_details)
                .Column("message_details");

            this.Map(m => m.create_date)
                .Column("create_date");

            this.Map(m => m.version)
                .Column("version");

            // Runs after the explicit maps; each of the seven properties already has one here.
            this.AutoMap();
        }
    }
}
