namespace SELMELIN.POCOs.ScorecardsNew
{
    /// <summary>
    /// Ranking parameters (calculation_id / ranking_parameter_id) that the system fills itself
    /// when a scorecard calculates its rankings: 1 ranks within the store, 2 over the company.
    /// </summary>
    public enum ScorecardRankingCalculations
    {
        RelativeRanking = 1,
        AbsoluteRanking = 2
    }

    /// <summary>
    /// The same two ranking parameters as written for an entity excluded from the ranking: the
    /// store-level row (1) and the general, company-level row (2).
    /// </summary>
    public enum ScorecardRankingCalculationMethodsEnum
    {
        Excluded = 1,
        General = 2
    }

    /// <summary>
    /// is_disabled of a scorecard KPI.
    /// </summary>
    public enum KpiDisabled
    {
        enabled = 0,
        disabled = 1
    }
}
