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

    public class ShipKo : KoObject<Ship>
    {
        /// <summary>
        /// Rendering wrapper for Ship. AutoMap exposes every Ship property to the page.
        /// </summary>
        public ShipKo()
        {
            // "Ship" is the page binding name and must match the page.
            ObjectName = "Ship";
            AutoMap();
        }
    }
}
