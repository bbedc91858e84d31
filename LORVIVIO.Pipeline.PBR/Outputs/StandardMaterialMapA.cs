/*
 * Builds the first packed material map. Four single-channel maps are exported from the PBR
 * document, and Photoshop.PackMap packs them into one TIFF. Metalness goes to red, roughness to
 * green, sheen to blue and ambient occlusion to alpha.
 */
using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR.Outputs
{
    public class StandardMaterialMapA : BaseMapOutput
    {
        #region Private Members
        StandardLayerGroup _layerGroup;
        #endregion

        #region Public Methods
        public override string Name { get { return TextureNamingConvention.PBRMaterialMapA.Name; } }
        /// <summary>
        /// Uses the same material group path as StandardMaterialMapB.
        /// </summary>
        public override string LayerGroupPath { get { return _layerGroup.Material; } }
        public override NamingConventionDescription NamingConvention { get { return TextureNamingConvention.PBRMaterialMapA; } }

        #endregion

        // Configuration data.
        private LORVIVIO.Base.Configuration.IConfig _config = LORVIVIO.Base.Configuration.ConfigFactory.CreateConfig();


        /// <summary>
        /// Constructor
        /// </summary>
        public StandardMaterialMapA() : base()
        {
            _layerGroup = new StandardLayerGroup();
        }

        /// <summary>
        /// Export the material map
        /// </summary>
        /// <param name="doc">The photoshop document being exported</param>
        /// <param name="options">Export options</param>
        public override string Export(Document doc, ExportOptions options)
        {
            // Without a Photoshop connection, no export is attempted and null is returned.
            if (Photoshop.Application.IsConnected())
            {
                
                // get the pbr document
                IMasterMaterialDocument pbr = MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);

                // Set all visible layers to invisible (for detail maps that are set to "always on")
                foreach (ArtLayer currentArtLayer in doc.ArtLayers)
                {
                    // Hides each layer in the document's ArtLayers before the channel exports run;
                    // this method does not make them visible again.
                    currentArtLayer.Visible = false;
                }

                string metalnessFilename = PBR.Export.ExportMetalness(pbr);
                string sheenFilename = PBR.Export.ExportSheen(pbr);
                string ambientOcclusionFilename = PBR.Export.ExportAmbientOcclusion(pbr);
                // The export order differs from the packing order; the PackMap arguments below
                // decide which map lands in which channel.
                string roughnessFilename = PBR.Export.ExportRoughness(pbr);

                // format the filename
                string outputFilename = TextureNamingConvention.PBRMaterialMapA.Transform(options.Name);
                // Writes options.Path\<transformed name>.tif and returns that path. PackMap skips
                // any channel whose filename is null.
                return Photoshop.PackMap(doc, options, outputFilename, metalnessFilename, roughnessFilename, sheenFilename, ambientOcclusionFilename);    
            }
            return null;
        }
    }
}
