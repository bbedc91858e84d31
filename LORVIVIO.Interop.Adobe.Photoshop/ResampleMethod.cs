namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the algorithm used to resample an image for enlargement, resizing, or resolution change.
    public enum ResampleMethod
    {
        /// <summary>
        /// Scaling a document with this value fails, so resize code must pick one of the other
        /// methods.
        /// </summary>
        NoResampling = 1,	// This method cannot be used when scaling a document.
        NearestNeighbor = 2,
        Bilinear = 3,
        Bicubic = 4,
        BicubicSharper = 5,
        BicubicSmoother = 6,
        BicubicAutomatic = 7,
        Automatic = 8,
        PreserveDetails = 9
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
