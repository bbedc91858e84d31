namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the unit of measurement to use when adding objects to a Photoshop document.
    public enum Units
    {
        /// <summary>
        /// The numbering starts at 1, so 0 is not a valid unit.
        /// </summary>
        Pixels = 1,
        Inches = 2,
        CM = 3,
        MM = 4,
        Points = 5,
        Picas = 6,
        Percent = 7
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
