// Replacement for the maker's LORVIVIO.Editor.Controls library, not held in this repository:
// only the members that Photoshop PBR calls.

namespace LORVIVIO.Editor.Controls
{
    /// <summary>
    /// An application's main window: the one RsApplication.CreateMainWindow() makes. Status bar and
    /// F1 help come from RsWindow.
    /// </summary>
    public class RsMainWindow : RsWindow
    {
    }
} // LORVIVIO.Editor.Controls namespace
