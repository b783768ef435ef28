using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.Company
{
    public class CompanyChartKo : KoObject<CompanyChart>
    {
        /// <summary>
        /// constructs a new kop with typesafe columns and modifications
        /// </summary>
        public CompanyChartKo()
        {
            ObjectName = "CompanyChart";
            // Wraps root_node in CompanyChartNodeCtor, which wraps its own children in turn, so
            // the whole tree becomes observable.
            Extends =  "self.root_node = ko.observable(new CompanyChartNodeCtor(Data.root_node));";
          AutoMap();
        }

    }
}
