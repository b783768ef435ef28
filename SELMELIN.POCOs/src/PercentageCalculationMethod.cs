namespace SELMELIN.POCOs
{
    /// <summary>
    /// Method type used to calculate questionnaire answer percentages.
    /// </summary>
    public enum PercentageCalculationMethod
    {
        /// <summary>
        /// Basic method.
        /// </summary>
        Basic = 1
    }
}
