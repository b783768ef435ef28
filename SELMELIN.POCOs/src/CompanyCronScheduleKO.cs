/*
 * Wraps CompanyCronSchedule in a KoObject, setting its object name before calling AutoMap.
 */
using SELMELIN.POCOs.Knockout; 
namespace SELMELIN.POCOs
{
	public class CompanyCronScheduleKO: KoObject<CompanyCronSchedule>
	{
		public CompanyCronScheduleKO(): base()
		{
			ObjectName = "CompanyCronSchedule";
			AutoMap();
		}
	}
}
