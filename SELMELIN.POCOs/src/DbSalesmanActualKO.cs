/*
 * Describes DbSalesmanActual to Knockout under that object name, with no explicit property mapping
 * before AutoMap.
 */
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class DbSalesmanActualKo : KoObject<DbSalesmanActual>
    {
        public DbSalesmanActualKo()
        {
            ObjectName = "DbSalesmanActual";
            AutoMap();
        }
    }
}
