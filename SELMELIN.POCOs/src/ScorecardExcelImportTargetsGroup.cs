/*
 * One staged group-level KPI target. It holds scorecard, group, period and KPI codes with a
 * decimal target, plus batch Guid, company, audit and source fields; table_id is its key.
 */
using System;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
  public class ScorecardExcelImportTargetsGroup
  {
    public int table_id { get; set; }
    public int scorecard_id { get; set; }
    public string group_code { get; set; }
    public string period_code { get; set; }
    public string kpi_code { get; set; }
    public decimal target { get; set; }
    public Guid batch_code { get; set; }
    public int company_id { get; set; }
    public int create_user { get; set; }
    public DateTime create_date { get; set; }
    public string source { get; set; }
  }
}
