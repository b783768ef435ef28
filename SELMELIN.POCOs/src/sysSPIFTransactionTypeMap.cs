/*
 * Binds sysSPIFTransactionType to sys_spif_transaction_type. transaction_type_id is marked as the
 * read-only key, and the code, description and active columns are named explicitly before AutoMap
 * runs.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class sysSPIFTransactionTypeMap : EntityMap<sysSPIFTransactionType>
    {
        public sysSPIFTransactionTypeMap()
        {
            EntityName = "sys_spif_transaction_type";

            Map(f => f.transaction_type_id).Column("transaction_type_id").Key().ReadOnly();
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            
            AutoMap();
        }
    }
}
