using System;
using Microsoft.Win32;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// Manages any information about photoshop actions
    /// </summary>
    public sealed class ActionList : ComWrapper
    {
        #region Constructor(s)
        /// <summary>
        /// Main constructor
        /// </summary>
        public ActionList()
        {
            // Looks up the editor's registered ProgID at runtime, so no interop assembly is
            // needed. If the editor is not registered, CreateObject throws.
            m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.ActionList");
        }

        /// <summary>
        /// Wraps an existing action list object, such as one read from a descriptor, instead of
        /// creating a new one.
        /// </summary>
        public ActionList(Object actionListComObject)
            : base(actionListComObject)
        {

        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Dynamic dispatch resolves the call at runtime, so a bad index or wrong object type fails
        /// only when called. Each call wraps the result in a new descriptor.
        /// </summary>
        public ActionDescriptor GetObjectValue(int index)
        {
            return new ActionDescriptor(m_comObject.GetObjectValue(index));
        }
        #endregion
    }
}
