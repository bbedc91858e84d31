using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using LORVIVIO.Base.Configuration;
using LORVIVIO.Interop.Adobe.Photoshop;

namespace LORVIVIO.Pipeline.PBR
{
    /// <summary>
    /// Base for one texture map export; subclasses set the name, source layer group and naming used
    /// when writing files.
    /// </summary>
    public abstract class BaseMapOutput : IMapOutput
    {
        /// <summary>
        /// Gets the name of map output.
        /// </summary>
        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// Gets the name of the layer group path we use to get the texture information (layer visibility) from.
        /// </summary>
        public abstract string LayerGroupPath
        {
            get;
        }

        /// <summary>
        /// Gets information about how this texture is named. (For exporting)
        /// </summary>
        public abstract NamingConventionDescription NamingConvention
        {
            get;
        }

        #region Private Members

        private IConfig m_config = ConfigFactory.CreateConfig();
        private string m_alphaMapFilename;
        #endregion

        #region Public Methods

        /// <summary>
        /// Exports the current document by using the specified options.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="options"></param>
        public abstract string Export(Document doc, ExportOptions options);

        /// <summary>
        /// Exports this map out as a DDS without doing any postops, fast-compression, etc.
        /// Useful for sending textures over the network, etc.
        /// </summary>
        public virtual string ExportLiveUpdateMap(Document doc, ExportOptions options)
        {
            // Creates the temp folder if needed, because the TGA is saved there before
            // compression.
            Directory.CreateDirectory(LORVIVIO.Pipeline.PBR.Export.TempExportDirectory);
            TargaSaveOptions tgaSaveOptions = new TargaSaveOptions();
            tgaSaveOptions.Resolution = TargaBitsPerPixel.Targa32Bits; // all the textures are 32 bits to be safe (and colour doesn't matter this time as we're only viewing black/white textures)
            tgaSaveOptions.AlphaChannels = true; // all textures have an alpha channel

            string intermediateTga = String.Format(@"{0}\{1}.tga",
                LORVIVIO.Pipeline.PBR.Export.TempExportDirectory,
                Name);
            // Changes the bit depth of the document passed in, not a copy, so the caller's
            // document stays at 8 bits after the export.
            doc.BitsPerChannel = BitsPerChannelType.Document8Bits; // better to make the tga file smaller (half the size)
            // The intermediate TGA is named after the map, so two maps with the same Name would
            // overwrite each other's file.
            doc.SaveAs(intermediateTga, tgaSaveOptions, false);

            List<DDSInputOption> opts = new List<DDSInputOption>();
            List<DDSCompression> compression = new List<DDSCompression>();

            opts.Add(DDSInputOption.Color);
            // DXT5 keeps an alpha channel, which matches the 32-bit TGA that has alpha saved
            // above.
            compression.Add(DDSCompression.DXT5);

            // no normal map flag here.  we dont need it since we're turning off all postops
            string compressedFilename = DDS.Compress(intermediateTga, opts, compression);

            // The TGA is removed only after compression finishes; if Compress throws, the file
            // stays behind.
            System.IO.File.Delete(intermediateTga);
            return compressedFilename;
        }

        /// <summary>
        /// Gets or sets the alphamap for this MapOutput.
        /// </summary>
        public string AlphaMapFilename
        {
            get
            {
                return m_alphaMapFilename;
            }
            set
            {
                m_alphaMapFilename = value;
            }
        }
        #endregion
    }
}
