using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.Company
{
    public class CompanyChartNodeKo : KoObject<CompanyChartNode>
    {
        /// <summary>
        /// constructs a new kop with typesafe columns and modifications
        /// </summary>
        public CompanyChartNodeKo()
        {
            ObjectName = "CompanyChartNode";
            // Each child is wrapped recursively. The deferred extender batches change
            // notifications, so a bulk update of the array notifies once.
            Extends = "self.childrenNodes = ko.observableArray($.map(Data.childrenNodes,function(i){return new CompanyChartNodeCtor(i);})).extend({ deferred: true });";
            AutoMap();
        }

    }
}
