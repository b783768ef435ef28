/*
 * Maps DbSalesmanActual to company_store_salesman_actual, with no explicit column bindings before
 * AutoMap.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class DbSalesmanActualMap : EntityMap<DbSalesmanActual>
    {
        public DbSalesmanActualMap()
        {
            EntityName = "company_store_salesman_actual";
            AutoMap();
        }
    }
}
