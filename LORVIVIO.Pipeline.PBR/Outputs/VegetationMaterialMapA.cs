using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR.Outputs
{
    /// <summary>
    /// The vegetation variant of map A uses the PBRMaterialMapA naming but puts translucency in
    /// alpha in place of ambient occlusion.
    /// </summary>
    public class VegetationMaterialMapA : BaseMapOutput
    {
        #region Private Members
        VegetationLayerGroup _layerGroup;
        #endregion

        #region Public Methods
        public override string Name { get { return TextureNamingConvention.PBRMaterialMapA.Name; } }
        public override string LayerGroupPath { get { return _layerGroup.Material; } }
        public override NamingConventionDescription NamingConvention { get { return TextureNamingConvention.PBRMaterialMapA; } }
        #endregion

        // Configuration data.
        private static LORVIVIO.Base.Configuration.IConfig _config = LORVIVIO.Base.Configuration.ConfigFactory.CreateConfig();


        /// <summary>
        /// Constructor
        /// </summary>
        public VegetationMaterialMapA()
            : base()
        {
            _layerGroup = new VegetationLayerGroup();
        }

        /// <summary>
        /// Export the material map
        /// </summary>
        /// <param name="doc">The photoshop document being exported</param>
        /// <param name="options">Export options</param>
        public override string Export(Document doc, ExportOptions options)
        {
            if (Photoshop.Application.IsConnected())
            {
                // Everything is on different layer sets, so we need to get each one individually
                IMasterMaterialDocument pbr = MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);

                // Set all visible layers to invisible (for detail maps that are set to "always on")
                foreach (ArtLayer currentArtLayer in doc.ArtLayers)
                {
                    // Hides top-level art layers so always-on detail layers don't affect the
                    // individual exports.
                    currentArtLayer.Visible = false;
                }

                string roughnessFilename = PBR.Export.ExportRoughness(pbr);
                string metalnessFilename = PBR.Export.ExportMetalness(pbr);
                string sheenFilename = PBR.Export.ExportSheen(pbr);
                string translucencyFilename = PBR.Export.ExportTranslucency(pbr);
                
                // format the filename
                string outputFilename = TextureNamingConvention.PBRMaterialMapA.Transform(options.Name);
                // Channel order is red metalness, green roughness, blue sheen, alpha translucency.
                return Photoshop.PackMap(doc, options, outputFilename, metalnessFilename, roughnessFilename, sheenFilename, translucencyFilename);                
            }
            return null;
        }
    }
}
