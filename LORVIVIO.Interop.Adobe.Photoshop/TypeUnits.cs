namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies the unit of measurement to use when palcing text into a document.
    public enum TypeUnits
    {
        /// <summary>
        /// The values match the Units enum for pixels, millimetres and points, so the same numbers
        /// can be cast between the two.
        /// </summary>
        TypePixels = 1,
        TypeMM = 4,
        TypePoints = 5
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
