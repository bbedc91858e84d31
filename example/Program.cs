using System;
using System.IO;
using LORVIVIO.Base.Configuration;
using LORVIVIO.Interop.Adobe.Photoshop;
using LORVIVIO.Pipeline.PBR;
using LORVIVIO.Pipeline.PBR.Documents;

namespace PhotoshopPBR.Example
{
    /// <summary>
    /// Does what the window's handlers do, in order: creates a Standard master material document,
    /// applies two surfaces, shows a view, saves it, exports its maps and backs it up.
    /// Usage: PhotoshopPBR.Example.exe FOLDER
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args[0]);
            Directory.CreateDirectory(folder);

            // What the window does when it opens.
            Directory.CreateDirectory(Export.TempExportDirectory);
            IConfig config = ConfigFactory.CreateConfig();
            TextureNamingConvention.LoadFromConfig(config.ToolsRoot + @"\techart\etc\config\material\namingConventions.xml");
            SurfaceManager.Load();

            IMasterMaterialDocument doc = MasterMaterialDocumentFactory.Create(MasterMaterialDocumentType.Standard, 512, 512);
            doc.SelectSurface("Metal", "Steel");
            doc.SelectSurface("Stone", "Concrete");
            doc.DisplayAlbedo();

            string filename = folder + @"\rock_MM.psd";
            doc.Document.SaveAs(filename, new PhotoshopSaveOptions());
            Console.WriteLine("Saved {0}", doc.Document.FullName);

            // The export that Export.DoExport runs on a duplicate of each document.
            ExportOptions options = new ExportOptions(doc.Document);
            options.Quiet = true;
            options.LiveUpdate = true;
            IMasterMaterialDocument copy = MasterMaterialDocumentFactory.FromPhotoshopDocument(doc.Document.Duplicate("___EXPORTING___"));
            foreach (string exported in copy.Export(options))
            {
                Console.WriteLine("Exported {0}", exported);
            }
            foreach (string liveUpdate in Directory.GetFiles(Export.TempExportDirectory, "*.dds"))
            {
                Console.WriteLine("Live update {0}", liveUpdate);
            }
            copy.Document.Close();
            Photoshop.Application.ActiveDocument = doc.Document;

            Photoshop.Backup.CreateBackup(doc.Document);
            Console.WriteLine("Backup {0}", Photoshop.Backup.GetCurrentBackupFilename());
        }
    }
}
