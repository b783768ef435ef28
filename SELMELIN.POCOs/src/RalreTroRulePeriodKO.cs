/*
 * Exposes RalreTroRulePeriod to the Knockout client under the name RulePeriod, with no field
 * formats.
 */
using System.Web;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;


namespace SELMELIN.POCOs
{
    public class RalreTroRulePeriodKO : KoObject<RalreTroRulePeriod>
    {
        public RalreTroRulePeriodKO()
        {
            ObjectName = "RulePeriod";
            AutoMap();
        }
    }
}
