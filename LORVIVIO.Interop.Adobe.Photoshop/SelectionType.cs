/*
 * Names how a new selection combines with the existing one, with values 1 to 4. Each member's
 * Description text can be read through reflection.
 */
using System.ComponentModel;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// Collection of possible selection behaviours
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// No member has the value 0, so a default field of this type matches none of these names.
        /// </summary>
        [Description("Replace the selected area.")]
        ReplaceSelection = 1,
        
        [Description("Add the selection to an already selected area.")]
        ExtendSelection = 2,
        
        [Description("Remove the selection from the already selected area.")]
        DiminishSelection = 3,
        
        [Description("Make the selection only the area where the new selection intersects the already selected area.")]
        IntersectSelection = 4,
    } // SelectionType

} // LORVIVIO.Interop.Adobe.Photoshop namespace
