/*
 * Builds the second packed material map from the same material layer group as
 * StandardMaterialMapA. Height, translucency, detail map ID and detail map intensity are exported
 * one by one. They are then packed into one TIFF, with detail intensity in red, detail ID in
 * green, height in blue and translucency in alpha.
 */
using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR.Outputs
{
    public class StandardMaterialMapB : BaseMapOutput
    {
        #region Private Members
        StandardLayerGroup _layerGroup;
        #endregion

        #region Public Methods
        public override string Name { get { return TextureNamingConvention.PBRMaterialMapB.Name; } }
        public override string LayerGroupPath { get { return _layerGroup.Material; } }
        public override NamingConventionDescription NamingConvention { get { return TextureNamingConvention.PBRMaterialMapB; } }
        #endregion

        // Configuration data.
        private LORVIVIO.Base.Configuration.IConfig _config = LORVIVIO.Base.Configuration.ConfigFactory.CreateConfig();


        /// <summary>
        /// Constructor
        /// </summary>
        public StandardMaterialMapB() : base()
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
            // Returns null and exports nothing when Photoshop is not connected.
            if (Photoshop.Application.IsConnected())
            {
                // get the pbr document
                IMasterMaterialDocument pbr = MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);

                // Set all visible layers to invisible (for detail maps that are set to "always on")
                foreach (ArtLayer currentArtLayer in doc.ArtLayers)
                {
                    // Hides layers the same way StandardMaterialMapA does; the hidden layers stay
                    // hidden after the export.
                    currentArtLayer.Visible = false;
                }
                                
                string heightFilename = PBR.Export.ExportHeight(pbr);
                string translucencyFilename = PBR.Export.ExportTranslucency(pbr);
                string detailMapIDFilename = PBR.Export.ExportDetailMapID(pbr);
                // These four exports take only the pbr document. The caller's options are used
                // only by the packing step, for the output folder.
                string detailMapIntensityFilename = PBR.Export.ExportDetailMapIntensity(pbr);
                
                // format the filename
                string outputFilename = TextureNamingConvention.PBRMaterialMapB.Transform(options.Name);
                // The argument order sets the channel layout; swapping heightFilename and
                // translucencyFilename would put height in alpha. A null filename skips its
                // channel, leaving a color channel at the white fill or creating no alpha channel
                // at all.
                return Photoshop.PackMap(doc, options, outputFilename, detailMapIntensityFilename, detailMapIDFilename, heightFilename, translucencyFilename);
            }

            return null;
        }

    }
}
