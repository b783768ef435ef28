/*
 * Carries the fixings and Platts info texts plus the number of periods until the current one
 * expires, set either through the constructor or through the properties.
 */
namespace SELMELIN.POCOs.RalreTroManagement
{
    public class HSWMissingInfo
    {
        public string fixingsInfoContent { get; set; }
        public string plattsInfoContent { get; set; }
        public int currentPeriodExpiresIn { get; set; }
        public HSWMissingInfo() { }

        /// <summary>
        /// Assigns the three values in order: fixings text, Platts text, expiry count.
        /// </summary>
        public HSWMissingInfo(string fxInfo, string plattsInfo, int periodExpiringIn) 
        {
        fixingsInfoContent = fxInfo;
            plattsInfoContent = plattsInfo;
            currentPeriodExpiresIn = periodExpiringIn;
        }


    }
}
