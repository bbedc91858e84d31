using System;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// Base of every wrapper: holds the scripting-interface object, reached late-bound.
    /// </summary>
    public abstract class ComWrapper
    {
        #region Constructor(s)

        /// <summary>
        /// For wrappers that create their own object.
        /// </summary>
        protected ComWrapper()
        {
        }

        /// <summary>
        /// Wraps an existing object.
        /// </summary>
        protected ComWrapper(Object comObject)
        {
            m_comObject = comObject;
        }

        #endregion // Constructor(s)

        #region Properties

        /// <summary>
        /// The wrapped object.
        /// </summary>
        public Object ComObject
        {
            get { return m_comObject; }
        }

        #endregion // Properties

        #region Member Data

        protected dynamic m_comObject;

        #endregion // Member Data
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
