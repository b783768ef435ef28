using System.ComponentModel;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Supported schedule trigger types
    /// </summary>
    public enum ScheduleTriggerType
    {
        /// <summary>
        /// One time
        /// </summary>
        [Description("One time")]
        OneTime = 1000,

        /// <summary>
        /// Daily
        /// </summary>
        [Description("Daily")]
        Daily = 2000,

        /// <summary>
        /// Weekly
        /// </summary>
        [Description("Weekly")]
        Weekly = 3000,

        /// <summary>
        /// Monthly
        /// </summary>
        [Description("Monthly")]
        Monthly = 4000
    }
}
