/*
 * Exports the albedo map either as a final file or as a compressed DDS for live updates. Export
 * can first write a throwaway copy of the albedo layer group to the temp directory. It measures
 * that copy's average brightness against fixed limits and asks the user whether to go on before
 * calling PBR.Export.ExportAlbedo. ExportLiveUpdateMap drops the open document to 8 bits and can
 * paste an alpha map into an alpha channel. It then saves a 32-bit TGA, compresses it to DXT5 and
 * deletes the TGA.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LORVIVIO.Base.Configuration;
using LORVIVIO.Base.Logging;
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline;
using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;

namespace LORVIVIO.Pipeline.PBR.Outputs
{
    public class StandardAlbedo : BaseMapOutput
    {
        #region Private Members
        /// <summary>
        /// Holds the standard layer group paths, and LayerGroupPath reads the albedo path from it,
        /// so the constructor must set it before Export runs.
        /// </summary>
        StandardLayerGroup _layerGroup;
        #endregion

        #region Public Methods
        public override string Name { get { return TextureNamingConvention.Albedo.Name; } }
        public override string LayerGroupPath { get { return _layerGroup.Albedo; } }
        public override NamingConventionDescription NamingConvention { get { return TextureNamingConvention.Albedo; } }
        #endregion

        // Configuration data.
        IConfig m_config = ConfigFactory.CreateConfig();


        /// <summary>
        /// Constructor
        /// </summary>
        public StandardAlbedo() : base() { _layerGroup = new StandardLayerGroup(); }

        /// <summary>
        /// Export the albedo map
        /// </summary>
        /// <param name="doc">The photoshop document being exported</param>
        /// <param name="options">Export options</param>
        public override string Export(Document doc, ExportOptions options)
        {
            // Get the pbr document
            IMasterMaterialDocument pbr = MasterMaterialDocumentFactory.FromPhotoshopDocument(doc);

            // Stays null when the user declines the brightness warning, so an aborted export
            // returns null.
            string exportedAlbedoFilename = null;
            if (options.CheckAlbedoBrightness)
            {
                bool exportAlbedo = true;

                // Export a temporary albedo map and check the average brightness
                ExportOptions tempAlbedoOptions = new ExportOptions();
                tempAlbedoOptions.Path = PBR.Export.TempExportDirectory;
                string tempAlbedoFilename = PBR.Export.ExportLayerGroup(doc, tempAlbedoOptions, LayerGroupPath, "tempAlbedo");
                // The limits are in 0–1 units: 52/255 is about 0.204 and 242/255 is about 0.949.
                // Both comparisons are strict, so an average exactly at either limit passes.
                float tooDark = (float)52 / 255;
                float tooBright = (float)242 / 255;

                // The warnings scale the average back by 255 and truncate it, so an average of
                // 0.96 is shown as 244.
                float avgBrightness = MapFactory.GetAverageBrightness(tempAlbedoFilename);
                if (avgBrightness > tooBright) // too bright
                {
                    // Only a No answer blocks the export; Yes leaves exportAlbedo true.
                    if (MessageBox.Show(string.Format("The average brightness of the Albedo is too high!  Currently it is at {0} when the top-end shouldn't be above {1}.\n\nWould you like to still export the Albedo?",
                        (int)(avgBrightness * 255.0), (int)(tooBright * 255.0)), "Photoshop PBR", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    {
                        exportAlbedo = false;
                    }
                }
                else if (avgBrightness < tooDark) // too dark
                {
                    if (MessageBox.Show(string.Format("The average brightness of the Albedo is too low!  Currently it is at {0} when the low-end shouldn't be below {1}.\n\nWould you like to still export the Albedo?",
                        (int)(avgBrightness * 255.0), (int)(tooDark * 255.0)), "Photoshop PBR", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    {
                        exportAlbedo = false;
                    }
                }

                // The real export uses the pbr document and the caller's options, not the
                // temporary options built for the brightness check.
                if (exportAlbedo)
                {
                    exportedAlbedoFilename = PBR.Export.ExportAlbedo(pbr, options);
                }
                else
                {
                    MessageBox.Show("Aborted export of the Albedo map!", "Photoshop PBR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                exportedAlbedoFilename = PBR.Export.ExportAlbedo(pbr, options);
            }
            
            return exportedAlbedoFilename;
        }

        /// <summary>
        /// Exports the channels
        /// </summary>
        public override string ExportLiveUpdateMap(LORVIVIO.Interop.Adobe.Photoshop.Document doc, ExportOptions options)
        {           
            Directory.CreateDirectory(PBR.Export.TempExportDirectory);
            TargaSaveOptions targaSaveOptions = new TargaSaveOptions();
            // The TGA is 32-bit with its alpha channels kept, so a pasted alpha survives into the
            // file that DXT5 compresses.
            targaSaveOptions.Resolution = TargaBitsPerPixel.Targa32Bits;
            targaSaveOptions.AlphaChannels = true;

            // The path is built from the temp directory and this map's Name, so every live update
            // of the albedo uses the same path.
            string intermediateTga = string.Format(@"{0}\{1}.tga", PBR.Export.TempExportDirectory, this.Name);

            // Set the bits to 8, because we need to compress as DXT5
            doc.BitsPerChannel = BitsPerChannelType.Document8Bits;

            List<DDSInputOption> compressInput = new List<DDSInputOption>();
            List<DDSCompression> compressFormat = new List<DDSCompression>();

            // An alpha is added only when it is requested and an alpha map filename is known.
            // Otherwise the TGA holds only the document's own channels.
            if (options.ExportAlpha && AlphaMapFilename != null)
            {
                bool addAlphaChannel = true;
                
                // Ensure an alpha channel isn't already present
                foreach (Channel currentChannel in doc.Channels)
                {
                    // Matches case-insensitively anywhere in the name, so a channel such as "Alpha
                    // 1" counts and is reused instead of adding another.
                    if (currentChannel.Name.ToLower().Contains("alpha"))
                    {
                        addAlphaChannel = false;
                    }
                }

                // Open the alpha and grab all the channels
                Document alphaDoc = Photoshop.Application.Open(AlphaMapFilename);
                // The whole alpha map is copied to the clipboard before its document is closed
                // unsaved, and the paste below reads from that clipboard.
                alphaDoc.Selection.SelectAll();
                alphaDoc.Selection.Copy();
                alphaDoc.Close(SaveOptions.DoNotSaveChanges);
                {
                    // Add a new alpha channel (if we should)
                    if (addAlphaChannel)
                    {
                        Photoshop.Application.ActiveDocument = doc;
                        Channel newChannel = doc.Channels.Add();
                        newChannel.Name = "Alpha";
                    }

                    // Select the alpha channel only
                    Photoshop.Helpers.SetActiveChannels(doc, false, false, false, true);
                    // With only the alpha channel active, the clipboard contents land there and
                    // not in the color channels.
                    doc.Paste(false);
                }
            }
                       

            // Save this as a tga and then back as a DDS with the necessary options

            doc.SaveAs(intermediateTga, targaSaveOptions, false, ExtensionType.LowerCase);
            
            // One input option, Color, is paired with one format, DXT5, and both lists go to
            // DDS.Compress.
            compressInput.Add(DDSInputOption.Color);
            compressFormat.Add(DDSCompression.DXT5);

            string compressedFilename = DDS.Compress(intermediateTga, compressInput, compressFormat);

            // Only the intermediate TGA is removed; the compressed file's path is returned.
            File.Delete(intermediateTga);
            return compressedFilename;
        }
    }
}
