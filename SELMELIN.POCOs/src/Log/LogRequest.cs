/*
 * Describes an API request log entry and maps it to the log_request_api_bucket table, with columns
 * left entirely to AutoMap.
 */
using Binarytree.Data.Mapping;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Log
{
    public class LogRequest : IObjectWithState
    {
        [PrimaryKey]
        public Int64 Id { get; set; }
        public String Type { get; set; }
        public String RequestMethod { get; set; }
        public String Title { get; set; }
        public String Extras { get; set; }
        public String JsonObject { get; set; }
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Marked Ignore so the mapping leaves the in-memory object state out of the table columns.
        /// </summary>
        [Ignore]
        public State State { get; set; }
    }

    // Fluent Mapper
    public class LogRequestMap : EntityMap<LogRequest>
    {
        public LogRequestMap()
        {
            EntityName = "log_request_api_bucket";

            AutoMap();
        }
    }
}
