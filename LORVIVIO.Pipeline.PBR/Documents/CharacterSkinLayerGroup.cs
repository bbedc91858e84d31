/*
 * Layer group for character skin documents; adds nothing to BaseLayerGroup.
 */
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    public sealed class CharacterSkinLayerGroup : BaseLayerGroup
    {
        public CharacterSkinLayerGroup()
        {
        }
    }
}
