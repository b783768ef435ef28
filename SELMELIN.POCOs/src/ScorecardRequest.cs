/*
 * Lookup parameters for a scorecard, with store and period as strings and year and scorecard as
 * integers. No mapping or validation is attached.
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
    public class ScorecardRequest
    {
        public String store { get; set; }
        public int year { get; set; }
        public String period { get; set; }
        public int scorecard { get; set; }

    }



}
