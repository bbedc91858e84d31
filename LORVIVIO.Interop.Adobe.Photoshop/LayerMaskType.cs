namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the type of layer mask to add.
    public enum LayerMaskType
    {
        /// <summary>
        /// RevealAll is 0 and therefore also the default value.
        /// </summary>
        RevealAll = 0,
        HideAll = 1,
        RevealSelection = 2,
        HideSelection = 3
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
