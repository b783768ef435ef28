using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Rendering wrapper for RalreTroSettings. AutoMap takes every property of the class.
    /// </summary>
    public class RalreTroSettingsKO: KoObject<RalreTroSettings>
    {
        public RalreTroSettingsKO()
        {
            // The page refers to the object by this name.
            ObjectName = "RalreTroSettingsKO";
            AutoMap();
        }
    }
}
