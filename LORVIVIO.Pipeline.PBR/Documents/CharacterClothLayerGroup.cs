/*
 * Layer group for character cloth documents; adds nothing to BaseLayerGroup.
 */
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    public sealed class CharacterClothLayerGroup : BaseLayerGroup
    {
        public CharacterClothLayerGroup()
        {
        }
    }
}
