/*
 * Layer group for vegetation documents; adds nothing to BaseLayerGroup.
 */
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    public class VegetationLayerGroup : BaseLayerGroup
    {
        public VegetationLayerGroup()
            :   base()
        {
            
        }
    }
}
