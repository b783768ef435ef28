/*
 * Exposes RalreTroParamView to the Knockout client under the name RalreTroParamView, with no
 * custom formatting.
 */
using System.Web;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities;


namespace SELMELIN.POCOs
{
    public class RalreTroParamViewKO : KoObject<RalreTroParamView>
    {
        public RalreTroParamViewKO()
        {
            ObjectName = "RalreTroParamView";
            AutoMap();
        }
    }
}
