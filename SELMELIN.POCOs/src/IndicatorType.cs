namespace SELMELIN.POCOs
{
    /// <summary>
    /// Violation indicator type.
    /// </summary>
    public enum IndicatorType
    {
        /// <summary>
        /// Number of questionnaire submissions that were made in the last 8 hours that violate a quality check.
        /// </summary>
        QuestionnairesSubmissionsLastEightHours = 10
    }
}
