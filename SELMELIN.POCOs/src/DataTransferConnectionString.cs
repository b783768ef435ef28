/*
 * Defines a stored connection entry for data transfers, with a description, the connection string
 * text, an integer database type code and an active flag. DataTransferConnectionStringMap binds it
 * to the data_transfer_connection_string table, and DataTransferConnectionStringKo exposes it to
 * the Knockout client with read-only, formatted audit dates.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs
{
    public class DataTransferConnectionString : SelmelinBaseEntity
    {
        [SELMELIN.POCOs.Helpers.PrimaryKey]
        public int id { get; set; }
        public string description { get; set; }
        public string connection_string { get; set; }
        public int db_type_code { get; set; }
        public bool active { get; set; }
    }

    public class DataTransferConnectionStringMap : Binarytree.Data.Mapping.EntityMap<DataTransferConnectionString>
    {
        public DataTransferConnectionStringMap()
        {
            EntityName = "data_transfer_connection_string";
            // The id is the read-only key; company_id and the audit columns come from
            // SelmelinBaseEntity, while create_time and last_time stay unmapped.
            Map(f => f.id).Column("id").Key().ReadOnly();
            Map(f => f.company_id).Column("company_id");
            Map(f => f.description).Column("description");
            Map(f => f.connection_string).Column("connection_string");
            Map(f => f.db_type_code).Column("db_type_code");
            Map(f => f.active).Column("active");

            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();

            AutoMap();
        }
    }

    public class DataTransferConnectionStringKo : KoObject<DataTransferConnectionString>
    {
        public DataTransferConnectionStringKo()
        {
            ObjectName = "DataTransferConnectionString";
            // The client shows these dates as day/month/year through moment.js and cannot edit
            // them.
            Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");

            AutoMap();
        }
    }
}
