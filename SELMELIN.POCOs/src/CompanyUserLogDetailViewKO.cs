/*
 * Sets up the Knockout object for detail rows, with create_date shown through moment as
 * day/month/year followed by 24-hour time.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class CompanyUserLogDetailViewKO : KoObject<CompanyUserLogDetailView>
    {
        public CompanyUserLogDetailViewKO()
        {
			ObjectName = "CompanyUserLogDetailView";

			Extends =  @"
            self.create_date = ko.observable(moment(Data.create_date).format('DD/MM/YYYY HH:mm:ss'));";
			                        
			AutoMap();
        }
    }
}
