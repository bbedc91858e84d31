namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies whether to display Photoshop dialogs when playing actions.
    public enum DialogModes
    {
        /// <summary>
        /// The numbering starts at 1, so a default of 0 matches none of the modes.
        /// </summary>
        DisplayAllDialogs = 1,
        DisplayErrorDialogs = 2,
        DisplayNoDialogs = 3
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
