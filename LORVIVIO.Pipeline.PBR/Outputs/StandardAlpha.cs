/*
 * Supplies the alpha map output. Export converts the document to its PBR form and calls
 * PBR.Export.ExportAlpha unless albedo-alpha packing is on. No live-update map is produced.
 */
using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR.Outputs
{
    public class StandardAlpha : BaseMapOutput
    {
        #region Private Members
        StandardLayerGroup _layerGroup;
        #endregion

        #region Public Methods
        public override string Name { get { return TextureNamingConvention.Alpha.Name; } }
        /// <summary>
        /// Points at the alpha group of the standard layer layout.
        /// </summary>
        public override string LayerGroupPath { get { return _layerGroup.Alpha; } }
        public override NamingConventionDescription NamingConvention { get { return TextureNamingConvention.Alpha; } }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public StandardAlpha() : base() { _layerGroup = new StandardLayerGroup(); }

        public override string Export(Document doc, ExportOptions options)
        {
            // With PackAlbedoAlpha set, no separate alpha file is written and null is returned
            // instead of a filename.
            if (!options.PackAlbedoAlpha)
            {
                // get the pbr document
                IMasterMaterialDocument pbr = MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);
                return PBR.Export.ExportAlpha(pbr, options);
            }

            return null;
        }

        /// <summary>
        /// Exports the channels
        /// </summary>
        public override string ExportLiveUpdateMap(LORVIVIO.Interop.Adobe.Photoshop.Document doc, ExportOptions options)
        {
            // Returns null on every call; nothing is saved or compressed.
            return null;
        }
    }
}
