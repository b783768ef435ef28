namespace SELMELIN.POCOs
{
    /// <summary>
    /// Frequency occurrence type
    /// </summary>
    public enum FrequencyOccursType
    {
        /// <summary>
        /// Zero-based values; Daily is also the default of an unset field.
        /// </summary>
        Daily = 0,
        Weekly = 1,
        Monthly = 2
    }
}
