namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies which type of pixel compression will be used when an Adobe Photoshop document is
    // saved in Tagged-Image File Format.
    public enum TIFFEncodingType
    {
        NoTIFFCompression = 1,
        /// <summary>
        /// The members are not in numeric order; the numbers, not the order, must match the editor.
        /// </summary>
        TiffJPEG = 3,
        TiffLZW = 2,
        TiffZIP = 4
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
