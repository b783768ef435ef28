/*
 * Wraps DbSalesmanShift in a KoObject, setting ObjectName before AutoMap.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
  public class DbSalesmanShiftKo : KoObject<DbSalesmanShift>
  {
    public DbSalesmanShiftKo()
		{
			ObjectName = "DbSalesmanShift";
			AutoMap();
		}
  }
}
