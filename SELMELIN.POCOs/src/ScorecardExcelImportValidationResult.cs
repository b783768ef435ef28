/*
 * Groups an item code, period code, KPI code, target and description as public fields rather than
 * properties.
 */
namespace SELMELIN.POCOs
{
    public class ScorecardExcelImportValidationResult
    {
        public string item_code;
        public string period_code;
        public string kpi_code;
        public decimal target;
        public string description;
    }
}
