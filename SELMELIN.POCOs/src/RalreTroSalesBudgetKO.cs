using System.Linq;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    /* KO objects are used for rendering purposes by KnockOut Engine.
     * Two decorations per object are used for rendering purposes:
     * function type AND function name.
     * 
     * Types include:
     * - read only
     * - textbox
     * - dropdown
     * - checkbox
     * - datetimepicker
     * 
     * Autocompletion of attributes can be done by using auto-complete SPs
     * Optional attributes are:
     * - translate
     * - tooltip
     * - action
     * - autocompletestaticsp
     * - 
     * 
     * this.your_field.visible()==false means hidden completely on the page (e.g. user-specific rendering)
     * this.your_field.editable == false means read only (e.g. when populated from an auto complete, or in editmode)
     * 
     * 
     * */

    public class RalreTroSalesBudgetKO : KoObject<RalreTroSalesBudget>
    {
        /// <summary>
        /// The page uses "SalesBudgetOverview" rather than the class name, so renaming the class
        /// does not change this lookup key.
        /// </summary>
        public RalreTroSalesBudgetKO()
        {
            // Must match the name the page expects for this object, or its bindings will not find
            // it.
            ObjectName = "SalesBudgetOverview";
            AutoMap();
        }
    }
}
