namespace SELMELIN.POCOs
{
    /// <summary>
    /// Entity type linked to a scorecard
    /// </summary>
    public enum ScorecardType
    {
        /// <summary>
        /// Person scorecard
        /// </summary>
        Person = 1,

        /// <summary>
        /// Store scorecard
        /// </summary>
        Store = 2,
        
        /// <summary>
        /// Group scorecard
        /// </summary>
        Group = 3
    }
}
