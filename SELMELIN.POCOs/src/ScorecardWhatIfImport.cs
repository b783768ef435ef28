/*
 * One what-if input row for a scorecard, with KPI, table and period codes, value, target,
 * percentage and points. ScorecardApiRequest carries these rows in WhatIfImportData. The Knockout
 * view model is built purely by AutoMap.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class ScorecardWhatIfImport
    {
        public int scorecard_id { get; set; }
        public int company_id { get; set; }
        public string kpi_code { get; set; }
        public string table_code { get; set; }
        public string period_code { get; set; }
        public decimal value { get; set; }
        public decimal target { get; set; }
        public decimal percentage { get; set; }
        public int points { get; set; }
        public int targetpoints { get; set; }
    }
    public class ScorecardWhatIfImportKo : KoObject<ScorecardWhatIfImport>
    {
        public ScorecardWhatIfImportKo()
        {
            ObjectName = "ScorecardWhatIfImport";
            AutoMap();
        }
    }
}
