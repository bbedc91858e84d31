/*
 * Wraps a Photoshop action descriptor. It is a keyed record that is either filled with Put calls
 * and then handed to Application.ExecuteAction, or read with Get calls after
 * Application.ExecuteActionGet returns one. Keys and type IDs are integers obtained from
 * Application.CharIDToTypeID or StringIDToTypeID. Every call is forwarded to the wrapped object.
 * Nested descriptors, references and lists cross over as their ComObject, and values coming back
 * are wrapped again.
 */
using System;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// A record of keys and values, passed to and returned from the Action Manager.
    /// </summary>
    public sealed class ActionDescriptor : ComWrapper
    {
        #region Constructor(s)
        /// <summary>
        /// Main constructor
        /// </summary>
        public ActionDescriptor()
        {
            // The parameterless form starts an empty descriptor in the application, ready for Put
            // calls.
            m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.ActionDescriptor");
        }

        /// <summary>
        /// Wraps a descriptor handed back by the application.
        /// </summary>
        public ActionDescriptor(Object actionDescriptorComObject)
            : base(actionDescriptorComObject)
        {
        }
        #endregion

        #region Public Function(s)
        public void PutReference(int key, ActionReference value)
        {
            // Hands over value.ComObject rather than the wrapper itself, so a null value throws
            // before anything is forwarded.
            m_comObject.PutReference(key, value.ComObject);
        }

        public void PutObject(int key, int classID, ActionDescriptor value)
        {
            m_comObject.PutObject(key, classID, value.ComObject);
        }

        public void PutPath(int key, string value)
        {
            m_comObject.PutPath(key, value);
        }

        public void PutEnumerated(int key, int enumType, int value)
        {
            m_comObject.PutEnumerated(key, enumType, value);
        }

        public void PutDouble(int key, double value)
        {
            m_comObject.PutDouble(key, value);
        }

        public void PutUnitDouble(int key, int unitID, double value)
        {
            m_comObject.PutUnitDouble(key, unitID, value);
        }

        public void PutInteger(int key, int value)
        {
            m_comObject.PutInteger(key, value);
        }

        public void PutBoolean(int key, bool value)
        {
            m_comObject.PutBoolean(key, value);
        }

        public void PutClass(int key, int classID)
        {
            m_comObject.PutClass(key, classID);
        }

        /// <summary>
        /// Returns the key stored at position index, which lets a caller walk the keys of a
        /// descriptor it did not build.
        /// </summary>
        public int GetKey(int index)
        {
            return (int)m_comObject.GetKey(index);
        }

        public int GetInteger(int key)
        {
            return (int)m_comObject.GetInteger(key);
        }

        public double GetUnitDoubleValue(int key)
        {
            return (double)m_comObject.GetUnitDoubleValue(key);
        }

        public ActionDescriptor GetObjectValue(int key)
        {
            // Every call wraps the returned descriptor in a new object, so two reads of the same
            // key give two distinct wrappers.
            return new ActionDescriptor(m_comObject.GetObjectValue(key));
        }

        public ActionList GetList(int key)
        {
            return new ActionList(m_comObject.GetList(key));
        }
        #endregion
    }
}
