/*
 * Read model over score_timedata_view that pairs a fiscal period name with an integer is_default
 * flag. No key column is mapped for this view.
 */
using System;
using System.Web;

using Binarytree.Data.Mapping;




using SELMELIN.POCOs.Helpers;
using Binarytree.Data;

using Binarytree.Data.Enums;



namespace SELMELIN.POCOs
{
    public class ScorecardFiscalPeriod
    {
        public Int32 is_default { get; set; }
        public String my_fiscal_period_name { get; set; }

    }


    public class ScorecardFiscalPeriodMap : EntityMap<ScorecardFiscalPeriod>
    {

        public ScorecardFiscalPeriodMap()
        {
            EntityName = "score_timedata_view";


            Map(f => f.is_default).Column("is_default");
            Map(f => f.my_fiscal_period_name).Column("my_fiscal_period_name");

            AutoMap();


        }
        

    }

}
