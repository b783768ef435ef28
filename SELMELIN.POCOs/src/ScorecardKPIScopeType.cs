/*
 * A KPI scope type: scope_id is the primary key, with description and company_id.
 */
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
  public class ScorecardKPIScopeType
  {
    [PrimaryKey]
    public int scope_id { get; set; }
    public string description { get; set; }
    public int company_id { get; set; }
  }
}
