// Replacement for the maker's LORVIVIO.Editor.Controls library, not held in this repository:
// only the members that Photoshop PBR calls.
using System;

namespace LORVIVIO.Editor.Controls
{
    /// <summary>
    /// Lets the user pick a folder. FileName is the chosen folder, or null when nothing was
    /// chosen.
    /// </summary>
    public class RsSelectFolderDialog
    {
        #region Properties
        /// <summary>
        /// Identifies the caller; the maker's dialog keeps its last state per id. The folder
        /// browser used here has no such state.
        /// </summary>
        public Guid Id { get; private set; }
        public String InitialDirectory { get; set; }
        public String FileName { get; private set; }
        #endregion

        public RsSelectFolderDialog(Guid id)
        {
            Id = id;
        }

        #region Controller Methods
        /// <summary>
        /// Shows the dialog; true when a folder was chosen.
        /// </summary>
        public bool? ShowDialog()
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = InitialDirectory ?? String.Empty;
                FileName = (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) ? dialog.SelectedPath : null;
            }
            return FileName != null;
        }
        #endregion
    }
} // LORVIVIO.Editor.Controls namespace
