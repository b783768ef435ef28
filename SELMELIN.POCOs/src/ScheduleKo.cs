/*
 * Describes Schedule to the Knockout layer under the name Schedule. Three date fields get a moment
 * DD/MM/YYYY display format, the two audit dates are read-only, and AutoMap runs last.
 */
using SELMELIN.POCOs.Knockout;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;

namespace SELMELIN.POCOs
{
  public class ScheduleKo : KoObject<Schedule>
  {
    public ScheduleKo()
    {
      ObjectName = "Schedule";
      Map(f => f.create_date).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
      Map(f => f.last_update).ReadOnly().Format("moment(#Data#).format('DD/MM/YYYY')");
      Map(f => f.start_date).Format("moment(#Data#).format('DD/MM/YYYY')");

      // Adds schedule_code, which zero-pads schedule_id to twelve characters; for example, 42
      // becomes 000000000042.
      Extends = @"
                         self.schedule_code = ko.computed(function () {
                            return ""000000000000"".substr(0, ""000000000000"".toString().length - self.schedule_id().toString().length) + self.schedule_id().toString();
                         });
                       ";
      AutoMap();
    }
  }
}
