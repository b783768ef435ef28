/*
 * Builds the Knockout client object for TargetSubmitAdminView and adds a script that formats the
 * submit time.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class TargetSubmitAdminViewKO : KoObject<TargetSubmitAdminView>
    {
        public TargetSubmitAdminViewKO()
        {
            ObjectName = "TargetSubmitAdmin";
            // With moment, this overrides submit_time with day-month-year text, for example
            // 05-03-2024 14:07:09.
            Extends = @"
            self.submit_time = ko.observable(moment(Data.submit_time).format('DD-MM-YYYY HH:mm:ss'));
            ";
            AutoMap();
        }
    }
}
