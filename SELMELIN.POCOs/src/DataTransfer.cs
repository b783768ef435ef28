/*
 * Defines a data transfer record and two descriptions built for it: DataTransferMap binds each
 * property to a column of the data_transfer table, and DataTransferKo describes the Knockout view
 * model the client builds from it. The record holds a description, a target table name and a query
 * string, all three always required, plus integer fields for the source and target connections,
 * the create type and the schedule.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs
{
    public class DataTransfer : SelmelinBaseEntity
    {
        [SELMELIN.POCOs.Helpers.PrimaryKey]
        public int transfer_id { get; set; }

        [SELMELIN.POCOs.Helpers.TranslationKey("DataTransfer.Description", "Description")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string description { get; set; }
        /// <summary>
        /// Stored as an int, not as connection text.
        /// </summary>
        public int source_connection_string { get; set; }
        public int target_connection_string { get; set; }

        [SELMELIN.POCOs.Helpers.TranslationKey("DataTransfer.TargetTableName", "Target Table Name")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string target_table_name { get; set; }

        [SELMELIN.POCOs.Helpers.TranslationKey("DataTransfer.Query", "Query")]
        [CustomRequired(ValidationType = ValidationType.Always)]
        public string query_string { get; set; }
        public int create_type { get; set; }
        public int schedule_id { get; set; }
    }

    public class DataTransferMap : Binarytree.Data.Mapping.EntityMap<DataTransfer>
    {
        public DataTransferMap()
        {
            EntityName = "data_transfer";
            Map(f => f.transfer_id).Column("transfer_id").Key().ReadOnly();
            Map(f => f.description).Column("description");
            Map(f => f.source_connection_string).Column("source_connection_string");
            Map(f => f.target_connection_string).Column("target_connection_string");
            Map(f => f.target_table_name).Column("target_table_name");
            Map(f => f.query_string).Column("query_string");
            Map(f => f.create_type).Column("create_type");
            Map(f => f.schedule_id).Column("schedule_id");

            // These properties are not declared on DataTransfer and come from SelmelinBaseEntity;
            // create_time and last_time are ignored, so they get no column in data_transfer.
            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();

            AutoMap();
        }
    }

    public class DataTransferKo : KoObject<DataTransfer>
    {
        public DataTransferKo()
        {
            ObjectName = "DataTransfer";
            // Both audit dates are read-only on the client and shown as day/month/year through a
            // moment.js expression.
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            // Adds a computed transfer_code that left-pads transfer_id with zeros to twelve
            // characters. For id 42 the id text has length 2, so substr keeps the first 10 zeros,
            // giving 000000000042.
            Extends = @"
                         self.transfer_code = ko.computed(function () {
                            return ""000000000000"".substr(0, ""000000000000"".toString().length - self.transfer_id().toString().length) + self.transfer_id().toString();
                         });
                       ";

            AutoMap();
        }
    }
}
