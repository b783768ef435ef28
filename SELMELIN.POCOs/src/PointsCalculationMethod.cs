namespace SELMELIN.POCOs
{
    /// <summary>
    /// Method type used to calculate questionnaire answer points.
    /// </summary>
    public enum PointsCalculationMethod
    {
        /// <summary>
        /// Basic method.
        /// </summary>
        Basic = 1
    }
}
