#region Imports
#endregion // Imports

namespace LORVIVIO.Interop.Adobe.Photoshop
{
/// <summary>
/// Represents an Photoshop DocumentInfo object.
/// </summary>
public sealed class DocumentInfo : ComWrapper
{

    #region Constructor(s)
    /// <summary>
    /// Constructor; from a COM instance.
    /// </summary>
    public DocumentInfo(dynamic docInfoComObject) : base((object)docInfoComObject)
    {
    }
    #endregion // Constructor(s)

    #region Photoshop API Properties
    /// <summary>
    /// The instructions on how to use the stock art.
    /// </summary>
    public string Instructions
    {
        get
        {
            // Read through the dynamic COM object on every access, so the value always reflects
            // the application's current state rather than a cached copy.
            return (m_comObject.Instructions);
        }
        set
        {
            // Written straight to the COM object; the change takes effect in the document
            // immediately.
            m_comObject.Instructions = value;
        }
    }
    #endregion // Photoshop API Properties
}

} // LORVIVIO.Interop.Adobe.Photoshop
