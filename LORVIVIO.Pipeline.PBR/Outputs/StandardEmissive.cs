/*
 * Supplies the emissive map output by converting the Photoshop document to its PBR form and
 * calling PBR.Export.ExportEmissive. The live-update method produces nothing.
 */
using LORVIVIO.Pipeline.PBR.Documents;
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR.Outputs
{
    public class StandardEmissive : BaseMapOutput
    {
        #region Private Members
        StandardLayerGroup _layerGroup;
        #endregion

        #region Public Methods

        public override string Name { get { return TextureNamingConvention.Emissive.Name; } }
        /// <summary>
        /// Points at the emissive group of the standard layer layout.
        /// </summary>
        public override string LayerGroupPath { get { return _layerGroup.Emissive; } }
        public override NamingConventionDescription NamingConvention { get { return TextureNamingConvention.Emissive; } }
       
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public StandardEmissive() : base() 
        { 
            _layerGroup = new StandardLayerGroup();
        }

        /// <summary>
        /// Export the emissive map
        /// </summary>
        /// <param name="doc">The photoshop document being exported</param>
        /// <param name="options">Export options</param>
        public override string Export(Document doc, ExportOptions options)
        {
            // get the pbr document
            IMasterMaterialDocument pbr = MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);
            // The returned filename comes straight from PBR.Export.ExportEmissive, with the
            // caller's options passed through unchanged.
            return PBR.Export.ExportEmissive(pbr, options);
        }

        /// <summary>
        /// Exports the channels
        /// </summary>
        public override string ExportLiveUpdateMap(LORVIVIO.Interop.Adobe.Photoshop.Document doc, ExportOptions options)
        {
            // Returns null on every call; no temp file is written and nothing is compressed.
            return null;
        }
    }
}
