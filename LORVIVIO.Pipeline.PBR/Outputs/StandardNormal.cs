/*
 * Supplies the normal map output, and Export delegates to PBR.Export.ExportNormal.
 * ExportLiveUpdateMap saves the open document as a 32-bit TGA in the temp directory at 8 bits per
 * channel. It compresses that TGA with DDS.Compress using the Normal input option and ATI2_3Dc,
 * then deletes the TGA and returns the compressed path. Unlike the albedo live update, no alpha
 * channel is added.
 */
using System.Collections.Generic;
using LORVIVIO.Pipeline.PBR.Documents;
using LORVIVIO.Interop.Adobe.Photoshop;
using System.IO;

namespace LORVIVIO.Pipeline.PBR.Outputs
{
    public class StandardNormal : BaseMapOutput
    {
        #region Private Members
        StandardLayerGroup _layerGroup;
        #endregion

        #region Public Methods

        public override string Name { get { return TextureNamingConvention.Normal.Name; } }
        /// <summary>
        /// Points at the normal group of the standard layer layout.
        /// </summary>
        public override string LayerGroupPath { get { return _layerGroup.Normal; } }
        public override NamingConventionDescription NamingConvention { get { return TextureNamingConvention.Normal; } }
       
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public StandardNormal() : base() 
        {
            _layerGroup = new StandardLayerGroup(); 
        }

        /// <summary>
        /// Export the normal map
        /// </summary>
        /// <param name="doc">The photoshop document being exported</param>
        /// <param name="options">Export options</param>
        public override string Export(Document doc, ExportOptions options)
        {
            // get the pbr document
            IMasterMaterialDocument pbr = MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);
            // The caller's options pass unchanged to PBR.Export.ExportNormal, and its filename is
            // returned.
            return PBR.Export.ExportNormal(pbr, options);
        }

        /// <summary>
        /// Exports the channels
        /// </summary>
        public override string ExportLiveUpdateMap(LORVIVIO.Interop.Adobe.Photoshop.Document doc, ExportOptions options)
        {
            // Creates the temp directory if it is missing, so SaveAs has a folder to write into.
            Directory.CreateDirectory(PBR.Export.TempExportDirectory);
            TargaSaveOptions targaSaveOptions = new TargaSaveOptions();
            targaSaveOptions.Resolution = TargaBitsPerPixel.Targa32Bits;
            targaSaveOptions.AlphaChannels = true;

            // The path is built from the temp directory and Name, so every live update of the
            // normal map uses the same path.
            string intermediateTga = string.Format(@"{0}\{1}.tga", PBR.Export.TempExportDirectory, this.Name);

            // Set the bits to 8, because we need to compress it
            doc.BitsPerChannel = BitsPerChannelType.Document8Bits;            
            // Saves after the bit-depth change, so the TGA is 8 bits per channel. The open
            // document itself is also left at 8 bits.
            doc.SaveAs(intermediateTga, targaSaveOptions, false, ExtensionType.LowerCase);

            List<DDSInputOption> compressInput = new List<DDSInputOption>();
            List<DDSCompression> compressFormat = new List<DDSCompression>();
            compressInput.Add(DDSInputOption.Normal);
            compressFormat.Add(DDSCompression.ATI2_3Dc);

            // One input option and one compression format are passed, and the filename
            // DDS.Compress returns becomes the result.
            string compressedFilename = DDS.Compress(intermediateTga, compressInput, compressFormat);

            File.Delete(intermediateTga);
            return compressedFilename;
        }
    }
}
