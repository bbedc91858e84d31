/*
 * Names the layer blend modes with fixed integer values. The numbering runs from 1 to 23 and then
 * resumes at 26, so no member has the value 24 or 25, and none has 0.
 */
namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the photoshop blend mode to style the current layer as.
    public enum BlendMode
    {
        PassThrough = 1,
        NormalBlend = 2,
        Dissolve = 3,
        Darken = 4,
        Multiply = 5,
        ColorBurn = 6,
        LinearBurn = 7,
        Lighten = 8,
        Screen = 9,
        ColorDodge = 10,
        LinearDodge = 11,
        Overlay = 12,
        SoftLight = 13,
        HardLight = 14,
        VividLight = 15,
        LinearLight = 16,		
        PinLight = 17,
        Difference = 18,
        Exclusion = 19,
        Hue = 20,
        SaturationBlend = 21,
        ColorBlend = 22,
        Luminosity = 23,
        /// <summary>
        /// The values jump from 23 to 26 here. Casting 24 or 25 to this enum gives a value that
        /// matches no named member.
        /// </summary>
        HardMix = 26,
        LighterColor = 27,
        DarkerColor = 28,
        Substract = 29,
        Divide = 30
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
