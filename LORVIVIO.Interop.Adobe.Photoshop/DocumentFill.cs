namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the type of fill to use for the first layer of a new document.
    public enum DocumentFill
    {
        /// <summary>
        /// The numbering starts at 1; an uninitialized value of 0 is not a valid fill.
        /// </summary>
        White = 1,
        BackgroundColor = 2,
        Transparent = 3
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
