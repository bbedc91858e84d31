/*
 * Gives the GTAVLibertyCity document type its own layer-group layout of five groups, built from
 * the base class's paths.
 */
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR.Documents;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    public sealed class GTAVLibertyCityLayerGroup : BaseLayerGroup
    {
        public GTAVLibertyCityLayerGroup()
            :   base()
        {

        }

        /// <summary>
        /// Creates each of the five channel groups that is not present, in this order.
        /// </summary>
        public override void Create(IMasterMaterialDocument doc)
        {
            // Each call passes true, so a missing group is created and one already there is found
            // and left alone; Create can therefore run on a partly built document.
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Diffuse, true);
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Miscellaneous, true);
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Normal, true);
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Specular, true);
            Photoshop.Helpers.FindLayerGroupByPath(doc.Document, Alpha, true);
        }
    }
}
