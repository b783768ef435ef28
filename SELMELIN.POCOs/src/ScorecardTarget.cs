/*
 * Serializable description of a scorecard target: an id as both int and string, a code, a
 * description and points. It has a Knockout view model built by AutoMap and no database mapping.
 */
using System;
using System.Web;
using SELMELIN.POCOs.Knockout;


using Binarytree.Data.Mapping;




using SELMELIN.POCOs.Helpers;
using Binarytree.Data;

using Binarytree.Data.Enums;



namespace SELMELIN.POCOs
{
    [Serializable]
    public class ScorecardTarget
    {

        public int target_id { get; set; }
        public string target_id_str { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int points { get; set; }

    }

    public class ScorecardTargetKo : KoObject<ScorecardTarget>
    {
        public ScorecardTargetKo()
        {
            ObjectName = "ScorecardTarget";




            AutoMap();
        }

    }

}
