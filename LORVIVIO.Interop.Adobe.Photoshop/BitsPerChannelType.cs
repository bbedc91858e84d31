namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the bit depth of a Photoshop document.
    public enum BitsPerChannelType
    {
        /// <summary>
        /// The values equal the bit depth itself, so casting a bit count to this enum maps
        /// directly.
        /// </summary>
        Document1Bit = 1,
        Document8Bits = 8,
        Document16Bits = 16,
        Document32Bits = 32
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
