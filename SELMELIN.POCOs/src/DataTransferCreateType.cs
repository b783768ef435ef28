/*
 * Describes a lookup row of sys_data_transfer_create_types with an id, company, description,
 * active flag and integer code. It does not derive from SelmelinBaseEntity, so company_id is
 * declared here and no audit columns are mapped.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities;

namespace SELMELIN.POCOs
{
    public class DataTransferCreateType
    {
        public int type_id { get; set; }
        public int company_id { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public int code { get; set; }
    }

    public class DataTransferCreateTypeMap : Binarytree.Data.Mapping.EntityMap<DataTransferCreateType>
    {
        public DataTransferCreateTypeMap()
        {
            EntityName = "sys_data_transfer_create_types";
            // OrderAsc(0) sorts rows by type_id ascending.
            Map(f => f.type_id).Column("type_id").Key().ReadOnly().OrderAsc(0);
            Map(f => f.company_id).Column("company_id");
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            Map(f => f.code).Column("code");

            AutoMap();
        }
    }
}
