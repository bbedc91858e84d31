using System;

namespace LORVIVIO.Interop.Adobe.Photoshop
{

    // A Selection object represents a selection in a Photoshop image.
    public sealed class Selection : ComWrapper
    {
        #region Constructors

        /// <summary>
        /// The wrapped object is used through late binding, so a wrong object type only fails when
        /// a member is first called.
        /// </summary>
        public Selection( Object selectionComObject )
            : base( selectionComObject )
        {
        }

        #endregion // Constructors

        #region Properties

        // An array of four numbers that represent the left, top, right, and bottom coordinates of the
        // selection. Coordinates are relative to the upper-left corner of the image. If no selection exists,
        // throws an exception.
        public System.Array Bounds
        {
            get
            {
                // Returned as the editor hands it back; an image with no selection makes this
                // throw rather than return an empty array.
                return m_comObject.Bounds;
            }
        }

        #endregion // Properties

        #region Methods

        // Selects the entire image area.
        public void SelectAll()
        {
            m_comObject.SelectAll();
        }

        // Copies the selection. 
        // - `merge' true to copy the composite data. false to copy only the current layer.
        public void Copy( Boolean merge = false )
        {
            // Passing true copies the merged image, false copies only the active layer.
            m_comObject.Copy( merge );
        }

        // Deselects the selection.
        public void Deselect()
        {
            m_comObject.Deselect();
        }

        // Deletes all pixels from the current selection. If the current layer is locked, returns an error.
        public void Clear()
        {
            // Fails when the current layer is locked, so callers should unlock it or catch the
            // error.
            m_comObject.Clear();
        }

        #endregion // Methods
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
