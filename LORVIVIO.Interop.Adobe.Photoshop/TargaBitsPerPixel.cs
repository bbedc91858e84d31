namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the Targa bit depth.
    public enum TargaBitsPerPixel
    {
        /// <summary>
        /// The values equal the bit count, so a depth in bits casts directly.
        /// </summary>
        Targa16Bits = 16,
        Targa24Bits = 24,
        Targa32Bits = 32
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
