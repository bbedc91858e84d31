namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Describes the color used for the layer in the Photoshop layers palette.
    public enum LayerUIColor
    {
        /// <summary>
        /// NoColor is 0, so an uninitialized value means no palette color.
        /// </summary>
        NoColor = 0,
        Red = 1,
        Orange = 2,
        Yellow = 3,
        Green = 4,
        Blue = 5,
        Violet = 6,
        Gray = 7
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
