/*
 * Wraps DbSalesmanTarget in a KoObject, setting ObjectName before AutoMap.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
  public class DbSalesmanTargetKo : KoObject<DbSalesmanTarget>
  {
    public DbSalesmanTargetKo()
		{
			ObjectName = "DbSalesmanTarget";
			AutoMap();
		}
  }
}
