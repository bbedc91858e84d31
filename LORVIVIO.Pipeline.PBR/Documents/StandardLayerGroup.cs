using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    /// <summary>
    /// Sets up the layer groups for the Standard document type
    /// </summary>
    public sealed class StandardLayerGroup : BaseLayerGroup
    {
        /// <summary>
        /// Standard documents use the base layer group setup unchanged.
        /// </summary>
        public StandardLayerGroup()
        {
        }
    }
}
