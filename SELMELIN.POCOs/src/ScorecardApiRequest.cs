/*
 * Request payload naming a scorecard, target type, period, target and company. It also carries a
 * preview_data flag and a list of ScorecardWhatIfImport rows.
 */
using System.Collections.Generic;
using System.Web;





using Binarytree.Data.Mapping;




using SELMELIN.POCOs.Helpers;
using Binarytree.Data;

using Binarytree.Data.Enums;



namespace SELMELIN.POCOs
{
    public class ScorecardApiRequest
    {
        public int scorecard_id { get; set; }
        public int scorecard_target_type { get; set; }
        public int period_id { get; set; }
        public int target_id { get; set; }
        public int company_id { get; set; }
        public bool preview_data { get; set; }
        public List<ScorecardWhatIfImport> WhatIfImportData { get; set; }
    }

}
