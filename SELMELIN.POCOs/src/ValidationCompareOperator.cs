namespace SELMELIN.POCOs
{
    /// <summary>
    /// The different possible relational comparisons operators
    /// </summary>
    /// <para>
    /// Used in: 
    /// <list type="bullet">
    /// <item><c>QuestionnaireTemplateValidation</c> object, for validating the <c>answerValue</c> and </item> <item>the <c>match_value</c> </item>
    /// </list>
    /// </para>
    public enum ValidationCompareOperator
    {
        /// <summary>
        /// Equal === Igual
        /// </summary>
        Equal = 0,

        /// <summary>
        /// Not equal === Diferente
        /// </summary>
        NotEqual = 1,

        /// <summary>
        /// Greater than === Maior
        /// </summary>
        GreaterThan = 2,

        /// <summary>
        /// Greater than or equal === Maior ou igual
        /// </summary>
        GreaterThanOrEqual = 3,

        /// <summary>
        /// Lower than === Menor
        /// </summary>
        LowerThan = 4,

        /// <summary>
        /// Lower than or equal === Menor ou igual
        /// </summary>
        LowerThanOrEqual = 5
    }
}
