namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the case of the document name extension to use when saving in Save As format.
    public enum ExtensionType
    {
        /// <summary>
        /// The numbering starts at 2, so neither 0 nor 1 is a valid member.
        /// </summary>
        LowerCase = 2,
        UpperCase = 3
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
