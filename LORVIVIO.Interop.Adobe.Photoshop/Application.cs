/*
 * Connects to Photoshop and exposes the calls the pipeline needs: documents, preferences, colours,
 * version, opening files, and running Action Manager events with ActionDescriptor and
 * ActionReference objects. A failed connection is not thrown. It leaves the wrapped object null,
 * so callers check IsConnected or HasActiveDocument first. Each property read wraps the
 * application's result in a new wrapper object, and setters hand the given wrapper's ComObject
 * back.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// The running Photoshop application; every instance reaches the same one.
    /// </summary>
    public sealed class Application : ComWrapper
    {
        #region Constructor(s)
        /// <summary>
        /// Connects to Photoshop; when it cannot be reached, IsConnected() is false.
        /// </summary>
        public Application()
        {
            try
            {
                m_comObject = Microsoft.VisualBasic.Interaction.CreateObject("Photoshop.Application");
            }
            catch (Exception)
            {
                // The failure is swallowed here, so a missing application shows up as false from
                // IsConnected rather than as an exception from the constructor.
                m_comObject = null;
            }
        }
        #endregion

        #region Properties
        public Documents Documents
        {
            get { return new Documents(m_comObject.Documents); }
        }

        public Document ActiveDocument
        {
            get { return new Document(m_comObject.ActiveDocument); }
            set { m_comObject.ActiveDocument = value.ComObject; }
        }

        public bool HasActiveDocument
        {
            // The && stops before Documents is read when there is no connection, so this gives
            // false instead of touching a null object.
            get { return IsConnected() && m_comObject.Documents.Count > 0; }
        }

        public Preferences Preferences
        {
            get { return new Preferences(m_comObject.Preferences); }
        }

        public SolidColor ForegroundColor
        {
            get { return new SolidColor(m_comObject.ForegroundColor); }
            set { m_comObject.ForegroundColor = value.ComObject; }
        }

        /// <summary>
        /// The version that the application's own version string names (its major number).
        /// </summary>
        public PhotoshopVersion Version
        {
            get
            {
                // Takes the text before the first dot. For example, "15.0.0" gives 15 and index 8.
                // An index outside the CS..CreativeCloud2014 range becomes None, and a non-numeric
                // major makes int.Parse throw.
                int major = int.Parse(((string)m_comObject.Version).Split('.')[0]);
                // 8 is CS, 9 CS2 ... 15 Creative Cloud 2014.
                int index = major - 7;
                if (index < (int)PhotoshopVersion.CS || index > (int)PhotoshopVersion.CreativeCloud2014)
                    return PhotoshopVersion.None;
                return (PhotoshopVersion)index;
            }
        }
        #endregion

        #region Methods
        public bool IsConnected()
        {
            return m_comObject != null;
        }

        public Document Open(string filename)
        {
            return new Document(m_comObject.Open(filename));
        }

        public int CharIDToTypeID(string charID)
        {
            return (int)m_comObject.CharIDToTypeID(charID);
        }

        public int StringIDToTypeID(string stringID)
        {
            return (int)m_comObject.StringIDToTypeID(stringID);
        }

        public void ExecuteAction(int eventID, ActionDescriptor descriptor, DialogModes displayDialogs)
        {
            m_comObject.ExecuteAction(eventID, descriptor.ComObject, displayDialogs);
        }

        public ActionDescriptor ExecuteActionGet(ActionReference reference)
        {
            return new ActionDescriptor(m_comObject.ExecuteActionGet(reference.ComObject));
        }

        public void Quit()
        {
            m_comObject.Quit();
        }

        /// <summary>
        /// The main window of the running Photoshop process, or zero when there is none.
        /// </summary>
        public IntPtr GetWindowHandle()
        {
            // Finds the process by name rather than through the connection, so it does not depend
            // on IsConnected. When several processes match, only the first is used.
            Process process = Process.GetProcessesByName("Photoshop").FirstOrDefault();
            return (process == null) ? IntPtr.Zero : process.MainWindowHandle;
        }
        #endregion
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
