/*
 * One staged store-level KPI value. It holds scorecard, store, period and KPI codes with a decimal
 * value, plus batch Guid, company, audit and source fields; table_id is its key.
 */
using System;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
  public class ScorecardExcelImportValuesStore
  {
    public int table_id { get; set; }
    public int scorecard_id { get; set; }
    public string store_code { get; set; }
    public string period_code { get; set; }
    public string kpi_code { get; set; }
    public decimal value { get; set; }
    public Guid batch_code { get; set; }
    public int company_id { get; set; }
    public int create_user { get; set; }
    public DateTime create_date { get; set; }
    public string source { get; set; }
  }
}
