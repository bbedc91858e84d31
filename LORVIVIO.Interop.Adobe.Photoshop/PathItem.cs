/*
 * Builds a selection from a path by passing the feather, anti-alias and combine-operation
 * arguments straight to the COM MakeSelection call and wrapping its result in a new Selection.
 */
namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// A path item in a document. (Parent object: Document.)
    /// </summary>
    public sealed class PathItem
        : ComWrapper
    {
        #region Constructor(s)
        public PathItem(dynamic pathItemComObject)
            : base((object)pathItemComObject)
        {
        }
        #endregion // Constructor(s)
    
        #region Public Methods

        /// <summary>
        /// By default the new anti-aliased selection replaces any existing one.
        /// </summary>
        public Selection MakeSelection(
            double feather, 
            bool antiAlias = true, 
            SelectionType operation = SelectionType.ReplaceSelection)
        {
            return (new Selection(m_comObject.MakeSelection(feather, antiAlias, operation)));
        }

        #endregion // Public Methods
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
