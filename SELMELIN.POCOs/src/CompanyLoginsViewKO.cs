/*
 * Sets up the Knockout object for login rows. It leaves out ip and replaces in_date and in_time
 * with strings formatted by moment, so a time of 9:05:30 shows as 9:05:30 am.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class CompanyLoginsViewKO : KoObject<CompanyLoginsView>
    {
        public CompanyLoginsViewKO()
        {
            ObjectName = "CompanyLogin";

            Map(f => f.ip).Ignore();

            Extends = @"
            self.in_date = ko.observable(moment(Data.in_date).format('DD-MM-YYYY'));
            self.in_time = ko.observable(moment(Data.in_time,'h:mm:ss').format('h:mm:ss a'));
            ";

            AutoMap();
        }
    }
}
