namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the Photoshop layer kind.
    public enum LayerKind
    {
        /// <summary>
        /// Values run from 1 to 23 with no gaps and match the editor's numbering, so new kinds must
        /// keep these numbers.
        /// </summary>
        NormalLayer = 1,    // A layer.
        TextLayer = 2,    // A text layer.
        SolidFillLayer = 3,    // A solid fill layer.
        GradientFillLayer = 4,    // A gradient fill layer.
        PatternFillLayer = 5,    // A pattern fill layer.
        LevelsLayer = 6,    // A levels correction layer.
        CurvesLayer = 7,    // A curves correction layer
        ColorBalanceLayer = 8,    // A color balance correction layer.
        BrightnessContrastLayer = 9,    // A brightness/contrast layer.
        HueSaturationLayer = 10,    // A hue/saturation correction layer.
        SelectiveColorLayer = 11,    // A selective color correction layer.
        ChannelMixerLayer = 12,    // A channel mixer correction layer
        GradientMapLayer = 13,    // A gradient map correction layer
        InversionLayer = 14,    // A layer that inverts image colors.
        ThresholdLayer = 15,    // A threshhold layer that splits the image in two on a specific value.
        PosterizeLayer = 16,    // A poterization layer.
        SmartObjectLayer = 17,    // A smart objects layer
        PhotoFilterLayer = 18,    // A photo filter layer.
        ExposureLayer = 19,    // An exposure correction layer.
        /// <summary>
        /// Layer3D and VideoLayer only appear in the Extended edition, so code that switches on the
        /// kind should still cope with them being absent.
        /// </summary>
        Layer3D = 20,    // A Layer3D layer (photoshop Extended only)
        VideoLayer = 21,    // A video layer (Photoshop Extended only).
        BlackAndWhiteLayer = 22,    // A black & white layer.
        /// <summary>
        /// This member drops the Layer suffix, so code that builds names from the pattern will not
        /// find it.
        /// </summary>
        Vibrance = 23    // A vibrance correction layer.
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
