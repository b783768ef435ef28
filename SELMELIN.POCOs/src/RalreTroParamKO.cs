using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Rendering wrapper for RalreTroParam.
    /// </summary>
    public class RalreTroParamKO : KoObject<RalreTroParam>
    {
        public RalreTroParamKO()
        {
            // The name uses the casing "RalreTroParam", and the page must use the same casing.
            ObjectName = "RalreTroParam";
            AutoMap();
        }
    }
}
