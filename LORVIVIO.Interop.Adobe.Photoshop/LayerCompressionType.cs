namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the type of compression to use on layers that are being saved.
    public enum LayerCompressionType
    {
        /// <summary>
        /// The numbering starts at 1, so a default of 0 matches no compression.
        /// </summary>
        RLELayerCompression = 1,
        ZIPLayerCompression = 2
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
