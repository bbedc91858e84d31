using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR.Documents;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    public sealed class GTAVLiberyCityLayerGroup : BaseLayerGroup
    {
        public GTAVLiberyCityLayerGroup()
            :   base()
        {

        }

        /// <summary>
        /// Calls the lookup with false for each of the five channel groups, in this order.
        /// </summary>
        public override void Create(IMasterMaterialDocument doc)
        {
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Diffuse, false);
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Miscellaneous, false);
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Normal, false);
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Specular, false);
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Alpha, false);
        }
    }
}
