using System.IO;
using LORVIVIO.Base.Configuration;
using LORVIVIO.Pipeline.PBR;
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
    }
}
