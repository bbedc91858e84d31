namespace LORVIVIO.Interop.Adobe.Photoshop
{
    // Specifies where to place the source relative to the destination.
    public enum ElementPlacement
    {
        /// <summary>
        /// This is the only member with value 0, so it is also the enum's default value.
        /// </summary>
        PlaceInside = 0,	// Inside PlaceAtBeginning if none is supplied. A valid placement if
                            // we aren't placing with respect to a destination object.

        PlaceAtBeginning = 1,	// Beginning is paced with respect to layerSets unless we're placing
                                // with respect to a layerSet, in which case it's placed within the layerSet.
                                // A layer set can't be placed in another layerSet or the document's
                                // artLayers collection.

        PlaceAtEnd = 2,	// End is placed with respect to layerSets unless we're placing with
                        // respect to a layerSet, in which case it's placed within the layerSet
                        // A layer set can't be placed in another layerSet or the document's
                        // artLayers collection.

        PlaceBefore = 3,
        /// <summary>
        /// When a destination object is given, only PlaceBefore and PlaceAfter are valid; the other
        /// members are meant for placement without a destination.
        /// </summary>
        PlaceAfter = 4	// Placed before or after the layerSet. These are the only two placements
                        // that are valid when the destination If supplied. If not suppled then
                        // the first two locations would work.
    }

} // LORVIVIO.Interop.Adobe.Photoshop namespace
