using System.ComponentModel;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Supported target hint priority types
    /// </summary>
    public enum TargetHintPriority
    {
        /// <summary>
        /// Normal
        /// </summary>
        [Description("Normal")]
        Normal = 1000,

        /// <summary>
        /// High
        /// </summary>
        [Description("High")]
        High = 2000,

        /// <summary>
        /// Highest
        /// </summary>
        [Description("Highest")]
        Highest = 3000
    }
}
