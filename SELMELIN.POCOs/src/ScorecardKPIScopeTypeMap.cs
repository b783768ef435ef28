/*
 * Binds ScorecardKPIScopeType to the scorecard_kpi_scope_type table through its scope_id,
 * description and company_id columns.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using System.Web.UI;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
namespace SELMELIN.POCOs
{
  public class ScorecardKPIScopeTypeMap : EntityMap<ScorecardKPIScopeType>
  {
    public ScorecardKPIScopeTypeMap()
    {
      EntityName = "scorecard_kpi_scope_type";
      // scope_id is the read-only key and is also registered for ascending ordering.
      Map(f => f.scope_id).Column("scope_id").Key().ReadOnly().OrderBy(dbSortDirection.ASC, 0);
      Map(f => f.description).Column("description");
      Map(f => f.company_id).Column("company_id");
      AutoMap();
    }
  }
}
