namespace LORVIVIO.Interop.Adobe.Photoshop
{
    /// <summary>
    /// A Preferences object contains the application preferences. (Parent object: Application.)
    /// </summary>
    public sealed class Preferences
        : ComWrapper
    {
        #region Constructor(s)
        public Preferences(dynamic preferencesComObject)
            : base((object)preferencesComObject)
        {
        }
        #endregion // Constructor(s)

        #region Properties

        /// <summary>
        /// The unit of measurement (psUnits).
        /// </summary>
        public Units RulerUnits
        {
            // The COM value is cast directly to Units, so any number it returns becomes a Units
            // value even if no named member matches.
            get { return ((Units)this.m_comObject.RulerUnits); }
            // Writes the enum to the COM object, which changes the application-wide preference.
            set { this.m_comObject.RulerUnits = value; }
        }

        #endregion // Properties
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
