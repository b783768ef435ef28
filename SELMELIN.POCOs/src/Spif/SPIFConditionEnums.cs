namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// is_excluded of a spif_condition_item row: 0 for an item taken into the selection, 1 for an
    /// item left out of it.
    /// </summary>
    public enum SPIFConditionItemExclusionEnum
    {
        NONE = 0,
        EXCLUDED = 1
    }

    /// <summary>
    /// condition_validation_type of a spif_condition: whether the reward of an employee is billed
    /// only on the documents that meet the condition, or shared over all of them.
    /// </summary>
    public enum ConditionValidationTypes
    {
        WithConditionalBilling = 1,
        WithOutConditionalBilling = 2
    }

    /// <summary>
    /// scope of a spif_condition.
    /// </summary>
    public enum Scope
    {
        BasicSales = 1
    }

    /// <summary>
    /// condition_type of a spif_condition: how net sales are compared with quantity_limit_from
    /// (and quantity_limit_to for the range).
    /// </summary>
    public enum ConditionType
    {
        GreaterThanOrEqual = 1,
        LessThanOrEqual = 2,
        GreaterThan = 3,
        GreaterThanAndLessThan = 4
    }
}
