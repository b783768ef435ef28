namespace SELMELIN.POCOs
{
    /// <summary>
    /// Method type used to calculate questionnaire answer sPIF.
    /// </summary>
    public enum SPIFType
    {
        /// <summary>
        /// Simple method.
        /// </summary>
        Simple = 10
    }
}
