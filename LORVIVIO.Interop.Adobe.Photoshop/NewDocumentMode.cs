namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the color mode for a new document.
    public enum NewDocumentMode
    {
        /// <summary>
        /// The numbering starts at 1; 0 is not a valid mode.
        /// </summary>
        NewGray = 1,
        NewRGB = 2,
        NewCMYK = 3,
        NewLab = 4,
        NewBitmap = 5
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
