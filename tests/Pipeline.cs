using System.Drawing;
using System.IO;
using LORVIVIO.Base.Configuration;
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoshopPBR.Tests
{
    /// <summary>
    /// What the window does before its first job, once per process: the temporary export folder,
    /// the naming conventions and the surfaces.
    /// </summary>
    public static class Pipeline
    {
        public static readonly IConfig Config = ConfigFactory.CreateConfig();

        static Pipeline()
        {
            Directory.CreateDirectory(Export.TempExportDirectory);
            TextureNamingConvention.LoadFromConfig(Config.ToolsRoot + @"\techart\etc\config\material\namingConventions.xml");
            SurfaceManager.Load();
        }

        public static void Load()
        {
        }

        /// <summary>
        /// A new empty folder under the project cache.
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Config.Project.Cache, Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A new Standard master material document of 64x64, saved as FOLDER\rock_MM.psd.
        /// </summary>
        public static IMasterMaterialDocument SavedDocument()
        {
            IMasterMaterialDocument doc = MasterMaterialDocumentFactory.Create(MasterMaterialDocumentType.Standard, 64, 64);
            doc.Document.SaveAs(NewFolder() + @"\rock_MM.psd", new PhotoshopSaveOptions());
            return doc;
        }

        public static LayerSet Group(IMasterMaterialDocument doc, string path)
        {
            return Photoshop.Helpers.FindLayerGroupByPath(doc.Document, path, false);
        }

        /// <summary>
        /// The colour of an image file's first pixel.
        /// </summary>
        public static Color Pixel(string filename)
        {
            using (Bitmap bitmap = new Bitmap(filename.Replace('\\', '/')))
            {
                return bitmap.GetPixel(0, 0);
            }
        }
    }
}
