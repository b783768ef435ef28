/*
 * Registers ScorecardKPIScopeType with Knockout as ScorecardKPIScopeType, calling AutoMap with no
 * explicit field mappings before it.
 */
using SELMELIN.POCOs.Knockout;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;

namespace SELMELIN.POCOs
{
  public class ScorecardKPIScopeTypeKo : KoObject<ScorecardKPIScopeType>
  {
    public ScorecardKPIScopeTypeKo()
    {
      ObjectName = "ScorecardKPIScopeType";
      AutoMap();
    }
  }
}
