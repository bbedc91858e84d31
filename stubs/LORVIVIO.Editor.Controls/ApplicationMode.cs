// Replacement for the maker's LORVIVIO.Editor.Controls library, not held in this repository:
// only the members that Photoshop PBR calls.

namespace LORVIVIO.Editor.Controls
{
    /// <summary>
    /// How many instances of an RsApplication may run at once.
    /// </summary>
    public enum ApplicationMode
    {
        /// <summary>
        /// One instance per RsApplication.UniqueName; a second start ends at once.
        /// </summary>
        Single
    }
} // LORVIVIO.Editor.Controls namespace
