namespace SELMELIN.POCOs
{
    /// <summary>
    /// Supported preview types
    /// </summary>
    public enum ScorecardPreviewType
    {
        /// <summary>
        /// Preview
        /// </summary>
        Preview = 1000,
        /// <summary>
        /// What if
        /// </summary>
        WhatIf = 2000
    }
}
