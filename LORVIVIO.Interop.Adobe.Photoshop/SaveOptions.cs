namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies whether to save a document before closing.
    public enum SaveOptions
    {
        /// <summary>
        /// The numbering starts at 1, so a default of 0 matches no option.
        /// </summary>
        SaveChanges = 1,
        DoNotSaveChanges = 2,
        PromptToSaveChanges = 3
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
