namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the byte order used for encoding channel components.
    public enum ByteOrder
    {
        /// <summary>
        /// The values are passed to the editor; the comments give the byte order each one means.
        /// </summary>
        IBMByteOrder = 1,	// Little endian byte order
        MacOSByteOrder = 2	// Big endian byte order
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
