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

    public class PortKo : KoObject<Port>
    {
        /// <summary>
        /// Rendering wrapper for Port. AutoMap exposes every property, including the inherited
        /// ones.
        /// </summary>
        public PortKo()
        {
            // "Port" is the binding name on the page and must match it exactly.
            ObjectName = "Port";
            AutoMap();
        }
    }
}
