/*
 * Stores one error message linked to a data transfer execution through execution_id. It is mapped
 * to data_transfer_execution_error and exposed to the Knockout client with a zero-padded error
 * code. An error is built from an execution id and a message with the two-argument constructor, or
 * built empty with the default one.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs
{
    public class DataTransferExecutionError : SelmelinBaseEntity
    {
        [SELMELIN.POCOs.Helpers.PrimaryKey]
        public int error_id { get; set; }
        public int execution_id { get; set; }
        public string error_message { get; set; }

        /// <summary>
        /// Starts with zero ids and an empty message, not null.
        /// </summary>
        public DataTransferExecutionError() : base()
        {
            error_id = 0;
            execution_id = 0;
            error_message = string.Empty;
        }

        /// <summary>
        /// error_id stays 0, and the key column is read-only in the map. The message is stored as
        /// passed, so a null argument leaves error_message null, unlike the default constructor.
        /// </summary>
        public DataTransferExecutionError(int Execution_id, string Error_message)
        {
            error_id = 0;
            execution_id = Execution_id;
            error_message = Error_message;
        }
    }

    public class DataTransferExecutionErrorMap : Binarytree.Data.Mapping.EntityMap<DataTransferExecutionError>
    {
        public DataTransferExecutionErrorMap()
        {
            EntityName = "data_transfer_execution_error";
            Map(f => f.error_id).Column("error_id").Key().ReadOnly();
            Map(f => f.execution_id).Column("execution_id");
            Map(f => f.error_message).Column("error_message");
            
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

    public class DataTransferExecutionErrorKo : KoObject<DataTransferExecutionError>
    {
        public DataTransferExecutionErrorKo()
        {
            ObjectName = "DataTransferExecutionError";
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            // error_code left-pads error_id to twelve digits, so a new error with error_id 0 shows
            // 000000000000.
            Extends = @"
                         self.error_code = ko.computed(function () {
                            return ""000000000000"".substr(0, ""000000000000"".toString().length - self.error_id().toString().length) + self.error_id().toString();
                         });
                       ";

            AutoMap();
        }
    }
}
