namespace SELMELIN.POCOs
{
    /// <summary>
    /// State of an indicator at a point in time.
    /// </summary>
    public enum IndicatorState
    {
        /// <summary>
        /// Indicator has not changed the defined threshold.
        /// </summary>
        Unchanged = 1,
        /// <summary>
        /// Indicator has changed the defined threshold.
        /// </summary>
        Changed = 2
    }
}
