using System;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// Represents a reference to a property or object
    /// </summary>
    public sealed class ActionReference : ComWrapper
    {
        #region Constructor(s)
        /// <summary>
        /// Main constructor
        /// </summary>
        public ActionReference()
        {
            // Resolved by ProgID at runtime. Every wrapper created this way starts its own COM
            // object, and the Put calls below fill it in place.
            m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.ActionReference");
        }
        #endregion

        #region Public Function(s)
        /// <summary>
        /// Inserts a property and its unique refernce
        /// </summary>
        public void PutProperty(int desiredClass, int value)
        {
            m_comObject.PutProperty(desiredClass, value);
        }

        /// <summary>
        /// Inserts the name of an object
        /// </summary>
        public void PutName(int desiredClass, string value)
        {
            m_comObject.PutName(desiredClass, value);
        }

        /// <summary>
        /// Inserts something enumerated
        /// </summary>
        public void PutEnumerated(int desiredClass, int enumType, int value)
        {
            m_comObject.PutEnumerated(desiredClass, enumType, value);
        }

        /// <summary>
        /// Inserts a class
        /// </summary>
        public void PutClass(int desiredClass)
        {
            m_comObject.PutClass(desiredClass);
        }
        #endregion
    }
}
