/*
 * Sets up the Knockout object for batch summaries, with create_date shown as day/month/year and
 * the time part dropped.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class CompanyUserLogViewKO : KoObject<CompanyUserLogView>
    {
        public CompanyUserLogViewKO()
        {
            ObjectName = "CompanyUserLogView";
			Extends = @"
            self.create_date = ko.observable(moment(Data.create_date).format('DD/MM/YYYY'));";
			                        
			AutoMap();
        }
    }
}
